using System;
using System.Drawing;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using PointF     = System.Drawing.Point;
using Pelvira.Runtime;
using POINT      = System.Drawing.Point;
using RECT       = System.Drawing.Rectangle;
using Pelvira.Mc3D;

namespace Pelvira.Graphics
{
    /// <summary>incapsulation of transient drawing functions for vector graphics</summary>
    public unsafe partial class McTransientGraphics : IDisposable
    {
        /// <summary>Construction</summary>
        public McTransientGraphics()
        {
            m_pNativeGraphics = null;
        }
        /// <summary>dispose of object</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal hides the graphics. There is no finalizer path, so an
            // undisposed instance leaves its transient drawings on screen.
            if (disposing)
            {
                Dispose_IMcsGraphics();
            }
        }

        /// <summary>dispose of object</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal IMcsGraphics* m_pNativeGraphics;
    }

    /// <summary>incapsulation of transient drawing functions for vector graphics</summary>
    public unsafe partial class McTransientGraphics
    {
	private void Dispose_IMcsGraphics()
	{
		// Removes every drawing this object put on screen.
		HideAll();
	}
    }
}
