/*
 * Checks the base tree and property-list view models. A tree keeps one selected item, and each
 * item's Parent follows the collection it is in. A property source raises PropertyItemValueChanged
 * only for real changes to the items it currently lists.
 */
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels;
using Xunit;

namespace Wpf.Tests
{
    /// <summary>
    /// The view models that the joint editor's structure tree and property list rest on: its
    /// commands find the selected component and walk up its parents to the joint; an edit in the
    /// property list reaches the joint service through PropertyItemValueChanged.
    /// </summary>
    public class TreeAndPropertyItemsTests
    {
        /// <summary>
        /// Tree and Node add nothing, so the tests exercise only the base classes.
        /// </summary>
        private class Tree : TreeViewModelBase
        {
        }

        private class Node : TreeItemViewModelBase
        {
        }

        [Fact]
        public void ATreeKeepsOneSelectedItemAndItsItemsKnowTheirParent()
        {
            var tree = new Tree();
            var joint = new Node();
            var component = new Node();
            var other = new Node();
            tree.Items.Add(joint);
            joint.Items.Add(component);
            joint.Items.Add(other);

            Assert.Same(joint, component.Parent);
            // An item at the top of the tree has no Parent.
            Assert.Null(joint.Parent);

            component.IsSelected = true;
            // Selecting another item clears the first selection.
            other.IsSelected = true;
            Assert.False(component.IsSelected);
            Assert.Equal(new IItemViewModel[] { other }, tree.SelectedItems);

            // Removing an item clears its Parent and takes it out of the selection.
            joint.Items.Remove(other);
            Assert.Null(other.Parent);
            Assert.Empty(tree.SelectedItems);

            tree.ExpandAll();
            Assert.True(joint.IsExpanded);
        }

        [Fact]
        public void OnlyAnEditOfAListedItemTellsItsValueChanged()
        {
            var source = new PropertyItemsSourceViewModel(null);
            var changed = new List<IPropertyItemViewModel>();
            source.PropertyItemValueChanged += (s, e) => changed.Add(e.Item);

            var width = new PropertyItemViewModel { Name = "Width", Value = 10.0 };
            source.Source = new[] { width };
            Assert.Empty(changed);

            width.Value = 12.0;
            // Setting the same value again raises nothing, so only one change is recorded.
            width.Value = 12.0;
            Assert.Equal(new IPropertyItemViewModel[] { width }, changed);

            width.IsSelected = true;
            Assert.Equal(new IItemViewModel[] { width }, source.SelectedItems);
            source.Source = new[] { new PropertyItemViewModel { Name = "Width", Value = 12.0 } };
            // After Source is replaced, the old item no longer reports edits or stays selected.
            width.Value = 14.0;
            Assert.Single(changed);
            Assert.Empty(source.SelectedItems);
        }
    }
}
