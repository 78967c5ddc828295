using System.Collections.Generic;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>What the dialogs ask of all their commands at once.</summary>
    internal static class CommandSequenceExtensions
    {
        /// <summary>
        /// Tells the controls bound to each command to ask CanExecute again: the command's own
        /// CanExecuteChanged for the commands of mapiwpf, the global requery for others.
        /// </summary>
        public static void RaiseCanExecuteChangedEvent(this IEnumerable<ICommand> commands)
        {
            if (commands == null)
                return;
            foreach (var command in commands)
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
}
