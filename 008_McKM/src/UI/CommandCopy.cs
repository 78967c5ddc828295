/*
 * Copy command for the project manager tree: it records the selected node in the shared static
 * KmProjectManagerViewModel.CutCopyNode, which the paste command later reads. CanExecute accepts
 * groups, meta objects, plates, piles and non-joint views, and refuses group references. Execute
 * stores a CutCopyNode holding the active document ID, the node's ProjectNodeID, a cut flag of
 * false and a node type, replacing any earlier entry. Nothing in the model changes at this point.
 */
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
   public class CommandCopy : CommandItem
   {
      public CommandCopy()
         : base(Strings.PM_Copy, (int)Pelvira.AplicationServices.McContext.Images.IMG_COPY)
      {

      }

      public override bool CanExecute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm == null)
            return false;
         if (vm.IsInCommand)
            return false;

         //Нельзя копировать ссылку на группу
         if (vm.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel)
            return false;

         // The group-reference test above runs first, so a reference is refused even if it would
         // also pass this type list.
         if (vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel
             || vm.SingleSelectedKmNodeVM is KmMetaObjectViewModel
             || vm.SingleSelectedKmNodeVM is KmPlateViewModel
             || vm.SingleSelectedKmNodeVM is KmMetaPileViewModel)
            return true;

         var viewNode = vm.SingleSelectedKmNodeVM as KmView_ViewModel;
         if (viewNode != null)
         {
            // Joint views are excluded; any other view can be copied.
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
            // Without an active document no document ID can be stored, so nothing is recorded.
            var doc = McDocumentsManager.GetActiveDoc();
            if (doc != null)
            {
               // Each branch maps the view-model type to a KmNodeType, for example
               // KmPlateViewModel to kMetaPlate.
               if (vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel)
               {
                  KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, false, CutCopyNode.KmNodeType.kGroup);
               }
               else if (vm.SingleSelectedKmNodeVM is KmView_ViewModel)
               {
                  KmView_ViewModel viewNode = vm.SingleSelectedKmNodeVM as KmView_ViewModel;
                  // The joint test is repeated here, so for a joint view the previous clipboard
                  // entry stays in place.
                  if (viewNode != null && viewNode.IsJoint == false)
                     KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, false, CutCopyNode.KmNodeType.kView);
               }
               else if (vm.SingleSelectedKmNodeVM is KmMetaObjectViewModel)
               {
                  KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, false, CutCopyNode.KmNodeType.kMetaObject);
               }
               else if (vm.SingleSelectedKmNodeVM is KmPlateViewModel)
               {
                  KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, false, CutCopyNode.KmNodeType.kMetaPlate);
               }
               else if (vm.SingleSelectedKmNodeVM is KmMetaPileViewModel)
               {
                  KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.SingleSelectedKmNodeVM.ProjectNodeID, false, CutCopyNode.KmNodeType.kMetaPile);
               }
            }
         }
      }
   }
}
