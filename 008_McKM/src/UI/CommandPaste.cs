/*
 * Paste command for the project manager tree, driven by the entry that the copy and cut commands
 * leave in the static KmProjectManagerViewModel.CutCopyNode. The static CanPaste decides whether
 * that entry may go under the selected destination node, and CanExecute calls it only when an
 * entry exists and no command is running. Execute issues a command for only two kinds of
 * destination. A group node passes its ProjectNodeID; the project root passes a null ID and its
 * PrjType. Both then run through KmPMHelper.RunCommand.
 */
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using McKM.Resources;

namespace McKM.UI
{
   public class CommandPaste : CommandItem
   {
      public CommandPaste()
         : base(Strings.PM_Paste, (int)Pelvira.AplicationServices.McContext.Images.IMG_PASTE)
      {

      }

      //------------------------------------------------------------------
      public static bool CanPaste(CutCopyNode ccNode, KmNodeViewModel destNodeViewModel)
      {
         // Views folders and views never accept a paste; these type tests run before the null
         // check, which is harmless because 'is' on a null reference yields false.
         if (destNodeViewModel is KmViewsFolderViewModel
             || destNodeViewModel is KmView_ViewModel
             )
            return false;

         //В подключнную группу нельзя вставлять ничего
         if (destNodeViewModel is KmGroupReferenceNodeViewModel)
            return false;

         if (ccNode == null || destNodeViewModel == null)
            return false;

         //Выделено не группа - в корне проекта вставлять нельзя
         if (destNodeViewModel is KmRootNodeViewModel &&
             CutCopyNode.KmNodeType.kGroup == ccNode.NodeType)
            return true;

         // Only a KmGroupNodeViewModel destination yields a destination group; for any other
         // destination destGroup stays null, and each non-group branch below then falls through to
         // false.
         KmGroup destGroup = null;
         if (destNodeViewModel is KmGroupNodeViewModel)
         {
            destGroup = KmPMHelper.GetGroup(destNodeViewModel.ProjectNodeID);
         }

         //Copy or cut group
         if (CutCopyNode.KmNodeType.kGroup == ccNode.NodeType)
         {
            // A group entry whose source group cannot be resolved falls through to false.
            var sourceGroup = ccNode.GetGroup();
            if (sourceGroup != null)
            {
               KmProject destProject = sourceGroup.GetDestCopyMoveProjectHelper(destGroup, KmProject.TryGetCurrent());
               // When the destination project differs from the source group's project and the
               // entry is a cut, paste is refused. A copy goes on to IsCopyingPossible, which
               // receives the possibly null destGroup and the current project.
               if ((destProject != sourceGroup.Project) && (ccNode.IsCut == true))
                  return false;

               return sourceGroup.IsCopyingPossible(destGroup, KmProject.TryGetCurrent());
            }
         }
         else if (CutCopyNode.KmNodeType.kMetaObject == ccNode.NodeType)
         {
            if (destGroup != null)
            {
               KmMetaObject metaObject = ccNode.GetMetaObject();
               if (metaObject != null)
               {

                  if (null != metaObject.HostGroup)
                  {
                     KmProject destProject = metaObject.HostGroup.GetDestCopyMoveProjectHelper(destGroup, KmProject.TryGetCurrent());
                     if ((destProject != metaObject.HostGroup.Project) && (ccNode.IsCut == true))
                        return false;
                  }

                  // After the cross-project test, a meta object can be pasted when it has no host
                  // group or its host group differs from the destination; pasting into its own
                  // group returns false.
                  if (null == metaObject.HostGroup)
                     return true;
                  if (metaObject.HostGroup.ID != destGroup.ID)
                     return true;
               }
            }
         }
         else if (CutCopyNode.KmNodeType.kView == ccNode.NodeType)
         {
            if (destGroup != null)
            {
               KmView view = ccNode.GetView();
               // A view needs all four conditions: it exists, it is not a joint, it has a host
               // group, and that group is not the destination; otherwise the result is false.
               if (view != null && view.IsJoint == false && null != view.HostKmGroup && view.HostKmGroup.ID != destGroup.ID)
               {
                  KmProject destProject = view.HostKmGroup.GetDestCopyMoveProjectHelper(destGroup, KmProject.TryGetCurrent());
                  if ((destProject != view.HostKmGroup.Project) && (ccNode.IsCut == true))
                     return false;
                  return true;
               }               
            }
         }
         else if (CutCopyNode.KmNodeType.kMetaPlate == ccNode.NodeType)
         {
            // Plates here and piles below follow the same rules as meta objects.
            if (destGroup != null)
            {
               KmMetaPlate metaPlate = ccNode.GetMetaPlate();
               if (metaPlate != null)
               {
                  if (null != metaPlate.HostGroup)
                  {
                     KmProject destProject = metaPlate.HostGroup.GetDestCopyMoveProjectHelper(destGroup, KmProject.TryGetCurrent());
                     if ((destProject != metaPlate.HostGroup.Project) && (ccNode.IsCut == true))
                        return false;
                  }

                  if (null == metaPlate.HostGroup)
                     return true;
                  if (metaPlate.HostGroup.ID != destGroup.ID)
                     return true;
               }
            }
         }
         else if (CutCopyNode.KmNodeType.kMetaPile == ccNode.NodeType)
         {
            if (destGroup != null)
            {
               KmMetaPile metaPile = ccNode.GetMetaPile();
               if (metaPile != null)
               {
                  if (null != metaPile.HostGroup)
                  {
                     KmProject destProject = metaPile.HostGroup.GetDestCopyMoveProjectHelper(destGroup, KmProject.TryGetCurrent());
                     if ((destProject != metaPile.HostGroup.Project) && (ccNode.IsCut == true))
                        return false;
                  }

                  if (null == metaPile.HostGroup)
                     return true;
                  if (metaPile.HostGroup.ID != destGroup.ID)
                     return true;
               }
            }
         }

         return false;
      }
      //------------------------------------------------------------------

      public override bool CanExecute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if (vm == null)
            return false;
         if (vm.IsInCommand)
            return false;

         CutCopyNode ccNode = KmProjectManagerViewModel.CutCopyNode;
         // Without a clipboard entry the command is disabled, for example before any copy or cut.
         return ccNode != null && CanPaste(ccNode, vm.SingleSelectedKmNodeVM);
      }

      public override void Execute(object parameter)
      {
         KmProjectManagerViewModel vm = parameter as KmProjectManagerViewModel;
         if(vm == null)
            return;

         // Only group and root destinations issue a command; any other selection returns without
         // effect.
         if(vm.SingleSelectedKmNodeVM is KmGroupNodeViewModel)
         {
            KmPMHelper.Command_DontSynchronizeViewModel = true;
            KmPMHelper.Command = KmProjectManagerCommand.kPaste;
            KmPMHelper.Command_ProjectNodeID = vm.SingleSelectedKmNodeVM.ProjectNodeID;

            KmPMHelper.RunCommand();
         }
         else if (vm.SingleSelectedKmNodeVM is KmRootNodeViewModel)
         {
            KmRootNodeViewModel root = vm.SingleSelectedKmNodeVM as KmRootNodeViewModel;
            if (root != null)
            {
               KmPMHelper.Command_DontSynchronizeViewModel = true;
               KmPMHelper.Command = KmProjectManagerCommand.kPaste;
               // The root has no project node of its own, so a null ID is sent together with the
               // root's PrjType.
               KmPMHelper.Command_ProjectNodeID = McObjectId.Null;
               KmPMHelper.Command_PrjType = root.PrjType;
               KmPMHelper.RunCommand();
            }
         }
      }
   }

}
