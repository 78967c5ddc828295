// Stand-in for the host's interactive contour builder behind Pelvira.Services.McContourBuilder:
// the engine asked the user for a contour in the chosen way and handed back its loops. Here the
// points are asked on the command line (InputJig): a rectangle by two corners or by a side and a
// third point, a polyline or its vertices point by point until Enter. Picking a contour bounded
// by the drawing's objects (Full, Magnet) needs the engine's search of enclosed areas, which the
// stand-in has not: those ways give no contour. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

/// <summary>Native interface of the contour builder (opaque).</summary>
internal struct IMcContourBuilder { }

internal unsafe partial class ContourBuilderHandle
{
	internal ContourBuilderHandle(IUnknown* unknown) { Pointer = (IMcContourBuilder*)unknown; }
	private void ReleaseHandle() { Pointer = null; }
}

namespace Pelvira.Geometry
{
	public partial struct Point3d
	{
		[ThreadStatic] private static IntPtr s_native;

		/// <summary>The point as the engine passed it to a callback: valid until the next such call on the thread.</summary>
		public static unsafe explicit operator void*(Point3d p)
		{
			if (s_native == IntPtr.Zero)
				s_native = Marshal.AllocHGlobal(sizeof(Point3d));
			*(Point3d*)s_native = p;
			return (void*)s_native;
		}
	}
}

namespace Pelvira.Services
{
	/// <summary>The first point of a contour while it is being chosen.</summary>
	public class FirstContourPointSelectingEventArgs : EventArgs
	{
		public Point3d pt;

		internal unsafe FirstContourPointSelectingEventArgs(McGePoint3d* p) { pt = *(Point3d*)p; }
	}

	/// <summary>The first point of a contour once it is chosen.</summary>
	public class FirstContourPointSelectedEventArgs : EventArgs
	{
		public Point3d pt;

		internal unsafe FirstContourPointSelectedEventArgs(McGePoint3d* p) { pt = *(Point3d*)p; }
	}

	public partial class McContourBuilder
	{
		private ContourBuildMethod m_lastMethod = ContourBuildMethod.Polyline;

		/// <summary>The way the last contour was built (the way to offer next time).</summary>
		public ContourBuildMethod GetLastMethod()
		{
			return m_lastMethod;
		}

		/// <summary>Asks for a contour built in that way (no way chosen: the last one); null when the user cancels or the way gives none.</summary>
		public virtual LocationLoops BuildContour(ContourBuildMethod method)
		{
			if (method == ContourBuildMethod.Clean)
				method = m_lastMethod;
			List<Point3d> points = AskPoints(method);
			if (points == null || points.Count < 3)
				return null;
			m_lastMethod = method;
			Polyline3d contour = new Polyline3d(points);
			contour.SetClosed(true, false);
			return new LocationLoops(contour);
		}

		/// <summary>Asks for contours one after another until one is not given.</summary>
		public virtual List<LocationLoops> BuildContours(ContourBuildMethod method)
		{
			List<LocationLoops> result = new List<LocationLoops>();
			LocationLoops loops;
			while ((loops = BuildContour(method)) != null)
				result.Add(loops);
			return result;
		}

		private List<Point3d> AskPoints(ContourBuildMethod method)
		{
			if (method != ContourBuildMethod.Polyline && method != ContourBuildMethod.Vertecies
				&& method != ContourBuildMethod.Rectangle && method != ContourBuildMethod.RectangleBy2Points
				&& method != ContourBuildMethod.RectangleBy3Points)
			{
				Pelvira.Engine.NativeHost.WriteMessage("This way of building a contour is not available.");
				return null;
			}
			InputJig jig = new InputJig();
			InputResult first = jig.GetPoint("First point of the contour");
			if (first.Result != InputResult.ResultCode.Normal)
				return null;
			// The command line has no cursor to follow: the point is told as chosen when it is typed.
			On1stPtSelecting(first.Point);
			On1stPtSelected(first.Point);
			List<Point3d> points = new List<Point3d> { first.Point };
			if (method == ContourBuildMethod.Polyline || method == ContourBuildMethod.Vertecies)
			{
				while (true)
				{
					InputResult next = jig.GetPoint("Next point (Enter closes the contour)", points[points.Count - 1]);
					if (next.Result == InputResult.ResultCode.Enter)
						return points;
					if (next.Result != InputResult.ResultCode.Normal)
						return null;
					points.Add(next.Point);
				}
			}
			InputResult second = jig.GetPoint("Next corner", first.Point);
			if (second.Result != InputResult.ResultCode.Normal)
				return null;
			Point3d a = first.Point, b = second.Point;
			if (method != ContourBuildMethod.RectangleBy3Points)
				return new List<Point3d> { a, new Point3d(b.X, a.Y, a.Z), b, new Point3d(a.X, b.Y, a.Z) };
			InputResult third = jig.GetPoint("Width of the rectangle", b);
			if (third.Result != InputResult.ResultCode.Normal)
				return null;
			// The third point gives the width: its distance from the side, to its side.
			Vector3d side = (b - a).GetNormal();
			Vector3d across = (third.Point - a) - side * (third.Point - a).DotProduct(side);
			return new List<Point3d> { a, b, b + across, a + across };
		}
	}
}
