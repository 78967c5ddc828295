/*
 * Builds the root node of a project tree for one partition type, whose children are group nodes
 * for that type's root groups in a project. Expansion state lives in a static list keyed by
 * partition type, so it is shared by every root node of the same type and outlives any single
 * instance. Expanding a node adds its type to that list and then calls Synchronize with the
 * current project. While expanded, Synchronize matches existing children to groups by ID,
 * creating, resyncing or removing nodes, but only when the project tree revision has changed.
 * While collapsed, it keeps at most a single null placeholder child, present only when the
 * partition has groups.
 */
using Pelvira.Wpf;
using Pelvira.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;

namespace McKM.ProjectManager.ViewModels
{
  public class KmRootNodeViewModel : KmNodeViewModel
  {
    private KmProject.PrjType m_PrjType = KmProject.PrjType.Unk;

    public KmRootNodeViewModel(KmProject prj, KmProject.PrjType prjType, ITreeViewMultiselectionViewModel treeViewMultiselectionVM)
      : base(null, null, treeViewMultiselectionVM)
    {
      // The type must be set before Synchronize, because Synchronize and IsExpanded both read it.
      m_PrjType = prjType;
      Synchronize(prj);
      UpdatePathLines(false, false);
      Image = _GetImageSource();
    }

    public KmProject.PrjType PrjType
    {
      get { return m_PrjType; }
    }

    /// <summary>
    /// A type is expanded exactly when it is in this list; the IsExpanded setter checks before
    /// adding, so each type appears at most once.
    /// </summary>
    public static List<KmProject.PrjType> m_ExpandedRoots = new List<KmProject.PrjType>();

    public override string Name
    {
      get
      {
        if (KmProject.PrjType.AC == m_PrjType)
          return McKM.Resources.Strings.AC_ProjectPartition;
        else if (KmProject.PrjType.RF == m_PrjType)
          return McKM.Resources.Strings.RF_ProjectPartition;
        else if (KmProject.PrjType.KM == m_PrjType)
          return McKM.Resources.Strings.CM_ProjectPartition;
        else if (KmProject.PrjType.KMD == m_PrjType)
          return McKM.Resources.Strings.KMD_ProjectPartition;
        // Reached for Unk and any type not handled above.
        return "Unknown project";
      }
      // The assigned value is discarded; the setter only raises the change notification, since
      // Name is derived from the partition type.
      set
      {
        NotifyPropertyChanged(() => Name);
      }
    }

    public override bool IsExpanded
    {
      get
      {
        if (m_ExpandedRoots.Contains(m_PrjType))
          return true;
        return false;
      }
      set
      {
        if (value == true)
        {
          // Adding the type first makes IsExpanded true, so the Synchronize call below takes the
          // expanded branch and builds real children.
          if (!m_ExpandedRoots.Contains(m_PrjType))
            m_ExpandedRoots.Add(m_PrjType);

          Synchronize(KmProject.TryGetCurrent());
          UpdateChildren_AreDrawingInstancesSelectedWithin();
        }
        else if (m_ExpandedRoots.Contains(m_PrjType))
        {
          m_ExpandedRoots.Remove(m_PrjType);
        }
        NotifyPropertyChanged(() => IsExpanded);
      }
    }

    /// <summary>
    /// Static, so one lazily built command list is shared by every root node.
    /// </summary>
    static List<ICommandItem> m_ContextMenuCommands = null;

    protected override IEnumerable<ICommandItem> GetContextMenu()
    {
      if (m_ContextMenuCommands == null)
      {
        m_ContextMenuCommands = new List<ICommandItem>();
        m_ContextMenuCommands.Add(new UI.CommandCreateProjectUnit());
        m_ContextMenuCommands.Add(new UI.CommandPasteSelectedNodes());
        m_ContextMenuCommands.Add(new UI.CommandDeleteSelectedNodes());
      }
      return m_ContextMenuCommands;
    }

    public void Synchronize(KmProject project)
    {
      ActiveGroupPath = KmProjectManagerViewModel.sActiveGroupPrjType == m_PrjType;

      if (IsExpanded)
      {
        // If the stored revision already equals the current one, the children are up to date and
        // reconciliation is skipped.
        if (KmProjectManagerViewModel.ProjectTreeRevision != m_ChildrenProjectTreeRevision)
        {
          KmGroupNodeViewModel nodeForUpdatePath = null;

          // Starts as every current child; each child matched to a group is removed from it, and
          // whatever is left is deleted afterwards. Example: children for groups A and B, project
          // groups B and C, gives B resynced, C created, A removed.
          List<ITreeViewModelEx> unprocessedNodes = new List<ITreeViewModelEx>();
          if (Children != null)
            unprocessedNodes.AddRange(Children);

          if (project != null)
          {
            List<KmGroup> rootGroups = project.GetRootGroups(m_PrjType);

            if (rootGroups != null)
              foreach (var kmRootGroup in rootGroups)
              {
                if (kmRootGroup == null)
                  continue;

                KmGroupNodeViewModel assemblyNode = null;

                if (Children != null)
                  foreach (var item in Children)
                  {
                    if (item == null)
                      continue;
                    KmGroupNodeViewModel itemAsAssemblyNode = item as KmGroupNodeViewModel;
                    if (itemAsAssemblyNode == null)
                      continue;
                    if (itemAsAssemblyNode.ProjectNodeID.ToGuid() == kmRootGroup.ID)
                    {
                      unprocessedNodes.Remove(itemAsAssemblyNode);
                      assemblyNode = itemAsAssemblyNode;
                      break;
                    }
                  }

                if (assemblyNode == null)
                {
                  assemblyNode = new KmGroupNodeViewModel(kmRootGroup, this, m_TreeViewMultiselectionViewModel);
                  AddChildNode(assemblyNode);
                }
                else
                  assemblyNode.Synchronize(kmRootGroup, true);

                // If several nodes lie on the active path, the last one in group order is used.
                if (assemblyNode.ActiveGroupPath)
                  nodeForUpdatePath = assemblyNode;
              }
          }

          foreach (var item in unprocessedNodes)
          {
            RemoveChildNode(item);
          }

          // Recorded only after reconciliation, so the next call with the same revision does
          // nothing.
          m_ChildrenProjectTreeRevision = KmProjectManagerViewModel.ProjectTreeRevision;

          Update_ActiveGroupPath_ChildIndex(nodeForUpdatePath);

          UpdatePathLines(false, false);
        }
      }
      else
      {
        // A collapsed node keeps a null placeholder child when groups exist, and no children
        // otherwise.
        int prjGroupsCount = 0;
        if (project != null)
        {
          List<KmGroup> rootGroups = project.GetRootGroups(m_PrjType);
          if (rootGroups != null)
            prjGroupsCount = rootGroups.Count;
        }
        if (prjGroupsCount > 0)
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

      NotifyPropertyChanged(() => IsExpanded);
    }

    public override void Update_AreDrawingInstancesSelectedWithin()
    {
      // Children are updated only while expanded, because collapsed nodes hold at most a
      // placeholder.
      AreDrawingInstancesSelectedWithin = KmProjectManagerViewModel.AreDrawingInstancesSelectedWithin(PrjType);
      if (IsExpanded)
        UpdateChildren_AreDrawingInstancesSelectedWithin();
    }

    protected override System.Windows.Media.ImageSource _GetImageSource()
    {
      return UI.ImageStore.ProjectRoot_16x16;
    }
  }
}
