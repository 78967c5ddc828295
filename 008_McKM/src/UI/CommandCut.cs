using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.DatabaseServices;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
   /// <summary>
   /// Same as Copy except that the clipboard entry is flagged as a cut, which Paste treats as a
   /// move.
   /// </summary>
   public class CommandCut : CommandItem
   {
      public CommandCut()
         : base(Strings.PM_Cut, ImagesID.ImgKM_CutLarge)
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
         if (vm.TreeView_SelectedKmNodeVM is KmGroupReferenceNoveViewModel)
            return false;

         if (vm.TreeView_SelectedKmNodeVM is KmGroupNodeViewModel
             || vm.TreeView_SelectedKmNodeVM is KmMetaObjectViewModel
             || vm.TreeView_SelectedKmNodeVM is KmPlateViewModel
             || vm.TreeView_SelectedKmNodeVM is KmMetaPileViewModel)
            return true;

         // Joint views are never cut; other views are.
         var viewNode = vm.TreeView_SelectedKmNodeVM as KmView_ViewModel;
         if (viewNode != null)
         {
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
            // Without an active document there is no document ID for the clipboard entry, so
            // nothing is stored.
            if (doc == null)
               return;
            
            if (vm.TreeView_SelectedKmNodeVM is KmGroupNodeViewModel)
            {
               // The true argument flags the entry as a cut; CanPaste then refuses a target in
               // another project.
               KmProjectManagerViewModel.CutCopyNode =  new CutCopyNode(doc.ID, vm.TreeView_SelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kGroup); 
            }
            else if (vm.TreeView_SelectedKmNodeVM is KmView_ViewModel)
            {
               KmView_ViewModel viewNode = vm.TreeView_SelectedKmNodeVM as KmView_ViewModel;
               if(viewNode != null && viewNode.IsJoint == false)
                  KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.TreeView_SelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kView);
            }
            else if (vm.TreeView_SelectedKmNodeVM is KmMetaObjectViewModel)
            {
               KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.TreeView_SelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kMetaObject);
            }
            else if (vm.TreeView_SelectedKmNodeVM is KmPlateViewModel)
            {
               KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.TreeView_SelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kMetaPlate);
            }
            else if (vm.TreeView_SelectedKmNodeVM is KmMetaPileViewModel)
            {
               KmProjectManagerViewModel.CutCopyNode = new CutCopyNode(doc.ID, vm.TreeView_SelectedKmNodeVM.ProjectNodeID, true, CutCopyNode.KmNodeType.kMetaPile);
            }
         }
      }
   }
}
