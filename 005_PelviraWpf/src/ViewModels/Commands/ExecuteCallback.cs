/*
 * Runs a delegate command's action, given the command itself and its parameter.
 */
namespace Pelvira.Wpf.ViewModels.Commands
{
    public delegate void ExecuteCallback(DelegateCommand command, object parameter);
}
