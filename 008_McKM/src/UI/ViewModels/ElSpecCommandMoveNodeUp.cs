/*
 * Command that moves the dialog's selected node one place up, mirroring the move-down command. A
 * section must not be first in the top-level view, a subtype must have a section parent, and the
 * move itself is done by MoveSelectedNode.
 */
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Windows;

namespace McKM.UI.ViewModels
{
    public class ElSpecCommandMoveNodeUp : CommandItem
    {
        public ElSpecCommandMoveNodeUp() : base(McKM.Resources.Strings.MoveUp)
        {
            this.Image = ImageStore.ArrowUp_Dark_16x16;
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
                // IndexOf gives -1 for an item not in the view, so a missing section is blocked as
                // well as the first one.
                if ( vm.ElSpecNodeCollView.IndexOf(section) <= 0)
                    return false;
            }

            if (vm.SelectedNode is ElSpecSubtypeViewModel subtype)
            {
                if (subtype.Parent is not ElSpecSectionViewModel parent)
                    return false;

                // A subtype is blocked only when it is first among its siblings and its section is
                // also first; a first subtype under a later section stays enabled.
                if (parent.ElSpecSubtypesCollView.IndexOf(subtype) <= 0 &&
                    vm.ElSpecNodeCollView.IndexOf(parent) <= 0)
                    return false;
            }

            // Other node types reach here and are always enabled.
            return true;
        }

        public override void Execute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return;

            vm.MoveSelectedNode(ElementSpecificationDialogViewModel.eMoveDirection.eMoveUp);
        }

    }
}
