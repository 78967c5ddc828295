/*
 * Builds a context menu for the RichEdit from designer-created items plus caller-supplied
 * elements. The designer creates every item but leaves the strip empty, and the constructors add
 * them in a fixed order: the search submenu and its separator when the registry shows that tool
 * installed, then the edit commands, then custom entries. Each custom entry produces its own
 * ToolStripItem, and commands can nest submenus recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Renlelia
{
    public partial class RichEditContextMenu : UserControl
    {
        public ContextMenuStrip MainMenuStrip;
        public ToolStripMenuItem NormaCSSearchToolStripMenuItem;
        private ToolStripSeparator NormaCSToolStripMenuItem;
        public ToolStripMenuItem NormaCSSymbolToolStripMenuItem;
        public ToolStripMenuItem NormaCSTitleToolStripMenuItem;
        public ToolStripMenuItem NormaCSTextToolStripMenuItem;
        public ToolStripMenuItem CutToolStripMenuItem;
        public ToolStripMenuItem CopyToolStripMenuItem;
        public ToolStripMenuItem PasteToolStripMenuItem;
        public ToolStripMenuItem DeleteToolStripMenuItem;
        public ToolStripMenuItem SelectAllToolStripMenuItem;

        /// <summary>
        /// Opens the key under the registry classes root read-only; a missing key gives false, and
        /// any exception, such as denied access, also gives false, so the search entries are simply
        /// left out.
        /// </summary>
        private static bool NormaCSInstalled
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("NormacsHLink.Document", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues))
                    {
                        return key != null;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public RichEditContextMenu(bool initBaseComs)
        {
            InitializeComponent();
            if (initBaseComs)
            {
                // With initBaseComs false nothing is added here, and the strip holds only custom
                // entries.
                if (NormaCSInstalled)
                    MainMenuStrip.Items.AddRange(new ToolStripItem[] { NormaCSSearchToolStripMenuItem, NormaCSToolStripMenuItem });
                MainMenuStrip.Items.AddRange(new ToolStripItem[] { CutToolStripMenuItem, CopyToolStripMenuItem, PasteToolStripMenuItem, DeleteToolStripMenuItem, SelectAllToolStripMenuItem });
                // Paste is disabled only when the clipboard holds none of RTF, plain or Unicode
                // text; the check is made once at construction, so later clipboard changes are not
                // reflected.
                if (string.IsNullOrEmpty(Clipboard.GetText(TextDataFormat.Rtf)) && string.IsNullOrEmpty(Clipboard.GetText(TextDataFormat.Text)) && string.IsNullOrEmpty(Clipboard.GetText(TextDataFormat.UnicodeText)))
                {
                    PasteToolStripMenuItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The chained constructor runs first, so custom entries come after the built-in ones; null
        /// list entries and elements returning null are skipped.
        /// </summary>
        public RichEditContextMenu(List<RichEditContextMenuElement> commList, bool initBaseComs)
            : this(initBaseComs)
        {
            if (commList == null)
                return;

            List<ToolStripItem> items = new List<ToolStripItem>();
            for (int i = 0; i < commList.Count; i++)
            {
                ToolStripItem addItem = null;
                if (commList[i] != null)
                    addItem = commList[i].GetMenuItem();
                if (addItem != null)
                    items.Add(addItem);
            }
            MainMenuStrip.Items.AddRange(items.ToArray());
        }
    }

    public abstract class RichEditContextMenuElement
    {
        public abstract ToolStripItem GetMenuItem();
    }

    public class RichEditContextMenuCommand : RichEditContextMenuElement
    {
        public Action Command { get; set; }
        public List<RichEditContextMenuElement> SubMenuElements { get; set; }
        public string MenuItemText { get; set; }

        public RichEditContextMenuCommand(string itemText, Action command, List<RichEditContextMenuElement> subElems)
        {
            MenuItemText = itemText;
            Command = command;
            SubMenuElements = subElems;
        }

        /// <summary>
        /// Builds a new item on each call, so one command object can appear in several menus;
        /// clicking invokes Command, and submenu elements are built recursively into DropDownItems.
        /// </summary>
        public override ToolStripItem GetMenuItem()
        {
            var menuItem = new ToolStripMenuItem();
            menuItem.Text = MenuItemText;
            menuItem.Click += delegate(object s, EventArgs e)
            {
                Command.Invoke();
            };
            if (SubMenuElements != null)
            {
                for (int i = 0; i < SubMenuElements.Count; i++)
                {
                    var curSubItem = SubMenuElements[i].GetMenuItem();
                    menuItem.DropDownItems.Add(curSubItem);
                }
            }
            return menuItem;
        }
    }

    public class RichEditContextMenuSeparator : RichEditContextMenuElement
    {
        public override ToolStripItem GetMenuItem()
        {
            // A new instance per call, since a ToolStripItem belongs to one owner at a time.
            return new ToolStripSeparator();
        }
    }
}
