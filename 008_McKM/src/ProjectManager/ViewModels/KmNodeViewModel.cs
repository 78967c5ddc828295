/*
 * Base view model for the nodes of a sorted project tree. Each node keeps its children in an
 * observable collection seen through a sorted ListCollectionView, finds children through a private
 * per-node cache, and hands selection to a shared multiselection view model. Expansion state lives
 * in a static dictionary keyed by project node ID, so every node instance with the same ID shares
 * it. Path lines are rebuilt lazily: changes in a child view set flags that spread up the parent
 * chain, and UpdatePathLines walks down the tree, comparing revision stamps with the global
 * project tree revision to decide which nodes rebuild. Selecting a node highlights its drawing
 * instances, and behaviour tied to the data (instances, images, context menu, synchronization)
 * comes from virtual members that derived node types override.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections;
using System.Linq;
using System.Windows.Media;
using System.Windows.Data;

using Pelvira;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Projects;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.Controls;

using McKM.UI;
using System.Drawing;
using Pelvira.DatabaseServices;
using System.Collections.Specialized;

namespace McKM.ProjectManager.ViewModels
{
    //==========================================================================================================
    public class KmNodeViewModel : TreeViewModel, IPathLinesTreeNode
    {
        //==========================================================================================================
        protected KmNodeViewModel(McPrjNode projectNode, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM)
        {
            // A null projectNode leaves the ID at McObjectId.Null. Such a node always reads
            // IsExpanded as false and never gets an ExpandDictionary entry.
            if (null != projectNode)
            {
                m_projectNodeID = projectNode.ID;
            }

            m_parent = parentVM;
            m_TreeViewMultiselectionViewModel = treeViewMultiselectionVM;

            // If the default view is not a ListCollectionView, the node runs unsorted,
            // GetLastChildViewIndex and GetChildViewIndex return -1, and CommitEdit on its
            // children returns without doing anything.
            m_childrenView = CollectionViewSource.GetDefaultView(m_children) as ListCollectionView;

            if (null != m_childrenView)
            {
                // DeferRefresh batches the sort changes so the view refreshes once, when the using
                // block ends, instead of after each change.
                using (m_childrenView.DeferRefresh())
                {
                    // ChildrenComparer is virtual and is read inside the base constructor, so an
                    // override runs before the derived constructor body and cannot rely on fields
                    // that body sets. The base property returns a new DefaultChildrenComparer, so
                    // the SortDescription branch is taken only when an override returns null.
                    IComparer customSortComparer =
                        ChildrenComparer;

                    if (null == customSortComparer)
                    {
                        // Standard "SortDescription" sorting is significantly slow (probably due to reflection), so we use custom sort
                        m_childrenView.SortDescriptions.Add(new SortDescription(Name, ListSortDirection.Ascending));
                    }
                    else
                    {
                        // Any sort descriptions are removed so that the comparer alone decides the
                        // order of the children.
                        m_childrenView.SortDescriptions.Clear();
                        m_childrenView.CustomSort = customSortComparer;
                    }
                }
            }

            // This is also a virtual call made from the base constructor. It queries the project
            // manager with this node's ID, which is McObjectId.Null when projectNode was null.
            Update_AreDrawingInstancesSelectedWithin();

            // The handler is attached only after the sort setup, so the refresh raised when
            // DeferRefresh ends does not reach OnChildrenViewChanged. Every later change reported
            // by the view does reach it and marks path lines for update.
            if (null != m_childrenView)
            {
                ((INotifyCollectionChanged)m_childrenView).CollectionChanged += new NotifyCollectionChangedEventHandler(ChildrenView_CollectionChanged);
            }

            // When the theme changes, the node asks _GetImageSource again. The base version
            // returns null, so only derived nodes get a new image.
            KmPMHelper.OnThemeChanged += new EventHandler(OnThemeChanged);
        }

        #region === PUBLIC PROPERTIES ===

        //==========================================================================================================
        public McObjectId ProjectNodeID
        {
            get
            {
                return m_projectNodeID;
            }
        }

        //==========================================================================================================
        public McObjectId LinkTo_ProjectNodeID
        {
            // Starts as McObjectId.Null. Only derived classes can assign the protected backing
            // field.
            get
            {
                return m_LinkTo_ProjectNodeID;
            }
        }

        //==========================================================================================================
        public KmNodeViewModel Parent
        {
            get
            {
                return m_parent;
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="ITreeViewModelEx.Children"/>
        /// </summary>
        public override IEnumerable<ITreeViewModelEx> Children
        {
            get
            {
                return m_children;
            }
        }

        //==========================================================================================================
        public int ChildrenCount
        {
            // Counts the underlying collection, not the view. This class sets no filter on the
            // view, so both counts agree.
            get
            {
                if (null != m_children)
                {
                    return m_children.Count;
                }

                return 0;
            }
        }

        //==========================================================================================================
        public ListCollectionView EditableChildrenView
        {
            // This is exposed so that a child's CommitEdit can call EditItem and CommitEdit on its
            // parent's view and be re-sorted after its sort key changes.
            get
            {
                return m_childrenView;
            }
        }

        //==========================================================================================================
        public string Designation
        {
            get
            {
                return m_strDesignation;
            }
            // Derived nodes set Designation and Position. Both start as empty strings, and a
            // notification is raised only when the text actually changes.
            protected set
            {
                if (value != m_strDesignation)
                {
                    m_strDesignation = value;
                    NotifyPropertyChanged(() => Designation);
                }
            }
        }

        //==========================================================================================================
        public string Position
        {
            get
            {
                return m_strPosition;
            }
            protected set
            {
                if (value != m_strPosition)
                {
                    m_strPosition = value;
                    NotifyPropertyChanged(() => Position);
                }
            }
        }

        //==========================================================================================================
        public RfElementType.RfTypeData RfTypeData
        {
            get
            {
                return m_RfTypeData;
            }
            protected set
            {
                if (value != m_RfTypeData)
                {
                    m_RfTypeData = value;
                    NotifyPropertyChanged(() => RfTypeData);
                }
            }
        }

        //==========================================================================================================
        public string Material
        {
            get
            {
                return m_strMaterial;
            }
            protected set
            {
                if (value != m_strMaterial)
                {
                    m_strMaterial = value;
                    NotifyPropertyChanged(() => Material);
                }
            }
        }

        //==========================================================================================================
        public ICustomTypeDescriptor TypeDescriptor
        {
            // Every read calls InitTypeDescriptor first. The base method does nothing, so the
            // result is m_TypeDescriptor as a derived class left it, null by default. An override
            // is therefore called on every access, for example once per property-grid refresh.
            get
            {
                InitTypeDescriptor();

                return m_TypeDescriptor;
            }
        }

        //==========================================================================================================
        public override IEnumerable<ICommandItem> ContextMenu
        {
            // GetContextMenu is called on each read. The base version returns null, meaning the
            // node has no menu.
            get
            {
                return GetContextMenu();
            }
        }

        //==========================================================================================================
        public override bool IsExpanded
        {
            // Reading the state of an ID not seen before stores false for it. That entry is what
            // lets the setter later accept a value for that ID. Nodes with a null ID never expand.
            get
            {
                McObjectId id = ProjectNodeID;
                if (!id.IsNull)
                {
                    if (!ExpandDictionary.ContainsKey(id))
                    {
                        ExpandDictionary[id] = false;
                    }

                    return ExpandDictionary[id];
                }

                return false;
            }
            // Values are written only for IDs the getter has already registered. For example,
            // setting true on a node whose ID was never read leaves the dictionary unchanged and
            // raises no notification. Because ExpandDictionary is static, the new value applies to
            // every node with the same ID, but only this instance raises PropertyChanged.
            set
            {
                McObjectId id = ProjectNodeID;
                if (!id.IsNull)
                {
                    if (ExpandDictionary.ContainsKey(id))
                    {
                        if (ExpandDictionary[id] != value)
                        {
                            ExpandDictionary[id] = value;
                            NotifyPropertyChanged(() => IsExpanded);
                        }
                    }
                }
            }
        }

        //==========================================================================================================
        public virtual bool AllowCopyCommands
        {
            // Base nodes report false for both copy and cut. A derived node type must override
            // these to allow the commands.
            get
            {
                return false;
            }
        }

        //==========================================================================================================
        public virtual bool AllowCutCommands
        {
            get
            {
                return false;
            }
        }

        //==========================================================================================================
        protected virtual IComparer ChildrenComparer
        {
            // A fresh comparer is created on each read. The constructor reads this once per node.
            get
            {
                return new DefaultChildrenComparer();
            }
        }

        //==========================================================================================================
        public bool AreDrawingInstancesSelectedWithin
        {
            // This is recomputed by Update_AreDrawingInstancesSelectedWithin. The public setter
            // also allows direct assignment, and it notifies only on an actual change.
            get
            {
                return m_bAreDrawingInstancesSelectedWithin;
            }
            set
            {
                if (m_bAreDrawingInstancesSelectedWithin != value)
                {
                    m_bAreDrawingInstancesSelectedWithin = value;
                    NotifyPropertyChanged(() => AreDrawingInstancesSelectedWithin);
                }
            }
        }

        //==========================================================================================================
        public int InstancesCount
        {
            get
            {
                return m_iInstancesCount;
            }
            // Update_InstancesCount sets this value and reports whether the count moved.
            protected set
            {
                if (value != m_iInstancesCount)
                {
                    m_iInstancesCount = value;
                    NotifyPropertyChanged(() => InstancesCount);
                }
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="ITreeViewModelEx.Image"/>
        /// </summary>
        public override ImageSource Image
        {
            get
            {
                return m_image;
            }
            set
            {
                if (value != m_image)
                {
                    m_image = value;
                    NotifyPropertyChanged(() => Image);
                }
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="ITreeViewModelEx.IsSelected"/>
        /// </summary>
        public override bool IsSelected
        {
            // Selection is not stored on the node. The multiselection view model is asked each
            // time, so without one the node always reads as unselected.
            get
            {
                if (null != m_TreeViewMultiselectionViewModel)
                {
                    return m_TreeViewMultiselectionViewModel.IsItemSelected(this);
                }

                return false;
            }

            // Routes through SetIsSelected with toolbar command updates enabled, which also
            // highlights or clears the node's drawing instances.
            set
            {
                SetIsSelected(value, true);
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.NeedToUpdateChildrenPathLines"/>
        /// </summary>
        public bool NeedToUpdateChildrenPathLines
        {
            // Three things set this flag: a change of the active child index,
            // OnChildrenViewChanged, and a rebuild in UpdatePathLines. Only UpdatePathLines clears
            // it, and only while the node is expanded.
            get
            {
                return m_bNeedToUpdateChildrenPathLines;
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.CheckChildrenPathLines"/>
        /// </summary>
        public bool CheckChildrenPathLines
        {
            get
            {
                return m_bCheckChildrenPathLines;
            }
            // Unlike the other properties, this raises no PropertyChanged. The flag is bookkeeping
            // that OnChildrenViewChanged and UpdatePathLines walk along the parent chain.
            set
            {
                if (value != m_bCheckChildrenPathLines)
                {
                    m_bCheckChildrenPathLines = value;
                }
            }
        }

        //==========================================================================================================
        public bool ActiveGroupPath
        {
            get
            {
                return m_ActiveGroupPath;
            }
            // Turning the flag off also drops the stored active child index to -1, and through
            // that setter marks the children's path lines for rebuilding. Turning it on leaves the
            // index as it is.
            set
            {
                if (value != m_ActiveGroupPath)
                {
                    m_ActiveGroupPath = value;
                    if (!m_ActiveGroupPath)
                    {
                        // Это решает проблему сохранения, например, зеленых линий пути, 
                        // когда пользователь разворачивает/сворачивает корень или папку дерева проекта
                        if (0 <= ActiveGroupPath_ChildIndex)
                        {
                            ActiveGroupPath_ChildIndex = -1;
                        }
                    }

                    NotifyPropertyChanged(() => ActiveGroupPath);
                }
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.ActiveGroupPath_ChildIndex"/>
        /// </summary>
        /// <remarks>
        /// Реализация должна сравнивать <see cref="IPathLinesTreeNode.ActiveGroupPath_ChildIndex"/> с результатом
        /// поиска индекса ребёнка в представлении своих детёй. 
        /// Если не найден, то установить <see cref="IPathLinesTreeNode.ActiveGroupPath_ChildIndex"/> как (-1)
        /// </remarks>
        public int ActiveGroupPath_ChildIndex
        {
            get
            {
                return m_ActiveGroupPath_ChildIndex;
            }

            // Writing the same index again leaves the rebuild flag untouched, so repeated updates
            // with an unchanged active child trigger nothing.
            protected set
            {
                if (value != m_ActiveGroupPath_ChildIndex)
                {
                    m_ActiveGroupPath_ChildIndex = value;

                    // Здесь только устанавливаем признак для того чтобы обновление линий пути у дочерних узлов выполнилось
                    // при следующем вызове OnUpdatePathLines_PostProcessing
                    m_bNeedToUpdateChildrenPathLines = true;
                }
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.PathLinesParentNode"/>
        /// </summary>
        public IPathLinesTreeNode PathLinesParentNode
        {
            // This is the same object as Parent, seen through the path-lines interface, and null
            // for a root node.
            get
            {
                return m_parent;
            }
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.TreePathLinesCollection"/>
        /// </summary>
        public ObservableCollection<eTreePathLine> TreePathLinesCollection
        {
            get
            {
                return m_TreePathLinesColl;
            }
        }

        #endregion // === END: PUBLIC PROPERTIES ===

        #region === IPathLinesTreeNode IMPLEMENTATION ===

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.GetLastChildViewIndex"/>
        /// </summary>
        public int GetLastChildViewIndex()
        {
            // Uses the sorted view's count. With three children it returns 2, and an empty list
            // gives -1, the same value as when no view exists.
            if (null != m_childrenView)
            {
                return m_childrenView.Count - 1;
            }

            return -1;
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.GetChildViewIndex"/>
        /// </summary>
        public int GetChildViewIndex(IPathLinesTreeNode childNode)
        {
            // Returns the position in the sorted view, not in m_children. IndexOf gives -1 for a
            // node that is not a child.
            if (null != childNode && null != m_childrenView)
            {
                return m_childrenView.IndexOf(childNode);
            }

            return -1;
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.GetMarkedChildViewIndex"/>
        /// </summary>
        public int GetMarkedChildViewIndex()
        {
            // The marked child is the one stored by Update_ActiveGroupPath_ChildIndex. -1 means
            // there is none, for example when the node is collapsed.
            return ActiveGroupPath_ChildIndex;
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.GetCustomLastPathLine"/>
        /// </summary>
        public bool GetCustomLastPathLine(IPathLinesTreeNode childNode, out eTreePathLine childNodePathLine)
        {
            // Base nodes never supply a custom last line: the out value is always eNone and the
            // result is false.
            childNodePathLine = eTreePathLine.eNone;

            return false;
        }

        //==========================================================================================================
        /// <summary>
        /// <inheritdoc cref="IPathLinesTreeNode.GetPathLinesChildrenNodes"/>
        /// </summary>
        /// 
        /// <returns>
        /// Collection of child nodes which are located not directly below this node
        /// </returns>
        /// 
        public List<IPathLinesTreeNode> GetPathLinesChildrenNodes()
        {
            // The base node returns null, not an empty list.
            return null;
        }

        #endregion // === END: IPathLinesTreeNode IMPLEMENTATION ===

        //==========================================================================================================
        private void OnThemeChanged(object sender, EventArgs e)
        {
            // Assigning through the Image property raises a notification only when the new image
            // differs from the current one.
            Image = _GetImageSource();
        }

        //==========================================================================================================
        /// <summary>
        /// Need "EditableCollectionView.CommitNew/CommitEdit" to be able to do tree sorting
        /// </summary>
        public void CommitEdit()
        {
            // Calling EditItem and then CommitEdit makes the parent's ListCollectionView put this
            // item back in its sorted position, for example after a rename moves it from first to
            // last. A root node has no parent view and returns at once.
            KmNodeViewModel parentVM = Parent;

            if (null == parentVM)
            {
                return;
            }

            IEditableCollectionView view = parentVM.EditableChildrenView;
            if (null == view)
            {
                return;
            }

            view.EditItem(this);
            view.CommitEdit();

            // The parent is told directly that its child order may have changed. This sets its
            // child path-line flag and marks its ancestors for a check.
            parentVM.OnChildrenViewChanged();
        }

        //==========================================================================================================
        public void Synchronize(object modelObject, bool bCommitEdit)
        {
            // The && evaluates Synchronize first, so it always runs, even when bCommitEdit is
            // false. CommitEdit follows only when the override reports a change and the caller
            // asked for a commit.
            if (Synchronize(modelObject) &&
                bCommitEdit)
            {
                CommitEdit();
            }
        }

        //==========================================================================================================
        public virtual bool Synchronize(object modelObject)
        {
            // Base nodes have nothing to synchronize and report no change, so for them the
            // two-argument overload never commits.
            return false;
        }

        //==========================================================================================================
        public List<T> GetChildren<T>() where T: KmNodeViewModel
        {
            // Collects this node and every descendant of type T in pre-order. It walks the
            // unsorted collections and ignores expansion. For example, on a node of type T with
            // two T children it returns three items, with this node first.
            List<T> children = new List<T>();

            if (this is T)
            {
                children.Add(this as T);
            }

            if (null != m_children)
            {
                foreach (object node in m_children)
                {
                    KmNodeViewModel nodeVM = node as KmNodeViewModel;
                    if (null != nodeVM)
                    {
                        children.AddRange(nodeVM.GetChildren<T>());
                    }
                }
            }

            return children;
        }

        //==========================================================================================================
        protected virtual void InitTypeDescriptor()
        {
        }

        //==========================================================================================================
        protected virtual IEnumerable<ICommandItem> GetContextMenu()
        {
            return null;
        }

        //==========================================================================================================
        public void Update_CanExecute_ContextMenu()
        {
            // Only CommandItem entries are refreshed; null entries and other ICommandItem
            // implementations are skipped. With the base null menu, nothing happens.
            IEnumerable<ICommandItem> contextMenu = GetContextMenu();
            if (null == contextMenu)
            {
                return;
            }

            foreach (object node in contextMenu)
            {
                if (null != node)
                {
                    CommandItem commandItem =
                        node as CommandItem;

                    if (null != commandItem)
                    {
                        // In order to reduce CPU usage it is possible to call "CommandItem.Update_CanExecute" only when context menu is being actually opened.
                        // Unfortunately the "ContextMenuOpening" event is raised BEFORE the actual opening of context menu bu that time context menu must be known:
                        // the only hope left is that "ContextMenuOpening" event arguments will be non-ContextMenu "e.Source" and "e.OriginalSource" types
                        // which will provide the opportunity to get tree node object, then get its context menu, then call "Update_CanExecute" on each context menu item,
                        // then to raise "ContextMenuOpening" event then the context menu will be displayed.
                        //  But it is actually very difficult to resolve currently hovered node by mouse position ...
                        commandItem.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        //==========================================================================================================
        public virtual void Update_AreDrawingInstancesSelectedWithin()
        {
            // The answer comes from a static query on the project manager, keyed by this node's ID
            // converted to a Guid.
            AreDrawingInstancesSelectedWithin =
                KmProjectManagerViewModel.AreDrawingInstancesSelectedWithin(ProjectNodeID.ToGuid());
        }

        //==========================================================================================================
        protected void UpdateChildren_AreDrawingInstancesSelectedWithin()
        {
            // Refreshes only the direct children. The base
            // Update_AreDrawingInstancesSelectedWithin does not recurse, so deeper levels change
            // only if an override does.
            if (null == Children)
            {
                return;
            }

            foreach (object node in Children)
            {
                KmNodeViewModel nodeVM = node as KmNodeViewModel;
                if (null != nodeVM)
                {
                    nodeVM.Update_AreDrawingInstancesSelectedWithin();
                }
            }
        }

        //==========================================================================================================
        public virtual bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            // The list is always allocated, so callers get an empty list, not null, together with
            // false.
            instancesList = new List<McDbEntity>();

            return false;
        }

        //==========================================================================================================
        public bool GetInstances(out List<McDbEntity> instancesList)
        {
            // Asks for all instances instead of stopping after the first.
            return GetInstances(out instancesList, false);
        }

        //==========================================================================================================
        public void HighlightInstancesOnDrawing(bool bHighlight)
        {
            List<McDbEntity> instancesList;
            // When the node has no instances, or GetInstances fails, nothing is highlighted or
            // cleared.
            if (!GetInstances(out instancesList))
            {
                return;
            }

            if (null == instancesList || 0 >= instancesList.Count)
            {
                return;
            }

            // Null entries are skipped and repeated entity IDs collapse into one, so each entity
            // is passed to the helper once.
            HashSet<McObjectId> entitiesIDs = new HashSet<McObjectId>();
            foreach (McDbEntity instance in instancesList)
            {
                if (null != instance)
                {
                    entitiesIDs.Add(instance.ID);
                }
            }

            if (bHighlight)
            {
                // Both branches use the project manager's static highlight helper with the same
                // set of IDs.
                System.Drawing.Color objEnabled = KmUtil.ColorObjEnabled;
                KmProjectManagerViewModel.sProjNodesHighlightHelper.HighlightObjects(entitiesIDs, objEnabled, false, false); // colorized selected drawing instances
            }
            else
            {
                KmProjectManagerViewModel.sProjNodesHighlightHelper.ClearHighlightObjects(entitiesIDs);
            }
        }

        //==========================================================================================================
        protected virtual bool Update_InstancesCount()
        {
            // A failed GetInstances counts as zero. For example, if a node's instances drop from 4
            // to 0, InstancesCount becomes 0 and the method returns true; a second call then
            // returns false.
            int currentCount = 0;

            List<McDbEntity> instancesList;
            if (GetInstances(out instancesList))
            {
                if (null != instancesList)
                {
                    currentCount = instancesList.Count;
                }
            }

            if (InstancesCount != currentCount)
            {
                InstancesCount = currentCount;
                return true;
            }

            return false;
        }

        //==========================================================================================================
        protected virtual ImageSource _GetImageSource()
        {
            // Base nodes have no image. Derived nodes return their own, and OnThemeChanged calls
            // this again when the theme changes.
            return null;
        }

        //==========================================================================================================
        public virtual void OnPrecisionChanged()
        {
            // Здесь нужно делать проход по узлам дерева и если требуется сбрасывать Name

            // !its important to Update [Designation] and [Position] after Precision change!

            if (null != m_children)
            {
                // The base implementation only forwards the call down the tree, in unsorted order.
                // An override that refreshes its own text needs the base call to reach its
                // descendants.
                foreach (object node in m_children)
                {
                    if (null != node)
                    {
                        KmNodeViewModel nodeVM = node as KmNodeViewModel;
                        if (null != nodeVM)
                        {
                            nodeVM.OnPrecisionChanged();
                        }
                    }
                }
            }
        }

        //==========================================================================================================
        public void OnChildrenViewChanged()
        {
            // Marks this node so that its children's path lines are rebuilt by the next
            // UpdatePathLines that reaches it while it is expanded.
            if (!m_bNeedToUpdateChildrenPathLines)
            {
                m_bNeedToUpdateChildrenPathLines = true;
            }

            // Marks this node and then its ancestors for checking, stopping at the first ancestor
            // that is already marked. Example: with root A, folder B and group C all unmarked, a
            // change in C's children marks C, B and A. A second change under C finds C already
            // marked and walks no further.
            if (!m_bCheckChildrenPathLines)
            {
                m_bCheckChildrenPathLines = true;

                KmNodeViewModel parent = Parent;
                while (null != parent)
                {
                    if (parent.CheckChildrenPathLines)
                    {
                        break;
                    }
                    parent.CheckChildrenPathLines = true;

                    parent = parent.Parent;
                }
            }
        }

        //==========================================================================================================
        private void ChildrenView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change reported by the sorted view lands here, including the Reset raised by a
            // refresh.
            OnChildrenViewChanged();
        }

        //==========================================================================================================
        protected bool AddChildNode(KmNodeViewModel childNodeVM)
        {
            // The node is cached before it enters the collection, so when the view raises its
            // change the node can already be found through the cache lookups. A duplicate ID
            // replaces the earlier cache entry, while both nodes stay in m_children.
            if (null == m_children)
            {
                return false;
            }

            if (null != m_ChildNodesCache)
            {
                m_ChildNodesCache.AddNode(childNodeVM);
            }

            m_children.Add(childNodeVM);
            return true;
        }

        //==========================================================================================================
        protected bool RemoveChildNode(ITreeViewModelEx childNodeVM)
        {
            // Deselecting the subtree and removing from the cache both happen before the
            // membership check. A node that is not actually a child is still deselected and its ID
            // dropped from the cache, even though false is returned.
            KmNodeViewModel childNode = childNodeVM as KmNodeViewModel;
            if (null != childNode)
            {
                childNode.RemoveFromSelection();
            }

            if (null != m_ChildNodesCache)
            {
                m_ChildNodesCache.RemoveNode(childNode);
            }

            if (null == m_children)
            {
                return false;
            }

            if (!m_children.Contains(childNodeVM))
            {
                return false;
            }

            m_children.Remove(childNodeVM);
            return true;
        }

        //==========================================================================================================
        protected bool ClearChildNodes()
        {
            if (null == m_children)
            {
                return false;
            }

            // Every child subtree is deselected before the collection is emptied, so no removed
            // node stays selected.
            foreach (object childNode in m_children)
            {
                if (null != childNode)
                {
                    KmNodeViewModel childNodeVM = childNode as KmNodeViewModel;
                    if (null != childNodeVM)
                    {
                        childNodeVM.RemoveFromSelection();
                    }
                }
            }

            if (null != m_ChildNodesCache)
            {
                m_ChildNodesCache.ClearAll();
            }

            m_children.Clear();
            return true;
        }

        //==========================================================================================================
        protected KmNodeViewModel GetChildNode(McObjectId projNodeID)
        {
            // The lookup uses the cache only; m_children is not scanned. A child is found only if
            // it was added through AddChildNode. Group reference nodes and the views folder sit in
            // separate cache slots and are never returned here.
            if (null == m_children)
            {
                return null;
            }

            if (null != m_ChildNodesCache)
            {
                KmNodeViewModel childNode = m_ChildNodesCache.GetNode(projNodeID);
                if (null != childNode)
                {
                    return childNode;
                }
            }

            return null;
        }

        //==========================================================================================================
        protected KmGroupReferenceNodeViewModel GetChildGroupRefNode(McObjectId originalGroupNodeID)
        {
            // Looks only in the group-reference bucket, which AddNode keys by each reference
            // node's ProjectNodeID.
            if (null == m_children)
            {
                return null;
            }

            if (null != m_ChildNodesCache)
            {
                KmGroupReferenceNodeViewModel grfNode = m_ChildNodesCache.GetGroupRefNode(originalGroupNodeID);
                if (null != grfNode)
                {
                    return grfNode;
                }
            }

            return null;
        }

        //==========================================================================================================
        protected KmViewsFolderViewModel GetChildViewsFolderNode()
        {
            // A node holds at most one views folder; the cache keeps the last one added.
            if (null == m_children)
            {
                return null;
            }

            if (null != m_ChildNodesCache)
            {
                return m_ChildNodesCache.GetViewsFolderNode();
            }

            return null;
        }

        //==========================================================================================================
        /// <param name="bForceUpdate">
        /// Means that update process must be anyway, even if [m_PathLinesParentVM.TreePathLines_ProjectTreeRevision <= m_TreePathLines_ProjectTreeRevision]
        /// For example when IsExpanded is changed or Activate Group commands are executed
        /// </param>
        /// <param name="bClear_CheckChildrenPathLines_OnParents">
        /// When called from <see cref="KmProjectManagerViewModel.CheckPathLines"/>
        /// </param>
        protected void UpdatePathLines(bool bForceUpdate, bool bClear_CheckChildrenPathLines_OnParents)
        {
            // First decides whether this node's own lines must be rebuilt, then whether, and
            // which, children to visit. Revisions are stamps of the global
            // KmProjectManagerViewModel.ProjectTreeRevision. A node is stale when its parent was
            // rebuilt at a later revision than the node itself.
            bool bDoUpdate = false;

            // Check if parent path lines changed and require this node to update its path lines
            //
            if (this is KmRootNodeViewModel)
            {
                // Root part of the tree can not have parent. 
                // It's own tree is updated only when parent nodes are updated and not vice versa:
                // parent nodes are never updated and stays with obsolete TreePathLines_ProjectTreeRevision

                // Just to make sure that update process will be first
                if (0 > m_TreePathLines_ProjectTreeRevision)
                {
                    // For the root, -1 means its lines were never built. After the first build,
                    // only a forced call rebuilds it again.
                    bDoUpdate = true;
                }
            }
            else
            {
                // This part of the tree must be updated when changes occured, detected by TreePathLines_ProjectTreeRevision
                if (null != Parent)
                {
                    // Example: a parent stamped 7 and this node stamped 5 triggers a rebuild,
                    // while equal stamps of 7 do not. A non-root node without a parent rebuilds
                    // only when forced.
                    if (Parent.m_TreePathLines_ProjectTreeRevision > m_TreePathLines_ProjectTreeRevision)
                    {
                        bDoUpdate = true;
                    }
                }
            }

            // If forced update (i.e. "Activate All Groups" and others)
            if (!bDoUpdate)
            {
                if (bForceUpdate)
                {
                    bDoUpdate = true;
                }
            }

            // Process path lines calculation

            if (bDoUpdate) // Update for this specific node
            {
                IPathLinesUtils.BuildPathLines(this);

                // Invalidate        
                // Used to detect current tree state and require update of children path lines
                m_TreePathLines_ProjectTreeRevision = KmProjectManagerViewModel.ProjectTreeRevision; 

                // A rebuild of this node also marks its children for rebuilding.
                if (!m_bNeedToUpdateChildrenPathLines)
                {
                    m_bNeedToUpdateChildrenPathLines = true;
                }
            }

            // Early termination (nothing to do with children) ...
            if (!m_bCheckChildrenPathLines && !bDoUpdate)
            {
                // Returns without visiting children or changing any flag when nothing here is
                // marked, unless a child rebuild is pending and the node is expanded. A collapsed
                // node with a pending child rebuild also returns here and keeps its flags, so its
                // children are rebuilt once it is expanded.
                if (!(m_bNeedToUpdateChildrenPathLines && IsExpanded))
                {
                    return;
                }
            }

            // If expanded then children must be checked as well
            if (IsExpanded)
            {
                // Every child is revisited when this node was rebuilt or has a pending child
                // update. Otherwise only the children marked through CheckChildrenPathLines are
                // visited, and unmarked branches are skipped.
                bool bUpdateAllChildren =
                    m_bNeedToUpdateChildrenPathLines | bDoUpdate;

                if (bUpdateAllChildren || m_bCheckChildrenPathLines) // update or check path lines on children
                {
                    if (null != m_children)
                    {
                        foreach (object node in m_children)
                        {
                            KmNodeViewModel nodeVM = node as KmNodeViewModel;
                            if (null != nodeVM)
                            {
                                if (bUpdateAllChildren || nodeVM.CheckChildrenPathLines)
                                {
                                    // Children of a rebuilt node are called with force set, so
                                    // each rebuilds even if its stamp is current, and the force
                                    // carries on through their expanded descendants. Passing false
                                    // keeps each child from walking up the parent chain, since
                                    // this node clears its own mark below.
                                    nodeVM.UpdatePathLines(bForceUpdate | bUpdateAllChildren, false);
                                }
                            }
                        }
                    }
                }

                m_bNeedToUpdateChildrenPathLines = false; // path lines for children nodes are updated and no longer required
            }

            m_bCheckChildrenPathLines = false; // path lines checks for children nodes are performed and no longer required

            // Only a call that asks for it clears the marks on ancestors. The walk stops at the
            // first ancestor that is already unmarked.
            if (bClear_CheckChildrenPathLines_OnParents)
            {
                KmNodeViewModel parent = Parent;
                while (null != parent)
                {
                    if (!parent.CheckChildrenPathLines)
                    {
                        break;
                    }
                    parent.CheckChildrenPathLines = false;

                    parent = parent.Parent;
                }
            }
        }

        //==========================================================================================================
        protected void Update_ActiveGroupPath_ChildIndex(KmGroupNodeViewModel activeGroupPathChildNode)
        {
            // The index stays -1 when the node is collapsed, when no child is given, when no view
            // exists, or when the child is not in the view.
            int iActiveGroupPath_ChildIndex = -1;

            // Здесь нельзя использовать "(EditableChildrenView as ICollectionView)", потому что в таком случае "IndexOf" вернёт неверный индекс.
            if (IsExpanded &&
                null != activeGroupPathChildNode &&
                null != EditableChildrenView)
            {
                iActiveGroupPath_ChildIndex = EditableChildrenView.IndexOf(activeGroupPathChildNode);
            }

            ActiveGroupPath_ChildIndex = iActiveGroupPath_ChildIndex;
        }

        //==========================================================================================================
        protected void RemoveFromSelection()
        {
            // Without a multiselection view model, nothing is removed and the children are not
            // visited. Otherwise the subtree is deselected depth first, passing false in the
            // argument that SetIsSelected fills from bUpdateToolbarCommands. Unlike SetIsSelected,
            // this neither clears the drawing highlight nor raises an IsSelected change.
            if (null == m_TreeViewMultiselectionViewModel)
            {
                return;
            }

            if (IsSelected)
            {
                m_TreeViewMultiselectionViewModel.RemoveFromMultiselection(this, false);
            }

            if (null != m_children)
            {
                foreach (object childNode in m_children)
                {
                    if (null != childNode)
                    {
                        KmNodeViewModel childNodeVM = childNode as KmNodeViewModel;
                        if (null != childNodeVM)
                        {
                            childNodeVM.RemoveFromSelection();
                        }
                    }
                }
            }
        }

        //==========================================================================================================
        // ExportBlocksToLibrary (takes tree as execution context) must update command button state right after this node's state change
        public void SetIsSelected(bool isSelected, bool bUpdateToolbarCommands)
        {
            // Without a multiselection view model the old state reads false. A request to select
            // then proceeds, but the new state also stays false, so no highlight is drawn, yet
            // PropertyChanged is still raised.
            bool oldIsSelected = false;

            if (null != m_TreeViewMultiselectionViewModel)
            {
                oldIsSelected = m_TreeViewMultiselectionViewModel.IsItemSelected(this);
            }

            if (isSelected == oldIsSelected)
            {
                return;
            }

            bool newIsSelected = oldIsSelected;

            if (null != m_TreeViewMultiselectionViewModel)
            {
                if (isSelected)
                {
                    m_TreeViewMultiselectionViewModel.AddToMultiselection(this, bUpdateToolbarCommands);
                }
                else
                {
                    m_TreeViewMultiselectionViewModel.RemoveFromMultiselection(this, bUpdateToolbarCommands);
                }

                newIsSelected = m_TreeViewMultiselectionViewModel.IsItemSelected(this);
            }

            // The highlight follows what the multiselection view model actually did, not what was
            // requested, so a refused selection draws nothing.
            if (newIsSelected != oldIsSelected)
            {
                HighlightInstancesOnDrawing(newIsSelected);
            }

            NotifyPropertyChanged(() => IsSelected);
        }

        #region === POPUP ROOTS ===

        //==========================================================================================================
        public virtual bool CanExecute_Edit()
        {
            // Base nodes report that they cannot be edited, and their Edit does nothing.
            return false;
        }

        //==========================================================================================================
        public virtual void Edit()
        {
        }

        #endregion // === POPUP ROOTS ===

        #region === MEMBERS ===

        //==========================================================================================================
        public static Dictionary<McObjectId, bool> ExpandDictionary = new Dictionary<McObjectId, bool>();

        //==========================================================================================================
        private class ChildNodesCache
        {
            /// <summary>
            /// Splits the children into three buckets so lookups use a dictionary instead of a scan
            /// of m_children. The buckets are a single slot for the views folder, group reference
            /// nodes keyed by ProjectNodeID, and all other nodes keyed by ProjectNodeID. Adding a
            /// second views folder replaces the first, and a repeated ID overwrites the older
            /// entry.
            /// </summary>
            private KmViewsFolderViewModel m_ViewFolderNode = null;

            private Dictionary<McObjectId, KmNodeViewModel> m_IdToChildNodeDict =
                new Dictionary<McObjectId, KmNodeViewModel>();

            private Dictionary<McObjectId, KmGroupReferenceNodeViewModel> m_GroupRefIdToChildNodeDict =
                new Dictionary<McObjectId, KmGroupReferenceNodeViewModel>();

            public bool AddNode(KmNodeViewModel childNode)
            {
                if (null == childNode)
                {
                    return false;
                }

                KmViewsFolderViewModel viewFolderNode = childNode as KmViewsFolderViewModel;
                if (null != viewFolderNode)
                {
                    m_ViewFolderNode = viewFolderNode;
                    return true;
                }

                KmGroupReferenceNodeViewModel groupRefNode = childNode as KmGroupReferenceNodeViewModel;
                if (null != groupRefNode)
                {
                    m_GroupRefIdToChildNodeDict[groupRefNode.ProjectNodeID] = groupRefNode;
                    return true;
                }

                m_IdToChildNodeDict[childNode.ProjectNodeID] = childNode;
                return true;
            }

            public bool RemoveNode(KmNodeViewModel childNode)
            {
                if (null == childNode)
                {
                    return false;
                }

                // Any views folder clears the slot, whether or not it is the one stored.
                if (childNode is KmViewsFolderViewModel)
                {
                    m_ViewFolderNode = null;
                    return true;
                }

                KmGroupReferenceNodeViewModel groupRefNode = childNode as KmGroupReferenceNodeViewModel;
                if (null != groupRefNode)
                {
                    // Removal is by ID alone, so this also drops a different cached node that
                    // shares the same ID.
                    if (m_GroupRefIdToChildNodeDict.ContainsKey(groupRefNode.ProjectNodeID))
                    {
                        m_GroupRefIdToChildNodeDict.Remove(groupRefNode.ProjectNodeID);
                        return true;
                    }

                    return false;
                }

                if (m_IdToChildNodeDict.ContainsKey(childNode.ProjectNodeID))
                {
                    m_IdToChildNodeDict.Remove(childNode.ProjectNodeID);
                    return true;
                }

                return false;
            }

            public KmNodeViewModel GetNode(McObjectId prjNodeID)
            {
                KmNodeViewModel childNode = null;
                if (m_IdToChildNodeDict.TryGetValue(prjNodeID, out childNode))
                {
                    return childNode;
                }

                return null;
            }

            public KmGroupReferenceNodeViewModel GetGroupRefNode(McObjectId originalGroupPrjNodeID)
            {
                KmGroupReferenceNodeViewModel groupRefNode = null;
                if (m_GroupRefIdToChildNodeDict.TryGetValue(originalGroupPrjNodeID, out groupRefNode))
                {
                    return groupRefNode;
                }

                return null;
            }

            public KmViewsFolderViewModel GetViewsFolderNode()
            {
                return m_ViewFolderNode;
            }

            public void ClearAll()
            {
                m_IdToChildNodeDict.Clear();
                m_GroupRefIdToChildNodeDict.Clear();
                m_ViewFolderNode = null;
            }
        }

        //==========================================================================================================
        public class DefaultChildrenComparer : IComparer
        {
            /// <summary>
            /// Orders by Name using String.CompareTo, which compares with the current culture.
            /// Objects that are not KmNodeViewModel compare as if their name were null.
            /// </summary>
            public int Compare(object x, object y)
            {
                string strX = null;
                string strY = null;

                KmNodeViewModel nodeVM_X = x as KmNodeViewModel;
                if (null != nodeVM_X)
                {
                    strX = nodeVM_X.Name;
                }

                KmNodeViewModel nodeVM_Y = y as KmNodeViewModel;
                if (null != nodeVM_Y)
                {
                    strY = nodeVM_Y.Name;
                }

                return CompareStrings(strX, strY);
            }

            /// <summary>
            /// Null sorts before any string: ("B", null) gives 1, (null, "A") gives -1, and two
            /// nulls give 0.
            /// </summary>
            public static int CompareStrings(string strX, string strY)
            {
                if (null == strX && null == strY)
                {
                    return 0;
                }

                if (null != strX)
                {
                    if (null != strY)
                    {
                        return strX.CompareTo(strY);
                    }
                    else
                    {
                        return 1;
                    }
                }

                if (null != strY)
                {
                    if (null != strX)
                    {
                        return strX.CompareTo(strY);
                    }
                    else
                    {
                        return -1;
                    }
                }

                return 0;
            }
        }



        //==========================================================================================================
        private McObjectId m_projectNodeID = McObjectId.Null;
        protected McObjectId m_LinkTo_ProjectNodeID = McObjectId.Null;

        //==========================================================================================================
        protected long m_ChildrenProjectTreeRevision = -1;

        /// <summary>
        /// -1 marks lines that were never built. UpdatePathLines compares this stamp with the
        /// parent's stamp and overwrites it with the global project tree revision after each
        /// rebuild.
        /// </summary>
        private long m_TreePathLines_ProjectTreeRevision = -1;

        /// <summary>
        /// Created once per node and kept in step with m_children by AddChildNode, RemoveChildNode
        /// and ClearChildNodes. GetChildNode, GetChildGroupRefNode and GetChildViewsFolderNode find
        /// only children that went through those methods.
        /// </summary>
        private ChildNodesCache m_ChildNodesCache = new ChildNodesCache();

        /// <summary>
        /// Set once in the constructor. It is null for a root node, which ends every walk up the
        /// parent chain.
        /// </summary>
        private KmNodeViewModel m_parent;
        /// <summary>
        /// The unsorted source of the sorted children view. Path-line indices come from the view,
        /// not from positions in this collection.
        /// </summary>
        private ObservableCollection<ITreeViewModelEx> m_children = new ObservableCollection<ITreeViewModelEx>();

        /// <summary>
        /// Passed in by the constructor. Selection state lives only in this object, and IsSelected,
        /// SetIsSelected and RemoveFromSelection all go through it.
        /// </summary>
        protected ITreeViewMultiselectionViewModel m_TreeViewMultiselectionViewModel;

        //==========================================================================================================
        // View of children collection to provide methods for sorting, filtering, grouping, and maintaining a notion of a current item provided by "ListCollectionView" class 
        private ListCollectionView m_childrenView;

        //==========================================================================================================
        private string m_strDesignation = string.Empty;
        //! It's THE RIGHT PLACE and THE RIGHT WAY to implement Designation and Position for editable columns binding (at least for a while)

        private string m_strPosition = string.Empty;

        //==========================================================================================================
        private RfElementType.RfTypeData m_RfTypeData;
        // It's THE RIGHT PLACE and THE RIGHT WAY to implement RfTypeType for Multicad properties binding

        //==========================================================================================================
        private string m_strMaterial = string.Empty;
        // It's THE RIGHT PLACE and THE RIGHT WAY to implement Material for Multicad properties binding

        //==========================================================================================================
        protected KmProjectNodeTypeDescriptor m_TypeDescriptor = null;

        //==========================================================================================================
        private bool m_bAreDrawingInstancesSelectedWithin = false;

        //==========================================================================================================
        private int m_iInstancesCount = 0;

        //==========================================================================================================
        private ImageSource m_image = null;

        //==========================================================================================================
        private bool m_bNeedToUpdateChildrenPathLines = false;

        //==========================================================================================================
        private bool m_bCheckChildrenPathLines = false;

        //==========================================================================================================
        private bool m_ActiveGroupPath = false;

        //==========================================================================================================
        private int m_ActiveGroupPath_ChildIndex = -1;

        //==========================================================================================================
        private ObservableCollection<eTreePathLine> m_TreePathLinesColl =
            new ObservableCollection<eTreePathLine>();

        #endregion // === END: MEMBERS ===
    }
}
