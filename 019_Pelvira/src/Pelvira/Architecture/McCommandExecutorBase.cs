/*
 * Runs a delegate through the platform command mechanism. The delegate is stored in a static slot
 * and a fixed command name is executed. DelegateCommand, run for that command, takes and clears
 * the slot, then calls the delegate.
 */
using Pelvira;
using Pelvira.AplicationServices;
using System;

namespace Pelvira.Architecture
{
    internal class McCommandExecutorBase : IPlatformCommandExecutorBase
    {
        public static string g_DelegateCommandName = "arch_delegate_command";
        public static Action DelegateCommandAction { get; set; } = null;

        public static void DelegateCommand()
        {
            Action commandAction = DelegateCommandAction;
            // Clearing the slot before the call lets the action queue another delegate.
            DelegateCommandAction = null;
            commandAction?.Invoke();
        }

        public void ExecuteCommand(Action commandAction)
        {
            // A new action is ignored while one is still waiting, so at most one delegate is
            // pending.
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
