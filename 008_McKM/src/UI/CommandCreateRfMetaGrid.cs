/*
 * Provides the Rf grid creation command. CanExecute enables it only when a single group node is
 * selected and no command is running. Execute resolves the target project node like the other
 * create commands, but falls back to the RF working group, and issues kRfMetaGrid_Create through
 * KmPMHelper's static properties. The same icon serves the enabled and disabled states and is
 * reapplied on theme change by ThemedCommandItem.
 */
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
	public class CommandCreateRfMetaGrid : ThemedCommandItem
	{
		#region Constructor

		public CommandCreateRfMetaGrid() : base(Strings.RfGridClsName)
		{
		}

		#endregion

		#region ICommandItem implementation

		/// <summary>
		/// Gives false for a null or wrong-typed parameter, while a command is running, with more
		/// than one item selected, with no single node, and for any node that is not a group node,
		/// root nodes included.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
			KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
			if (vm == null)
				return false;

			if (vm.IsInCommand)
				return false;

			// По заданию MPY-2622
			if (vm.SelectedItemsCount > 1)
				return false;

			KmNodeViewModel nodeVM = vm.SingleSelectedKmNodeVM;
			if (nodeVM == null)
			{
				return false;
			}

			if (nodeVM is KmGroupNodeViewModel)
				return true;

			return false;
		}

		public override void Execute(object parameter)
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if (viewModel == null)
				return;

			// По заданию MPY-2622
			if (viewModel.SelectedItemsCount > 1)
				return;

			// A selected group node's ProjectNodeID wins; otherwise the working group's PrjNode
			// supplies the ID, and a null ID means nothing runs.
			Pelvira.McObjectId nodeId = Pelvira.McObjectId.Null;
			KmGroupNodeViewModel groupNodeVM = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
			if (groupNodeVM != null)
			{
				nodeId = groupNodeVM.ProjectNodeID;
			}
			else
			{
				// Если проект открыт
				KmProject prj = KmProject.TryGetCurrent();
				if (prj != null)
				{
					// Unlike the KM-based creators, the fallback when no root node is selected is
					// the RF working group.
					KmProject.PrjType partPrj = KmProject.PrjType.RF;
					KmRootNodeViewModel partGroupNodeVM = viewModel.SingleSelectedKmNodeVM as KmRootNodeViewModel;
					if (partGroupNodeVM != null)
					{
						partPrj = partGroupNodeVM.PrjType;
					}
					KmGroup group = prj.GetWorkingGroup(true, partPrj);
					if (group != null)
					{
						Pelvira.McObject nodeObj = group.PrjNode;
						if (nodeObj != null)
						{
							nodeId = nodeObj.ID;
						}
					}
				}
			}

			// Only the node ID is passed; kRfMetaGrid_Create alone identifies what is created, so
			// Command_ObjectType is not set.
			if (nodeId.IsNull == false)
			{
				KmPMHelper.Command = KmProjectManagerCommand.kRfMetaGrid_Create;
				KmPMHelper.Command_ProjectNodeID = nodeId; 
				KmPMHelper.RunCommand();
			}
		}
		#endregion
		public override void UpdateImages()
		{
			Image = ImageStore.RfGrid_16x16;
			DisabledImage = ImageStore.RfGrid_16x16;
		}
	}
}
