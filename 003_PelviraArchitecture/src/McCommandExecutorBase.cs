/*
 * Hands an arbitrary action to the platform as a named command. The action is parked in a static
 * slot, and the command named by g_DelegateCommandName is started. DelegateCommand takes the
 * action out of the slot and runs it.
 */
using Pelvira.AplicationServices;
using System;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Базовый реализующий интерфейс IPlatformCommandExecutorBase
    /// для платформо-независимого исполнения команд
    /// </summary>
    class McCommandExecutorBase : IPlatformCommandExecutorBase
    {
        public static string g_DelegateCommandName = "arch_delegate_command";
        public static Action DelegateCommandAction { get; set; }
        public static void DelegateCommand()
        {
            // The slot is cleared before the action runs. Because of this, the action can itself
            // queue another one through ExecuteCommand.
            var action = DelegateCommandAction;
            DelegateCommandAction = null;
            if (action != null)
                action();
        }

        public void ExecuteCommand(Action commandAction)
        {
            // While an action is still pending, a new one is dropped without notice.
            if (commandAction != null && DelegateCommandAction == null)
            {
                DelegateCommandAction = commandAction;
                McContext.ExecuteCommand(g_DelegateCommandName, true);
            }
        }

        public void ExecuteCommand(string commandName, bool bAddPrefix)
        {
            McContext.ExecuteCommand(commandName, bAddPrefix);
        }
    }
}
