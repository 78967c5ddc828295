/*
 * Creates an assembly occurrence from a selected view node. The command is enabled only while the
 * project manager is idle and its single selected node is a KmView_ViewModel. Execute sends that
 * node's ID to KmPMHelper with kView_CreateAsmOcc. The class derives from CommandItem rather than
 * ThemedCommandItem and sets no images.
 */
using McKM.ProjectManager.ViewModels;
using Pelvira;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Interfaces;

namespace McKM.UI
{
    public class CommandViewCreateAsmOcc : CommandItem
    {
        public CommandViewCreateAsmOcc() : base(Resources.Strings.CreateAssemblyOccurrence) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return false;
            // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
            if (projectManagerVm.IsInCommand) return false;
            if (projectManagerVm.SingleSelectedKmNodeVM is KmView_ViewModel) return true;

            return false;

        }
        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return;

            // The ID stays Null when the selection is not a view node, and the IsNull test below
            // then skips running anything.
            McObjectId idOfActiveProjectNode = McObjectId.Null;
            if (projectManagerVm.SingleSelectedKmNodeVM != null && projectManagerVm.SingleSelectedKmNodeVM is KmView_ViewModel)
            {
                idOfActiveProjectNode = projectManagerVm.SingleSelectedKmNodeVM.ProjectNodeID;
            }

            if (!idOfActiveProjectNode.IsNull)
            {
                // RunCommand is called last, after the command and node ID have been set.
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kView_CreateAsmOcc;
                KmPMHelper.Command_ProjectNodeID = idOfActiveProjectNode;
                KmPMHelper.RunCommand();
            }
        }


    }
}
