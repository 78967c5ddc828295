using System.Windows;
using System.Windows.Controls;
using Pelvira.Wpf.Extensions;

namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// A tree view whose items are McTreeViewItem; an item can be edited in place by a
    /// McTreeViewItemEditor.
    /// </summary>
    public class McTreeView : TreeView
    {
        public static readonly DependencyProperty ItemEditorProperty = DependencyProperty.Register("ItemEditor",
            typeof(McTreeViewItemEditor), typeof(McTreeView), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The editor that McTreeViewItem.BeginEdit opens over an item.
        /// </summary>
        public McTreeViewItemEditor ItemEditor
        {
            get { return (McTreeViewItemEditor)GetValue(ItemEditorProperty); }
            set { SetValue(ItemEditorProperty, value); }
        }

        public McTreeViewItemEditor ActiveItemEditor
        {
            get { return McTreeViewItemEditor.GetActiveItemEditor(this); }
        }

        /// <summary>
        /// The element that shows the items: the scroll viewer's content presenter, or the tree
        /// itself before its template is applied.
        /// </summary>
        public FrameworkElement GetViewportElement()
        {
            ScrollViewer scrollViewer = this.FindVisualChild<ScrollViewer>();
            if (scrollViewer == null)
                return this;
            return (FrameworkElement)scrollViewer.FindVisualChild<ScrollContentPresenter>() ?? scrollViewer;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new McTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is McTreeViewItem;
        }
    }

    public class McTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable",
            typeof(bool), typeof(McTreeViewItem), new FrameworkPropertyMetadata(false));

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsEditing
        {
            get { return McTreeViewItemEditor.GetIsEditing(this); }
        }

        /// <summary>
        /// The presenter of the header in the item's template ("PART_Header"), null before the
        /// template is applied.
        /// </summary>
        public ContentPresenter GetHeaderElement()
        {
            ApplyTemplate();
            return Template?.FindName("PART_Header", this) as ContentPresenter;
        }

        public McTreeView GetTreeView()
        {
            return this.FindVisualParent<McTreeView>();
        }

        /// <summary>
        /// The data item that this container shows.
        /// </summary>
        public object GetItem()
        {
            ItemsControl owner = ItemsControl.ItemsControlFromItemContainer(this);
            return owner != null ? owner.ItemContainerGenerator.ItemFromContainer(this) : DataContext;
        }

        /// <summary>
        /// Opens the tree's item editor over this item.
        /// </summary>
        public bool BeginEdit()
        {
            McTreeView treeView = GetTreeView();
            return treeView != null && treeView.ItemEditor != null && treeView.ItemEditor.BeginEdit(this);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new McTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is McTreeViewItem;
        }
    }
}
