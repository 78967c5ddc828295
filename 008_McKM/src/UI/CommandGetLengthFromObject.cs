/*
 * Takes the length of a selected meta object from another object. CanExecute enables the command
 * only when the project manager is idle and its single selected node has more than one instance.
 * That node must be either a KmMetaObjectViewModel or an RfMetaObjectViewModel flagged
 * IsItRfMetaBar. Execute chooses the project manager command that matches the node kind, then
 * passes the node's ID through KmPMHelper's static fields before calling RunCommand.
 */
using System.Windows;
using Menus = Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Interfaces;
using McKM.ProjectManager.ViewModels;
using Pelvira;

namespace McKM.UI
{
    public class CommandGetLengthFromObject : ThemedCommandItem
    {
        public CommandGetLengthFromObject() : base(Resources.Strings.GetLengthFromObject) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return false;
            // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
            if (projectManagerVm.IsInCommand) return false;

            KmMetaObjectViewModel kMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
            // At least two instances are required: an InstancesCount of 1 disables the command,
            // and 2 enables it.
            if (kMetaObjectVM != null && kMetaObjectVM.InstancesCount > 1) return true;
            RfMetaObjectViewModel rfMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            // An Rf meta object that is not a bar never enables the command, whatever its instance
            // count.
            if (rfMetaObjectVM != null && rfMetaObjectVM.IsItRfMetaBar && rfMetaObjectVM.InstancesCount > 1) return true;

            return false;

        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return;

            // The Km branch is tried first and returns after running, so the Rf branch below is
            // reached only when the selection is not a KmMetaObjectViewModel.
            KmMetaObjectViewModel kMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
            if (kMetaObjectVM != null)
            {
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_GetLengthFromObject;
                KmPMHelper.Command_ProjectNodeID = kMetaObjectVM.ProjectNodeID;
                KmPMHelper.RunCommand();
                return;
            }

            RfMetaObjectViewModel rfMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            // Each node kind maps to its own command, kMetaObject_GetLengthFromObject or
            // kRfMetaBar_GetLengthFromObject, so the type and bar tests decide which one is sent.
            if (rfMetaObjectVM != null && rfMetaObjectVM.IsItRfMetaBar)
            {
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kRfMetaBar_GetLengthFromObject;
                KmPMHelper.Command_ProjectNodeID = rfMetaObjectVM.ProjectNodeID;
                KmPMHelper.RunCommand();
                return;
            }

        }

        // Возвращает и задает пиктограмму
        public override void UpdateImages()
        {
            // В случае, когда данная команда присутствует в основном меню и в Ribbon одновременно, то пиктограмму и иконку лучше задавать раздельно.
            Image = ImageStore.Ruler_16x16;
            DisabledImage = ImageStore.RulerDisabled_16x16;
        }
    }
}
