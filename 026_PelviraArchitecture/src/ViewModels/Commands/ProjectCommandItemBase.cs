/*
 * Base for project commands. The public Execute wraps the subclass's ActionBase so that it runs
 * against a NodeStorageTransaction, either one given at construction or one supplied by an
 * IPlatformCommandExecutor. BeforeAction can veto a run, and Executed is raised after the action
 * has been handed off.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture.ViewModels.Commands
{
    using System;

    /// <summary>
    /// Provides basic functionality for executing commands understood by AR project service. 
    /// </summary>
    internal abstract class ProjectCommandItemBase : ImageCachingCommandBase
    {
        /// <summary>
        /// Each constructor sets only one of these two fields, and Execute chooses its path by
        /// which one is non-null.
        /// </summary>
        private readonly IPlatformCommandExecutor _platformCommandExecutor;
        private readonly NodeStorageTransaction _transaction;


        protected ProjectCommandItemBase(string name, McContext.Images image, IPlatformCommandExecutor platformCommandExecutor) : base(name, image)
        {
            _platformCommandExecutor = platformCommandExecutor;
        }

        protected ProjectCommandItemBase(string name, McContext.Images image, NodeStorageTransaction transaction) : base(name, image)
        {
            _transaction = transaction;
        }

        protected abstract void ActionBase(NodeStorageTransaction transaction, object parameter);


        public sealed override void Execute(object parameter)
        {

            // A fixed transaction is used directly and is checked before the executor.
            if (_transaction != null)
            {
                if (BeforeAction())
                {
                    ActionBase(_transaction, parameter);
                    OnExecuted();
                }
            }
            else if (_platformCommandExecutor != null)
            {
                if (BeforeAction())
                {
                    // The lambda captures parameter so that the executor can call ActionBase with
                    // a transaction it supplies.
                    _platformCommandExecutor.ExecuteCommand(transaction => ActionBase(transaction, parameter));
                    // Executed fires once ExecuteCommand returns. On either path it fires even
                    // when ActionBase changed nothing, for example after a cancelled dialog.
                    OnExecuted();
                }
            }
            else
            {
                // Reached only when the constructor argument was null; the command then just
                // reports an error.
                ErrorManager.OutputMessage(
                    "Cannot execute command {0} because it was not provided with a command transaction, nor with a command executor object.",
                    true);
            }
        }

        /// <summary>
        /// The default allows every run. An override that returns false skips both the action and
        /// Executed.
        /// </summary>
        protected virtual bool BeforeAction()
        {
            return true;
        }

        public event EventHandler Executed;

        protected virtual void OnExecuted()
        {
            var h = Executed;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
