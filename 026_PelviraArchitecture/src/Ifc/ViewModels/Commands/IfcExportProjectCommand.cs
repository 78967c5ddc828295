/*
 * Menu command that stores the project to export in the static IfcCommands.ExportedProject and
 * then runs the platform IFC export command by name.
 */
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Ifc.ViewModels.Commands
{
    internal class IfcExportProjectCommand : McCommandItem
    {
        ProjectNode _exportedProject;

        public IfcExportProjectCommand(ProjectNode exportedProject, IPlatformCommandExecutor commandExecutor)
            : base(ArchInitializer.CommandNames.IfcExport, Architecture.Properties.Resources.IfcExportCommand_DisplayName, McContext.Images.ProjectExport,
                commandExecutor)
        {
            _exportedProject = exportedProject;
        }

        public override void Execute(object parameter)
        {
            // The static must be set before the base call, so it already holds this project when
            // the platform command starts.
            IfcCommands.ExportedProject = _exportedProject;
            base.Execute(parameter);
        }
    }
}
