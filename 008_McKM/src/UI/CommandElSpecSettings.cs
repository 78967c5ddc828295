using McKM.ProjectManager.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira;
using McKM.ProjectManager;

using System.Windows.Forms;
using PropertyGrid = Pelvira.Wpf.Controls.PropertyGrid;

namespace McKM.UI
{
    /// <summary>
    /// Opens the element specification settings for the whole project.
    /// </summary>
    public class CommandElSpecSettings : ThemedCommandItem
    {
        public CommandElSpecSettings() : base(Resources.Strings.ElementsSpecSettings) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVM = parameter as KmProjectManagerViewModel;
            if (projectManagerVM == null) return false;
            // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
            if (projectManagerVM.IsInCommand) return false;

            return true;
        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            // Unlike the reinforcement settings command, this one refuses other parameters, but it
            // still skips the busy check.
            if (!(parameter is KmProjectManagerViewModel)) return;

            KmPMHelper.Command = KmProjectManagerCommand.kElementsSpecSettings;
            // The node ID is reset to null so an ID left from an earlier command is not passed on.
            KmPMHelper.Command_ProjectNodeID = McObjectId.Null;
            KmPMHelper.RunCommand();
        }

        // Возвращает и задает пиктограмму
        public override void UpdateImages()
        {
            Image = ImageStore.ElSpecSettings_16x16;
            DisabledImage = ImageStore.ElSpecSettings_16x16;
        }
    }
}
