/*
 * Prompts the user to select objects and maps each one to an entity, its project node, and then
 * the repository of the parent's ContextParent cast to T. Items are dropped at any step that
 * yields null. The query is lazy, so the prompt appears only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	internal class UserSelectionArchNodesProvider<T> : IArchNodesProvider<T> where T : ArchNodeBase
	{
		private readonly string _userPrompt;

		public UserSelectionArchNodesProvider(string userPrompt)
		{
			_userPrompt = userPrompt;
		}

		#region IArchNodesProvider<T> Members

		public IEnumerable<T> ProvideNodes()
		{
			return McObjectManager.SelectObjects(_userPrompt).Select(x => x.GetObjectOfType<McEntity>()).Where(x => x != null)
				.Select(x => x.DbEntity.ProjectNode)
				.Where(x => x != null)
				.Select(x => McPrjNodeRepository.CreateFrom(x.Parent.ContextParent) as T)
				.Where(x => x != null);
		}

		#endregion
	}
}
