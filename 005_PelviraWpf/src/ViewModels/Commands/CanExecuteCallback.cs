/*
 * Decides whether a delegate command may run, given the command and its parameter.
 */
namespace Pelvira.Wpf.ViewModels.Commands
{
    public delegate bool CanExecuteCallback(DelegateCommand command, object parameter);
}
