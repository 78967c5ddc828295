/*
 * Undo and redo commands that act on whichever view model arrives as the command parameter. Each
 * command checks that the parameter implements IPropertyVMSupport and then hands off to that view
 * model's StateManager, so both commands share one undo history. A parameter of any other type
 * disables the command and makes Execute return without doing anything.
 */
using System.Windows.Controls;

using Pelvira.Wpf.ViewModels.Commands;

using McKM.Resources;

namespace McKM.UI.ViewModels
{
    public class KmProjectionViewUndoCommand : CommandItem
    {
        public KmProjectionViewUndoCommand() : base(Strings.Undo)
        {                                                        
            Image = ImageStore.ArrowLeft_Dark_16x16;
            // The same arrow image is shown whether or not the command is enabled.
            DisabledImage = ImageStore.ArrowLeft_Dark_16x16;            
        }

        public override bool CanExecute(object parameter)
        {
            var viewModel = parameter as IPropertyVMSupport;
            if (viewModel is null)
            {
                return false;
            }
            var manager = viewModel.StateManager;
            // Enablement follows the state manager, so the command is disabled whenever there is
            // nothing to undo.
            return manager.CanUndo;
        }

        public override void Execute(object parameter)
        {
            var viewModel = parameter as IPropertyVMSupport;
            if (viewModel is null)
            {
                return;
            }
            var manager = viewModel.StateManager;
            manager.Undo();
        }        
    }

    public class KmProjectionViewRedoCommand : CommandItem
    {
        public KmProjectionViewRedoCommand() : base(Strings.Redo)
        {
            Image = ImageStore.ArrowRight_Dark_16x16;
            DisabledImage = ImageStore.ArrowRight_Dark_16x16;            
        }

        public override bool CanExecute(object parameter)
        {
            var viewModel = parameter as IPropertyVMSupport;
            if (viewModel is null)
            {
                return false;
            }
            var manager = viewModel.StateManager;
            // Mirrors the undo command, using redo availability from the same state manager.
            return manager.CanRedo;
        }

        public override void Execute(object parameter)
        {
            var viewModel = parameter as IPropertyVMSupport;
            if (viewModel is null)
            {
                return;
            }
            var manager = viewModel.StateManager;
            manager.Redo();
        }        
    }    
}
