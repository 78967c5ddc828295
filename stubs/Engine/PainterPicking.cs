// Stand-in for the painter's picking, highlighting and messages (Pelvira.Painter), as the room
// forms' previews call them (012's GarnitureCtrl): the painter of a control and the painter over
// the drawing's objects (InObjectPainter). The console host renders nothing and sends no mouse
// messages to a painter: custom geometry is kept under its id, the painter of a control finds
// nothing under a cursor it never has, and the painter over the objects finds its geometry near a
// point of the drawing. Compiled into the core.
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
		public const int WM_LBUTTONUP = 0x0202;
	}

	/// <summary>A message of the painter's window, before and after the painter handles it.</summary>
	public class PainterEventArgs : EventArgs
	{
		public PainterEventArgs(int msgCode, bool before)
		{
			MsgCode = msgCode;
			Before = before;
		}

		public int MsgCode { get; private set; }
		public bool Before { get; private set; }
		/// <summary>Set by the handler: true when it handled the message.</summary>
		public bool Result { get; set; }
	}

	public partial class McPainter
	{
		private readonly Dictionary<McObjectId, EntityGeometry> m_customById = new Dictionary<McObjectId, EntityGeometry>();
		private readonly HashSet<McObjectId> m_highlighted = new HashSet<McObjectId>();

		/// <summary>Messages of the painter's window (mouse moves and clicks).</summary>
		public event EventHandler<PainterEventArgs> PainterHandler;

		/// <summary>Passes a message of the painter's window to the handler: before, then after.</summary>
		public bool OnMessage(int msgCode)
		{
			EventHandler<PainterEventArgs> handler = PainterHandler;
			if (handler == null)
				return false;
			PainterEventArgs before = new PainterEventArgs(msgCode, true);
			handler(this, before);
			PainterEventArgs after = new PainterEventArgs(msgCode, false);
			handler(this, after);
			return after.Result;
		}

		public bool Navigation3d { get; private set; }
		public int[] LineWidthThresholds { get; private set; }

		/// <summary>The mouse navigation of a 3D scene (orbit, and pan or not).</summary>
		public void Set3DNavMode(bool orbit, bool pan)
		{
			Navigation3d = orbit;
		}

		/// <summary>The pixel widths at which heavier lines are drawn wider.</summary>
		public void setLineWidthThresholds(int[] thresholds)
		{
			LineWidthThresholds = thresholds;
		}

		/// <summary>Draws geometry under an id, which picking and highlighting name.</summary>
		public void AddCustom(McObjectId id, EntityGeometry geometry)
		{
			RemoveCustom(id);
			m_customById[id] = geometry;
			m_custom.Add(geometry);
		}

		public void RemoveCustom(McObjectId id)
		{
			EntityGeometry geometry;
			if (m_customById.TryGetValue(id, out geometry))
			{
				m_custom.Remove(geometry);
				m_customById.Remove(id);
			}
			m_highlighted.Remove(id);
		}

		/// <summary>The geometry drawn under an id, or null.</summary>
		public EntityGeometry GetCustom(McObjectId id)
		{
			EntityGeometry geometry;
			return m_customById.TryGetValue(id, out geometry) ? geometry : null;
		}

		public void highlightByID(McObjectId id)
		{
			m_highlighted.Add(id);
		}

		public void unhighlightByID(McObjectId id)
		{
			m_highlighted.Remove(id);
		}

		public bool IsHighlighted(McObjectId id)
		{
			return m_highlighted.Contains(id);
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
	public class InObjectPainter : IDisposable
	{
		private readonly Dictionary<McObjectId, EntityGeometry> m_custom = new Dictionary<McObjectId, EntityGeometry>();
		private readonly HashSet<McObjectId> m_highlighted = new HashSet<McObjectId>();

		/// <summary>The object painted over.</summary>
		public McObjectId Owner { get; private set; }

		public bool Init(McObjectId owner)
		{
			Owner = owner;
			return !owner.IsNull;
		}

		public void AddCustom(McObjectId id, EntityGeometry geometry)
		{
			m_custom[id] = geometry;
		}

		public void RemoveCustom(McObjectId id)
		{
			m_custom.Remove(id);
			m_highlighted.Remove(id);
		}

		public EntityGeometry GetCustom(McObjectId id)
		{
			EntityGeometry geometry;
			return m_custom.TryGetValue(id, out geometry) ? geometry : null;
		}

		public void Highlight(McObjectId id)
		{
			m_highlighted.Add(id);
		}

		public void Unhighlight(McObjectId id)
		{
			m_highlighted.Remove(id);
		}

		public bool IsHighlighted(McObjectId id)
		{
			return m_highlighted.Contains(id);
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

		public void Dispose()
		{
			m_custom.Clear();
			m_highlighted.Clear();
		}
	}
}
