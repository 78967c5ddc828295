/*
 * Base for menu commands whose work runs inside a repository transaction. A command built with a
 * transaction runs ActionBase directly in it and then raises Executed. One built with an executor
 * hands ActionBase to the executor, which supplies the transaction.
 */
using System;

namespace Pelvira.Architecture.ViewModels.Commands
{
	abstract class ProjectCommandItemBase
		: Pelvira.Wpf.ViewModels.Commands.CommandItem
	{
		private readonly IPlatformCommandExecutor _platformCommandExecutor;
		private readonly Persistance.RepositoryTransaction _transaction;

		/// <summary>
		/// Subclasses put their work here and receive whichever transaction Execute obtained.
		/// </summary>
		protected abstract void ActionBase(Persistance.RepositoryTransaction transaction, object parameter);

		protected ProjectCommandItemBase(
			string name,
			AplicationServices.McContext.Images image,
			IPlatformCommandExecutor platformCommandExecutor)
			: base(name, (int)image)
		{
			_platformCommandExecutor = platformCommandExecutor;
		}

		protected ProjectCommandItemBase(
			string name,
			AplicationServices.McContext.Images image,
			Persistance.RepositoryTransaction transaction)
			: base(name, (int)image)
		{
			this._transaction = transaction;
		}

		public sealed override void Execute(object parameter)
		{
			// A stored transaction takes precedence, and only this path raises Executed.
			if (_transaction != null)
			{
				ActionBase(_transaction, parameter);
				OnExecuted();
			}
			else
			{
				if (_platformCommandExecutor != null)
					_platformCommandExecutor.ExecuteCommand(transaction => ActionBase(transaction, parameter));
				else
					AplicationServices.McContext.DebugOutputMessage(
						"Cannot execute command {0} because it was not provided with a command transaction, nor with a command executor object.");
			}
		}

		//------------------Executed------------
		public event EventHandler Executed;

		protected virtual void OnExecuted()
		{
			if (Executed != null) Executed(this, EventArgs.Empty);
		}
	}
}
