using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.AplicationServices.McContext;

namespace Pelvira.Architecture.Ifc.ViewModels.Commands
{
	#region IfcExportProjectCommand class

	internal class IfcExportProjectCommand : McCommandItem
	{
		private ProjectNode _exportedProject;

		/// <summary>
		/// Создает команду
		/// </summary>
		/// <param name="exportedProject">Проект, экспортируемый в IFC</param>
		/// <param name="commandExecutor">Объект вызова команды.</param>
		public IfcExportProjectCommand(ProjectNode exportedProject, IPlatformCommandExecutor commandExecutor)
			: base(ArchInitializer.IfcExportCommandName, 
			       Multicad.Architecture.Properties.Resources.IfcExportCommand_DisplayName, 
				   Images.Export, commandExecutor)
		{
			_exportedProject = exportedProject;
		}

		/// <summary>
		/// Выполняется, когда данная команда вызывается.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		public override void Execute(object parameter)
		{
			// The project is handed over through shared static state before the platform command
			// runs, since the command receives only its name; the order matters.
			IfcCommands.ExportedProject = _exportedProject;
			base.Execute(parameter);
		}
	}
	#endregion
}
