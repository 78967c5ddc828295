/*
 * Command that clears the selected node of a KmProjectionView_DialogViewModel passed as the
 * command parameter. It is enabled only while that parameter is such a view model and has a node
 * selected.
 */
namespace McKM.UI.ViewModels
{
    using McKM.Resources;
    using Pelvira.Wpf.ViewModels.Commands;

    public class KmProjectionViewClearSelectedNodeCommand : CommandItem
    {
        public KmProjectionViewClearSelectedNodeCommand() : base(Strings.PVShowProjectionProperties)
        {
            this.Image = ImageStore.ArrowRight_Dark_16x16;
            this.DisabledImage = ImageStore.ArrowRight_Dark_16x16;
        }

        public override bool CanExecute(object parameter)
        {
            // Any other parameter, including null, disables the command. Execute applies the same
            // test, so in that case it does nothing.
            if (parameter is not KmProjectionView_DialogViewModel vm)
            {
                return false;
            }

            return vm.SelectedNode != null;
        }

        public override void Execute(object parameter)
        {
            if (parameter is not KmProjectionView_DialogViewModel vm)
            {
                return;
            }

            vm.SelectedNode = null;
        }
    }
}
