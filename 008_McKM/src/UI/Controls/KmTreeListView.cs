/*
 * Extends a tree list view with optional custom Up/Down and Shift+Tab handling that keeps the
 * keyboard in the same column while moving between rows. On Up or Down, the index of the focused
 * cell inside the row's GridViewRowPresenter is read. Then _UpDown_Navigation finds the previous
 * or next visible row in depth-first order, walking into expanded children and climbing out of
 * finished folders, and focuses it. _Set_KeyboardFocus_ToColumn then focuses the editor in that
 * column. The private helpers report visual-tree mismatches through a ref flag, and the public
 * wrappers turn that flag into a debug warning.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelvira.Wpf;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.Controls;
using System;
using McKM.ProjectManager.ViewModels;
using System.Windows.Media;

namespace McKM.UI.Controls
{
	public class KmTreeListView : McTreeListView
	{
        /// <summary>
        /// Defaults to false, in which case OnPreviewKeyDown only calls the base class.
        /// </summary>
        public static readonly DependencyProperty CustomKeyboardNavigationProperty =
            DependencyProperty.Register("CustomKeyboardNavigation", typeof(bool), typeof(KmTreeListView), new FrameworkPropertyMetadata(false));

        public bool CustomKeyboardNavigation
        {
            get { return (bool)GetValue(CustomKeyboardNavigationProperty); ; }
            set { SetValue(CustomKeyboardNavigationProperty, value); }
        }


        /// <summary>
        /// Returns -1 when there is no item, the item lacks keyboard focus, or no focused cell is
        /// found. A warning is only emitted for a missing or empty row presenter.
        /// </summary>
        public int Get_KeyboardFocused_ColumnIndex(TreeViewItem currentItem)
        {
            bool bVisualTreeProblem_Notification = false;
            int iRes = _Get_KeyboardFocused_ColumnIndex(currentItem, ref bVisualTreeProblem_Notification);
            if (bVisualTreeProblem_Notification)
            {
                KmUtil.DbgWarnMsg("Warning! Cant find editing McTextBox in TreeViewItem. Probably \"visual tree\" of TreeViewItem has been changed.");
            }
            return iRes;
        }
        /// <summary>
        /// The start item is the object itself, or its nearest TreeViewItem visual ancestor. The
        /// result is the newly focused row, or null when there is nowhere to move.
        /// </summary>
        public TreeViewItem UpDown_Navigation(object currentObject, int iCurrentColumnIndex, bool bUp)
        {
            TreeViewItem newItem = null;
            TreeViewItem currentItem = currentObject as TreeViewItem;
            if (currentItem == null)
            {
                DependencyObject currentObj = currentObject as DependencyObject;
                if (currentObj != null)
                {
                    currentItem = currentObj.FindVisualParent<TreeViewItem>();
                }
            }

            newItem = _UpDown_Navigation(currentItem, bUp);



            bool bDebugMonitor_Notification = false;
            // A column index of -1 or a null target row skips this step without a warning.
            _Set_KeyboardFocus_ToColumn(newItem, iCurrentColumnIndex, ref bDebugMonitor_Notification);
            if (bDebugMonitor_Notification)
            {
                KmUtil.DbgWarnMsg("Warning! Cant find child in KmProjectManager's Tree, in which need to move keyboard focus. Probably \"IsHitTestVisible\" property on McTextBox; or \"visual tree\" of WPF Tree control has been changed; or cant set keyboard focus to McTextBox.");
            }
            return newItem;
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (CustomKeyboardNavigation)
            {
                if ((e.Key == Key.Up) || (e.Key == Key.Down))
                {
                    // Up and Down from inside a ComboBox (the source or an ancestor) go straight
                    // to the base class so the ComboBox can change its selection.
                    ComboBox comboBox = e.OriginalSource as ComboBox;
                    if (comboBox == null)
                    {
                        DependencyObject currentObj = e.OriginalSource as DependencyObject;
                        if (currentObj != null)
                        {
                            comboBox = currentObj.FindVisualParent<ComboBox>();
                        }
                    }
                    if (comboBox != null)
                    {
                        // Up and Down Keys must be processed by ComboBox, if current element is it.
                        base.OnPreviewKeyDown(e);
                        return;
                    }

                    TreeViewItem mCTreeViewItem = e.OriginalSource as TreeViewItem;
                    if (mCTreeViewItem == null)
                    {
                        DependencyObject currentObj = e.OriginalSource as DependencyObject;
                        if (currentObj != null)
                        {
                            mCTreeViewItem = currentObj.FindVisualParent<TreeViewItem>();
                        }
                    }


                    // Navigation runs whether or not the event is then marked handled, so focus
                    // has already moved before the base class sees the key.
                    int iCurrentColumnIndex = Get_KeyboardFocused_ColumnIndex(mCTreeViewItem);
                    TreeViewItem mCTreeViewItemNew = UpDown_Navigation(mCTreeViewItem, iCurrentColumnIndex, e.Key == Key.Up);
                    // Only a move onto a row whose DataContext is a KmViewsFolderViewModel marks
                    // the key handled. For any other row, the event continues to the base handler.
                    if ((mCTreeViewItemNew != null) && (mCTreeViewItemNew.DataContext is KmViewsFolderViewModel))
                    {
                        e.Handled = true;
                    }

                }
                // Shift+Tab moves focus to the previous element from the original source and is
                // always marked handled, even when the source is not a FrameworkElement.
                if ((e.Key == Key.Tab) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)) // Shift+Tab
                {
                    FrameworkElement mcTextBox = e.OriginalSource as FrameworkElement;
                    if (mcTextBox != null)
                    {
                        mcTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    e.Handled = true;
                }

            }


            // Also reached after the Up/Down and Shift+Tab branches, so the base class receives
            // events that may already be marked handled.
            base.OnPreviewKeyDown(e);
        }
        private int _Get_KeyboardFocused_ColumnIndex(TreeViewItem currentItem, ref bool bVisualTreeProblem)
        {
            // Method to find column number of keyboard focused McTextBox inside TreeViewItem.

            if (currentItem == null)
            {
                return -1;
            }
            if (!currentItem.IsKeyboardFocusWithin)
            {
                return -1;
            }

            // The warning flag is only cleared once the item is known to be focused, so the early
            // -1 returns above never raise a warning.
            bVisualTreeProblem = false;

            GridViewRowPresenter gridViewRow = currentItem.FindVisualChild<GridViewRowPresenter>();
            if (gridViewRow == null)
            {
                bVisualTreeProblem = true;
                return -1;
            }

            // Each child of the row presenter is one column's ContentPresenter, so a child's
            // position is the column index. Example: focus inside the third presenter returns 2.
            int iCountOfChildren = VisualTreeHelper.GetChildrenCount(gridViewRow); 
            if (iCountOfChildren < 1)
            {
                bVisualTreeProblem = true;
                return -1;
            }
            // A child that is not a ContentPresenter is skipped but still takes an index.
            for (int i = 0; i < iCountOfChildren; i++)
            {
                if (VisualTreeHelper.GetChild(gridViewRow, i) is ContentPresenter cp)
                {
                    if (cp.IsKeyboardFocusWithin)
                        return i;
                }
            }
            return -1;
        }
        private void _Set_KeyboardFocus_ToColumn(TreeViewItem item, int iColumnIndex, ref bool bDebugMonitor_Notification)
        {
            if (item == null)
            {
                return;
            }
            // A negative index means the previous row had no focused column, so focus stays on the
            // row that _UpDown_Navigation already focused.
            if (iColumnIndex < 0)
            {
                return;
            }
            GridViewRowPresenter gridViewRow = item.FindVisualChild<GridViewRowPresenter>();
            if (gridViewRow == null)
            {
                bDebugMonitor_Notification = true;
                return;
            }

            int iCountOfChildren = VisualTreeHelper.GetChildrenCount(gridViewRow);
            if (iCountOfChildren < 1)
            {
                bDebugMonitor_Notification = true;
                return;
            }
            bDebugMonitor_Notification = false;
            // Example: moving from column 3 into a row with only two presenters takes the else
            // branch and raises a warning.
            if (iColumnIndex < iCountOfChildren)
            {
                if (VisualTreeHelper.GetChild(gridViewRow, iColumnIndex) is ContentPresenter contentPresenter3)
                {
                    // Editors are tried in the order ComboBox, McTextBox, TextBox. Only a
                    // hit-test-visible one is focused, and the flag reports whether Focus
                    // succeeded.
                    ComboBox comboBox = contentPresenter3.FindVisualChild<ComboBox>();
                    if (comboBox != null)
                    {
                        if (comboBox.IsHitTestVisible)
                        {
                            bDebugMonitor_Notification = comboBox.Focus() ? false : true;
                            return;
                        }
                    }


                    McTextBox mcTB = contentPresenter3.FindVisualChild<McTextBox>();
                    if (mcTB != null)
                    {
                        if (mcTB.IsHitTestVisible)
                        {
                            bDebugMonitor_Notification = mcTB.Focus() ? false : true;
                            return;
                        }
                    }

                    TextBox tb = contentPresenter3.FindVisualChild<TextBox>();
                    if (tb != null)
                    {
                        if (tb.IsHitTestVisible)
                        {
                            bDebugMonitor_Notification = tb.Focus() ? false : true;
                            return;
                        }
                    }

                    // The cell holds no focusable editor of the three kinds. If the child at the
                    // index is not a ContentPresenter, nothing is focused and no warning is
                    // raised.
                    bDebugMonitor_Notification = true;
                    return;
                }
            }
            else
            {
                bDebugMonitor_Notification = true;
            }

        }
        /// <summary>
        /// Computes the neighbouring visible row and focuses it. Only expanded items count as open.
        /// Containers that ContainerFromIndex has not generated yield null, and every exception is
        /// swallowed, so failure always ends in null.
        /// </summary>
        private TreeViewItem _UpDown_Navigation(TreeViewItem currentItem, bool bUp)
        {
            TreeViewItem newItem = null;
            try
            {
                if (currentItem == null)
                    return newItem;

                ItemContainerGenerator itemContainerGenerator = null;
                int iCurIndex;

                // Down on an expanded item with children goes to its first child. If that
                // container is missing, the method returns null instead of trying siblings.
                if ((currentItem.Items != null) && (currentItem.Items.Count > 0) && (currentItem.IsExpanded) && (!bUp))
                {// Если есть дочерние - они первые
                    itemContainerGenerator = currentItem.ItemContainerGenerator;
                    if (itemContainerGenerator != null)
                    {
                        newItem = itemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                        if (newItem != null)
                        {
                            newItem.Focus();
                            return newItem;
                        }
                    }
                    return null;
                }

                // An item with a TreeViewItem ancestor is navigated among that parent's Items.
                // Otherwise the item is top level and handled in the else branch.
                TreeViewItem parent = currentItem.FindVisualParent<TreeViewItem>();
                if (parent != null)
                {
                    if (parent.Items == null)
                        return null;

                    int iCountCollection = parent.Items.Count;
                    if (iCountCollection > 0)
                    {
                        itemContainerGenerator = parent.ItemContainerGenerator;
                        if (itemContainerGenerator == null)
                            return null;

                        iCurIndex = itemContainerGenerator.IndexFromContainer(currentItem);
                        if (iCurIndex < 0)
                            return null;

                        // Up from the first child goes to the parent row itself, which sits
                        // directly above its children.
                        if ((iCurIndex == 0) && (bUp))
                        {// Если текущий элемент первый , то фокус переходит на родителя
                            parent.Focus();
                            return parent;
                        }
                        // Down from the last child climbs ancestors until one is not the last
                        // among its siblings, then moves to that ancestor's next sibling. Example:
                        // with A containing A1 and A2, followed by B, Down on A2 climbs to A at
                        // top-level index 0 and lands on B.
                        if ((iCurIndex == iCountCollection - 1) && (!bUp))
                        {
                            // Вытаскиваемся из родительских папок независимо от их раскрытости
                            do
                            {
                                currentItem = parent;
                                parent = currentItem.FindVisualParent<TreeViewItem>();
                                if (parent == null)
                                {
                                    // At the top level, the tree's own generator and Items are
                                    // used. If the ancestor is the last top-level item, there is
                                    // no row below and null is returned.
                                    itemContainerGenerator = this.ItemContainerGenerator;
                                    if (itemContainerGenerator == null)
                                        return null;

                                    iCountCollection = this.Items.Count;
                                    iCurIndex = itemContainerGenerator.IndexFromContainer(currentItem);
                                    if ((iCurIndex < 0) || (iCurIndex == this.Items.Count - 1))
                                    {
                                        return null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    if ((parent == null) || (parent.Items == null))
                                        return null;

                                    iCountCollection = parent.Items.Count;
                                    if (iCountCollection < 0)
                                        return null;


                                    itemContainerGenerator = parent.ItemContainerGenerator;
                                    if (itemContainerGenerator == null)
                                        return null;


                                    iCurIndex = itemContainerGenerator.IndexFromContainer(currentItem);
                                    if (iCurIndex < 0)
                                        return null;
                                }
                            }
                            while (iCurIndex == iCountCollection - 1);

                            //Ниже будет эквивалент "iCurIndex + 1",
                            // но если в каком-то абстрактном случае иначе, то нам обязательно нужен некорректный индекс
                            int iNewIndex2 = iCurIndex + 1;
                            // After the loop, iCurIndex is below iCountCollection - 1, so
                            // iCurIndex + 1 is a valid sibling index in the generator chosen last.
                            if ((iNewIndex2 >= 0) && (iNewIndex2 < iCountCollection))
                            {
                                newItem = itemContainerGenerator.ContainerFromIndex(iNewIndex2) as TreeViewItem;
                                if (newItem != null)
                                {
                                    newItem.Focus();
                                    return newItem;
                                }
                            }
                            return null;
                        }


                        // The plain case is the previous or next sibling under the same parent.
                        int iIndexNewElement = iCurIndex;

                        if (bUp)
                            iIndexNewElement--;
                        else
                            iIndexNewElement++;

                        if (iIndexNewElement < 0)
                        {
                            return null;
                        }
                        if (iIndexNewElement >= iCountCollection)
                        {
                            return null;
                        }

                        newItem = itemContainerGenerator.ContainerFromIndex(iIndexNewElement) as TreeViewItem;

                        // Moving up onto an expanded sibling descends repeatedly into its last
                        // child, reaching the lowest visible row of that subtree. Example: Up from
                        // B lands on A2 when A is expanded and A2 is not.
                        if (bUp)
                        {
                            while (newItem != null)
                            {
                                if ((newItem.IsExpanded) && (newItem.Items != null) && (newItem.Items.Count > 0))
                                {
                                    itemContainerGenerator = newItem.ItemContainerGenerator;
                                    if (itemContainerGenerator == null)
                                        break;

                                    int iCount3 = newItem.Items.Count;
                                    if (iCount3 == 0)
                                        break;
                                    else
                                    {
                                        newItem = itemContainerGenerator.ContainerFromIndex(iCount3 - 1) as TreeViewItem;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        if (newItem == null)
                        {
                            return null;
                        }
                        else
                        {
                            newItem.Focus();
                            return newItem;
                        }
                    }
                }
                else
                {// Сами верхние элементы
                    // Top-level items have no wrap-around: Up from the first and Down from the
                    // last return null. Otherwise the neighbour is taken, and on Up the method
                    // descends through expanded last children as in the nested case.
                    if (this.ItemContainerGenerator == null)
                    {
                        return null;
                    }
                    try
                    {
                        int iIndexOfCurrentElement = this.ItemContainerGenerator.IndexFromContainer(currentItem);
                        if ((iIndexOfCurrentElement < 0) || (iIndexOfCurrentElement > base.Items.Count))
                            return null;


                        if (bUp && (iIndexOfCurrentElement == 0))
                        {
                            // Выходим из цикла перемещения по кругу, т.к. мы первый элемент в списке, и выше его ничего нет
                            return null;
                        }

                        if (!bUp && (iIndexOfCurrentElement == base.Items.Count - 1))
                        {
                            // Выходим из цикла перемещения по кругу, т.к. мы последний элемент в списке, и ниже его ничего нет
                            return null;
                        }


                        int iIndexOfNewElement = iIndexOfCurrentElement;
                        if (bUp)
                            iIndexOfNewElement--;
                        else
                            iIndexOfNewElement++;

                        if ((iIndexOfNewElement < 0) 
                            || (iIndexOfNewElement > base.Items.Count - 1))
                        {
                            return null;
                        }

                        newItem = this.ItemContainerGenerator.ContainerFromIndex(iIndexOfNewElement) as TreeViewItem;
                        while (bUp && (newItem != null) && (newItem.IsExpanded) && (newItem.Items != null) && (newItem.Items.Count > 0))
                        {
                            newItem = newItem.ItemContainerGenerator.ContainerFromIndex(newItem.Items.Count - 1) as TreeViewItem;
                        }
                        if (newItem != null)
                        {
                            newItem.Focus();
                            return newItem;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // Reached by every failure path, including swallowed exceptions.
            return null;
        }
    }
}
