/*
 * The root view model of the solution tree, kept in step with a project collection. For each
 * project, the builder creates root node view models, which are added to Items and recorded by
 * project Id. That record lets them be removed and disposed when the project is removed, re-added
 * or the collection is reset. It tracks SelectedItem from nodes' selection notifications, and
 * Dispose only detaches from the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Top level view model for SolutionTreeView. Use it for solutionTreeView.ItemsSource
    /// </summary>
    internal class SolutionTreeViewModel : TreeViewModelBase, IDisposable
    {
        /// <summary>
        /// A shared instance with no builder. ToString recognizes it by reference.
        /// </summary>
        public static readonly SolutionTreeViewModel EmptySolution = new SolutionTreeViewModel(new ProjectCollectionNode(), null);

        private readonly IProjectCollectionNode _projectCollection;
        private ArchTreeNodeViewModel _selectedItem;

        /// <summary>
        /// A value may be null when no builder was set, so readers substitute an empty sequence.
        /// </summary>
        private readonly Dictionary<Guid, IEnumerable<ArchTreeNodeViewModel>> _projectRootNodes =
            new Dictionary<Guid, IEnumerable<ArchTreeNodeViewModel>>();

        public SolutionTreeViewModel(IProjectCollectionNode projectCollection, IProjectTreeViewModelBuilder treeBuilder)
        {
            _projectCollection = projectCollection;

            MultiSelectionEnabled = true;
            TreeBuilder = treeBuilder;


            if (projectCollection != null)
            {
                projectCollection.CollectionChanged += archObject_CollectionChanged;
            }
            // Builds the roots for projects already in the collection.
            Refresh();
        }

        public IProjectCollectionNode ProjectCollection
        {
            get { return _projectCollection; }
        }

        public IProjectTreeViewModelBuilder TreeBuilder { get; set; }

        public ArchTreeNodeViewModel SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                if (_selectedItem != value)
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
                // Guid.Empty stands in when there is no collection, and nodes use this value as
                // the tree part of their selection key.
                if (_projectCollection == null)
                    return Guid.Empty;
                return _projectCollection.Id;
            }
        }
        
        public void OnSelectionChanged(ArchTreeNodeViewModel changedItem)
        {
            // The most recently selected node becomes SelectedItem. Deselecting it falls back to
            // the first still-selected node, or null. Deselecting any other node leaves
            // SelectedItem unchanged.
            if (changedItem.IsSelected)
            {
                SelectedItem = changedItem;
            }
            else if (changedItem == _selectedItem)
            {
                SelectedItem = base.SelectedItems.OfType<ArchTreeNodeViewModel>().FirstOrDefault();
            }
        }

        private void archObject_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var project in e.NewItems.OfType<IProjectNode>())
                {
                    // Existing roots are deleted first, so a project re-added with the same Id
                    // does not get duplicate roots.
                    DeleteRootViewModelsOfA(project);
                    CreateRootViewModelsOfA(project);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var project in e.OldItems.OfType<IProjectNode>())
                {
                    DeleteRootViewModelsOfA(project);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Replace and Move actions are ignored. Reset removes every root and rebuilds
                // none.
                ClearRootViewModels();
            }
        }

        private void ClearRootViewModels()
        {
            // Items is emptied under the selected-items lock before the recorded roots are
            // disposed.
            using (TreeItemViewModelNodeStateManager.Instance.LockSelectedItems())
            {
                Items.Clear();
            }

            foreach (var pair in _projectRootNodes)
            {
                foreach (var children in (pair.Value ?? Enumerable.Empty<ArchTreeNodeViewModel>()).OfType<IDisposable>())
                {
                    children.Dispose();
                }
            }

            _projectRootNodes.Clear();
        }

        /// <summary>
        /// Only detaches the handler; the root nodes are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (ProjectCollection != null)
            {
                ProjectCollection.CollectionChanged -= archObject_CollectionChanged;
            }
        }

        private void DeleteRootViewModelsOfA(IProjectNode project)
        {
            IEnumerable<ArchTreeNodeViewModel> viewModels;
            if (_projectRootNodes.TryGetValue(project.Id, out viewModels))
            {
                foreach (var archTreeNodeViewModel in viewModels ?? Enumerable.Empty<ArchTreeNodeViewModel>())
                {
                    // Each root is removed from Items before it is disposed.
                    Items.Remove(archTreeNodeViewModel);
                    var disposableNode = archTreeNodeViewModel as IDisposable;
                    if (disposableNode != null)
                    {
                        disposableNode.Dispose();
                    }
                }
                _projectRootNodes.Remove(project.Id);
            }
        }

        private void CreateRootViewModelsOfA(IProjectNode project)
        {
            ArchTreeNodeViewModel[] projectViewModels = null;
            var buider = TreeBuilder;
            if (buider != null)
            {
                projectViewModels =
                    buider.BuildProjectTreeViewModel(project, this).OfType<ArchTreeNodeViewModel>().ToArray();
                foreach (var projectViewModel in projectViewModels)
                {
                    Items.Add(projectViewModel);
                }
            }
            // The entry is stored even when null, so a later delete still finds the project's key.
            _projectRootNodes[project.Id] = projectViewModels;
        }


        public void Refresh()
        {
            var projectCollection = ProjectCollection;
            if (projectCollection != null)
            {
                // Roots are created only while Items is empty, so repeated calls add no duplicates
                // and leave a populated tree untouched.
                var isCreateProjectRootViewModels = Items.Count == 0;
                if (isCreateProjectRootViewModels)
                {
                    foreach (var project in projectCollection.Projects)
                    {
                        CreateRootViewModelsOfA(project);
                    }
                }
            }
        }

        public override string ToString()
        {
            if (this == EmptySolution)
                return "Empty solution node";
            return base.ToString();
        }
    }
}
