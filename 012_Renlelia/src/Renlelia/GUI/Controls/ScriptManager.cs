using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
    /// <summary>
    /// An editor of scripts: a tab for each script code bound to it, a run button and the saving of
    /// the edited codes back to their owners.
    /// </summary>
    public class ScriptManager : UserControl
    {
        /// <summary>A script code that the manager edits: its name and the text it reads and writes.</summary>
        public abstract class CodeBinder
        {
            public abstract string Code { get; set; }

            public abstract string Name { get; }
        }

        public class InvokeEventArgs : EventArgs
        {
            public InvokeEventArgs(CodeBinder code)
            {
                Code = code;
            }

            public CodeBinder Code { get; private set; }

            /// <summary>Set by a handler that runs the script itself.</summary>
            public bool Abort { get; set; }
        }

        /// <summary>A request of the editor for the members of an entity of the scripts.</summary>
        public class EntityTypeRequestEventArgs : EventArgs
        {
        }

        public delegate void InvokeEventHandler(object sender, InvokeEventArgs e);

        public delegate void EntityTypeRequestEventHandler(object sender, EntityTypeRequestEventArgs e);

        /// <summary>Raised before the script of the active tab runs.</summary>
        public event InvokeEventHandler ScriptRuning;

        /// <summary>Raised when the editor asks what an entity of the scripts is.</summary>
        public event EntityTypeRequestEventHandler EntityMembersRequest;

        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        readonly Dictionary<TabPage, CodeBinder> binders = new Dictionary<TabPage, CodeBinder>();

        public ScriptManager()
        {
            Button run = new Button { Text = "Run", Dock = DockStyle.Bottom };
            run.Click += (sender, e) => Run();
            Controls.Add(tabs);
            Controls.Add(run);
        }

        /// <summary>Opens a code in a new tab.</summary>
        public void AddTab(CodeBinder code)
        {
            TabPage page = new TabPage(code.Name);
            page.Controls.Add(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = code.Code, AcceptsTab = true });
            binders.Add(page, code);
            tabs.TabPages.Add(page);
        }

        /// <summary>Writes every edited text back to its code.</summary>
        public DialogResult RequestSaveAll()
        {
            foreach (KeyValuePair<TabPage, CodeBinder> binder in binders)
                binder.Value.Code = binder.Key.Controls[0].Text;
            return DialogResult.OK;
        }

        /// <summary>Saves and runs the script of the active tab, unless a handler runs it itself.</summary>
        public void Run()
        {
            if (tabs.SelectedTab == null)
                return;
            RequestSaveAll();
            CodeBinder code = binders[tabs.SelectedTab];
            InvokeEventArgs args = new InvokeEventArgs(code);
            if (ScriptRuning != null)
                ScriptRuning(this, args);
            if (!args.Abort)
                new NiL.JS.Script(code.Code).Invoke();
        }
    }
}
