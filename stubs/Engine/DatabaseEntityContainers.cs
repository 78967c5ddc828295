// Stand-in for the host's registry of object containers of entity classes: the class of the
// entities, the object manager (an McDataBaseObjectManagerBase of its own class id) that makes
// their templates, and the folder of the data service that keeps them. Compiled into the core.
using System;
using System.Collections.Generic;

namespace Pelvira.Engine
{
	public sealed class EntityContainer
	{
		public Guid ManagerClassId;
		public string FolderPath;
		public string Name;
	}

	public static class EntityContainers
	{
		/// <summary>The container of each entity class, by the class id.</summary>
		public static readonly Dictionary<Guid, EntityContainer> ByClass = new Dictionary<Guid, EntityContainer>();
	}
}
