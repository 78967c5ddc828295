/*
 * Delete command for the selected project manager node. CanExecute accepts groups, views, Km and
 * Rf meta objects, plates and piles. Execute reads the node's ProjectNodeID and, if it is not
 * null, chooses a delete command code by node type. It sets that code and the ID on the static
 * KmPMHelper properties together with Command_DontSynchronizeViewModel, then calls RunCommand.
 */
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager.ViewModels;
using McKM.Resources;

namespace McKM.UI
{
   public class CommandDeleteProjectUnit : CommandItem
   {
      public CommandDeleteProjectUnit()
         : base(Strings.PM_DeleteCommand, (int)Pelvira.AplicationServices.McContext.Images.IMG_DELETE)
      {
      }

      public override bool CanExecute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm == null)
            return false;
         if (vm.IsInCommand)
            return false;

         // Unlike copy and cut, this list includes RfMetaObjectViewModel and does not test whether
         // a view is a joint, so joint views are accepted too.
         if (vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel
             || vm.SingleSelectedKmNodeVM is KmView_ViewModel
             || vm.SingleSelectedKmNodeVM is KmMetaObjectViewModel
             || vm.SingleSelectedKmNodeVM is KmPlateViewModel
             || vm.SingleSelectedKmNodeVM is RfMetaObjectViewModel
             || vm.SingleSelectedKmNodeVM is KmMetaPileViewModel)
            return true;

         return false;
      }

      public override void Execute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm != null)
         {
            // Starts as Null so that an empty selection leaves the ID null and the whole branch
            // below is skipped.
            Pelvira.McObjectId idObject = Pelvira.McObjectId.Null;
            if (vm.SingleSelectedKmNodeVM != null)
               idObject = vm.SingleSelectedKmNodeVM.ProjectNodeID;
            if (!idObject.IsNull)
            {
               //Удаление группы
               if (vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel)
               {
                  // Each branch sets the same three KmPMHelper values and differs only in the
                  // command code; RunCommand is called after they are set.
                  KmPMHelper.Command_DontSynchronizeViewModel = true;
                  KmPMHelper.Command = KmProjectManagerCommand.kDelete_Group;
                  KmPMHelper.Command_ProjectNodeID = idObject;

                  // For a group reference, the parent node's ID is passed as a second parameter;
                  // if the reference has no parent, Command_ProjectNodeID_02 is not set here.
                  if (vm.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel)
                  {
                     if (vm.SingleSelectedKmNodeVM.Parent != null)
                        KmPMHelper.Command_ProjectNodeID_02 = vm.SingleSelectedKmNodeVM.Parent.ProjectNodeID;
                  }

                  KmPMHelper.RunCommand();
               }
               //Удаление объекта
               else if (vm.SingleSelectedKmNodeVM is KmMetaObjectViewModel)
               {
                  KmPMHelper.Command_DontSynchronizeViewModel = true;
                  KmPMHelper.Command = KmProjectManagerCommand.kDelete_MetaObject;
                  KmPMHelper.Command_ProjectNodeID = idObject;

                  KmPMHelper.RunCommand();
               }
               //Удаление вида
               else if (vm.SingleSelectedKmNodeVM is KmView_ViewModel)
               {
                  KmPMHelper.Command_DontSynchronizeViewModel = true;
                  KmPMHelper.Command = KmProjectManagerCommand.kDelete_View;
                  KmPMHelper.Command_ProjectNodeID = idObject;

                  KmPMHelper.RunCommand();
               }
               //Удаление пластины
               else if (vm.SingleSelectedKmNodeVM is KmPlateViewModel)
               {
                  KmPMHelper.Command_DontSynchronizeViewModel = true;
                  KmPMHelper.Command = KmProjectManagerCommand.kDelete_Plate;
                  KmPMHelper.Command_ProjectNodeID = idObject;

                  KmPMHelper.RunCommand();
               }
               //Удаление РФ объекта
               else if (vm.SingleSelectedKmNodeVM is RfMetaObjectViewModel)
               {
                  // Rf meta objects get their own command code, kDelete_RfMetaObject, separate
                  // from kDelete_MetaObject.
                  KmPMHelper.Command_DontSynchronizeViewModel = true;
                  KmPMHelper.Command = KmProjectManagerCommand.kDelete_RfMetaObject;
                  KmPMHelper.Command_ProjectNodeID = idObject;

                  KmPMHelper.RunCommand();
               }
               //Удаление сваи 
               else if (vm.SingleSelectedKmNodeVM is KmMetaPileViewModel)
               {
                  // Piles are last in the chain; a selection that matches none of the branches
                  // deletes nothing.
                  KmPMHelper.Command_DontSynchronizeViewModel = true;
                  KmPMHelper.Command = KmProjectManagerCommand.kDelete_Pile;
                  KmPMHelper.Command_ProjectNodeID = idObject;

                  KmPMHelper.RunCommand();
               }
            }
         }

      }
   }
}
