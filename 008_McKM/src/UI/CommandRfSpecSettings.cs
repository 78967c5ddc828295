using McKM.ProjectManager.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira;
using McKM.ProjectManager;

using System.Windows.Forms;
using PropertyGrid = Pelvira.Wpf.Controls.PropertyGrid;

namespace McKM.UI
{
    /// <summary>
    /// Opens the reinforcement specification settings, which apply to the whole project and need no
    /// selected node.
    /// </summary>
    public class CommandRfSpecSettings : ThemedCommandItem
    {
        public CommandRfSpecSettings() : base(Resources.Strings.SpecificationsEditor) { }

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
            // Execute does not check its parameter or the busy flag and leaves the node ID from
            // the previous command unchanged.
            KmPMHelper.Command = KmProjectManagerCommand.kRfSpecificationsSettings;
            KmPMHelper.RunCommand();
        }

        // Возвращает и задает пиктограмму
        public override void UpdateImages()
        {
            Image = ImageStore.Specification_16x16;
            DisabledImage = ImageStore.Specification_16x16;
        }
    }
}
