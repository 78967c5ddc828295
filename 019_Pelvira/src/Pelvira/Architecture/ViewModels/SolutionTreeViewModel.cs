/*
 * The root view model of a solution tree. It listens to the solution's collection changes and,
 * while a builder is set, reconciles its root items against the builder's output. The first call
 * to LazyLoad, and every call to Refresh, run the same reconciliation. Among several selected
 * nodes it tracks one SelectedItem. Dispose removes the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Pelvira.Architecture.Models;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class SolutionTreeViewModel : TreeViewModelBase, IDisposable
    {
        /// <summary>
        /// A shared instance with an empty node and no builder, so it never builds items; ToString
        /// recognises it.
        /// </summary>
        public static readonly SolutionTreeViewModel EmptySolution = new SolutionTreeViewModel(new ObservableSolutionNode(), null);

        private readonly IObservableSolutionNode _observableSolution;
        private TreeNodeViewModel _selectedItem;

        public SolutionTreeViewModel(IObservableSolutionNode observableSolution,
                                     IProjectTreeViewModelBuilder treeBuilder)
        {
            _observableSolution = observableSolution;
            MultiSelectionEnabled = true;
            TreeBuilder = treeBuilder;
            // A null solution skips the subscription, and Dispose checks for null the same way.
            if (observableSolution != null)
                observableSolution.CollectionChanged += SolutionCollectionChanged;
        }

        public IObservableSolutionNode Solution
        {
            get { return _observableSolution; }
        }

        public IProjectTreeViewModelBuilder TreeBuilder { get; set; }

        public TreeNodeViewModel SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                // Notifies only when a different node is assigned.
                if (!ReferenceEquals(_selectedItem, value))
                {
                    _selectedItem = value;
                    NotifyPropertyChanged(() => SelectedItem);
                }
            }
        }

        public Guid ModelObjectId
        {
            get
            {
                if (_observableSolution == null) 
                    return Guid.Empty;

                return _observableSolution.Id;
            }
        }

        /// <summary>
        /// A newly selected node becomes SelectedItem. Deselecting the current one falls back to
        /// the first remaining entry in SelectedItems, or null. Deselecting any other node leaves
        /// SelectedItem unchanged.
        /// </summary>
        public void OnSelectionChanged(TreeNodeViewModel changedItem)
        {
            if(changedItem.IsSelected)
                SelectedItem = changedItem;
            else
            {
                if (ReferenceEquals(changedItem, _selectedItem))
                    SelectedItem = SelectedItems.OfType<TreeNodeViewModel>().FirstOrDefault();
            }
        }

        private void SolutionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event arguments are ignored and the whole root list is rebuilt. This happens
            // even before LazyLoad has run, but only while a builder is set.
            var builder = TreeBuilder;
            if (builder != null)
                CreateRootViewModels(_observableSolution);
        }
        
        public void Dispose()
        {
            var solution = Solution;
            if (solution != null)
                solution.CollectionChanged -= SolutionCollectionChanged;
        }

        private void CreateRootViewModels(IObservableSolutionNode solution)
        {
            var builder = TreeBuilder;
            if (builder != null)
            {
                // The builder output is materialised once so the Contains checks and the add loop
                // see the same objects. Example: Items [A, B] with builder output [B, C] removes
                // and disposes A, keeps the existing B and appends C, giving [B, C].
                var allCreateItems = builder.BuildProjectTreeViewModel(solution, this).ToArray();
                // Removals are collected first because Items cannot change while it is being
                // enumerated.
                var toRemove = new List<IItemViewModel>();
                var existing = new List<IItemViewModel>();
                foreach (var item in Items)
                {
                    if (!allCreateItems.Contains(item))
                    {
                        toRemove.Add(item);
                    }
                    else
                        existing.Add(item);
                }
                foreach (var viewModel in toRemove)
                {
                    Items.Remove(viewModel);
                    if (viewModel is IDisposable disposable)
                        disposable.Dispose();
                }

                // New items go to the end, so kept items hold their positions rather than taking
                // the builder's order.
                foreach (var item in allCreateItems)
                {
                    if (existing.Contains(item)) continue;
                    Items.Add(item);
                }
            }
        }

        private bool _isLoaded;

        /// <summary>
        /// Builds the root items the first time the tree is asked for (from then on they follow the
        /// solution's changes); returns the tree itself.
        /// </summary>
        public SolutionTreeViewModel LazyLoad()
        {
            if (!_isLoaded)
            {
                // The flag is set even when Solution is null, so later calls never retry; use
                // Refresh to rebuild again.
                _isLoaded = true;
                if (Solution != null)
                    CreateRootViewModels(Solution);
            }
            return this;
        }

        public void Refresh()
        {
            if (Solution != null)
                CreateRootViewModels(Solution);
        }

        public override string ToString()
        {
            return this == EmptySolution ? "Empty solution node" : base.ToString();
        }
    }
}
