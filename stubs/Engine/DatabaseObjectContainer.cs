// Stand-in for the engine's container of objects that belong to no drawing
// (McObjectManager.Add2Container: an object that a screen edits or previews, the sub-objects of an
// object not yet placed, a template's copy taken out of its element): an object put there has an id
// by which it is found, and no document or handle; added to a drawing it keeps that id, removed from
// the container it is gone. Compiled into the core.
using System;
using System.Collections.Generic;

namespace Pelvira.Engine
{
	public static partial class Database
	{
		private static readonly Dictionary<Guid, DrawingObject> contained = new Dictionary<Guid, DrawingObject>();

		/// <summary>Puts an object into the container under a new id; false if it is in a drawing or the container already.</summary>
		public static bool Contain(DrawingObject obj)
		{
			if (obj.Drawing != null || IsContained(obj))
				return false;
			obj.Id = Guid.NewGuid();
			contained.Add(obj.Id, obj);
			return true;
		}

		public static bool IsContained(DrawingObject obj)
		{
			DrawingObject found;
			return contained.TryGetValue(obj.Id, out found) && found == obj;
		}

		/// <summary>Takes an object out of the container; false if it is not there.</summary>
		public static bool Uncontain(DrawingObject obj)
		{
			return IsContained(obj) && contained.Remove(obj.Id);
		}

		private static DrawingObject FindContained(Guid id)
		{
			DrawingObject obj;
			return contained.TryGetValue(id, out obj) ? obj : null;
		}
	}
}
