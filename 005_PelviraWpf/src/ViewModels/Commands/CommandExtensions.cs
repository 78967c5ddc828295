using System.Windows.Input;

namespace Pelvira.Wpf.ViewModels.Commands
{
    /// <summary>What any command of a view model can be asked.</summary>
    public static class CommandExtensions
    {
        /// <summary>
        /// Tells the controls bound to the command to ask CanExecute again: the command's own
        /// CanExecuteChanged for the commands of this library, the global requery for others.
        /// </summary>
        public static void RaiseCanExecuteChangedEvent(this ICommand command)
        {
            if (command is DelegateCommand delegateCommand)
                delegateCommand.RaiseCanExecuteChanged();
            else if (command is CommandItem commandItem)
                commandItem.RaiseCanExecuteChanged();
            else
                CommandManager.InvalidateRequerySuggested();
        }
    }
}
