/*
 * Extends the tree-list view so that Up and Down move keyboard focus between rows while keeping
 * focus in the same column, and so that Shift+Tab steps focus backwards. On a key press it finds
 * the row that holds the focused element and which cell of that row's GridViewRowPresenter has
 * focus. UpDown_Navigation then picks the neighbouring TreeViewItem in visual order: into expanded
 * children, out of the parent after a last child, or down to the deepest last descendant of an
 * expanded previous sibling. It then focuses that column's ComboBox or McTextBox in the new row.
 * Keys pressed inside a ComboBox are left to the ComboBox, and a visual tree that doesn't match
 * the expected layout gives debug warnings rather than exceptions.
 */
using System.Windows.Controls;
using Pelvira.Wpf.Controls;
using McKM.ProjectManager.ViewModels;
using System.Windows;
using System.Windows.Media;
using Pelvira.Wpf.Extensions;
using System.Windows.Input;

namespace McKM.UI.Controls
{
    public class KmProjectTree : McTreeListView
    {
        /// <summary>
        /// Up/Down moves the focus here, but the event is marked handled only when the new row's
        /// DataContext is a KmViewsFolderViewModel; otherwise the default TreeView handling still
        /// runs afterwards. Shift+Tab moves focus to the previous element and marks the event
        /// handled before passing it to the base.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // Arrow keys inside a ComboBox, or inside any element nested in one, must change
                // its selection, so the tree's own navigation is skipped and only the base handles
                // the key.
                ComboBox combo = e.OriginalSource as ComboBox;
                if (combo == null)
                {
                    DependencyObject visObj = e.OriginalSource as DependencyObject;
                    if (visObj != null)
                        combo = visObj.FindVisualParent<ComboBox>();
                }
                if (combo != null)
                {
                    base.OnPreviewKeyDown(e);
                    return;
                }
                // The source can be the row itself or any element inside its cell templates, so
                // walk up to the owning TreeViewItem; it stays null when the source is outside any
                // row.
                TreeViewItem currentItem = e.OriginalSource as TreeViewItem;
                if (currentItem == null)
                {
                    DependencyObject visObj = e.OriginalSource as DependencyObject;
                    if (visObj != null)
                        currentItem = visObj.FindVisualParent<TreeViewItem>();
                }
                // The column is read before moving, because focusing the new row takes keyboard
                // focus away from the current cell; -1 means no cell had focus, and then no column
                // is focused in the target row.
                int iCurrentColumnIndex = Get_KeyboardFocused_ColumnIndex(currentItem);

