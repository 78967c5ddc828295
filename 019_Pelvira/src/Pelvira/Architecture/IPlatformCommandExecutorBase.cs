/*
 * Contract for running platform commands, either as a delegate or by command name.
 */
using System;

namespace Pelvira.Architecture
{
	internal interface IPlatformCommandExecutorBase
	{
        void ExecuteCommand(Action commandAction);

        void ExecuteCommand(string commandName, bool bAddPrefix);
    }
}
