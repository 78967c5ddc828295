/*
 * Keeps a running count of visible IFC nodes under a group tree item and shows it in the header as
 * "(n)", collapsing the group when the count reaches zero. OnItemsChanged adjusts the count for
 * added or removed direct children. ChangeChildTreeViewItemVisibility adjusts it in each group
 * ancestor of a shown or hidden child. Both paths go through ChangeVisibleItemsCount.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace DalmeDex.IfcWpf
{
    public class TreeViewItemExtendedGroup : TreeViewItem
    {
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            int delta = 0;
            // Removals report their items in OldItems and additions in NewItems. When the chosen
            // list is null, as for a Reset, the loop runs over an empty array.
            var changedItems = e.Action == NotifyCollectionChangedAction.Remove
                ? e.OldItems : e.NewItems;
            foreach (TreeViewItem newItem in changedItems ?? new object[0])
            {
                // A visible nested group adds its whole count and a non-erased IfcNodeRep leaf
                // adds 1. For example, adding a visible group holding 4 nodes plus one leaf gives
                // a delta of 5.
                if (newItem is TreeViewItemExtendedGroup &&
                    newItem.Visibility == Visibility.Visible)
                {
                    delta += ((TreeViewItemExtendedGroup)newItem).m_visibleIfcNodesCount;
                }
                else if (newItem.DataContext is IfcNodeRep)
                {
                    var ifcNodeRepresentation = (IfcNodeRep)newItem.DataContext;
                    if (!ifcNodeRepresentation.Erased)
                    {
                        ++delta;
                    }
                }
            }

            // Only Add and Remove change the count; Replace, Move and Reset leave it as it is.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        ChangeVisibleItemsCount(delta);
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        ChangeVisibleItemsCount(-delta);
                        break;
                    }
            }
        }

        int m_visibleIfcNodesCount = 0;
        void ChangeVisibleItemsCount(int delta)
        {
            m_visibleIfcNodesCount += delta;
            // At zero the group collapses and the header text is left as it was. Any other value
            // rewrites the text, which also makes the group visible again.
            if (m_visibleIfcNodesCount == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            UpdateVisibleItemsCountText();
        }

        public void ChangeChildTreeViewItemVisibility(
            TreeViewItem childTreeViewItem, Visibility visibility)
        {
            if (Initializer.IsPanelInstanceNullOrModal())
            {
                return;
            }

            var ifcWpfWindow = Initializer.IfcPanelInstance;
            // Each ancestor that is a group gets +1 if the child ends up visible and -1 otherwise.
            var treeViewItems = ifcWpfWindow.GetAllTviParents(childTreeViewItem);
            foreach (var treeViewItem in treeViewItems)
            {
                if (treeViewItem is TreeViewItemExtendedGroup)
                {
                    childTreeViewItem.Visibility = visibility;
                    var tviExtendedGroup = (TreeViewItemExtendedGroup)treeViewItem;
                    if (childTreeViewItem.Visibility == Visibility.Visible)
                    {
                        tviExtendedGroup.ChangeVisibleItemsCount(1);
                    }
                    else
                    {
                        tviExtendedGroup.ChangeVisibleItemsCount(-1);
                    }
                }
            }
        }

        public void UpdateVisibleItemsCountText()
        {
            // Header must be a StackPanel whose Tag holds the index of a TextBlock child. For
            // example, Tag 1 with a TextBlock as the second child and a count of 3 sets that text
            // to "(3)". Any other header layout leaves both text and visibility untouched.
            if (Header != null && Header is StackPanel)
            {
                var stackPanel = (StackPanel)Header;
                if (stackPanel.Tag is int)
                {
                    int tochecount = (int)stackPanel.Tag;
                    if (stackPanel.Children.Count > tochecount)
                    {
                        if (stackPanel.Children[tochecount] is TextBlock)
                        {
                            var txtBlock = (TextBlock)stackPanel.Children[(int)stackPanel.Tag];
                            if (txtBlock != null)
                            {
                                txtBlock.Text = string.Format("({0})", m_visibleIfcNodesCount);
                                Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }
        }
    }

    public static class TreeViewItemExtensionMethods
    {
        public static int GetVisibleItemsCount(this TreeViewItem treeViewItem)
        {
            int count = 0;

            // The foreach casts every item to TreeViewItem, so Items must hold only TreeViewItems.
            // The stored group count is not used here.
            foreach (TreeViewItem item in treeViewItem.Items)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