                TreeViewItem newFocus = UpDown_Navigation(currentItem, iCurrentColumnIndex, e.Key == Key.Up);
                if (newFocus != null)
                    if (newFocus.DataContext is KmViewsFolderViewModel)
                    {
                        e.Handled = true; // we wont to disable switching to next level, because we handle this key-down event by ourselves (it should work in UP!!! direction as intended)
                        // "Handled" makes almost the same action as "MoveFocus", which inside calls "Focus"...
                    }
            }
            if(e.Key == Key.Tab)
            {
                // Shift+Tab becomes an explicit move to the previous focusable element from the
                // source, and the event is marked handled even when the source is not a
                // FrameworkElement.
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    FrameworkElement fe = e.OriginalSource as FrameworkElement;
                    if (fe != null)
                    {
                        fe.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        
                    }
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Returns the zero-based index of the row's cell that holds keyboard focus, or -1. A
        /// warning is logged only when the row has focus but lacks the expected
        /// GridViewRowPresenter or its children.
        /// </summary>
        public int Get_KeyboardFocused_ColumnIndex(TreeViewItem currentItem)
        {
            bool bVisualTreeProblem = false;
            int iColumnIndex = _Get_KeyboardFocused_ColumnIndex(currentItem, ref bVisualTreeProblem);

            if (bVisualTreeProblem)
                KmUtil.DbgWarnMsg("Warning! Cant find editing McTextBox in TreeViewItem. Probably \"visual tree\" of TreeViewItem has been changed.");
            return iColumnIndex;
        }
        /// <summary>
        /// Cells are the direct visual children of the row's GridViewRowPresenter, one
        /// ContentPresenter per column, so the index of the child with IsKeyboardFocusWithin is the
        /// column index. For example, with focus in the third cell, children 0 and 1 report false
        /// and 2 is returned. The flag is left untouched on the early -1 returns for a null or
        /// unfocused row, so the caller's initial false stands.
        /// </summary>
        private int _Get_KeyboardFocused_ColumnIndex(TreeViewItem currentItem, ref bool bVisualTreeProblem)
        {
            if (currentItem == null)
                return -1;

            if (currentItem.IsKeyboardFocusWithin == false)
                return -1;

            bVisualTreeProblem = false;
            GridViewRowPresenter presenter = currentItem.FindVisualChild<GridViewRowPresenter>();
            if (presenter == null)
            {
                bVisualTreeProblem = true;
                return -1;
            }
            // An empty presenter means no cells were generated or the row template has a different
            // layout.
            int iColumnVisualChildren = VisualTreeHelper.GetChildrenCount(presenter);
            if (iColumnVisualChildren < 1)
            {
                bVisualTreeProblem = true;
                return -1;
            }

            for (int i = 0; i < iColumnVisualChildren; ++i)
            {
                ContentPresenter cpres = VisualTreeHelper.GetChild(presenter, i) as ContentPresenter;
                if (cpres != null)
                    if (cpres.IsKeyboardFocusWithin)
                        return i;
            }
            return -1;
        }
        /// <summary>
        /// Focuses the editor in the given column of a row, preferring a hit-test-visible ComboBox
        /// over a hit-test-visible McTextBox. The ref flag ends true when the presenter is missing
        /// or empty, the column index is past the row's cells, the cell has no usable editor, or
        /// Focus returns false. It is left unchanged for a null row or a negative column, so moving
        /// to a row with no remembered column gives no warning.
        /// </summary>
        private void Set_KeyboardFocus_ToColumn(TreeViewItem item, int iColumnIndex, ref bool bDebugMonitor_Notification)
        {
            if (item == null)
                return;

            if (iColumnIndex < 0)
                return;

            GridViewRowPresenter presenter = item.FindVisualChild<GridViewRowPresenter>();
            if (presenter == null)
            {
                bDebugMonitor_Notification = true;
                return; // visual tree behaviour has been changed !!!
            }

            int iColumnVisualChildren = VisualTreeHelper.GetChildrenCount(presenter);
            if (iColumnVisualChildren < 1)
            {
                bDebugMonitor_Notification = true;
                return;
            }

            bDebugMonitor_Notification = false;
            // Columns are matched by position, so a row with fewer cells cannot take the focus;
            // for example, index 3 in a row of 3 cells is reported.
            if (iColumnIndex < iColumnVisualChildren)
            {
                ContentPresenter cpres = VisualTreeHelper.GetChild(presenter, iColumnIndex) as ContentPresenter;
                if (cpres != null)
                {
                    ComboBox combo = cpres.FindVisualChild<ComboBox>();
                    // A ComboBox with IsHitTestVisible false counts as unusable for this cell, so
                    // the search falls through to a McTextBox.
                    if (combo != null && combo.IsHitTestVisible)
                    {
                        bDebugMonitor_Notification = !(combo.Focus());
                        return;
                    }
                    else
                    {
                        McTextBox mctB = cpres.FindVisualChild<McTextBox>();
                        if (mctB != null && mctB.IsHitTestVisible)
                        {
                            bDebugMonitor_Notification = !(mctB.Focus());
                            return; // "Focus" returns true on success, false otherwise
                        }
                        else
                        {
                            bDebugMonitor_Notification = true;
                            return; // visual tree behaviour has been changed !!!
                        }
                    }
                }
            }
            else
                bDebugMonitor_Notification = true;
        }

        /// <summary>
        /// Resolves the row from any element inside it, moves focus to the next or previous row,
        /// then restores the column focus there. It returns the newly focused row, or null when no
        /// row lies in that direction or the source is not inside a row.
        /// </summary>
        public TreeViewItem UpDown_Navigation(object currentObject, int iCurrentColumnIndex, bool bUp)
        {
            TreeViewItem newTVIfocus = null;

            TreeViewItem item = currentObject as TreeViewItem;
            if (item == null)
            {
                DependencyObject visObj = currentObject as DependencyObject;
                if (visObj != null)
                    item = visObj.FindVisualParent<TreeViewItem>();
            }

            // Row focus is set inside _UpDown_Navigation; the column step that follows moves
            // keyboard focus from the row into its cell editor.
            newTVIfocus = _UpDown_Navigation(item, bUp);

            bool bDebugMonitor_Notification = false;
            Set_KeyboardFocus_ToColumn(newTVIfocus, iCurrentColumnIndex, ref bDebugMonitor_Notification);
            if (bDebugMonitor_Notification)
                KmUtil.DbgWarnMsg("Warning! Cant find child in KmProjectManager's Tree, in which need to move keyboard focus. Probably \"IsHitTestVisible\" property on McTextBox; or \"visual tree\" of WPF Tree control has been changed; or cant set keyboard focus to McTextBox.");
            return newTVIfocus;
        }

        /// <summary>
        /// Finds and focuses the row that is visually next (bUp false) or previous (bUp true) in
        /// the expanded tree, using each parent's ItemContainerGenerator to map between containers
        /// and item indices. A container that isn't generated yet, for which ContainerFromIndex
        /// returns null, ends the move with null.
        /// </summary>
        private TreeViewItem _UpDown_Navigation(TreeViewItem currentItem, bool bUp)
        {
            if (currentItem == null)
                return null;

            // Moving down from an expanded row that has children goes to its first child rather
            // than to its next sibling.
            if (currentItem.Items != null && currentItem.Items.Count > 0 && currentItem.IsExpanded && (bUp == false)) // going into deep, (expanded) has more nested children
            {
                ItemContainerGenerator gen = currentItem.ItemContainerGenerator;
                if (gen != null)
                {
                    TreeViewItem nestedItem = gen.ContainerFromIndex(0) as TreeViewItem;
                    if (nestedItem != null)
                    {
                        nestedItem.Focus();
                        return nestedItem;
                    }
                }
            }
            else
            {
                // The parent is found through the visual tree; top-level rows have no TreeViewItem
                // parent, so navigation from them returns null.
                TreeViewItem parentItem = currentItem.FindVisualParent<TreeViewItem>();
                if (parentItem != null)
                {
                    if (parentItem.Items == null)
                        return null;
                    int iItemsCount = parentItem.Items.Count;
                    if (iItemsCount > 0)
                    {
                        ItemContainerGenerator gen = parentItem.ItemContainerGenerator;
                        if (gen == null)
                            return null;

                        int iCurrentItemIndex = gen.IndexFromContainer(currentItem);

                        if (iCurrentItemIndex >= 0)
                        {
                            // Up from a first child goes to the parent row itself, for example
                            // from child 0 of a folder to the folder.
                            if (iCurrentItemIndex == 0)
                            {
                                if (bUp)
                                {
                                    // focus on the parent
                                    parentItem.Focus();
                                    return parentItem;
                                }
                            }
                            // Down from a last child climbs while each ancestor is also the last
                            // child of its parent, then takes that ancestor's next sibling. For
                            // example, from the last child of B, where B is item 1 of 3 under A,
                            // the loop stops at B with index 1 and focus goes to A's item 2. If
                            // the climb reaches a top-level row, null is returned.
                            if (iCurrentItemIndex == iItemsCount - 1 && bUp == false)
                            {
                                while (iCurrentItemIndex == iItemsCount - 1) // its the last child in the parent <-- so go upwards on tree
                                {
                                    currentItem = parentItem;
                                    parentItem = currentItem.FindVisualParent<TreeViewItem>();
                                    if (parentItem == null)
                                        return null;
                                    if (parentItem.Items == null)
                                        return null;
                                    iItemsCount = parentItem.Items.Count;
                                    if (iItemsCount < 0)
                                        return null;
                                    gen = parentItem.ItemContainerGenerator;
                                    if (gen == null)
                                        return null;
                                    iCurrentItemIndex = gen.IndexFromContainer(currentItem);
                                    if (iCurrentItemIndex < 0)
                                        return null;
                                }
                                // and focus on the next container
                                int iOwnerItemIndex = iCurrentItemIndex + 1;
                                if (iOwnerItemIndex >= 0 && iOwnerItemIndex < iItemsCount)
                                {
                                    TreeViewItem finalNesting = gen.ContainerFromIndex(iOwnerItemIndex) as TreeViewItem;
                                    if (finalNesting != null)
                                    {
                                        finalNesting.Focus();
                                        return finalNesting;
                                    }
                                }
                            }
                            else // going up or down the siblings, INSIDE the parent, not moving on a tree!
                            {
                                // A plain sibling step moves the index by one, and it must stay
                                // within the parent's items.
                                int iOwnerItemIndex = iCurrentItemIndex;
                                if (bUp)
                                    iOwnerItemIndex--;
                                else
                                    iOwnerItemIndex++;

                                if (iOwnerItemIndex >= 0 && iOwnerItemIndex < iItemsCount)
                                {
                                    TreeViewItem finalNesting = gen.ContainerFromIndex(iOwnerItemIndex) as TreeViewItem;

                                    // Moving up onto an expanded sibling lands on its deepest last
                                    // visible descendant: if that sibling's last child is expanded
                                    // too, the loop goes on down to that child's last child.
                                    if (bUp)
                                    {
                                        while (finalNesting != null && finalNesting.IsExpanded && (finalNesting.Items != null) && (finalNesting.Items.Count > 0))
                                        {
                                            ItemContainerGenerator finalGen = finalNesting.ItemContainerGenerator;
                                            if (finalGen == null)
                                                break;
                                            int iLastChildIndex = finalNesting.Items.Count;
                                            if (iLastChildIndex == 0)
                                                break;
                                            finalNesting = finalGen.ContainerFromIndex(iLastChildIndex - 1) as TreeViewItem;
                                        }
                                    }
                                    if (finalNesting != null)
                                    {
                                        finalNesting.Focus();
                                        return finalNesting;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no target row exists or a container could not be obtained.
            return null;
        }
    }
}
