/*
 * Starts a placement command for the style stored in StyleForNewObject, passing "S" plus the
 * style's id as the command argument.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture.Commands
{
	static class ArchPlaceStyleCommand
	{
		public static StyleNode StyleForNewObject { get; set; }

		public static void ArchPlaceStyle()
		{
			var command = StyleForNewObject;
			// Cleared before use, so a stored style drives one placement only. Categories other
			// than window, door, wall and column start no command.
			StyleForNewObject = null;
			using (var tr = NodeStorageTransaction.BeginWith(command, TransactionTypes.ReadWrite))
			{
				if (tr == null) return;
				string args = string.Format("S{0}", new McObjectId(command.Id));
				switch (command.Category)
				{
					case StyleCategory.Window:
						McContext.ExecuteCommand("WindowAdd", true, args);
						break;
					case StyleCategory.Door:
						McContext.ExecuteCommand("DoorAdd", true, args);
						break;
					case StyleCategory.Wall:
						McContext.ExecuteCommand("WallAdd", true, args);
						break;
					case StyleCategory.Column:
						McContext.ExecuteCommand("ColumnAdd", true, args);
						break;
				}
			}
		}
	}
}
