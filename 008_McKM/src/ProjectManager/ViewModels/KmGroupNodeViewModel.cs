/*
 * Keeps one project group's tree node in step with its KmGroup model object and presents the
 * group's name, designation, position, count and active state to the tree with change
 * notifications. Synchronize passes into InternalSynchronize. That method rebuilds the child nodes
 * only while the node is expanded and the project tree revision has moved on. While the node is
 * collapsed it keeps either a single placeholder child or none. The Name setter does not store
 * anything itself: it issues a project-manager command, and the new name only appears after the
 * model is synchronized back. Context-menu lists are cached in static dictionaries keyed by
 * project type and shared by every instance. The nested comparer decides the order of the
 * children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Text.Rtf;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

using McKM.UI;
using McKM.UI.Interfaces;

namespace McKM.ProjectManager.ViewModels
{
  /// <summary>
  /// The clear-count-override interface is served by ClearCountOverrideProjectManagerCommand and
  /// ResetCountOverride further down.
  /// </summary>
  public class KmGroupNodeViewModel : KmNodeViewModel,
      IKmProjectNodeClearCountOverride

  {
    #region Fields

    /// <summary>
    /// Each list is built once, by the first instance of a given project type that asks for a menu,
    /// and every later instance of that type then gets the same list object back.
    /// </summary>
    private static Dictionary<KmProject.PrjType, List<ICommandItem>> m_ContextMenuCommands =
      new Dictionary<KmProject.PrjType, List<ICommandItem>>();
    /// <summary>
    /// Same layout as the plain menu cache, with CommandInclInSpec added at the end. GetContextMenu
    /// returns this list only for groups whose RfAssemblyType is not NA.
    /// </summary>
    private static Dictionary<KmProject.PrjType, List<ICommandItem>> m_RfGroupContextmenuCommands =
      new Dictionary<KmProject.PrjType, List<ICommandItem>>();

    private bool m_IsActive;
    private int m_Count;
    /// <summary>
    /// Stays Unk until Update_ProjectType reads the model, and it picks the key used for both
    /// context-menu caches.
    /// </summary>
    private KmProject.PrjType m_GroupPrjType = KmProject.PrjType.Unk;
    private RfAssemblyTypes m_RfAssemblyType;
    
    private bool m_IsCountOverriden;

    private bool m_bContains3DViews;

    #endregion

    #region Constructors

    /// <summary>
    /// This public constructor always creates a non-reference node. Only callers of the protected
    /// overload can pass isReference as true.
    /// </summary>
    public KmGroupNodeViewModel(KmGroup group, KmNodeViewModel parentVM,
      ITreeViewMultiselectionViewModel treeViewMultiselectionVM) :
      this(group, parentVM, treeViewMultiselectionVM, false)
    { }

    /// <summary>
    /// IsReference has to be set before Synchronize, because the child rebuild, count, position and
    /// type-descriptor logic all branch on it. Synchronize has to run before Image is set, because
    /// the image depends on IsActive, which UpdateIsActive sets during synchronization.
    /// </summary>
    protected KmGroupNodeViewModel(KmGroup group, KmNodeViewModel parentVM,
      ITreeViewMultiselectionViewModel treeViewMultiselectionVM, bool isReference) :
      base(group.PrjNode, parentVM, treeViewMultiselectionVM)
    {
      IsReference = isReference;
      Synchronize(group);
      Image = _GetImageSource();

      // The handler is attached to a static event of KmPMHelper. Every constructed group node
      // therefore takes part in spec-type changes.
      KmPMHelper.OnSpecTypesChanged += OnSpecTypesChanged;
    }

    #endregion

    #region Properties

    public bool IsReference { get; protected set; }

    /// <summary>
    /// A change also calls the parent's OnChildrenViewChanged, so the parent's children view is
    /// refreshed as well as this node's binding.
    /// </summary>
    public bool IsActive
    {
      get
      {
        return m_IsActive;
      }

      protected set
      {
        if (value != m_IsActive)
        {
          m_IsActive = value;
          if (Parent != null)
            Parent.OnChildrenViewChanged();
          NotifyPropertyChanged(() => IsActive);
        }
      }
    }

    private string m_strName = string.Empty;
    /// <summary>
    /// The getter returns the RTF-filtered name cached by UpdateName. The setter leaves m_strName
    /// unchanged. It loads the static KmPMHelper command fields (command, node ID, value, no
    /// view-model sync) and then calls RunCommand, so all four assignments must come before that
    /// call.
    /// </summary>
    public override string Name
    {
      get
      {
        return m_strName;
      }
      set
      {
        KmPMHelper.Command_DontSynchronizeViewModel = true;
        KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetName;
        KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
        KmPMHelper.Command_SetValue = value;
        KmPMHelper.RunCommand();
      }
    }

    /// <summary>
    /// Children are built lazily. Each time the node reports expanded, it rebuilds its children
    /// without refreshing its own properties, then updates the children's drawing-instance flags
    /// and the path lines. Collapsing triggers no extra work.
    /// </summary>
    public override bool IsExpanded
    {
      get
      {
        return base.IsExpanded;
      }
      set
      {
        base.IsExpanded = value;
        if (IsExpanded)
        {
          var ctxGroup = GetGroup();
          if (ctxGroup != null)
            InternalSynchronize(ctxGroup, true, false);
          UpdateChildren_AreDrawingInstancesSelectedWithin();
          UpdatePathLines(false, true);
        }
      }
    }

    public override bool AllowCopyCommands
    {
      get
      {
        return true;
      }
    }

    public override bool AllowCutCommands
    {
      get
      {
        return true;
      }
    }

    public int Count
    {
      get
      {
        return m_Count;
      }
      protected set
      {
        if (value != m_Count)
        {
          m_Count = value;
          NotifyPropertyChanged(() => Count);
        }
      }
    }

    /// <summary>
    /// A new comparer is returned on each access. GroupChildComparer holds no state, so nothing
    /// carries over between sorts.
    /// </summary>
    protected override IComparer ChildrenComparer
    {
      get
      {
        return new GroupChildComparer();
      }
    }

    public KmProject.PrjType GroupPrjType
    {
      get
      {
        return m_GroupPrjType;
      }
    }

    public RfAssemblyTypes RfAssemblyType
    {
      get
      {
        return m_RfAssemblyType;
      }
    }

    public bool IsCountOverriden
    {
      get
      {
        return m_IsCountOverriden;
      }
      protected set
      {
        if (value != m_IsCountOverriden)
        {
          m_IsCountOverriden = value;
          NotifyPropertyChanged(() => IsCountOverriden);
        }
      }
    }

    /// <summary>
    /// Update_TypeDescriptor reads this flag to decide whether the assembly colour property is
    /// shown.
    /// </summary>
    private bool Contains3DViews
    {
      get
      {
        return m_bContains3DViews;
      }
      set
      {
        if (value != m_bContains3DViews)
        {
          m_bContains3DViews = value;
          NotifyPropertyChanged(() => Contains3DViews);
        }
      }
    }

    public KmProjectManagerCommand ClearCountOverrideProjectManagerCommand
    {
      get
      {
        return KmProjectManagerCommand.kGroup_ClearCountOverride;
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Looks the model object up by ProjectNodeID on every call, and the result may be null if the
    /// group no longer resolves.
    /// </summary>
    public KmGroup GetGroup()
    {
      return KmPMHelper.GetGroup(ProjectNodeID);
    }

    /// <summary>
    /// Returns false for null or for any object that is not a KmGroup. Children are only rebuilt if
    /// the node is expanded at that moment. The true/false result reports only whether the name
    /// changed, not any other property.
    /// </summary>
    public override bool Synchronize(object modelObject)
    {
      var ctxGroup = modelObject as KmGroup;
      return ctxGroup != null && InternalSynchronize(ctxGroup, IsExpanded, true);
    }

    /// <summary>
    /// Rebuilds children by reconciliation. Every current child starts in notSynchronizedNodes.
    /// Each model object found in the group either matches an existing child by project node ID,
    /// which is then taken off that list and synchronized, or gets a new child view model. Whatever
    /// is left on the list at the end is removed. The work is skipped for reference nodes and
    /// whenever the stored revision already matches KmProjectManagerViewModel.ProjectTreeRevision.
    /// </summary>
    private bool InternalSynchronize(KmGroup group, bool bSynchronizeChildren,
      bool bSynchronizeProperties)
    {
      if (bSynchronizeChildren)
      {
        if (IsReference) // avoid wasting time for reference
        { }
        else
        {
          if (KmProjectManagerViewModel.ProjectTreeRevision == m_ChildrenProjectTreeRevision)
          {
          }
          else
          {
            var selectedNodesGuidsSet = new HashSet<McObjectId>();
            // The position-change flag is removed from the shared set as soon as it is seen, so it
            // is acted on once. It is only checked when the revision has changed. The metaobject,
            // plate and Rf metaobject children are then removed so they are recreated below, and
            // the IDs of the selected ones are kept so their selection can be restored.
            if (McKM.UI.KmPMHelper.ShowPositionChanged_GroupsNodesSet.Contains(ProjectNodeID))
            {
              McKM.UI.KmPMHelper.ShowPositionChanged_GroupsNodesSet.Remove(ProjectNodeID);

              if (Children != null)
              {
                // The matching children are collected into a separate list first, so Children is
                // not modified while it is being enumerated.
                var curObjsPosNumVMList = new List<KmNodeViewModel>();
                foreach (var node in Children)
                {
                  if (node == null)
                    continue;

                  var kmMetaObjectVM = node as KmMetaObjectViewModel;
                  if (kmMetaObjectVM != null)
                  {
                    curObjsPosNumVMList.Add(kmMetaObjectVM);
                  }
                  else
                  {
                    var kmPlateVM = node as KmPlateViewModel;
                    if (kmPlateVM != null)
                    {
                      curObjsPosNumVMList.Add(kmPlateVM);
                    }
                    else
                    {
                      var rfMetaObjectVM = node as RfMetaObjectViewModel;
                      if (rfMetaObjectVM != null)
                        curObjsPosNumVMList.Add(rfMetaObjectVM);
                    }
                  }
                }
                foreach (var childNodeVM in curObjsPosNumVMList)
                {
                  if (childNodeVM != null)
                  {
                    if (childNodeVM.IsSelected)
                    {
                      if (!childNodeVM.ProjectNodeID.IsNull)
                        selectedNodesGuidsSet.Add(childNodeVM.ProjectNodeID);
                    }
                    RemoveChildNode(childNodeVM);
                  }
                }
              }
            }

            // Set to the subgroup whose ActiveGroupPath is true. If several subgroups qualify, the
            // last one in GetSubGroups order wins, and it is then passed to
            // Update_ActiveGroupPath_ChildIndex.
            KmGroupNodeViewModel activeChildNodeVM = null;
            // Starts as a copy of all current children, including a null placeholder left from the
            // collapsed state, so any child the model no longer has ends up in RemoveChildNode
            // below.
            var notSynchronizedNodes = new List<ITreeViewModelEx>();
            if (Children != null)
              notSynchronizedNodes.AddRange(Children);

            if (group != null)
            {
              #region Groups
              // Existing subgroup nodes are synchronized with the two-argument Synchronize. New
              // ones synchronize themselves inside their constructor.
              var subGroups = group.GetSubGroups(); // Do not optimize for IsReference 
              if (subGroups != null)
              {
                foreach (var subGroup in subGroups)
                {
                  if (subGroup == null || subGroup.PrjNode == null)
                    continue;

                  var subGroupVM = GetChildNode(subGroup.PrjNode.ID) as KmGroupNodeViewModel;
                  if (subGroupVM != null)
                  {
                    notSynchronizedNodes.Remove(subGroupVM);
                    subGroupVM.Synchronize(subGroup, true);
                  }
                  else
                  {
                    subGroupVM = new KmGroupNodeViewModel(subGroup, this, m_TreeViewMultiselectionViewModel);
                    if (subGroupVM != null)
                      AddChildNode(subGroupVM);
                  }

                  if (subGroupVM.ActiveGroupPath)
                    activeChildNodeVM = subGroupVM;
                }
              }
              #endregion

              #region Refs
              // Assembly occurrences contained in the group become KmGroupReferenceNodeViewModel
              // children, matched through GetChildGroupRefNode instead of GetChildNode.
              var refs = group.GetContainingAsmOccs();
              if (refs != null)
              {
                foreach (var gr in refs)
                {
                  if (gr == null || gr.PrjNode == null)
                    continue;

                  var groupRefVM = GetChildGroupRefNode(gr.PrjNode.ID);
                  if (groupRefVM != null)
                  {
                    notSynchronizedNodes.Remove(groupRefVM);
                    groupRefVM.Synchronize(gr, true);
                  }
                  else
                  {
                    groupRefVM = new KmGroupReferenceNodeViewModel(gr, this, m_TreeViewMultiselectionViewModel);
                    AddChildNode(groupRefVM);
                  }
                }
              }
              #endregion

              #region Metaobjects
              // Each object is dispatched on its concrete type, tested in the order metaobject,
              // fence, plate, pile, bolted connection. An object matching none of them gets no
              // tree node and is only reported through McContext.DebugOutputMessage.
              var metaObjects = group.GetContainingAllKmMetaObjects(); // Do not optimize for IsReference 
              if (metaObjects != null)
              {
                foreach (var metaObject in metaObjects)
                {
                  if (metaObject == null || metaObject.PrjNode == null)
                    continue;

                  var metaObj = metaObject as KmMetaObject;
                  if (metaObj != null)
                  {
                    var metaObjectVM = GetChildNode(metaObj.PrjNode.ID) as KmMetaObjectViewModel;
                    if (metaObjectVM == null)
                    {
                      metaObjectVM = new KmMetaObjectViewModel(metaObj, this, m_TreeViewMultiselectionViewModel);
                      AddChildNode(metaObjectVM);

                      // Selection is restored only on newly created nodes, and only these three
                      // kinds (metaobject, plate, Rf metaobject) were removed for the position
                      // change. Fences, piles and bolted connections are always reused, so their
                      // selection is untouched.
                      if (selectedNodesGuidsSet.Contains(metaObjectVM.ProjectNodeID))
                        metaObjectVM.SetIsSelected(true, false);
                    }
                    else
                    {
                      notSynchronizedNodes.Remove(metaObjectVM);
                      metaObjectVM.Synchronize(metaObj, true);
                    }
                  }
                  else
                  {
                    var metaFence = metaObject as KmMetaFence;
                    if (metaFence != null)
                    {
                      var metaFenceVM = GetChildNode(metaFence.PrjNode.ID) as KmMetaFenceViewModel;
                      if (metaFenceVM == null)
                      {
                        metaFenceVM = new KmMetaFenceViewModel(metaFence, this, m_TreeViewMultiselectionViewModel);
                        AddChildNode(metaFenceVM);
                      }
                      else
                      {
                        notSynchronizedNodes.Remove(metaFenceVM);
                        metaFenceVM.Synchronize(metaFence, true);
                      }
                    }
                    else
                    {
                      var metaPlate = metaObject as KmMetaPlate;
                      if (metaPlate != null)
                      {
                        var plateVM = GetChildNode(metaPlate.PrjNode.ID) as KmPlateViewModel;
                        if (plateVM == null)
                        {
                          plateVM = new KmPlateViewModel(metaPlate, this, m_TreeViewMultiselectionViewModel);
                          AddChildNode(plateVM);

                          if (selectedNodesGuidsSet.Contains(plateVM.ProjectNodeID))
                            plateVM.SetIsSelected(true, false);
                        }
                        else
                        {
                          notSynchronizedNodes.Remove(plateVM);
                          plateVM.Synchronize(metaPlate, true);
                        }
                      }
                      else
                      {
                        var metaPile = metaObject as KmMetaPile;
                        if (metaPile != null)
                        {
                          var metaPileVM = GetChildNode(metaPile.PrjNode.ID) as KmMetaPileViewModel;
                          if (metaPileVM == null)
                          {
                            metaPileVM = new KmMetaPileViewModel(metaPile, this, m_TreeViewMultiselectionViewModel);
                            AddChildNode(metaPileVM);
                          }
                          else
                          {
                            notSynchronizedNodes.Remove(metaPileVM);
                            metaPileVM.Synchronize(metaPile, true);
                          }
                        }
                        else
                        {
                          var metaIncl = metaObject as KmMetaBoltedConnection;
                          if (metaIncl != null)
                          {
                            var metaInclVM = GetChildNode(metaIncl.PrjNode.ID) as KmMetaBoltedConnectionViewModel;
                            if (metaInclVM == null)
                            {
                              metaInclVM = new KmMetaBoltedConnectionViewModel(metaIncl, this, m_TreeViewMultiselectionViewModel);
                              AddChildNode(metaInclVM);
                            }
                            else
                            {
                              notSynchronizedNodes.Remove(metaInclVM);
                              metaInclVM.Synchronize(metaIncl, true);
                            }
                          }
                          else
                          {
                            var strBuilder = new StringBuilder("Warning! Can't create project manager tree node for the object."
                               + " Unexpected object type: ");
                            strBuilder.Append(metaObject.GetType());
                            McContext.DebugOutputMessage(strBuilder.ToString());
                          }
                        }
                      }
                    }
                  }
                }
              }
              #endregion

              #region Rf EMO
              // Rf metaobjects are identified by BasePrjNode rather than PrjNode, both when
              // null-checked and when matched against existing children.
              var emoObjects = group.GetContainedRfMetaObjects();
              if (emoObjects != null && emoObjects.Count > 0)
              {
                foreach (var emObj in emoObjects)
                {
                  if (emObj == null || emObj.BasePrjNode == null)
                    continue;

                  var emoVM = GetChildNode(emObj.BasePrjNode.ID) as RfMetaObjectViewModel;
                  if (emoVM == null)
                  {
                    emoVM = new RfMetaObjectViewModel(emObj, this, m_TreeViewMultiselectionViewModel);
                    AddChildNode(emoVM);

                    if (selectedNodesGuidsSet.Contains(emoVM.ProjectNodeID))
                      emoVM.SetIsSelected(true, false);
                  }
                  else
                  {
                    notSynchronizedNodes.Remove(emoVM);
                    emoVM.Synchronize(emObj, true);
                  }
                }
              }
              #endregion

              #region viewFolders
              // A group with views has exactly one views-folder child. If GetViews(true) returns
              // nothing, an existing folder stays in notSynchronizedNodes and is removed. A new
              // folder is synchronized before it is added, so it enters the tree already filled.
              var viewsInGroup = group.GetViews(true);
              if (viewsInGroup != null && viewsInGroup.Count > 0)
              {
                var viewFolderVM = GetChildViewsFolderNode();
                if (viewFolderVM != null)
                {
                  notSynchronizedNodes.Remove(viewFolderVM);
                  viewFolderVM.Synchronize(viewsInGroup);
                }
                else
                {
                  viewFolderVM = new KmViewsFolderViewModel(this, m_TreeViewMultiselectionViewModel);
                  if (viewFolderVM != null)
                  {
                    viewFolderVM.Synchronize(viewsInGroup);
                    AddChildNode(viewFolderVM);
                  }
                }
              }
              #endregion
            }

            // The active-path child index is updated before stale nodes are removed, using the
            // subgroup found above, or null if none is on the active path.
            Update_ActiveGroupPath_ChildIndex(activeChildNodeVM);

            foreach (var notSynchronizedNode in notSynchronizedNodes)
              RemoveChildNode(notSynchronizedNode);

            // Recording the revision makes later expand or sync calls cheap until the project tree
            // changes again. Those calls also leave the position-change flag of this group unread.
            m_ChildrenProjectTreeRevision = KmProjectManagerViewModel.ProjectTreeRevision;
          }
        }
      }
      else
      {
        if (!IsReference && group != null)
        {
          // A collapsed node only needs to know whether it has any content. If it does, a single
          // null child is added so the tree can show an expander without building real children.
          // An empty group has its children cleared instead.
          if (group.GetSubGroups().Count > 0 || group.GetViews(true).Count > 0 ||
              group.GetContainingMetaObjects().Count > 0 || group.GetContainingMetaPlates().Count > 0 ||
              group.GetContainingMetaPiles().Count > 0 || group.GetContainingMetaFences().Count > 0 ||
              group.GetContainedRfMetaObjects().Count > 0 ||
              (group.GetContainingAsmOccs() != null && group.GetContainingAsmOccs().Any()) ||
              (group.GetContainingAllKmMetaObjects() != null && group.GetContainingAllKmMetaObjects().Any()))
          {
            if (ChildrenCount == 0)
              AddChildNode(null);
          }
          else
          {
            if (ChildrenCount > 0)
              ClearChildNodes();
          }
        }
      }

      // Raised on every call, whether or not children were touched.
      NotifyPropertyChanged(() => IsExpanded);

      var bSynchronized = false;
      // The order of the updates matters. UpdateIsActive runs before the image is chosen, and
      // Update_Contains3DViews runs before Update_TypeDescriptor, which reads that flag. The
      // project type and Rf assembly type stored here are later used as keys and switches in
      // GetContextMenu. Position and count read the parent node, so they depend on Parent already
      // being set.
      if (bSynchronizeProperties)
      {
        ActiveGroupPath = KmProjectManagerViewModel.sActiveGroupPathIDs.Contains(ProjectNodeID.ToGuid());
        UpdateIsActive(group);
        Image = _GetImageSource();
        UpdateDesignation(group);
        UpdatePosition(group);
        UpdateCount(group);
        Update_Contains3DViews(group);
        Update_IsCountOverriden(group);
        Update_ProjectType(group);
        Update_RfAssemblyType(group);
        Update_InstancesCount();
        Update_TypeDescriptor(group);
        bSynchronized = UpdateName(group);
      }
      return bSynchronized;
    }

    /// <summary>
    /// Non-empty names are passed through RtfFilter.Filter before being compared. A null model name
    /// compares unequal to the initial empty string, so m_strName can become null and a
    /// notification is raised.
    /// </summary>
    private bool UpdateName(KmGroup g)
    {
      if (g != null)
      {
        var newName = g.Name;
        if (!string.IsNullOrEmpty(newName))
          newName = RtfFilter.Filter(newName, RtfFormat.TT, 
            RtfFeatures.None, RtfReaderFlags.None);
        if (string.Compare(m_strName, newName) != 0)
        {
          m_strName = newName;
          NotifyPropertyChanged(() => Name);
          return true;
        }
      }
      return false;
    }

    private bool UpdateIsActive(KmGroup g)
    {
      if (g != null)
      {
        var active = g.Active;
        if (active != IsActive)
        {
          IsActive = active;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Uses the same RTF filtering as UpdateName and writes the result to the inherited Designation
    /// only when the comparison finds a difference.
    /// </summary>
    private bool UpdateDesignation(KmGroup g)
    {
      if (g != null)
      {
        var newDesignation = g.Designation;
        if (!string.IsNullOrEmpty(newDesignation))
          newDesignation = RtfFilter.Filter(newDesignation, RtfFormat.TT,
            RtfFeatures.None, RtfReaderFlags.None);
        if (string.Compare(newDesignation, Designation) != 0)
        {
          Designation = newDesignation;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The position shown depends on the node kind. A reference node whose parent group has
    /// ShowAllObjsPosNum set shows the parent's GetAsmPosition for this group. Otherwise an Rf
    /// group shows RfAssemblyPos and an ordinary group shows Position. DisplayAsmPosition returns
    /// false for a null parent group, so parentGroup is never dereferenced when null.
    /// </summary>
    private bool UpdatePosition(KmGroup g)
    {
      if (g != null)
      {
        KmGroup parentGroup = null;
        var parentVM = Parent as KmGroupNodeViewModel;
        if (parentVM != null)
          parentGroup = KmPMHelper.GetGroup(parentVM.ProjectNodeID);
        var strPosition = string.Empty;
        if (DisplayAsmPosition(parentGroup))
          strPosition = parentGroup.GetAsmPosition(g).ToString();
        else
        {
          if (g.RfAssemblyType != RfAssemblyTypes.NA)
            strPosition = g.RfAssemblyPos;
          else
            strPosition = g.Position;
        }
        if (string.Compare(strPosition, Position) != 0)
        {
          Position = strPosition;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// A reference node counts how many occurrences of this group its parent group contains. It
    /// stays at 0 when the parent is not a group node or does not resolve. A normal node takes the
    /// model's Count.
    /// </summary>
    private bool UpdateCount(KmGroup g)
    {
      if (g != null)
      {
        var iCount = 0;
        if (IsReference)
        {
          KmGroup parentGroup = null;
          var parentVM = Parent as KmGroupNodeViewModel;
          if (parentVM != null)
            parentGroup = KmPMHelper.GetGroup(parentVM.ProjectNodeID);
          if (parentGroup != null)
            iCount = g.GetCountOfContainingAsmOccs(true, parentGroup);
        }
        else
          iCount = g.Count;
        if (iCount != Count)
        {
          Count = iCount;
          return true;
        }
      }
      return false;
    }

    private bool Update_IsCountOverriden(KmGroup g)
    {
      if (g != null)
      {
        var bOverriden = g.IsCountOverrided;
        if (bOverriden != IsCountOverriden)
        {
          IsCountOverriden = bOverriden;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Adds or removes the state-dependent property descriptors. It returns false only when the
    /// group or m_TypeDescriptor is null, and true otherwise, whether or not anything changed.
    /// Before InitTypeDescriptor has created the descriptor, calls from synchronization do nothing;
    /// InitTypeDescriptor calls this once at its end to catch up.
    /// </summary>
    private bool Update_TypeDescriptor(KmGroup g)
    {
      if (g == null)
        return false;

      if (m_TypeDescriptor == null)
        return false;

      #region Add/remove KmGroupPropertyDescriptor.eAsmPosition
      // The asm-position property exists only while DisplayAsmPosition is true. A non-reference Rf
      // group therefore always has it removed. If the parent group cannot be resolved, the
      // property is left as it is. When added, it gets sort order 5.
      if (IsReference || g.RfAssemblyType != RfAssemblyTypes.NA)
      {
        KmGroup parentGroup = null;
        var parentVM = Parent as KmGroupNodeViewModel;
        if (parentVM != null)
          parentGroup = KmPMHelper.GetGroup(parentVM.ProjectNodeID);
        if (parentGroup != null)
        {
          var bAddAsmPositiionProperty = DisplayAsmPosition(parentGroup);
          var strName = Enum.GetName(typeof(KmGroupPropertyDescriptor.eGroupProperty),
            KmGroupPropertyDescriptor.eGroupProperty.eAsmPosition);
          if (bAddAsmPositiionProperty)
          {
            var asmPosPropertyDescriptor = m_TypeDescriptor.GetProperty(strName);
            if (asmPosPropertyDescriptor == null)
            {
              var propertyDescriptor = new KmGroupPropertyDescriptor(this,
                KmGroupPropertyDescriptor.eGroupProperty.eAsmPosition);
              propertyDescriptor.iSortOrder = 5;
              m_TypeDescriptor.AddProperty(propertyDescriptor);
            }
          }
          else
            m_TypeDescriptor.RemoveProperty(strName);
        }
      }
      #endregion

      #region Find KmGroupPropertyDescriptors
      KmGroupPropertyDescriptor rfPositionPropertyDescriptor     = null;
      KmGroupPropertyDescriptor syncPlatesPositionsPropertyDescriptor = null;
      KmGroupPropertyDescriptor assemblyColorPropertyDescriptor = null;
      // One pass over the properties finds the three toggled descriptors and stops early once all
      // three are found.
      foreach (var propDescriptor in m_TypeDescriptor.GetProperties())
      {
        if (propDescriptor == null)
          continue;
        var gPropertyDescriptor = propDescriptor as KmGroupPropertyDescriptor;
        if (gPropertyDescriptor == null)
          continue;
        if (KmGroupPropertyDescriptor.eGroupProperty.eRfPosition == gPropertyDescriptor.GroupProperty)
          rfPositionPropertyDescriptor = gPropertyDescriptor;
        else if (KmGroupPropertyDescriptor.eGroupProperty.eSyncPlatesPos == gPropertyDescriptor.GroupProperty)
          syncPlatesPositionsPropertyDescriptor = gPropertyDescriptor;
        else if (KmGroupPropertyDescriptor.eGroupProperty.eAsmColor == gPropertyDescriptor.GroupProperty)
          assemblyColorPropertyDescriptor = gPropertyDescriptor;

        if (rfPositionPropertyDescriptor != null &&
            syncPlatesPositionsPropertyDescriptor != null &&
            assemblyColorPropertyDescriptor != null)
          break;
      }
      #endregion

      #region Add/remove KmGroupPropertyDescriptor.eRfPosition
      // The Rf position property is present exactly when the group is an Rf assembly.
      if (g.RfAssemblyType != RfAssemblyTypes.NA)
      {
        if (rfPositionPropertyDescriptor == null)
          m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this,
            KmGroupPropertyDescriptor.eGroupProperty.eRfPosition));
      }
      else
      {
        if (rfPositionPropertyDescriptor != null)
          m_TypeDescriptor.RemoveProperty(rfPositionPropertyDescriptor.Name);
      }
      #endregion

      #region Add/remove KmGroupPropertyDescriptor.eSyncPlatesPos
      // Reference nodes never have the sync-plates-position property added or removed. For normal
      // nodes it follows ShowPlatesPosNum.
      if (!IsReference)
      {
        if (g.ShowPlatesPosNum)
        {
          if (syncPlatesPositionsPropertyDescriptor == null)
            m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this,
              KmGroupPropertyDescriptor.eGroupProperty.eSyncPlatesPos));
        }
        else
        {
          if (syncPlatesPositionsPropertyDescriptor != null)
            m_TypeDescriptor.RemoveProperty(syncPlatesPositionsPropertyDescriptor.Name);
        }
      }
      #endregion

      #region Add/remove KmGroupPropertyDescriptor.eAsmColor
      // The assembly colour property follows Contains3DViews, so Update_Contains3DViews must
      // already have run during the same sync.
      if (Contains3DViews)
      {
        if (assemblyColorPropertyDescriptor == null)
          m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this,
            KmGroupPropertyDescriptor.eGroupProperty.eAsmColor));
      }
      else
      {
        if (assemblyColorPropertyDescriptor != null)
          m_TypeDescriptor.RemoveProperty(assemblyColorPropertyDescriptor.Name);
      }
      #endregion

      return true;
    }

    /// <summary>
    /// The stored project type keys the static context-menu caches. Because a notification is never
    /// raised, a change only shows up the next time the menu is requested.
    /// </summary>
    private bool Update_ProjectType(KmGroup g)
    {
      if (g != null)
      {
        if (g.ProjType != m_GroupPrjType)
        {
          m_GroupPrjType = g.ProjType;
          return true;
        }
      }
      return false;
    }

    private bool Update_RfAssemblyType(KmGroup g)
    {
      if (g != null)
      {
        if (g.RfAssemblyType != m_RfAssemblyType)
        {
          m_RfAssemblyType = g.RfAssemblyType;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Only non-sheet views are checked (GetViews(false)). The scan stops at the first k3d view. A
    /// null group or no views gives false.
    /// </summary>
    private bool Update_Contains3DViews(KmGroup g)
    {
      bool bContains3DViews = false;
      if (g != null)
      {
        var views = g.GetViews(false); // without sheets
        if (views != null && views.Count > 0)
        {
          foreach (var view in views)
          {
            if (view != null)
            {
              if (KmView.KmViewType.k3d == view.ViewType)
              {
                bContains3DViews = true;
                break;
              }
            }
          }
        }
      }

      if (bContains3DViews != Contains3DViews)
      {
        Contains3DViews = bContains3DViews;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Each metaobject child goes through an EditItem/CommitEdit pair in the editable children
    /// view, so the view re-evaluates that item after spec types change without the children being
    /// rebuilt.
    /// </summary>
    private void OnSpecTypesChanged(object sender, EventArgs e)
    {
      var view = EditableChildrenView;
      if (view != null && Children != null)
      {
        foreach (var node in Children)
        {
          var metaObjNode = node as KmMetaObjectViewModel;
          if (metaObjNode != null)
          {
            view.EditItem(metaObjNode);
            view.CommitEdit();
          }
        }
      }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The descriptor is built only once. Reference nodes get total occurrence mass instead of
    /// area, include-in-spec and asm-position-for-objects. The conditional properties are then
    /// added by Update_TypeDescriptor for the group's current state.
    /// </summary>
    protected override void InitTypeDescriptor()
    {
      #region Group fields
      if (m_TypeDescriptor == null)
      {
        m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);
        m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eName));
        m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eDesignation));
        m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eConstructionType));
        m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.ePosition));
        m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eGroupCount));
        m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eMass));
        if (!IsReference)
        {
          m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eArea));
        }
        if (IsReference)
          m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eAsmOccTotalMass));
        if (!IsReference)
        {
          m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eIncludeInSpec));
        }
        if (!IsReference)
        {
          m_TypeDescriptor.AddProperty(new KmGroupPropertyDescriptor(this, KmGroupPropertyDescriptor.eGroupProperty.eAsmPosForObjects));
        }

        Update_TypeDescriptor(GetGroup());
      }
      #endregion
    }

    /// <summary>
    /// Both caches are filled for the current project type on the first request, even though only
    /// one list is returned. Null items are placed between command groups. All nodes with the same
    /// project type share the returned list object.
    /// </summary>
    protected override IEnumerable<ICommandItem> GetContextMenu()
    {
      if (!m_ContextMenuCommands.ContainsKey(m_GroupPrjType))
        m_ContextMenuCommands[m_GroupPrjType] = null;

      if (m_ContextMenuCommands[m_GroupPrjType] == null)
      {
        m_ContextMenuCommands[m_GroupPrjType] = new List<ICommandItem>();
        m_ContextMenuCommands[m_GroupPrjType].Add(new CommandCreateProjectUnit());
        m_ContextMenuCommands[m_GroupPrjType].Add(
          new CommandGroupSpecifications(m_GroupPrjType, !IsReference));
        m_ContextMenuCommands[m_GroupPrjType].Add(null);

        m_ContextMenuCommands[m_GroupPrjType].Add(new Command_KmGroupActivate());
        m_ContextMenuCommands[m_GroupPrjType].Add(null);

        m_ContextMenuCommands[m_GroupPrjType].Add(new CommandCutSelectedNodes());
        m_ContextMenuCommands[m_GroupPrjType].Add(new CommandCopySelectedNodes());
        m_ContextMenuCommands[m_GroupPrjType].Add(new CommandPasteSelectedNodes());
        m_ContextMenuCommands[m_GroupPrjType].Add(null);

        m_ContextMenuCommands[m_GroupPrjType].Add(new CommandDeleteSelectedNodes());
      }

      if (!m_RfGroupContextmenuCommands.ContainsKey(m_GroupPrjType))
        m_RfGroupContextmenuCommands[m_GroupPrjType] = null;

      if (m_RfGroupContextmenuCommands[m_GroupPrjType] == null)
      {
        m_RfGroupContextmenuCommands[m_GroupPrjType] = new List<ICommandItem>();
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new CommandCreateProjectUnit());
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(
          new CommandGroupSpecifications(m_GroupPrjType, !IsReference));
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(null);

        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new Command_KmGroupActivate());
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(null);

        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new CommandCutSelectedNodes());
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new CommandCopySelectedNodes());
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new CommandPasteSelectedNodes());
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(null);

        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new CommandDeleteSelectedNodes());
        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(null);

        m_RfGroupContextmenuCommands[m_GroupPrjType].Add(new CommandInclInSpec());
      }


      if (m_RfAssemblyType != RfAssemblyTypes.NA)
        return m_RfGroupContextmenuCommands[m_GroupPrjType];

      return m_ContextMenuCommands[m_GroupPrjType];
    }

    /// <summary>
    /// Children are refreshed only while the node is expanded, and only when the flag was true
    /// before the base update or is true after it. If the flag stays false, there is nothing below
    /// to update.
    /// </summary>
    public override void Update_AreDrawingInstancesSelectedWithin()
    {
      var bKm3DDrawingInstancesWithinPrev = AreDrawingInstancesSelectedWithin;
      base.Update_AreDrawingInstancesSelectedWithin();
      if (IsExpanded && !bKm3DDrawingInstancesWithinPrev &&
          !AreDrawingInstancesSelectedWithin)
      { }
      else
      {
        if (IsExpanded)
          UpdateChildren_AreDrawingInstancesSelectedWithin();
      }
    }

    /// <summary>
    /// True only for reference nodes whose given group has ShowAllObjsPosNum set. UpdatePosition
    /// and Update_TypeDescriptor pass the parent group here.
    /// </summary>
    protected bool DisplayAsmPosition(KmGroup ctxGroup)
    {
      if (ctxGroup == null)
        return false;
      return IsReference && ctxGroup != null && ctxGroup.ShowAllObjsPosNum;
    }

    /// <summary>
    /// Chosen from IsActive, so it must be called after UpdateIsActive to reflect the current
    /// state.
    /// </summary>
    protected override System.Windows.Media.ImageSource _GetImageSource()
    {
      if (IsActive)
        return ImageStore.KmActiveGroup_16x16;
      return ImageStore.KmGroup_16x16;
    }

    /// <summary>
    /// Count is re-announced so bindings re-format it for the new precision before the base node
    /// handles its own values.
    /// </summary>
    public override void OnPrecisionChanged()
    {
      NotifyPropertyChanged(() => Count);
      base.OnPrecisionChanged();
    }
    #endregion

    #region Node clearing count override

    /// <summary>
    /// Only the model is reset. The node's Count and IsCountOverriden change on a later
    /// synchronization.
    /// </summary>
    public void ResetCountOverride()
    {
      var kmGroup = GetGroup();
      if (kmGroup != null)
        kmGroup.ResetCountOverride();
    }
    #endregion

    #region Node certain Rf Instances

    /// <summary>
    /// Collects the entities of this Rf group's bound embedded insertions that lie in the active
    /// sheet. instancesList is assigned first, so the out value is a list on every path. It returns
    /// false when the group is missing, is not an Rf assembly, or there is no active sheet. It
    /// returns true otherwise, even with an empty list. When bGetOnlyOneInstance is set, it stops
    /// at the first match.
    /// </summary>
    public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
    {
      instancesList = new List<McDbEntity>();

      var kmGroup = GetGroup(); // Do not use GetIKmProjectUnit because IsReference
      if (kmGroup == null)
        return false;

      if (kmGroup.RfAssemblyType == RfAssemblyTypes.NA) // NOT IN DOCUMENT
        return false;

      var activeSheet = McDocumentsManager.GetActiveSheet();
      if (activeSheet == null)
        return false;

      var boundRfEmbeddedInsertionsList = kmGroup.GetBoundRfEmbeddedInsertions(false);
      if (boundRfEmbeddedInsertionsList == null || boundRfEmbeddedInsertionsList.Count == 0)
        return true; // not in sheet - this is ok - no need to verbose user
      foreach (var boundRfSheetInsertion in boundRfEmbeddedInsertionsList)
      {
        if (boundRfSheetInsertion == null)
          continue;
        var insertionNodeObjectsList = boundRfSheetInsertion.GetObjects();
        if (insertionNodeObjectsList == null || insertionNodeObjectsList.Count == 0)
          continue;
        foreach (var obj in insertionNodeObjectsList)
        {
          if (obj == null)
            continue;

          var rfEntityId = obj.GetObjectId(false);
          var rfEntityObj = rfEntityId.GetObject() as McEntity;
          // An entity is kept only if its DbEntity belongs to the active sheet document, so
          // insertions placed on other sheets are skipped.
          if (rfEntityObj != null && rfEntityObj.DbEntity.DocumentID == activeSheet.ID)
          {
            instancesList.Add(rfEntityObj.DbEntity);
            if (bGetOnlyOneInstance)
              return true;
          }
        }
      }

      return true;
    }
    #endregion

    #region GroupChildComparer
    /// <summary>
    /// Orders children in stages. The views folder comes first. Nodes with RfTypeData follow,
    /// ordered by m_iOrder. Then come sort ranks (reference 1, group 2, other 3). Position, name
    /// and designation are then compared with AlphanumComparatorFast, with empty values placed
    /// first. Anything equal on all of these compares as 0.
    /// </summary>
    public class GroupChildComparer : IComparer
    {
      #region IComparer Members

      public int Compare(object x, object y)
      {
        // The views folder sorts before everything else. Two folders in the same group are
        // reported as an error and treated as equal.
        if (x is KmViewsFolderViewModel || y is KmViewsFolderViewModel)
        {
          if (x is KmViewsFolderViewModel && y is KmViewsFolderViewModel)
          {
            McContext.DebugOutputMessage("Error: compare 2 views folder in group.");
            return 0;
          }
          else if (x is KmViewsFolderViewModel)
            return -1;
          else if (y is KmViewsFolderViewModel)
            return 1;
          else
            return -1;
        }

        #region RF Sort order
        var xRfTypeData = GetRfTypeData(x);
        var yRfTypeData = GetRfTypeData(y);
        // Nodes with RfTypeData sort before nodes without. For two Rf nodes with m_iOrder 2 and 5,
        // the result is 2 - 5 = -3, so the first node comes first. Equal orders fall through to
        // the next stage.
        if (xRfTypeData != null && yRfTypeData != null)
        {
          if (xRfTypeData.m_iOrder != yRfTypeData.m_iOrder)
            return xRfTypeData.m_iOrder - yRfTypeData.m_iOrder;
        }
        else
        {
          if (xRfTypeData != null)
            return -1;
          else if (yRfTypeData != null)
            return 1;
        }

        // xRfType == yRfType or no RfType for obj
        #endregion

        #region use sort order
        var xSortOrder = GetSortOrder_NotRfTypeData(x);
        var ySortOrder = GetSortOrder_NotRfTypeData(y);
        // Example: a reference node (rank 1) against a group node (rank 2) gives -1, so references
        // come before subgroups, and other nodes (rank 3) come after both.
        if (xSortOrder != ySortOrder)
          return xSortOrder - ySortOrder;

        // xSortOrder == ySortOrder
        #endregion

        #region Position comparision
        var xPosition = GetPosition(x);
        var yPosition = GetPosition(y);
        if (!string.IsNullOrEmpty(xPosition) && !string.IsNullOrEmpty(yPosition))
        {
          var posCompareResult = McKM.UI.ViewModels.AlphanumComparatorFast.Compare(xPosition, yPosition);
          if (posCompareResult != 0)
            return posCompareResult;
          // if position == position use other
        }
        else
        {
          // An empty position sorts first. For example, x with "A1" against y with an empty
          // position returns 1, so y is placed before x.
          if (!string.IsNullOrEmpty(xPosition))
            return 1; // no position goes first
          else if (!string.IsNullOrEmpty(yPosition))
            return -1; // no position goes first
          // xPosition == yPosition use other
        }
        #endregion

        #region name
        var xName = GetName(x);
        var yName = GetName(y);
        if (!string.IsNullOrEmpty(xName) && !string.IsNullOrEmpty(yName))
        {
          var nameCompareResult = McKM.UI.ViewModels.AlphanumComparatorFast.Compare(xName, yName);
          if (nameCompareResult != 0)
            return nameCompareResult;
          // if name == name use other
        }
        else
        {
          if (!string.IsNullOrEmpty(xName))
            return 1; // no name goes first
          else if (!string.IsNullOrEmpty(yName))
            return -1; // no name goes first
          // xName == yName use other
        }
        #endregion

        #region designation
        var xDesignation = GetDesignation(x);
        var yDesignation = GetDesignation(y);
        if (!string.IsNullOrEmpty(xDesignation) && !string.IsNullOrEmpty(yDesignation))
        {
          var designationCompareResult = McKM.UI.ViewModels.AlphanumComparatorFast.Compare(xDesignation, yDesignation);
          if (designationCompareResult != 0)
            return designationCompareResult;
          // if designation == designation - use other parameters
        }
        else
        {
          if (!string.IsNullOrEmpty(xDesignation))
            return 1; // no designation goes first
          else if (!string.IsNullOrEmpty(yDesignation))
            return -1; // no designation goes first
          // xDesignation == yDesignation use other
        }
        #endregion
        // no position, name, designation, rfType - equals
        return 0; // all parameters equals
      }

      /// <summary>
      /// Returns null for anything that is not a KmNodeViewModel, and the comparer treats such
      /// objects as having no Rf type.
      /// </summary>
      private static RfElementType.RfTypeData GetRfTypeData(object obj)
      {
        if (obj == null)
          return null;
        var kmNode = obj as KmNodeViewModel;
        if (kmNode != null)
          return kmNode.RfTypeData;
        return null;
      }

      /// <summary>
      /// A null result here, like an empty position, places the object among those sorted first by
      /// position.
      /// </summary>
      private static string GetPosition(object obj)
      {
        if (obj == null)
          return null;
        var kmNode = obj as KmNodeViewModel;
        if (kmNode != null)
          return kmNode.Position;
        return null;
      }

      private static string GetName(object obj)
      {
        if (obj == null)
          return null;
        var kmNode = obj as KmNodeViewModel;
        if (kmNode != null)
          return kmNode.Name;
        return null;
      }

      private static string GetDesignation(object obj)
      {
        if (obj == null)
          return null;
        var kmNode = obj as KmNodeViewModel;
        if (kmNode != null)
          return kmNode.Designation;
        return null;
      }

      /// <summary>
      /// A null object ranks 99999 and sorts last in this stage. The reference type is tested
      /// before KmGroupNodeViewModel, so an object matching both gets rank 1.
      /// </summary>
      private static int GetSortOrder_NotRfTypeData(object obj)
      {
        if (obj == null)
          return 99999;
        if (obj is KmGroupReferenceNodeViewModel)
          return 1;
        else if (obj is KmGroupNodeViewModel)
          return 2;
        return 3;
      }
      #endregion
    }

    #endregion
  }
}
