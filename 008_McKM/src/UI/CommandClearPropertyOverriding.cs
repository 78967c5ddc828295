/*
 * Lets a property-grid row clear an overridden property value. The command is enabled only when
 * the row's descriptor is a KmMetaBoltedConnectionPropertyDescriptor whose IsOverrided is set.
 * Executing it passes the descriptor's project node ID and property name to KmPMHelper, then runs
 * the clear-property-overriding project manager command. Unlike the tree commands nearby, its
 * parameter is a PropertyItem rather than the project manager view model, so the IsInCommand guard
 * is never checked.
 */
using System.Windows;
using McKM;
using Menus = Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Interfaces;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using Pelvira.Wpf.Controls.PropertyGrid;
using Pelvira.DatabaseServices;

namespace McKM.UI
{
    public class CommandClearPropertyOverriding : ThemedCommandItem
    {
        public CommandClearPropertyOverriding() : base(Resources.Strings.RemoveTheOverride) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            PropertyItem propertyItem = parameter as PropertyItem;
            if (propertyItem != null)
            {
                KmMetaBoltedConnectionPropertyDescriptor kmMetaObjectPropertyDescriptor = propertyItem.PropertyDescriptor as KmMetaBoltedConnectionPropertyDescriptor;
                // For a KmMetaBoltedConnectionPropertyDescriptor, the override flag alone decides;
                // any other descriptor type, or a parameter that is not a PropertyItem, keeps the
                // command disabled.
                if (kmMetaObjectPropertyDescriptor != null) return kmMetaObjectPropertyDescriptor.IsOverrided;
            }
            return false;
        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            PropertyItem propertyItem = parameter as PropertyItem;
            if (propertyItem != null)
            {
                KmMetaBoltedConnectionPropertyDescriptor kmMetaObjectPropertyDescriptor = propertyItem.PropertyDescriptor as KmMetaBoltedConnectionPropertyDescriptor;
                if (kmMetaObjectPropertyDescriptor != null)
                {
                    // The KmPMHelper fields are filled in before RunCommand is called. The
                    // property's Name is sent with the node ID to identify which overridden value
                    // on that node is cleared.
                    KmPMHelper.Command_DontSynchronizeViewModel = true;
                    KmPMHelper.Command = KmProjectManagerCommand.KmMetaObject_ClearPropertyOverriding;
                    KmPMHelper.Command_ProjectNodeID = kmMetaObjectPropertyDescriptor.ProjectNodeID;
                    KmPMHelper.Command_PropertySystemName = kmMetaObjectPropertyDescriptor.Name;
                    KmPMHelper.RunCommand();
                }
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
