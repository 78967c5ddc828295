/*
 * Abstract base for commands built directly on CommandItem. It converts the McContext.Images value
 * to the int that the base constructor takes.
 */
using Pelvira.AplicationServices;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels.Commands
{
    internal abstract class MultiTargetCommandBase : CommandItem
    {
        protected MultiTargetCommandBase(string commandName, McContext.Images image)
            : base(commandName, (int) image)
        {
        }
    }
}
