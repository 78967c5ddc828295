/*
 * Orders list view items: different names sort by group header, then by name; equal names put
 * isTreeRootItem items first and otherwise compare the text, all through Util.CompareStrDigit.
 */
using System.Collections;
using System.Windows.Forms;

namespace Pelvira.WinForms.Controls
{
    class ListViewItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            ListViewItem item1 = (ListViewItem)x;
            ListViewItem item2 = (ListViewItem)y;

            // For example, two items with the same name where only the first is a tree root give
            // -1, while two roots or two non-roots are compared by their Text.
            if (item1.Name == item2.Name)
            {
                if (GeneralOperations.isTreeRootItem(item1) && !GeneralOperations.isTreeRootItem(item2))
                    return -1;
                if (!GeneralOperations.isTreeRootItem(item1) && GeneralOperations.isTreeRootItem(item2))
                    return 1;
                if (!GeneralOperations.isTreeRootItem(item1) && !GeneralOperations.isTreeRootItem(item2))
                    return Util.CompareStrDigit(item1.Text, item2.Text);
                else if (GeneralOperations.isTreeRootItem(item1) && GeneralOperations.isTreeRootItem(item2))
                    return Util.CompareStrDigit(item1.Text, item2.Text);

                else return 0;
            }

            // Headers count only when both items have a group, and equal or tying headers fall
            // through to the name.
            if (item1.Group != null && item2.Group != null)
                if (item1.Group.Header != item2.Group.Header)
                {
                    int i = Util.CompareStrDigit(item1.Group.Header, item2.Group.Header);
                    if (i != 0)
                        return i;
                }

            return Util.CompareStrDigit(item1.Name, item2.Name);
        }

    }
}
