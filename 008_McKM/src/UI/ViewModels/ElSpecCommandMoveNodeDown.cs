/*
 * Command that moves the dialog's selected node one place down. CanExecute checks the node's
 * position in the top-level collection view, and for a subtype also its position within its parent
 * section's view, and Execute hands the move to MoveSelectedNode.
 */
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Windows;

namespace McKM.UI.ViewModels
{
    public class ElSpecCommandMoveNodeDown : CommandItem
    {
        public ElSpecCommandMoveNodeDown() : base(McKM.Resources.Strings.MoveDown)
        {
            this.Image = ImageStore.ArrowDown_Dark_16x16;
            this.DisabledImage = this.Image;
        }

        public override bool CanExecute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return false;

            if (vm.SelectedNode == null)
                return false;

            if (vm.SelectedNode is ElSpecSectionViewModel section)
            {
                // A section at index Count - 2 or later is blocked, so it never moves into the
                // last top-level slot; with 5 top-level nodes, indexes 3 and 4 return false.
                if (vm.ElSpecNodeCollView.IndexOf(section) >= vm.ElSpecNodeCollView.Count - 2)
                    return false;
            }

            if (vm.SelectedNode is ElSpecSubtypeViewModel subtype)
            {
                // A subtype whose parent is not a section has no position to check and stays
                // disabled.
                if (subtype.Parent is not ElSpecSectionViewModel parent)
                    return false;

                // Both conditions must hold, so a subtype that is last among its siblings stays
                // enabled while its section is still before index Count - 2.
                if (parent.ElSpecSubtypesCollView.IndexOf(subtype) >= parent.ElSpecSubtypesCollView.Count - 1 &&
                    vm.ElSpecNodeCollView.IndexOf(parent) >= vm.ElSpecNodeCollView.Count - 2)
                    return false;
            }

            // Any other selected node type passes without a position check.
            return true;
        }

        public override void Execute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return;

            vm.MoveSelectedNode(ElementSpecificationDialogViewModel.eMoveDirection.eMoveDown);
        }

    }
}
