/*
 * Command that deletes the dialog's selected node. It is enabled only when the parameter is the
 * dialog view model, a node is selected and that node allows deletion, and the actual removal is
 * left to DeleteSelectedNode.
 */
using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI.ViewModels
{
    public class ElSpecCommandDeleteSelectedNodes : CommandItem
    {
        public ElSpecCommandDeleteSelectedNodes() : base(McKM.Resources.Strings.PM_DeleteCommand)
        {
            this.Image = ImageStore.Delete_Dark_16x16;
            this.DisabledImage = this.Image;
        }

        public override bool CanExecute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return false;

            if (vm.SelectedNode == null)
                return false;

            // The node reports whether it can be deleted, so the command greys out for nodes that
            // refuse.
            return vm.SelectedNode.CanItBeDeleted;
        }

        public override void Execute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return;

            vm.DeleteSelectedNode();
        }

    }
}
