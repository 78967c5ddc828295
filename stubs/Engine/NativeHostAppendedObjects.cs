// Stand-in for the host's telling of the objects that a command appends to a drawing: it tells of
// them once the command has made them (026's Slab and Roof add their object before asking its
// contour, and the architecture links an appended object to the floor plan around its bounds).
// Objects added while a command runs are told of when the outermost command returns, those that
// it erased again are not. Compiled into the core.
using System;
using System.Collections.Generic;

namespace Pelvira.Engine
{
	public static partial class NativeHost
	{
		private static readonly List<Guid> appended = new List<Guid>();

		/// <summary>Tells of an object added to a drawing: at once outside a command, else when the command returns.</summary>
		internal static void ObjectAppended(Guid id)
		{
			if (CurrentCommand == null)
				Pelvira.AplicationServices.GlobalEvents.FireObjectAppended(new Pelvira.McObjectId(id));
			else
				appended.Add(id);
		}

		/// <summary>Tells of the objects added by the command that returned and still in their drawing; a handler's exception is the command's.</summary>
		private static void TellAppended(string command)
		{
			List<Guid> ids = new List<Guid>(appended);
			appended.Clear();
			foreach (Guid id in ids)
			{
				Drawing drawing;
				DrawingObject obj = Database.FindObject(id, out drawing);
				if (obj == null || obj.Erased)
					continue;
				Tell(command, () => Pelvira.AplicationServices.GlobalEvents.FireObjectAppended(new Pelvira.McObjectId(id)));
			}
		}
	}
}
