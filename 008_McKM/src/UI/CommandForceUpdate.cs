/*
 * A Refresh command that re-synchronizes the project manager's view model directly, without
 * KmPMHelper. It is enabled whenever a manager view model is given and no command is running.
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
	/// Синхронизировать
	/// </summary>
	public class CommandForceUpdate : ThemedCommandItem
	{
		public CommandForceUpdate()
			: base(Strings.Refresh)
		{}


		public override bool CanExecute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return false;
			if( viewModel.IsInCommand )
				return false;

			return true;
		}


		/// <summary>
		/// Unlike CanExecute, this does not check IsInCommand; Synchronize is called for any
		/// manager view model passed in.
		/// </summary>
		public override void Execute( Object parameter )
		{
			KmProjectManagerViewModel viewModel = parameter as KmProjectManagerViewModel;
			if( viewModel == null )
				return;

			viewModel.Synchronize();
		}


		public override void UpdateImages()
		{
			Image			= ImageStore.Refresh_16x16;
			DisabledImage	= ImageStore.Refresh_16x16;
		}
	}
}
