// Stand-in for the host's painter (Pelvira.Painter.McPainter): the renderer that drew objects and
// custom geometry over a document's view or into a control (the previews of the template forms).
// The console host renders nothing: the painter draws nothing of what it is given, and its image
// is an empty picture. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.Graphics;

namespace Pelvira.Painter
{
	public partial class McPainter : IDisposable
	{
		private object m_target;

		/// <summary>Paints over a document's view; false without a view.</summary>
		public bool Init(NativeView view, OverlayTypes overlay, DrawingModes mode)
		{
			m_target = view;
			return view != null;
		}

		/// <summary>Paints into a control; false without a control.</summary>
		public bool Init(Control control, OverlayTypes overlay, DrawingModes mode)
		{
			m_target = control;
			return control != null;
		}

		public void AddCustom(IEnumerable<EntityGeometry> geometry)
		{
		}

		public void AddCustom(EntityGeometry geometry)
		{
		}

		public void AddObject(McObjectId id)
		{
		}

		public void RemoveAll()
		{
		}

		public void SetBkColor(Color color)
		{
		}

		/// <summary>Shows what the painter holds: its control is redrawn.</summary>
		public void Update()
		{
			Control control = m_target as Control;
			if (control != null)
				control.Invalidate();
		}

		/// <summary>Shows what the painter holds (the flags ask the host's renderer to regenerate and to redraw at once; the console host only redraws the control).</summary>
		public void Update(bool regenerate, bool immediately)
		{
			Update();
		}

		/// <summary>Fits the view to what the painter holds: the console host has no view to zoom.</summary>
		public void FitAll()
		{
		}

		/// <summary>Places the painting over a window: the console host paints nowhere.</summary>
		public void SyncPositionBy(IntPtr window)
		{
		}

		/// <summary>The picture of what the painter holds: empty, as the console host renders nothing.</summary>
		public McCxImage GetImage()
		{
			return new McCxImage();
		}

		/// <summary>Forgets what the painter holds and where it paints.</summary>
		public void Reset()
		{
			RemoveAll();
			m_target = null;
		}

		public void Dispose()
		{
			Reset();
		}
	}
}
