/*
 * Refresh command for the project manager: it is enabled only for a KmProjectManagerViewModel that
 * is not inside a command, and running it calls that view model's Synchronize.
 */
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
	public class CommandForceProjectManagerSync : Pelvira.Wpf.ViewModels.Commands.CommandItem
	{
		public CommandForceProjectManagerSync()
		  : base(Resources.Strings.Refresh, 1)
		{
		}

		public override bool CanExecute(object parameter)
		{
			KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
			if (vm == null)
				return false;

			if (vm.IsInCommand)
				return false;

			return true;
		}

		public override void Execute(object parameter)
		{
			KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
			if (vm == null)
				return;

			vm.Synchronize();
		}
	}
}
