// Stand-in for the host's editing of objects (its command "edit"): the objects selected, or else
// those named by their handles, are handed to the plug-ins' handlers of GlobalEvents.EditObjects
// together; unless a handler edits them, each is handed to the handlers of GlobalEvents.EditObject
// and, if none edits it, to its own editor (OnEdit). Compiled into the core.
using System;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;

namespace Pelvira.Engine
{
	public static partial class NativeHost
	{
		/// <summary>The command "edit" (put in the command table by Start).</summary>
		private static void EditSelected()
		{
			McObjectId[] ids = McObjectManager.SelectObjects(null, true, Guid.Empty);
			if (ids.Length == 0)
				return;
			EditObjectsArgs all = new EditObjectsArgs(ids);
			GlobalEvents.FireEditObjects(all);
			if (all.EditComplete)
				return;
			foreach (McObjectId id in ids)
			{
				McEntity entity = id.GetObject() as McEntity;
				if (entity == null)
					continue;
				EditObjectArgs one = new EditObjectArgs(entity);
				GlobalEvents.FireEditObject(one);
				if (!one.EditComplete)
					entity.OnEdit();
			}
		}
	}
}
