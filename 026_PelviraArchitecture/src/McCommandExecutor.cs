/*
 * Runs an action inside a read-write NodeStorageTransaction by routing it through a named platform
 * command. ExecuteCommand stores the action in a static slot and starts the command.
 * DelegateNodeStorageCommand takes the action, clears the slot and runs it. The slot holds only
 * one pending action.
 */
using System;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
	internal class McCommandExecutor : McCommandExecutorBase, IPlatformCommandExecutor, IPlatformCommandExecutorBase
	{
		#region Private Store

		/// <summary>
		/// Наименование команды, производящей доступ к транзакции с базой данных.
		/// </summary>
		public static string g_DelegateNodeStorageCommandName = "arch_delegate_node_storage_command";

		/// <summary>
		/// Действие, выполняемое командой.
		/// </summary>
		public static Action<NodeStorageTransaction> DelegateNodeStorageCommandAction { get; set; }

		public static void DelegateNodeStorageCommand()
		{
			var action = DelegateNodeStorageCommandAction;
			// The slot is cleared before the action runs, so each stored action runs at most once.
			DelegateNodeStorageCommandAction = null;

			if (action != null)
			{
				using (var nodeStorageTransaction = NodeStorageTransaction.Begin(TransactionTypes.ReadWrite))
				{
					action(nodeStorageTransaction);
				}
			}
		}

		#endregion

		public void ExecuteCommand(Action<NodeStorageTransaction> commandAction)
		{
			if (commandAction != null)
			{
				// The current command is terminated before the new action is stored and started.
				McContext.TerminateCommand();
				DelegateNodeStorageCommandAction = commandAction;
				McContext.ExecuteCommand(g_DelegateNodeStorageCommandName, true);
			}
		}
	}
}
