/*
 * Command that asks the element specification dialog view model to add a node, with its label and
 * icon taken from the resource and image stores. It is enabled for any parameter of that
 * view-model type and for no other, and Execute ignores any other parameter.
 */
using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI.ViewModels
{
    public class ElSpecCommandAddNewNode : CommandItem
    {
        public ElSpecCommandAddNewNode() : base(McKM.Resources.Strings.AddNewGroup)
        {
            this.Image = ImageStore.Plus_Dark_16x16;
            this.DisabledImage = this.Image;
        }

        public override bool CanExecute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return false;

            return true;
        }

        public override void Execute(object parameter)
        {
            if (parameter is not ElementSpecificationDialogViewModel vm)
                return;

            // The true argument goes to AddNode unchanged, and its effect is decided there.
            vm.AddNode(true);
        }

    }
}
