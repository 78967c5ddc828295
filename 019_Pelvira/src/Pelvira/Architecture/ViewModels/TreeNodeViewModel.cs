/*
 * A solution-tree node view model. It wraps a model object, builds its commands and image lazily,
 * and keeps a three-state check mark in step with its child nodes and its creating parent. The
 * first time children are needed, and whenever a rebuild is forced, they come from the tree view
 * model's TreeBuilder. Nodes that no longer appear are removed, the remaining ones are refreshed,
 * and new ones are appended. After that, refreshing only recurses into the existing children.
 * Checking a node pushes the value down to its children and asks the creating parent to recompute
 * its own state. Selection changes are reported to the tree view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Pelvira.Architecture.Tools;
using Pelvira.Wpf;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Узел дерева архитектурного решения
    /// </summary>
    internal class TreeNodeViewModel : TreeItemViewModelBase
    {
        private SolutionTreeViewModel _treeViewModel;
        private IModelObject _modelObject;
        /// <summary>
        /// Set only by the constructor that takes a model object; it stays Guid.Empty when that
        /// object is null, and the ModelObject setter leaves it unchanged.
        /// </summary>
        private readonly Guid _modelObjectId;
        private bool _hasCheckBox;
        private bool? _isChecked;
        private string _name;
        private IPlatformCommandExecutorBase _platformCommandExecutor;
        private IEnumerable<ICommandItem> _commands;
        private ImageSource _image;
        private bool _isUsingFallbackName;
        /// <summary>
        /// Null until Commands is first computed.
        /// </summary>
        private bool? _hasContextMenu;
        
        public TreeNodeViewModel(SolutionTreeViewModel treeView)
        {
            _treeViewModel = treeView;
        }

        public TreeNodeViewModel(IModelObject modelObject, SolutionTreeViewModel treeView, TreeNodeViewModel creatingParent) : this(treeView)
        {
            CreatingParent = creatingParent;

            if (modelObject != null)
            {
                _modelObject = modelObject;
                _modelObjectId = modelObject.Id;
            }
        }

        public virtual bool IsReadOnlyProperties
        {
            get { return false; }
            set { }
        }

        public virtual ICustomTypeDescriptor Source
        {
            get
            {
                if (ModelObjectWithProperties == null)
                    return null;
                return ModelObjectWithProperties.Properties;
            }
        }

        /// <summary>
        /// Признак наличия контекстного меню
        /// </summary>
        public bool HasContextMenu
        {
            get { return _hasContextMenu == true; }
            private set
            {
                // The null test makes the first assignment raise a notification even when the
                // value is false.
                if (_hasContextMenu != value || _hasContextMenu == null)
                {
                    _hasContextMenu = value;
                    NotifyPropertyChanged(() => HasContextMenu);
                }
            }
        }

        /// <summary>
        /// Контекстное меню
        /// </summary>
        public IEnumerable<ICommandItem> ContextMenu
        {
            get { return Commands; }
        }

        /// <summary>
        /// Все доступные команды. И команды для кнопок и контекстное меню
        /// </summary>
        public IEnumerable<ICommandItem> Commands
        {
            get
            {
                if (_commands == null)
                {
                    // Built once per reset; a null from InitCommandsCore becomes an empty
                    // sequence, so HasContextMenu turns false rather than staying unset.
                    _commands = InitCommandsCore() ?? Enumerable.Empty<ICommandItem>();
                    HasContextMenu = _commands.Any();
                }
                return _commands;
            }
        }

        /// <summary>
        /// Сбросить команды
        /// </summary>
        public void ResetCommands()
        {
            // The next read of Commands rebuilds the list; HasContextMenu keeps its old value
            // until that read happens.
            _commands = null;
            NotifyPropertyChanged(() => Commands);
        }

        /// <summary>
        /// Короткое описание объекта
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(() => Name);
                }
            }
        }

        public bool IsUsingFallbackName
        {
            get { return _isUsingFallbackName; }
            set
            {
                if (_isUsingFallbackName != value)
                {
                    _isUsingFallbackName = value;
                    NotifyPropertyChanged(() => IsUsingFallbackName);
                }
            }
        }

        public SolutionTreeViewModel TreeViewModel
        {
            // Walks up the CreatingParent chain until some node has a tree view model, and returns
            // null if none does.
            get
            {
                if (_treeViewModel != null)
                    return _treeViewModel;
                if (CreatingParent != null)
                    return CreatingParent.TreeViewModel;
                return null;
            }
            set { _treeViewModel = value; }
        }

        /// <summary>
        /// Отображать ли чекбокс в строке
        /// </summary>
        public virtual bool HasCheckBox
        {
            get { return _hasCheckBox; }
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
        /// Отметить узел
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Children are updated before this node's own value is stored, and RefreshChildren first
        /// makes sure they exist. A null value is not pushed down. Children are called with parent
        /// updating off, so the parent is recomputed once after all of them change rather than once
        /// per child.
        /// </summary>
        private void SetIsChecked(bool? isChecked, bool bUupdateParent, bool bUpdateChildren)
        {
            if (_isChecked != isChecked)
            {
                if (bUpdateChildren)
                {
                    RefreshChildren(false);
                    if (isChecked != null)
                    {
                        foreach (var child in Items.OfType<TreeNodeViewModel>())
                            child.SetIsChecked(isChecked, false, true);
                    }
                }

                _isChecked = isChecked;

                if (bUupdateParent)
                {
                    // The parent re-reads all of its children, which can change its state and,
                    // through SetIsChecked with parent updating on, its own parent's state in
                    // turn.
                    if (CreatingParent != null) CreatingParent.RefreshIsChecked();
                }
                NotifyPropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Acts only on a node that is true or null; a node that is false stays false even when all
        /// of its children are checked. Example: a true node with one unchecked child becomes null,
        /// and it becomes true again once every child is true.
        /// </summary>
        protected virtual void RefreshIsChecked()
        {
            if (_isChecked == true || _isChecked == null)
            {
                var bIsChildrenChecked = IsChildrenChecked();
                if (bIsChildrenChecked == true)
                {
                    SetIsChecked(true, true, false);
                }
                else if (bIsChildrenChecked == null)
                {
                    SetIsChecked(null, true, false);
                }
            }
        }


        /// <summary>
        /// Returns true when every child is true, which includes the case of no children. Otherwise
        /// it returns null, never false.
        /// </summary>
        private bool? IsChildrenChecked()
        {
            bool isAllChildrenChecked = true;
            foreach (var o in Children)
            {
                if (o.IsChecked == false || o.IsChecked == null)
                {
                    isAllChildrenChecked = false;
                    break;
                }
            }

            if (isAllChildrenChecked)
                return true;

            return null;
        }

        protected virtual ImageSource ImageCore
        {
            // Needs a resolvable TreeViewModel; a node without a model object asks for the image
            // of a null type.
            get { return TreeViewModel.TreeBuilder.GetImage(_modelObject?.GetType()); }
        }

        public ImageSource Image
        {
            get
            {
                // Only a non-null image is cached, so a null from ImageCore is looked up again on
                // each read.
                if (_image == null)
                {
                    _image = ImageCore;
                }
                return _image;
            }
            set { _image = value; }
        }

        /// <summary>
        /// Родительский узел, в котором был создан данный узел
        /// </summary>
        public TreeNodeViewModel CreatingParent { get; set; }



        internal Guid ModelObjectId
        {
            get { return _modelObjectId; }
        }

        /// <summary>
        /// Выделен ли узел
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                if (base.IsSelected != value)
                {
                    base.IsSelected = value;
                    // The tree view model is told only on a real change, not on a repeated
                    // assignment.
                    TreeViewModel?.OnSelectionChanged(this);
                }
            }
        }

        /// <summary>
        /// Pairs the model id with the context id, which is empty here unless a subclass overrides
        /// GetContextId.
        /// </summary>
        public ComplexGuid ComplexId => new ComplexGuid(_modelObjectId, GetContextId());

        public virtual string GetContextId()
        {
            return string.Empty;
        }

        /// <summary>
        /// Дочерние узлы (ListCollectionView для Wpf)
        /// </summary>
        public ListCollectionView ObservableChildren
        {
            get
            {
                // Every read from a binding runs Refresh, so the subtree is built or refreshed and
                // the check state is recomputed before the view is handed out.
                Refresh();
                return CollectionViewSource.GetDefaultView(Items) as ListCollectionView;
            }
        }

        public ListCollectionView ChildrenView => CollectionViewSource.GetDefaultView(Items) as ListCollectionView;

        /// <summary>
        /// Дочерние узлы
        /// </summary>
        public IEnumerable<TreeNodeViewModel> Children => Items.Cast<TreeNodeViewModel>();


        public IModelObject ModelObject
        {
            get { return _modelObject; }
            set { _modelObject = value; }
        }

        public IModelObjectWithProperties ModelObjectWithProperties
        {
            get { return _modelObject as IModelObjectWithProperties; }
        }

        public IPlatformCommandExecutorBase PlatformCommandExecutor
        {
            get { return _platformCommandExecutor; }
            set { _platformCommandExecutor = value; }
        }

        internal bool IsChildrenInitialized { get; set; }

        /// <summary>
        /// Children must be brought up to date first, because RefreshIsChecked reads them.
        /// </summary>
        public virtual void Refresh()
        {
            RefreshChildren(false);
            RefreshIsChecked();
        }

        public void RefreshChildren(bool isForcedChildrenRebuild)
        {
            // Once the node is initialized and no rebuild is forced, it only recurses; the builder
            // is not asked again.
            if (IsChildrenInitialized && !isForcedChildrenRebuild)
            {
                foreach (var childVM in Items.OfType<TreeNodeViewModel>())
                {
                    childVM.Refresh();
                }
            }
            else
            {
                // 1. Удалить элементы, которых нет в новом списке .Except на построенном списке IEnumerable<Children>
                // 2. Обновить все элементы (подобно IsChecked)
                // 3. Добавить новые, используя сравнение в Binary tree

                var oldChildVmCollection = Items.OfType<TreeNodeViewModel>().ToArray();

                TreeNodeViewModel[] newChildVmCollection = null;
                // Without a TreeBuilder, nothing is removed or added, existing children are only
                // refreshed, and the node is still marked initialized.
                if (TreeViewModel.TreeBuilder != null)
                {
                    newChildVmCollection = TreeViewModel.TreeBuilder.GetChildren(this).ToArray();

                    // Remove 'not related' nodes ()
                    foreach (var childVM in oldChildVmCollection.Where(i => !newChildVmCollection.Contains(i)))
                    {
                        Items.Remove(childVM);
                    }
                }

                // Updating existing nodes
                foreach (var childVM in Items.OfType<TreeNodeViewModel>())
                {
                    // Each Refresh can in turn build or refresh that child's own subtree.
                    childVM.Refresh();
                }

                // Adding new nodes
                if (newChildVmCollection != null)
                {
                    // Contains and Except compare with the node's default equality. New nodes go
                    // to the end in builder order, while surviving nodes keep their positions.
                    foreach (var childVM in newChildVmCollection.Except(oldChildVmCollection))
                    {
                        if (childVM != null)
                            Items.Add(childVM);
                    }
                }

                IsChildrenInitialized = true;
            }
        }

        protected void ClearChildren()
        {
            // Disposes the disposable items but does not remove them from Items.
            foreach (var disposable in Items.OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }

        internal void InitIsChecked(bool isChecked)
        {
            // Sets the initial state without a notification and without touching parent or
            // children.
            _isChecked = isChecked;
        }

        public void OnUpdateProperties()
        {
            // Lets a bound property view re-read Source.
            NotifyPropertyChanged(() => Source);
        }

        public override string ToString()
        {
            return Name;
        }

        public ICommandItem LeftMouseButtonClickCommand { get; set; }

        /// <summary>
        /// Subclasses return the node's commands; null means none, which leaves HasContextMenu
        /// false.
        /// </summary>
        protected virtual IEnumerable<ICommandItem> InitCommandsCore()
        {
            return null;
        }

        public virtual void PrepareForFastSort()
        {
              
        }
    }
}
