/*
 * Runs the kConstructionsColoringReport project-manager command for a selected group or group
 * reference, on top of GroupSpecCommandsBase. The target node's ID goes into
 * Command_ProjectNodeID. For a group reference, its parent's ID also goes into
 * Command_ProjectNodeID_02 before RunCommand is called.
 */
using System;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using System.Windows.Controls;
using McKM.Resources;


namespace McKM.UI
{
	  public class CommandUpdateConstructionsColoringReport : GroupSpecCommandsBase
	 {
		  public CommandUpdateConstructionsColoringReport()
				: base( Strings.ConstructionsColoringReport, true )
		  {}


		  /// <summary>
		  /// Enabling is inherited from the base class. Here, any selection other than a group or a
		  /// group reference ends the command without running anything.
		  /// </summary>
		  public override void Execute( Object parameter )
		  {
				KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
				if( viewModel == null )
					 return;
				if( viewModel.SingleSelectedKmNodeVM == null )
					 return;
				if( ( viewModel.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ) == false &&
					 ( viewModel.SingleSelectedKmNodeVM is KmGroupNodeViewModel ) == false )
					 return;

				KmPMHelper.Command = KmProjectManagerCommand.kConstructionsColoringReport;
				KmPMHelper.Command_ProjectNodeID = viewModel.SingleSelectedKmNodeVM.ProjectNodeID;

				// Only a group reference that has a parent gets a second ID: the parent's node ID.
				if( viewModel.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel &&
					viewModel.SingleSelectedKmNodeVM.Parent != null )
					KmPMHelper.Command_ProjectNodeID_02 = viewModel.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

				KmPMHelper.RunCommand();
		  }
	 }
}
