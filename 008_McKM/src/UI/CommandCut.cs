/*
 * Cut command for the project manager tree, matching the copy command except that the CutCopyNode
 * it records has its cut flag set to true. It only marks the selected node in the static
 * KmProjectManagerViewModel.CutCopyNode and removes nothing here. The paste command's checks use
 * that flag to refuse moving a node into a different project.
 */
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
   public class CommandCut : CommandItem
   {
      public CommandCut()
         : base(Strings.PM_Cut, (int)Pelvira.AplicationServices.McContext.Images.IMG_CUT)
      {

      }

      public override bool CanExecute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm == null)
            return false;
         if (vm.IsInCommand)
            return false;

         //Нельзя вырезать ссылку на группу
         if (vm.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel)
            return false;

         // Groups, meta objects, plates and piles can be cut directly; the group-reference check
         // above comes first, so a reference never reaches this list.
         if (vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel
             || vm.SingleSelectedKmNodeVM is KmMetaObjectViewModel
             || vm.SingleSelectedKmNodeVM is KmPlateViewModel
             || vm.SingleSelectedKmNodeVM is KmMetaPileViewModel)
            return true;

         var viewNode = vm.SingleSelectedKmNodeVM as KmView_ViewModel;
         if (viewNode != null)
         {
            // A view can be cut only when it is not a joint.
            if (viewNode.IsJoint == false)
               return true;
         }
         
         return false;
      }

      public override void Execute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm != null)
         {
            var doc = McDocumentsManager.GetActiveDoc();
            // With no active document the document ID is unavailable, so the previous clipboard
            // entry stays unchanged.
            if (doc == null)
               return;
            
            if (vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel)
            {
               // The third argument true marks this entry as a cut; CommandPaste.CanPaste refuses
               // it when the destination resolves to another project.
               KmProjectManagerViewModel.CutCopyNode =  new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kGroup); 
            }
            else if (vm.SingleSelectedKmNodeVM is KmView_ViewModel)
            {
               KmView_ViewModel viewNode = vm.SingleSelectedKmNodeVM as KmView_ViewModel;
               if(viewNode != null && viewNode.IsJoint == false)
                  KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kView);
            }
            else if (vm.SingleSelectedKmNodeVM is KmMetaObjectViewModel)
            {
               KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kMetaObject);
            }
            else if (vm.SingleSelectedKmNodeVM is KmPlateViewModel)
            {
               // Plates are recorded with type kMetaPlate.
               KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kMetaPlate);
            }
            else if (vm.SingleSelectedKmNodeVM is KmMetaPileViewModel)
            {
               KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kMetaPile);
            }
         }
      }
   }
}
