/*
 * A tree view that toggles an item's show/hide state when the left button goes down on a checkbox
 * inside an item, and swallows that click. It relays collection changes of the view model's
 * SelectedItems as its own SelectedItemsChanged event, moving its subscription whenever
 * DataContext changes. It also finds the selected item's container through the containers
 * generated so far, and finds the template's scroll viewer.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Extensions;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Architecture.ViewModels;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.Controls
{
    internal class ArchTreeView : McTreeView
    {
        public ArchTreeView()
        {
            this.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            //обработка показа/скрытия предметов в дереве
            if (e.ChangedButton == MouseButton.Left)
            {
                // Walks up the visual tree from the element actually hit to the enclosing
                // McTreeViewItem. The result is null when the click lands outside any item.
                var targetItem = GetClickedItemViewModel(e);
                if (targetItem != null && IsClickInCheckbox(e))
                {                    
                    // The DataContext cast yields null when the context is not a
                    // SolutionTreeViewModel. The command receives the item container, not its data
                    // item.
                    new ShowHideCommand(this.DataContext as SolutionTreeViewModel).Execute(targetItem);
                    // Marking the event handled and returning skips the base handler, so the
                    // checkbox click does not also change the selection.
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewMouseDown(e);
        }

        private McTreeViewItem GetClickedItemViewModel(MouseButtonEventArgs e)
        {
            return ((DependencyObject)e.OriginalSource).FindVisualParent<McTreeViewItem>();
        }

        private bool IsClickInCheckbox(MouseButtonEventArgs e)
        {
            // The element hit may be the checkbox itself or a part of its template, so the code
            // walks up the visual tree when the direct cast fails.
            var targetCheckBox = e.OriginalSource as CheckBox; 
            if (targetCheckBox == null)
            {
                targetCheckBox = ((DependencyObject)e.OriginalSource).FindVisualParent<CheckBox>(); 
            }

            return targetCheckBox != null; 
        }

        /// <summary>
        /// The container of the selected item, looked for through the containers made so far
        /// (those of expanded items); null when there is none.
        /// </summary>
        public TreeViewItem GetSelectedTreeViewItem()
        {
            return FindContainer(this, SelectedItem);
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent == null || item == null)
            {
                return null;
            }
            // ContainerFromItem only finds direct children of this parent, so nested items need
            // the recursion below.
            var container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (container != null)
            {
                return container;
            }
            foreach (var child in parent.Items)
            {
                // A collapsed child has no generated container, so the call recurses with null and
                // gets null back. For example, an item selected under a collapsed branch two
                // levels down yields null.
                var found = FindContainer(parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem, item);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The scroll viewer of the tree's template; null before the template is applied.</summary>
        public ScrollViewer GetScrollHost()
        {
            return this.FindVisualChild<ScrollViewer>();
        }

        public event NotifyCollectionChangedEventHandler SelectedItemsChanged; 


        protected virtual void OnSelectedItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = SelectedItemsChanged; 
            if (handler != null)
            {
                handler(this, e); 
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // unsubscribe from selected items changed
            ITreeViewModel oldStr = e.OldValue as ITreeViewModel;  
            // Detaching from the old model stops its selection changes from reaching this view
            // after the switch.
            if (oldStr != null)
            {
                if (oldStr.SelectedItems != null)
                {
                    oldStr.SelectedItems.CollectionChanged -= SelectedItems_CollectionChanged;
                }
            }  

            // subscribe to new selected items changed
            ITreeViewModel newValue = e.NewValue as ITreeViewModel;  
            if (newValue != null)
            {
                if (newValue.SelectedItems != null)
                {
                    newValue.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
                }
            }

            // flush it
            OnSelectedItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); 
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The original arguments are passed on unchanged, but the sender becomes this tree
            // view rather than the collection.
            OnSelectedItemsChanged(e); 
        }
    }
}
