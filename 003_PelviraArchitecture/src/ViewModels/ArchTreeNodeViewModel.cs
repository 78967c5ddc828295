/*
 * A tree node view model that can wrap a model node and builds its commands and icon lazily
 * through virtual hooks. It keeps a tri-state check box: a user change is pushed down to rebuilt
 * children and up through CreatingParent, which recomputes its own state from its children.
 * Children are rebuilt on demand by the owning tree's builder. Selection and expansion are also
 * written to TreeItemViewModelNodeStateManager, keyed by model object Id and GetSecondaryId, so a
 * rebuilt node with the same keys reads back the stored expansion. The owning tree is found
 * through the CreatingParent chain when the node has none of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Media;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Base view model for all project's view models
    /// </summary>
    internal class ArchTreeNodeViewModel : TreeItemViewModelBase
    {
        #region Construction

        private SolutionTreeViewModel _treeViewModel;
        private readonly IArchNode _archObject;
        /// <summary>
        /// Copied from the model node's Id at construction; it stays Guid.Empty when there is no
        /// model node.
        /// </summary>
        private readonly Guid _modelObjectId;

        private bool _hasCheckBox;
        private bool? _isChecked;

        private string _name;

        private IPlatformCommandExecutor _platformCommandExecutor;

        /// <summary>
        /// Null means the commands are not built yet. After the first read of Commands, it holds
        /// the built sequence.
        /// </summary>
        private IEnumerable<ICommandItem> _commands;

        private ImageSource _image;

        public ArchTreeNodeViewModel(SolutionTreeViewModel treeView)
        {
            _treeViewModel = treeView;
        }

        public ArchTreeNodeViewModel(IArchNode archObject, 
            SolutionTreeViewModel treeView, 
            ArchTreeNodeViewModel creatingParent)
            : this(treeView)
        {
            CreatingParent = creatingParent;
            // A null model node leaves both ArchObject and the id unset.
            if (archObject != null)
            {
                _archObject = archObject;
                _modelObjectId = archObject.Id;
            }
        }

        #endregion

        #region Context menu and commands

        /// <summary>
        /// Checks a view model has a non empty context menu
        /// </summary>
        public bool HasContextMenu
        {
            get
            {
                var menu = ContextMenu;
                // Commands never returns null, so in practice this is false only for an empty
                // menu.
                return menu != null
                       && menu.Any();
            }
        }

        /// <summary>
        /// The view model's context menu
        /// </summary>
        public IEnumerable<ICommandItem> ContextMenu
        {
            get
            {
                return Commands;
            }
        }

        /// <summary>
        /// The view model's commands. The same as ContextMenu property.
        /// </summary>
        public IEnumerable<ICommandItem> Commands
        {
            get
            {
                // Built only once. A null result is cached as an empty sequence, so
                // InitCommandsCore is not called again and later changes to what it would return
                // are not seen.
                if (_commands == null)
                {
                    _commands = InitCommandsCore();
                    if (_commands == null)
                        _commands = Enumerable.Empty<ICommandItem>();
                }
                return _commands;
            }
        }

        #endregion

        /// <summary>
        /// Name of the node
        /// </summary>
        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(() => Name);
                }
            }
        }

        private bool _isUsingFallbackName;
        public bool IsUsingFallbackName {
            get {
                return _isUsingFallbackName;
            }
            set {
                if (_isUsingFallbackName != value) {
                    _isUsingFallbackName = value;
                    NotifyPropertyChanged(() => IsUsingFallbackName);
                }
            }
        }


        /// <summary>
        /// The view model's tree control model
        /// </summary>
        public SolutionTreeViewModel TreeViewModel
        {
            get
            {
                // Example: a grandchild and a child with no tree of their own, under a root that
                // has one, all return the root's tree. The result is null when the chain ends
                // without a tree.
                if (_treeViewModel != null)
                    return _treeViewModel;
                var parent = CreatingParent;
                if (parent != null)
                    return parent.TreeViewModel;
                return null;
            }
            set
            {
                _treeViewModel = value;
            }
        }

        /// <summary>
        /// Checks node has a check-box
        /// </summary>
        public virtual bool HasCheckBox
        {
            get
            {
                return _hasCheckBox;
            }
            set
            {
                if (_hasCheckBox != value)
                {
                    _hasCheckBox = value;
                    NotifyPropertyChanged(() => HasCheckBox);
                }
            }
        }

        /// <summary>
        /// The node's check-box state
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// Does nothing when the value is unchanged, which also ends the recursion. Children are
        /// handled first: they are rebuilt, then a non-null value is pushed to each with
        /// updateParent false, so no child calls back up into this node halfway through. A null
        /// value leaves the rebuilt children as they are.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateParent, bool updateChildren)
        {
            if (_isChecked != value)
            {
                if (updateChildren)
                {
                    // Runs for every change, including to null, so the old child instances are
                    // discarded each time.
                    RefreshChildren();
                    if (value != null)
                    {
                        foreach (ArchTreeNodeViewModel child in
                            Items.OfType<ArchTreeNodeViewModel>())
                        {
                            child.SetIsChecked(value, false, true);
                        }
                    }
                }

                // Stored before the parent is told, because the parent's recalculation reads this
                // node's IsChecked.
                _isChecked = value;
                if (updateParent)
                {
                    var parent = CreatingParent;
                    if (parent != null)
                        parent.RefreshIsChecked();
                }

                NotifyPropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// An unchecked node is never changed by its children. Otherwise the node becomes true if
        /// all children are true, or null if any child is not true, and this propagates upward
        /// without touching children. Example: a true parent with children true and false becomes
        /// null.
        /// </summary>
        protected virtual void RefreshIsChecked()
        {
            if (_isChecked != false)
            {
                bool? areChildrenChecked = CalculateChildrenAreChecked();
                if (areChildrenChecked == true)
                {
                    SetIsChecked(true, true, false);
                }
                else if (areChildrenChecked == null)
                {
                    SetIsChecked(null, true, false);
                }
            }
        }


        /// <summary>
        /// Never returns false. A node with no children gives true, and Children casts every item,
        /// so any item that is not an ArchTreeNodeViewModel throws.
        /// </summary>
        protected bool? CalculateChildrenAreChecked()
        {
            bool isTrue = true;
            foreach (var child in Children)
            {
                if (child.IsChecked != true)
                {
                    isTrue = false;
                    break;
                }
            }

            if (isTrue)
            {
                return true;
            }

            return null;
        }


        /// <summary>
        /// The view model's icon
        /// </summary>
        protected virtual ImageSource ImageCore
        {
            get
            {
                // The icon is chosen by the model node's runtime type, or by a null type when
                // there is no model node.
                return McArchProjectTreeViewModelBuilder.GetImage(_archObject != null ? _archObject.GetType() : null);
            }
        }

        /// <summary>
        /// The view model's icon
        /// </summary>
        public ImageSource Image
        {
            get
            {
                // Cached after the first read. Assigning null makes the next read ask ImageCore
                // again.
                if (_image == null)
                {
                    _image = ImageCore;
                }
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// The node that created this node
        /// </summary>
        public ArchTreeNodeViewModel CreatingParent { get; set; }

        internal Guid ModelObjectId
        {
            get { return _modelObjectId; }
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // The state manager is updated before the base value changes and before the tree
                // is notified. The tree's ModelObjectId is part of the key.
                TreeItemViewModelNodeStateManager.Instance.SetIsSelectedNode(TreeViewModel.ModelObjectId, ModelObjectId, GetSecondaryId(), value);

                base.IsSelected = value;
                var viewModel = TreeViewModel;
                if (viewModel != null)
                {
                    viewModel.OnSelectionChanged(this);
                }
            }
        }


        /// <summary>
        /// Combined with ModelObjectId as the state manager key. The default empty string makes the
        /// model id alone the key.
        /// </summary>
        public virtual string GetSecondaryId()
        {
            return string.Empty;
        }

        #region Implementation of ItemViewModelBase

        public override bool IsExpanded
        {
            get
            {
                bool isExpanded;
                // A value stored in the state manager takes precedence over the base value.
                if (TreeItemViewModelNodeStateManager.Instance.TryGetIsExpanded(_modelObjectId, GetSecondaryId(), out isExpanded))
                    return isExpanded;
                return base.IsExpanded;
            }
            set
            {
                // Recorded on every set, even when unchanged, but the notification is raised only
                // when the base value actually changes.
                TreeItemViewModelNodeStateManager.Instance.SetIsExpanded(_modelObjectId, GetSecondaryId(), value);

                if (base.IsExpanded != value)
                {
                    base.IsExpanded = value;
                    NotifyPropertyChanged(() => IsExpanded);
                }
            }
        }

        #endregion

        public ListCollectionView ObservableChildren
        {
            get
            {
                // Each read rebuilds the children and recomputes the check state. ChildrenView
                // returns the same default view without rebuilding.
                Refresh();
                return CollectionViewSource.GetDefaultView(Items) as ListCollectionView;
            }
        }

        public ListCollectionView ChildrenView
        {
            get
            {
                return CollectionViewSource.GetDefaultView(Items) as ListCollectionView;
            }
        }


        /// <summary>
        /// The node's children nodes
        /// </summary>
        public IEnumerable<ArchTreeNodeViewModel> Children
        {
            get
            {
                return Items.Cast<ArchTreeNodeViewModel>();
            }
        }

        /// <summary>
        /// Node's initializing object
        /// </summary>
        public IArchNode ArchObject
        {
            get { return _archObject; }
        }

        /// <summary>
        /// Command passing utility
        /// </summary>
        public IPlatformCommandExecutor PlatformCommandExecutor
        {
            get
            {
                if (_platformCommandExecutor == null)
                {
                    // Only logs the message; the null value is still returned.
                    ErrorManager.OutputMessage(
                        "An attempt to access a not initialized PlatformCommandExecutor");
                }
                return _platformCommandExecutor;
            }
            set { _platformCommandExecutor = value; }
        }

        /// <summary>
        /// Clears children and creates them again
        /// </summary>
        public virtual void Refresh()
        {
            // Children are rebuilt first, so the check state is computed from the new children.
            RefreshChildren();
            RefreshIsChecked();
        }

        public virtual void RefreshChildren()
        {
            // Existing children are always cleared. If the tree has no builder, the node is left
            // with no children.
            ClearChildren();
            if (TreeViewModel.TreeBuilder != null)
            {
                foreach (ArchTreeNodeViewModel child in TreeViewModel.TreeBuilder.GetChildren(this))
                {
                    Items.Add(child);
                }
            }
        }

        protected void ClearChildren()
        {
            // Children are disposed while still referenced. The clear then happens while the state
            // manager's selected-items lock is held.
            foreach (var disposableChild in Items.OfType<IDisposable>())
            {
                disposableChild.Dispose();
            }

            using (TreeItemViewModelNodeStateManager.Instance.LockSelectedItems())
            {
                Items.Clear();
            }
        }

        /// <summary>
        /// Sets the initial state without propagation or change notification.
        /// </summary>
        internal void InitIsChecked(bool isChecked)
        {
            _isChecked = isChecked;
        }

        public override string ToString()
        {
            return Name;
        }

        #region Handlers

        public ICommandItem LeftMouseButtonClickCommand { get; set; }

        #endregion

        /// <summary>
        /// The default returns null, which Commands turns into an empty menu.
        /// </summary>
        protected virtual IEnumerable<ICommandItem> InitCommandsCore()
        {
            return null;
        }
    }
}
