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
