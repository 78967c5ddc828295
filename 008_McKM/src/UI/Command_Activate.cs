/*
 * Enables and runs a set-active command for the project manager's selected group. The command
 * parameter must be the project manager view model, no other command may be running, and the
 * single selected node must be a group that is not already active. Execution writes the command
 * kind and the node's project ID into KmPMHelper's static fields and then calls RunCommand, so
 * both fields must be set before the run.
 */
using McKM.ProjectManager.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System.Windows;

namespace McKM.UI
{
    public class Command_Activate : CommandItem
    {
        public Command_Activate()
            : base(Resources.Strings.Activate, 61)
        {
        }

        public override bool CanExecute(object parameter)
        {
            KmProjectManagerViewModel KmPMVM = parameter as KmProjectManagerViewModel;
            if (KmPMVM == null)
                return false;

            if (KmPMVM.IsInCommand)
                return false;

            if (KmPMVM.SingleSelectedKmNodeVM != null)
            {
                KmGroupNodeViewModel KmGrVM = KmPMVM.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
                if (KmGrVM != null)
                {
                    if (KmGrVM.IsActive)
                        return false;
                    return true;
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            KmProjectManagerViewModel KmPMVM = parameter as KmProjectManagerViewModel;
            if (KmPMVM == null)
                return;

            // Only the type checks are repeated here; the IsInCommand and IsActive checks are left
            // to CanExecute.
            KmGroupNodeViewModel NodeVM = KmPMVM.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
            if (NodeVM != null)
            {
                KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetActive;
                KmPMHelper.Command_ProjectNodeID = NodeVM.ProjectNodeID;
                KmPMHelper.RunCommand();
            }
        }
    }
}
