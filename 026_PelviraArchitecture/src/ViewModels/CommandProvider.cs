/*
 * Builds context commands for a model object in the tree. A standard storey gets one
 * create-floor-plan command that uses the shared platform command executor. Any other object gets
 * an empty list.
 */
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;

namespace Pelvira.Architecture.ViewModels
{
	internal class CommandProvider
	{
		private readonly IPlatformCommandExecutor _platformCommandExecutor;

		public CommandProvider(IPlatformCommandExecutor platformCommandExecutor)
		{
			_platformCommandExecutor = platformCommandExecutor;
		}

		public IEnumerable<ICommandItem> GetCommands(CommonNodeViewModel vm, IModelObject modelObject)
		{
			List<ICommandItem> commands = new List<ICommandItem>();
			if (modelObject is StandardStoreyNode)
			{
				var commandItem = new CreateFloorPlanCommand(modelObject as StandardStoreyNode, _platformCommandExecutor);
				commands.Add(commandItem);
			}

			return commands;
		}
	}
}
