using System.Windows;
using Menus = Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Interfaces;
using McKM.ProjectManager.ViewModels;
using Pelvira;

namespace McKM.UI
{
    /// <summary>
    /// Context-menu command that clears a count override on a project node, reached either from the
    /// node itself or from the project manager's single selection.
    /// </summary>
    public class CommandClearCountOverriding : ThemedCommandItem
    {
        public CommandClearCountOverriding() : base(Resources.Strings.RemoveTheOverride) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmNodeViewModel selectedKmNodeVm = parameter as KmNodeViewModel;

            // A node passed directly skips the busy check; only the project manager path is
            // refused while a command is running.
            if (selectedKmNodeVm == null)
            {
                KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
                if (projectManagerVm == null) return false;
                // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
                if (projectManagerVm.IsInCommand) return false;
                selectedKmNodeVm = projectManagerVm.SingleSelectedKmNodeVM;
            }


            // Nodes that do not implement the count-override interface, including a null
            // selection, leave the command disabled.
            IKmProjectNodeClearCountOverride countOverrideNode = selectedKmNodeVm as IKmProjectNodeClearCountOverride;
            if (countOverrideNode != null && countOverrideNode.IsCountOverriden) return true;

            return false;

        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            // Execute repeats the CanExecute checks because it can be called without them, and
            // then does nothing when they fail.
            KmNodeViewModel selectedKmNodeVm = parameter as KmNodeViewModel;

            if (selectedKmNodeVm == null)
            {
                KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
                if (projectManagerVm == null) return;
                // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
                if (projectManagerVm.IsInCommand) return;
                selectedKmNodeVm = projectManagerVm.SingleSelectedKmNodeVM;
            }


            IKmProjectNodeClearCountOverride countOverrideNode = selectedKmNodeVm as IKmProjectNodeClearCountOverride;
            if (countOverrideNode != null && countOverrideNode.IsCountOverriden)
            {
                // The helper takes its arguments through static fields, so all of them must be set
                // before RunCommand, and the view model is not resynchronised after this run.
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                // The node supplies its own command value, so one class serves every node type
                // that can override count.
                KmPMHelper.Command = countOverrideNode.ClearCountOverrideProjectManagerCommand;
                KmPMHelper.Command_ProjectNodeID = countOverrideNode.ProjectNodeID;
                KmPMHelper.RunCommand();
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
