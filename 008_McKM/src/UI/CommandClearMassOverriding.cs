using System.Windows;
using Menus = Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Interfaces;
using McKM.ProjectManager.ViewModels;
using Pelvira;

namespace McKM.UI
{
    /// <summary>
    /// Clears a mass override, only for a reinforcement meta object chosen as the single selection
    /// in the project manager.
    /// </summary>
    public class CommandClearMassOverriding : ThemedCommandItem
    {
        public CommandClearMassOverriding() : base(Resources.Strings.RemoveTheOverride) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return false;
            // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
            if (projectManagerVm.IsInCommand) return false;

            RfMetaObjectViewModel rfMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            if (rfMetaObjectVM != null && rfMetaObjectVM.IsMassOverriden) return true;

            return false;

        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            // Unlike CanExecute, this path does not check IsInCommand, so a direct call can still
            // start the clear while another command is running.
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return;

            RfMetaObjectViewModel rfMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            if (rfMetaObjectVM != null)
            {
                if (rfMetaObjectVM.IsMassOverriden)
                {
                    // The view model is not resynchronised after this run; the node is passed by
                    // its project node ID.
                    KmPMHelper.Command_DontSynchronizeViewModel = true;
                    KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObject_ClearMassOverriding;
                    KmPMHelper.Command_ProjectNodeID = rfMetaObjectVM.ProjectNodeID;
                    KmPMHelper.RunCommand();
                }
                return;
            }

        }

        // Возвращает и задает пиктограмму
        public override void UpdateImages()
        {
            // В случае, когда данная команда присутствует в основном меню и в Ribbon одновременно, то пиктограмму и иконку лучше задавать раздельно.
            Image = ImageStore.Eraser_16x16;
            DisabledImage = ImageStore.EraserDisabled_16x16;
        }
    }
}
