using Pelvira.AplicationServices;
using Pelvira.Architecture.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels.Commands
{
    /// <summary>
    /// Basic class for treeview commands, 
    /// with multiselect context
    /// </summary>
    internal abstract class MultiTargetCommandBase : ImageCachingCommandBase
    {
        #region Constructors

        /// <summary>
        /// This only passes the name and image on, without execute or canExecute delegates.
        /// Subclasses override Execute and CanExecute.
        /// </summary>
        protected MultiTargetCommandBase(string commandName, McContext.Images image) : base(commandName, image)
        {
        }

        #endregion Constructors
    }
}
