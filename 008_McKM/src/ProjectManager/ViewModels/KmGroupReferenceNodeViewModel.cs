/// <summary>
/// Содержит Класс KmGroupReferenceNodeViewModel.
/// ViewModel для базового элемента дерева - ссылка на группу
/// </summary>
using System;
using System.Collections.Generic;
using System.Windows.Media;

using Pelvira;
using Pelvira.Text;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Text.Rtf;
using Pelvira.Runtime;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;

using McKM.UI;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Tree node for a group shown as a reference under a parent group. Most of its answers depend
    /// on both this node's project node and the parent group's node, so the node is meaningful only
    /// beneath a KmGroupNodeViewModel parent.
    /// </summary>
    public class KmGroupReferenceNodeViewModel : KmGroupNodeViewModel
    {
		/// <summary>
		/// Static cache of context menus keyed by project type, shared by every reference node. A
		/// menu is built once per type on first request and reused afterwards.
		/// </summary>
		static Dictionary<KmProject.PrjType, List<ICommandItem>> m_ContextMenuCommands = new Dictionary<KmProject.PrjType, List<ICommandItem>>();
		
        public KmGroupReferenceNodeViewModel(KmGroup group, 
											 KmNodeViewModel parentVM, 
											 ITreeViewMultiselectionViewModel treeViewMultiselectionVM) : base(group, parentVM, treeViewMultiselectionVM, true)
        {
		}

		/// <summary>
		/// References report copy and cut as unavailable.
		/// </summary>
		public override bool AllowCopyCommands
		{
			get
			{
				return false;
			}
		}

		public override bool AllowCutCommands
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Without a group parent the flag falls back to false. Otherwise the manager answers for
		/// the pair of parent-group and this-node IDs, so the same group referenced under two
		/// parents can differ.
		/// </summary>
		public override void Update_AreDrawingInstancesSelectedWithin()
		{
			bool value = false;

			KmGroupNodeViewModel parent = Parent as KmGroupNodeViewModel;

			if (parent != null)
			{
				System.Guid parentGroupPrjNodeID = parent.ProjectNodeID.ToGuid();
				System.Guid groupPrjNodeID = this.ProjectNodeID.ToGuid();

				value = KmProjectManagerViewModel.GroupRef_AreDrawingInstancesSelectedWithin(parentGroupPrjNodeID, groupPrjNodeID);
			}

			AreDrawingInstancesSelectedWithin = value;
		}			
		
		protected override IEnumerable<ICommandItem> GetContextMenu()
		{
			if (!m_ContextMenuCommands.ContainsKey(this.GroupPrjType))
			{
				// Adds the key first so the indexer read below cannot throw KeyNotFoundException
				// on a new project type.
				m_ContextMenuCommands[this.GroupPrjType] = null;
			}

			if (m_ContextMenuCommands[this.GroupPrjType] == null)
			{
				m_ContextMenuCommands[this.GroupPrjType] = new List<ICommandItem>();
				// The value of !IsReference is taken from whichever node first builds the menu for
				// this project type. Every later node of that type reuses it.
				m_ContextMenuCommands[this.GroupPrjType].Add(new CommandGroupSpecifications(this.GroupPrjType, !IsReference));
				m_ContextMenuCommands[this.GroupPrjType].Add(null);
				m_ContextMenuCommands[this.GroupPrjType].Add(new CommandInclInSpec());
				m_ContextMenuCommands[this.GroupPrjType].Add(new CommandSelectInstances());
				m_ContextMenuCommands[this.GroupPrjType].Add(null);
				m_ContextMenuCommands[this.GroupPrjType].Add(new CommandDeleteSelectedNodes());
			}

			return m_ContextMenuCommands[this.GroupPrjType];
		}

		/// <summary>
		/// Returns false if the node ID is null, either group is missing, the occurrence list is
		/// null or there is no active sheet. Otherwise it returns true, even when the list ends up
		/// empty.
		/// </summary>
		public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
		{
			instancesList = new List<McDbEntity>();

			if (this.ProjectNodeID.IsNull)
			{
				return false;
			}

			KmGroup grp = KmPMHelper.GetGroup(this.ProjectNodeID);

			if (grp == null)
			{
				return false;
			}

			KmGroup parentGrp = null;

			KmGroupNodeViewModel parent = Parent as KmGroupNodeViewModel;

			if (parent != null)
			{
				parentGrp = KmPMHelper.GetGroup(parent.ProjectNodeID);
			}

			if (parentGrp == null)
			{
				return false;
			}

			// Only occurrences of this group inside the parent group are gathered, not every use
			// of the group.
			List<KmAsmOccInst> instances = parentGrp.GetAsmOccInstances(grp);

			if (instances == null)
			{
				return false;
			}

			McDocument activeSheet = McDocumentsManager.GetActiveSheet();

			if (activeSheet == null)
			{
				return false;
			}

			foreach (KmAsmOccInst inst in instances)
			{
				// Entities on other documents are skipped. With bGetOnlyOneInstance the first
				// match on the active sheet ends the search.
				if ((inst != null) && (inst.DbEntity.DocumentID == activeSheet.ID))
				{
					instancesList.Add(inst.DbEntity);
					if (bGetOnlyOneInstance)
						return true;
				}
			}

			return true;
		}

		protected override ImageSource _GetImageSource()
		{
			return ImageStore.KmGroupReference_16x16;
		}
	}
}
