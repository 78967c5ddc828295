/*
 * Builds the extra commands a tree node offers for an architecture node: a standard storey gets a
 * command to create its plan, and every other node type gets an empty list.
 */
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
	class CommandProvider
	{
		private readonly IPlatformCommandExecutor _platformCommandExecutor;

		public CommandProvider(IPlatformCommandExecutor platformCommandExecutor)
		{
			_platformCommandExecutor = platformCommandExecutor;
		}

		public IEnumerable<Pelvira.Wpf.ViewModels.Commands.ICommandItem> GetCommands(
			CommonNodeViewModel vm, IArchNode archNode)
		{
			var result = new List<Pelvira.Wpf.ViewModels.Commands.ICommandItem>();

			if (archNode is StandardStoreyNode)
			{
				var createPlanCommand = new Commands.CreateStoreyPlanCommand(
					archNode as StandardStoreyNode,
					_platformCommandExecutor);
				result.Add(createPlanCommand);
			}

			return result;
		}
	}
}
