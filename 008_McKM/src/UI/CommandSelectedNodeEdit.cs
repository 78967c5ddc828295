/*
 * Three commands for the selected tree node. The edit command leaves both its enabled state and
 * its action to the node view model, through CanExecute_Edit and Edit. The two
 * clear-length-override commands do the same job for a KM meta object and for an RF meta object.
 * Each is enabled only while that node's IsLengthOverriden is true. Running it fills the static
 * KmPMHelper fields with its clear-override code and the node ID, then calls RunCommand.
 */
using System;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using System.Windows.Controls;


namespace McKM.UI
{
	/// <summary>
	/// Редактировать параметры выбранного узла
	/// </summary>
	public class CommandSelectedNodeEdit : ThemedCommandItem
	{
		public CommandSelectedNodeEdit()
			: base( McKM.Resources.Strings.Edit)
		{}


		/// <summary>
		/// Besides the common checks, whether the node is editable is decided by its own
		/// CanExecute_Edit.
		/// </summary>
		public override bool CanExecute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return false;
			if( viewModel.IsInCommand )
				return false;

         KmNodeViewModel nodeVM = viewModel.SingleSelectedKmNodeVM;
         if (nodeVM == null)
            return false;

         return nodeVM.CanExecute_Edit();
		}


		/// <summary>
		/// Execute does not check IsInCommand or CanExecute_Edit again; Edit is called on whatever
		/// single node is selected.
		/// </summary>
		public override void Execute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return;

         KmNodeViewModel nodeVM = viewModel.SingleSelectedKmNodeVM;
         if (nodeVM == null)
            return;

         nodeVM.Edit();
      }


      public override void UpdateImages()
		{
			Image			= ImageStore.Edit_16x16;
         DisabledImage	= ImageStore.Edit_16x16;
		}
	}


	/// <summary>
	/// Удалить переопределение длины. Размер стал равен размеру по формуле.
	/// </summary>
	public class Command_KmMetaObj_ClearLengthOverriding
		: ThemedCommandItem
	{
		public Command_KmMetaObj_ClearLengthOverriding()
			: base( McKM.Resources.Strings.RemoveTheOverride )
		{}


		/// <summary>
		/// Enabled only for a KmMetaObjectViewModel whose length is currently overridden. Any other
		/// node type makes the cast yield null and disables the command.
		/// </summary>
		public override bool CanExecute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return false;
			if( viewModel.IsInCommand )
				return false;

			KmMetaObjectViewModel metaObj = viewModel.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
			if( metaObj == null )
				return false;

			return metaObj.IsLengthOverriden;
		}


		public override void Execute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return;

			KmMetaObjectViewModel metaObj = viewModel.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
			if( metaObj == null )
				return;

			// The override flag is tested again at run time, so nothing runs if the override is
			// already gone.
			if( metaObj.IsLengthOverriden == true )
			{
            KmPMHelper.Command_DontSynchronizeViewModel = true;

            // Command_DontSynchronizeViewModel, the command code and the node ID are all set
            // before RunCommand, which comes last.
            KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_ClearLengthOverriding;
            KmPMHelper.Command_ProjectNodeID = metaObj.ProjectNodeID;
            KmPMHelper.RunCommand();
			}
		}


		/// <summary>
		/// A separate disabled image is used, unlike the commands in this folder that reuse one
		/// image for both states.
		/// </summary>
		public override void UpdateImages()
		{
			Image = ImageStore.Eraser_16x16;
			DisabledImage = ImageStore.EraserDisabled_16x16;
		}
	}


	/// <summary>
	/// Удалить переопределение длины у РФ. Размер стал равен размеру по формуле.
	/// </summary>
	public class Command_RfMetaObj_ClearLengthOverriding
		: ThemedCommandItem
	{
		public Command_RfMetaObj_ClearLengthOverriding()
			: base( McKM.Resources.Strings.RemoveTheOverride )
		{}


		/// <summary>
		/// Same rules as the KM version, but only for RfMetaObjectViewModel nodes, and the RF
		/// command code is sent.
		/// </summary>
		public override bool CanExecute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return false;
			if( viewModel.IsInCommand )
				return false;

			RfMetaObjectViewModel rfMetaObj = viewModel.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
			if( rfMetaObj == null )
				return false;

			return rfMetaObj.IsLengthOverriden;
		}


		public override void Execute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return;

			RfMetaObjectViewModel rfMetaObj = viewModel.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
			if( rfMetaObj == null )
				return;

			// As in the KM version, nothing runs once the override has been removed.
			if( rfMetaObj.IsLengthOverriden == true )
			{
            KmPMHelper.Command_DontSynchronizeViewModel = true;

            KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObject_ClearLengthOverriding;
            KmPMHelper.Command_ProjectNodeID = rfMetaObj.ProjectNodeID;
            KmPMHelper.RunCommand();
			}
		}


		public override void UpdateImages()
		{
			Image = ImageStore.Eraser_16x16;
			DisabledImage = ImageStore.EraserDisabled_16x16;
		}
	}

}
