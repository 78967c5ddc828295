/*
 * Issues an include-in-specification project-manager command for the selected node, with the
 * command code chosen by the node's view-model type. CanExecute enables it only for a node that
 * has instances and is one of several meta-object view models, a group reference, or a group with
 * an RF assembly type. Execute maps the node to one of four codes. It passes the node ID, and for
 * group references the parent's ID, through the static KmPMHelper fields, then calls RunCommand.
 */
using System;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using System.Windows.Controls;
using McKM.Resources;


namespace McKM.UI
{
	/// <summary>
	/// Показать включенным в спецификацию
	/// </summary>
	public class CommandInclInSpec : ThemedCommandItem
	{
		public CommandInclInSpec()
			: base(Strings.ShowElementsIncludedInSpecification)
		{}


		public override bool CanExecute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return false;
			if( viewModel.IsInCommand )
				return false;

			if( viewModel.SingleSelectedKmNodeVM == null )
				return false;
			// A node with no instances (InstancesCount zero or below) disables the command,
			// whatever its type.
			if( viewModel.SingleSelectedKmNodeVM.InstancesCount <= 0 )
				return false;

			if( viewModel.SingleSelectedKmNodeVM is KmMetaObjectViewModel )
				return true;
			if( viewModel.SingleSelectedKmNodeVM is KmPlateViewModel )
				return true;
			if( viewModel.SingleSelectedKmNodeVM is RfMetaObjectViewModel )
				return true;
            if (viewModel.SingleSelectedKmNodeVM is KmMetaPileViewModel)
				return true;
			if( viewModel.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel )
				return true;
			if( viewModel.SingleSelectedKmNodeVM is KmMetaFenceViewModel )
				return true;
            if( viewModel.SingleSelectedKmNodeVM is KmMetaBoltedConnectionViewModel )
					return true;

          // A plain group qualifies only when its RfAssemblyType is set; RfAssemblyTypes.None
          // leaves the command disabled.
          KmGroupNodeViewModel gr = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
          if (gr != null)
          {
             if (gr.RfAssemblyType != RfAssemblyTypes.None)
                return true;
          }

          return false;
        }


		public override void Execute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return;
			if( viewModel.IsInCommand )
				return;

			// kNoCommand stays as the result when the node matches none of the branches below, and
			// then nothing is run.
			KmProjectManagerCommand commandType = KmProjectManagerCommand.kNoCommand;

			// The else-if order matters: the group-reference test comes before the plain-group
			// test, so a node that matches both gets kGroupRef_InclInSpec.
			if( viewModel.SingleSelectedKmNodeVM is KmMetaObjectViewModel ||
				viewModel.SingleSelectedKmNodeVM is KmPlateViewModel ||
            viewModel.SingleSelectedKmNodeVM is KmMetaPileViewModel ||
            viewModel.SingleSelectedKmNodeVM is KmMetaFenceViewModel ||
				viewModel.SingleSelectedKmNodeVM is KmMetaBoltedConnectionViewModel )
				commandType = KmProjectManagerCommand.kKmMetaObj_InclInSpec;
			else if( viewModel.SingleSelectedKmNodeVM is RfMetaObjectViewModel )
				commandType = KmProjectManagerCommand.kRfMetaObj_InclInSpec;
			else if( viewModel.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel )
				commandType = KmProjectManagerCommand.kGroupRef_InclInSpec;
         else if (viewModel.SingleSelectedKmNodeVM is KmGroupNodeViewModel)
         {
            KmGroupNodeViewModel gr = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
            if (gr != null)
            {
               if (gr.RfAssemblyType != RfAssemblyTypes.None)
                  commandType = KmProjectManagerCommand.kRfGroup_InclInSpec;
            }
				}

			if( KmProjectManagerCommand.kNoCommand == commandType )
				return;

            McObjectId nodeID = McObjectId.Null;
			if (viewModel.SingleSelectedKmNodeVM != null)
				nodeID = viewModel.SingleSelectedKmNodeVM.ProjectNodeID;

			// A node with a null ID is never sent.
			if( nodeID.IsNull )
				return;

          // Only the group-reference code gets a second ID: the parent's node ID, reached through
          // a cast to KmGroupNodeViewModel. If the cast fails or there is no parent,
          // McObjectId.Null is passed. For the other codes, Command_ProjectNodeID_02 is explicitly
          // set to Null.
          McObjectId parentNodeID = McObjectId.Null;
          if (KmProjectManagerCommand.kGroupRef_InclInSpec == commandType)
          {
             KmGroupNodeViewModel parentGrNode = viewModel.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
             if (parentGrNode != null && parentGrNode.Parent != null)
                parentNodeID = parentGrNode.Parent.ProjectNodeID;
          }


         KmPMHelper.Command = commandType;
          KmPMHelper.Command_ProjectNodeID = nodeID;
          KmPMHelper.Command_ProjectNodeID_02 = parentNodeID;

          KmPMHelper.RunCommand();
       }


        public override void UpdateImages()
		{
			Image = ImageStore.Specification_16x16;
			DisabledImage = ImageStore.Specification_16x16;
		}


	}
}
