/*
 * Code-behind for a solution panel that pairs a project tree with a property grid bound to an
 * AppPanelViewModel. The tree selection decides whether the grid is shown and which node the view
 * model edits. Other handlers manage focus, toggle check boxes with Space, and scroll only item
 * headers into view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Interaction logic for SolutionControl.xaml
    /// </summary>
    public partial class SolutionControl : UserControl
    {
        public SolutionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focuses the selected item's container and marks the click handled so it stops routing.
        /// </summary>
        private void TreeView_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var item = ProjectTree.GetSelectedTreeViewItem();
            item?.Focus();
            e.Handled = true;
        }

        private void TreeView_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles only a selected node that has a check box; other keys pass through
            // unhandled.
            if (ProjectTree.SelectedItem is TreeNodeViewModel node && node.HasCheckBox)
                if (e.Key == Key.Space)
                {
                    node.IsChecked = !node.IsChecked;
                    e.Handled = true;
                }
        }

        private void PropertyGrid_OnSelectedPropertyItemChanged(object sender, RoutedPropertyChangedEventArgs<Wpf.Controls.PropertyGrid.PropertyItemBase> e)
        {
            Wpf.Controls.PropertyGrid.PropertyItemBase newValues = e.NewValue;
            // Focuses the new property's editor and selects all of a text box's contents so typing
            // replaces the value; a null item or editor skips both steps.
            newValues?.Editor?.Focus();
            if (newValues?.Editor is TextBox box) box.SelectAll();
        }

        private void ProjectTree_SelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var doc = DataContext as AppPanelViewModel;
            var solution = doc?.CurrentSolution;
            if(solution == null) return;

            // Exactly one selection shows the grid and sets SelectedItem, which is null if the
            // node is not a TreeNodeViewModel; zero or several selections hide the grid, keeping
            // its layout space, and clear SelectedItem.
            if (solution.SelectedItems.Count == 1)
            {
                PropertyGrid.Visibility = System.Windows.Visibility.Visible;
                doc.SelectedItem = solution.SelectedItems.Single() as TreeNodeViewModel;
            }
            else
            {
                PropertyGrid.Visibility = System.Windows.Visibility.Hidden;
                doc.SelectedItem = null;
            }

            doc.RefreshSelectedItemsCommands();
        }

        /// <summary>
        /// Scrolls just the header row into view instead of the whole item with its children; any
        /// missing element returns early and leaves the event unhandled for default handling.
        /// </summary>
        private void TreeViewItem_RequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            var treeView = ProjectTree;
            if (treeView == null) return;
            var treeViewItem = (McTreeViewItem) sender;
            if (treeViewItem == null) return;
            var headerElement = treeViewItem.GetHeaderElement();
            if (headerElement == null) return;
            var scrollHost = treeView.GetScrollHost();
            if (scrollHost == null) return;
            var viewportElement = treeView.GetViewportElement();
            if (viewportElement == null) return;
            var itemPosition = headerElement.TransformToAncestor(viewportElement).Transform(new System.Windows.Point(0, 0));
            var top = itemPosition.Y;
            var bottom = top + headerElement.ActualHeight;
            if (top < 0)
            {
                var move = scrollHost.ContentVerticalOffset + top;
                scrollHost.ScrollToVerticalOffset(move);
            }
            else if (bottom > scrollHost.ViewportHeight)
            {
                // With offset 100, viewport 300 and bottom 320, this scrolls to 120 so the header
                // bottom meets the viewport bottom; in the branch above, a top of -15 gives 85.
                var move = scrollHost.ContentVerticalOffset + bottom - scrollHost.ViewportHeight;
                scrollHost.ScrollToVerticalOffset(move);
            }

            e.Handled = true;
        }
    }
}
