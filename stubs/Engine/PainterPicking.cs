// Stand-in for the painter's picking, highlighting and messages (Pelvira.Painter), as the room
// forms' previews call them (012's GarnitureCtrl): the painter of a control and the painter over
// the drawing's objects (InObjectPainter). The console host renders nothing and sends no mouse
// messages to a painter: the painter of a control finds nothing under a cursor it never has, and
// the painter over the objects finds its geometry near a point of the drawing. Compiled into the
// core.
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Painter
{
	/// <summary>Window messages that a painter passes to its handler.</summary>
	public static class PainterConst
	{
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_LBUTTONDOWN = 0x0201;
	}

	/// <summary>A message of the painter's window, before and after the painter handles it.</summary>
	public class PainterEventArgs : EventArgs
	{
		public int MsgCode { get; private set; }
		public bool Before { get; private set; }
		/// <summary>Set by the handler: true when it handled the message.</summary>
		public bool Result { get; set; }
	}

	public partial class McPainter
	{
		/// <summary>Messages of the painter's window (mouse moves and clicks): the console host sends none.</summary>
		public event EventHandler<PainterEventArgs> PainterHandler;

		/// <summary>The mouse navigation of a 3D scene (orbit, and pan or not).</summary>
		public void Set3DNavMode(bool orbit, bool pan)
		{
		}

		/// <summary>The pixel widths at which heavier lines are drawn wider.</summary>
		public void setLineWidthThresholds(int[] thresholds)
		{
		}

		/// <summary>Draws geometry under an id (the console host draws nothing).</summary>
		public void AddCustom(McObjectId id, EntityGeometry geometry)
		{
		}

		public void RemoveCustom(McObjectId id)
		{
		}

		public void highlightByID(McObjectId id)
		{
		}

		public void unhighlightByID(McObjectId id)
		{
		}

		/// <summary>
		/// The entities under the cursor in the painter's window, within a tolerance in pixels:
		/// the console host has no cursor over a painter, so none is found (false).
		/// </summary>
		public bool GetEntitiesByPoint(ref List<McObjectId> ids, ref List<McObject> objects, IEnumerable<McObjectId> among, bool customToo, int tolerance)
		{
			return false;
		}
	}

	/// <summary>
	/// Draws geometry over an object of the drawing, in the drawing's views (the segments of a
	/// room's walls, picked in the drawing).
	/// </summary>
	public class InObjectPainter
	{
		private readonly Dictionary<McObjectId, EntityGeometry> m_custom = new Dictionary<McObjectId, EntityGeometry>();

		public bool Init(McObjectId owner)
		{
			return !owner.IsNull;
		}

		public void AddCustom(McObjectId id, EntityGeometry geometry)
		{
			m_custom[id] = geometry;
		}

		public void RemoveCustom(McObjectId id)
		{
			m_custom.Remove(id);
		}

		public void Highlight(McObjectId id)
		{
		}

		public void Unhighlight(McObjectId id)
		{
		}

		/// <summary>Shows the changes in the drawing's views: the console host has none to redraw.</summary>
		public void Update()
		{
		}

		/// <summary>
		/// The ids of the geometry near a point of the drawing: the host's tolerance is in pixels,
		/// the console host has no screen, so it is taken in drawing units.
		/// </summary>
		public List<McObjectId> GetEntitiesByPoint(Point3d point, bool customOnly, int tolerance)
		{
			List<McObjectId> found = new List<McObjectId>();
			foreach (KeyValuePair<McObjectId, EntityGeometry> item in m_custom)
			{
				if (item.Value != null && item.Value.DistanceTo(point) <= tolerance)
					found.Add(item.Key);
			}
			return found;
		}
	}
}
