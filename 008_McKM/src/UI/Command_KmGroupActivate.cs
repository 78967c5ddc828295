/*
 * Makes the selected group node the active group. CanExecute allows this only when the project
 * manager is idle and its single selected node is a KmGroupNodeViewModel that is not already
 * active. Execute passes that node's ID to KmPMHelper with kGroup_SetActive and runs it.
 */
using McKM.ProjectManager.ViewModels;
using Pelvira;
using McKM.UI.Interfaces;

namespace McKM.UI
{
    public class Command_KmGroupActivate : ThemedCommandItem
    {
        public Command_KmGroupActivate() : base(Resources.Strings.Activate) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return false;
            // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
            if (projectManagerVm.IsInCommand) return false;
            if (projectManagerVm.SingleSelectedKmNodeVM != null)
            {
                KmGroupNodeViewModel kmGroupNodeVM = projectManagerVm.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
                // A group that is already active keeps the command disabled, so activating the
                // same group twice is not offered.
                if (kmGroupNodeVM != null && !kmGroupNodeVM.IsActive) return true;
            }
            return false;
        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm != null && projectManagerVm.SingleSelectedKmNodeVM != null)
            {
                KmGroupNodeViewModel kmGroupNodeVM = projectManagerVm.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
                if (kmGroupNodeVM != null)
                {
                    // No Command_DontSynchronizeViewModel value is assigned here; only the command
                    // and node ID are set before RunCommand.
                    KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetActive;
                    KmPMHelper.Command_ProjectNodeID = kmGroupNodeVM.ProjectNodeID;
                    KmPMHelper.RunCommand();
                }

            }
        }

        // Возвращает и задает пиктограмму
        public override void UpdateImages()
        {
            // The same icon is used for both the enabled and the disabled state.
            Image = ImageStore.KmActiveGroup_16x16;
            DisabledImage = ImageStore.KmActiveGroup_16x16;
        }
    }
}
