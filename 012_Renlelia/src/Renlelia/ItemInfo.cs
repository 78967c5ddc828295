/*
 * Holds per-item data for a WinForms ListView that is backed by XML, a comparer that orders
 * ListView items, and thin wrappers over user32 and dwmapi calls. ItemInfo keeps an item's expand
 * state in an "expand" attribute on the XmlElement stored in xTag, so the state lives in the XML
 * rather than in the object. ListViewItemComparer compares by Name first: tree-root items come
 * first among equal names, and group headers are used when names differ. Each NativeMethods
 * wrapper calls a non-inlined helper inside try/catch and returns a fallback value when the native
 * call throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Renlelia.McsDbFilterCtr;
namespace Renlelia
{
    /// <summary>
    /// Pairs a ListViewItem with its image index, group index and named sub-items, plus an optional
    /// XML node that stores persistent state.
    /// </summary>
    internal class ItemInfo
    {
        public ListViewItem Parent = null;
        public int ImageIndex;
        public int GroupIndex;
        /// <summary>
        /// Because SubItem equality uses only the name, adding two sub-items with the same name
        /// keeps only the first one.
        /// </summary>
        public HashSet<SubItem> SubItems = null;
        private string saExpand = "expand";
        /// <summary>
        /// ExpandState reads and writes only when this holds an XmlElement; with any other object,
        /// or with null, xElement is null.
        /// </summary>
        public object xTag = null;

        public XmlElement xElement
        {
            get { return xTag as XmlElement; }
        }

        public string _groupName = null;

        /// <summary>
        /// Returns true only when the attribute parses to exactly 1, so a missing attribute, a
        /// missing element, "0" or "2" all give false. The setter writes "1" or "0", and it does
        /// nothing when there is no element.
        /// </summary>
        public bool ExpandState
        {
            get
            {
                int attrValue = 0;
                var x = xElement;
                if (x != null && x.HasAttribute(saExpand))
                {
                    // Convert.ToInt16 throws on text that is not numeric or is outside the Int16
                    // range, and that exception leaves the getter.
                    attrValue = Convert.ToInt16(x.Attributes[saExpand].Value);
                }
                if (attrValue == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                var x = xElement;
                if (x != null)
                    if (value == true)
                        x.SetAttribute(saExpand, "1");
                    else
                        x.SetAttribute(saExpand, "0");
            }
        }
    }
    internal class OptionalValueInfo
    {
        public bool MainItem = false;
        public List<string> list = new List<string>();
    }
    /// <summary>
    /// Sort order for ListView items: by Name, then by group header, then by Name again; text
    /// comparisons go through Pelvira.Util.CompareStrDigit.
    /// </summary>
    internal class ListViewItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var itemx = (ListViewItem)x;
            var itemy = (ListViewItem)y;

            // When names are equal, a tree-root item sorts before a non-root item with the same
            // name. Two items that are both roots, or both non-roots, are ordered by their Text.
            if (itemx.Name == itemy.Name)
            {
                if (GeneralOperations.isTreeRootItem(itemx) == true &&
                    GeneralOperations.isTreeRootItem(itemy) == false)
                {
                    return -1;
                }

                if (GeneralOperations.isTreeRootItem(itemx) == false &&
                    GeneralOperations.isTreeRootItem(itemy) == true)
                {
                    return 1;
                }

                if (GeneralOperations.isTreeRootItem(itemx) == false &&
                    GeneralOperations.isTreeRootItem(itemy) == false)
                {
                    return Pelvira.Util.CompareStrDigit(itemx.Text, itemy.Text);
                }

                if (GeneralOperations.isTreeRootItem(itemx) == true &&
                    GeneralOperations.isTreeRootItem(itemy) == true)
                {
                    return Pelvira.Util.CompareStrDigit(itemx.Text, itemy.Text);
                }

                return 0;
            }

            // This applies only when both items have a group and the headers differ by value. If
            // CompareStrDigit rates the headers equal (returns 0), the comparison falls through to
            // Name.
            if (itemx.Group != null &&
                itemy.Group != null &&
                itemx.Group.Header != itemy.Group.Header)
            {
                var ret = Pelvira.Util.CompareStrDigit(itemx.Group.Header, itemy.Group.Header);
                if (ret != 0)
                {
                    return ret;
                }
            }

            return Pelvira.Util.CompareStrDigit(itemx.Name, itemy.Name);
        }
    }
    internal class SubItem
    {
        public string name;
        public object xElement;

        /// <summary>
        /// Equality and the hash use only name and ignore xElement. A null name makes GetHashCode
        /// throw, so a SubItem needs a name before it goes into a HashSet.
        /// </summary>
        public override bool Equals(object obj)
        {
            var value = obj as SubItem;
            return value != null && value.name == this.name;
        }
        public override int GetHashCode()
        {
            return this.name.GetHashCode();
        }
    }


    internal static class NativeMethods
    {
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "GetCaretBlinkTime")]
        internal static extern int GetCaretBlinkTime();

        //DwmExtendFrameIntoClientArea
        [DllImport("dwmapi.dll", PreserveSig = true, EntryPoint = "DwmExtendFrameIntoClientArea")]
        private static extern Int32 _DwmExtendFrameIntoClientArea(IntPtr hWnd, Int32[] pMarInset);
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DwmExtendFrameIntoClientAreaCaller(IntPtr hWnd, ref Int32[] pMarInset)
        {
            _DwmExtendFrameIntoClientArea(hWnd, pMarInset);
            return;
        }
        /// <summary>
        /// Any exception, including a missing dwmapi, is swallowed. The HRESULT that PreserveSig
        /// returns is discarded, so the caller gets no sign of failure.
        /// </summary>
        public static void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Int32[] pMarInset)
        {
            try
            {
                DwmExtendFrameIntoClientAreaCaller(hWnd, ref pMarInset);
            }
            catch { }
        }

        //DwmIsCompositionEnabled
        [DllImport("dwmapi.dll", PreserveSig = false, EntryPoint = "DwmIsCompositionEnabled")]
        private static extern bool _DwmIsCompositionEnabled();
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool DwmIsCompositionEnabledCaller()
        {
            return _DwmIsCompositionEnabled();
        }
        /// <summary>
        /// With PreserveSig = false, a failing HRESULT becomes an exception. That exception, a
        /// missing DLL or a missing entry point therefore all result in false.
        /// </summary>
        public static bool DwmIsCompositionEnabled()
        {
            try
            {
                return DwmIsCompositionEnabledCaller();
            }
            catch
            {
                return false;
            }
        }

        //GetSystemMetrics
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        //EnableWindow
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        private static extern bool _EnableWindow(IntPtr hwnd, bool bEnable);
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool EnableWindowCaller(IntPtr hwnd, bool bEnable)
        {
            return _EnableWindow(hwnd, bEnable);
        }
        /// <summary>
        /// As the DWM calls above: where user32 is missing (a host without Windows), the window
        /// is left as it is (false).
        /// </summary>
        public static bool EnableWindow(IntPtr hwnd, bool bEnable)
        {
            try
            {
                return EnableWindowCaller(hwnd, bEnable);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        //SetFocus
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr _SetFocus(IntPtr hWnd);
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IntPtr SetFocusCaller(IntPtr hWnd)
        {
            return _SetFocus(hWnd);
        }
        /// <summary>Where user32 is missing, the focus moves through WinForms (IntPtr.Zero: no previous window known).</summary>
        public static IntPtr SetFocus(IntPtr hWnd)
        {
            try
            {
                return SetFocusCaller(hWnd);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            // The fallback works only for handles that belong to a WinForms control in this
            // process. For any other handle, the focus stays where it is.
            Control control = Control.FromHandle(hWnd);
            if (control != null)
                control.Focus();
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "SetCapture")]
        internal static extern IntPtr SetCapture(IntPtr hWnd);
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "ReleaseCapture")]
        internal static extern IntPtr ReleaseCapture();
    }
}
