/*
 * Prompts the user to pick drawing objects and yields the architecture nodes of type T that own
 * them.
 */
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using System.Collections.Generic;
using System.Linq;

namespace Pelvira.Architecture.Tools
{
	internal class UserSelectionArchNodesProvider<T> : IArchNodesProvider<T>
		where T : ArchNodeBase
	{
		private readonly string _userPrompt;

		public UserSelectionArchNodesProvider(string userPrompt)
		{
			_userPrompt = userPrompt;
		}

		public IEnumerable<T> ProvideNodes()
		{
			// Picked IDs that aren't entities are dropped, as are entities without a project node
			// and results that aren't of type T; the node built is the project node's parent's
			// context parent.
			return McObjectManager
				.SelectObjects(_userPrompt)
				.Select(id => id.GetObjectOfType<McEntity>())
				.Where(entity => entity != null)
				.Select(entity => entity.DbEntity.ProjectNode)
				.Where(objNode => objNode != null)
				.Select(objNode => Persistance.McPrjNodeStorage.CreateFrom(objNode.Parent.ContextParent) as T)
				.Where(node => node != null);
		}
	}
}
