/*
 * Finds and shows the drawing object from which a selected meta object's length is taken.
 * CanExecute enables the command for a KmMetaObjectViewModel, or for an RfMetaObjectViewModel that
 * is a bar, when it has at least one instance and its length is not overridden. Execute asks the
 * selected node for that object's ID and resolves it to an McEntity. It then highlights the entity
 * through the shared sProjNodesHighlightHelper and asks the active sheet's view to bring it into
 * sight.
 */
using System.Collections.Generic;
using System.Windows;
using Menus = Pelvira.Wpf.ViewModels.Commands;
using McKM.UI.Interfaces;
using McKM.ProjectManager.ViewModels;
using Pelvira;

namespace McKM.UI
{
    public class CommandShowObjLengthSetFrom : ThemedCommandItem
    {
        public CommandShowObjLengthSetFrom() : base(Resources.Strings.ShowObjFromWhichLengthIsTaken) { }

        // Возвращает или задает признак разрешенности выполнения команды
        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return false;
            // Если в интерфейсе - запускается или выполняется команда, то запретим выполнение и этой команды
            if (projectManagerVm.IsInCommand) return false;

            KmMetaObjectViewModel kMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
            // An overridden length is not taken from any object, so the command is disabled in
            // that case; an InstancesCount of 0 also disables it.
            if (kMetaObjectVM != null && kMetaObjectVM.InstancesCount > 0 && !kMetaObjectVM.IsLengthOverriden) return true;
            RfMetaObjectViewModel rfMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            if (rfMetaObjectVM != null && rfMetaObjectVM.IsItRfMetaBar && rfMetaObjectVM.InstancesCount > 0 && !rfMetaObjectVM.IsLengthOverriden) return true;

            return false;

        }

        // Выполняет команду над заданным объектом для данного объекта
        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel projectManagerVm = parameter as KmProjectManagerViewModel;
            if (projectManagerVm == null) return;

            // The ID stays McObjectId.Null unless one of the branches below matches the selection;
            // if it stays Null, Execute stops at the IsNull check.
            McObjectId ideOfObject = McObjectId.Null;

            KmMetaObjectViewModel kMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as KmMetaObjectViewModel;
            if (kMetaObjectVM != null)
            {
                ideOfObject = kMetaObjectVM.Get_ObjID_LengthIsSetFrom();
            }

            RfMetaObjectViewModel rfMetaObjectVM = projectManagerVm.SingleSelectedKmNodeVM as RfMetaObjectViewModel;
            // Only bar Rf objects are asked for a source ID; any other Rf object leaves the ID
            // Null.
            if (rfMetaObjectVM != null && rfMetaObjectVM.IsItRfMetaBar)
            {
                ideOfObject = rfMetaObjectVM.Get_ObjID_LengthIsSetFrom();
            }

            if (ideOfObject.IsNull) return;
            // Each check from here ends silently if the ID is Null, the entity cannot be resolved
            // or its DbEntity is missing, so nothing is highlighted.
            Pelvira.DatabaseServices.McEntity foundObj = ideOfObject.GetObjectOfType<Pelvira.DatabaseServices.McEntity>();
            if (foundObj == null) return;
            if (foundObj.DbEntity == null) return;

            System.Drawing.Color highlightColor = KmUtil.ColorObjEnabled;
            // The set holds only the found object's ID, and it is highlighted in
            // KmUtil.ColorObjEnabled.
            KmProjectManagerViewModel.sProjNodesHighlightHelper.HighlightObjects(new HashSet<McObjectId> { foundObj.ID }, highlightColor, true, false);
            Pelvira.DatabaseServices.McDocument activeDocument = Pelvira.DatabaseServices.McDocumentsManager.GetActiveSheet();
            // Without an active sheet or active view, the object is still highlighted but the view
            // is not moved to show it.
            if (activeDocument != null && activeDocument.ActiveView != null)
                activeDocument.ActiveView.MakeObjectsVisible( new List<McObjectId> { foundObj.ID } );
        }

        // Возвращает и задает пиктограмму
        public override void UpdateImages()
        {
            // В случае, когда данная команда присутствует в основном меню и в Ribbon одновременно, то пиктограмму и иконку лучше задавать раздельно.
            Image = ImageStore.Find_16x16;
            DisabledImage = ImageStore.Find_16x16;
        }
    }
}
