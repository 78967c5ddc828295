// Stand-in for the engine's cutter behind Pelvira.Services.McCutter (ICutter): the closed contours
// that cut, sampled into planar polygons (arcs by their points), the side of a point (inside,
// outside or on a contour), and a curve split where it crosses a contour's segments and arcs.
// Only segments and arcs are split (as polylines are, segment by segment); other curves go whole.
// Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

/// <summary>The native cutter parameters (the fields that CutterParameters reads).</summary>
internal struct CutterParams
{
	public bool CreateInside;
	public bool CreateOutside;
	public bool DeleteCoincident;
	public bool DeleteReverse;
	public bool SkipDesignElement;
	public bool WatchSkipGost;
}

namespace Pelvira.Engine
{
	internal sealed class CutContour
	{
		private const int ArcSamples = 32;
		private List<Curve3d> m_segments;
		private Point3d m_origin;
		private Vector3d m_u, m_v;
		private List<double[]> m_polygon;
		private double m_eps;

		/// <summary>The contour of a closed curve, or null when it encloses no area.</summary>
		internal static CutContour From(EntityGeometry geom, double eps)
		{
			Curve3d curve = geom == null ? null : geom.AsCurve();
			if (curve == null)
				return null;
			Polyline3d pline = curve as Polyline3d;
			CutContour c = new CutContour { m_eps = eps };
			c.m_segments = pline != null ? pline.Segments.ToList() : new List<Curve3d> { curve };
			List<Point3d> points = new List<Point3d>();
			foreach (Curve3d seg in c.m_segments)
			{
				Interval iv = seg.GetInterval();
				int n = seg is LineEnt3d ? 1 : ArcSamples;
				for (int i = 0; i < n; i++)
					points.Add(seg.EvalPoint(iv.Lower + (iv.Upper - iv.Lower) * i / n));
			}
			if (points.Count < 3)
				return null;
			// Newell's normal of the polygon gives its plane.
			Vector3d normal = new Vector3d(0, 0, 0);
			for (int i = 0; i < points.Count; i++)
			{
				Point3d a = points[i], b = points[(i + 1) % points.Count];
				normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
			}
			if (normal.Length <= eps)
				return null;
			normal = normal / normal.Length;
			Vector3d u = Math.Abs(normal.X) < 0.9 ? new Vector3d(1, 0, 0) : new Vector3d(0, 1, 0);
			u = u - normal * u.DotProduct(normal);
			c.m_u = u / u.Length;
			c.m_v = normal.CrossProduct(c.m_u);
			c.m_origin = points[0];
			c.m_polygon = points.Select(p => c.Flat(p)).ToList();
			return c;
		}

		private double[] Flat(Point3d p)
		{
			Vector3d d = p - m_origin;
			return new[] { d.DotProduct(m_u), d.DotProduct(m_v) };
		}

		/// <summary>1 inside, -1 outside, 0 on the contour (seen along the contour's normal).</summary>
		internal int SideOf(Point3d p)
		{
			double[] q = Flat(p);
			foreach (Curve3d seg in m_segments)
			{
				Point3d on = seg.ClosestPointTo(p);
				double[] f = Flat(on);
				if (Math.Abs(f[0] - q[0]) <= m_eps && Math.Abs(f[1] - q[1]) <= m_eps)
					return 0;
			}
			bool inside = false;
			for (int i = 0, j = m_polygon.Count - 1; i < m_polygon.Count; j = i++)
			{
				double[] a = m_polygon[i], b = m_polygon[j];
				if ((a[1] > q[1]) != (b[1] > q[1]) && q[0] < (b[0] - a[0]) * (q[1] - a[1]) / (b[1] - a[1]) + a[0])
					inside = !inside;
			}
			return inside ? 1 : -1;
		}

		/// <summary>The side of a point among contours: on one of them, inside one, or outside all.</summary>
		internal static int Side(List<CutContour> contours, Point3d p)
		{
			int side = -1;
			foreach (CutContour c in contours)
			{
				int s = c.SideOf(p);
				if (s == 0)
					return 0;
				side = Math.Max(side, s);
			}
			return side;
		}

		/// <summary>The pieces of a curve between its crossings with the contours, each with its side.</summary>
		internal static List<KeyValuePair<Curve3d, int>> Split(List<CutContour> contours, Curve3d curve, double eps)
		{
			Interval iv = curve.GetInterval();
			List<double> cuts = new List<double> { iv.Lower, iv.Upper };
			if (curve is LineSeg3d || curve is CircArc3d)
			{
				foreach (CutContour c in contours)
					foreach (Curve3d seg in c.m_segments)
						foreach (Point3d p in Crossings(curve, seg))
							if (curve.DistanceTo(p) <= eps * 10 && seg.DistanceTo(p) <= eps * 10)
								cuts.Add(curve.ParamOf(p));
			}
			cuts = cuts.Where(t => t >= iv.Lower && t <= iv.Upper).OrderBy(t => t).ToList();
			List<KeyValuePair<Curve3d, int>> pieces = new List<KeyValuePair<Curve3d, int>>();
			for (int i = 0; i + 1 < cuts.Count; i++)
			{
				double a = cuts[i], b = cuts[i + 1];
				Point3d pa = curve.EvalPoint(a), pb = curve.EvalPoint(b), mid = curve.EvalPoint((a + b) / 2);
				if ((pb - pa).Length <= eps && (mid - pa).Length <= eps)
					continue;
				Curve3d piece = cuts.Count == 2 ? curve
					: curve is LineSeg3d ? (Curve3d)new LineSeg3d(pa, pb) : new CircArc3d(pa, mid, pb);
				pieces.Add(new KeyValuePair<Curve3d, int>(piece, Side(contours, mid)));
			}
			return pieces;
		}

		private static IEnumerable<Point3d> Crossings(Curve3d a, Curve3d b)
		{
			LineEnt3d la = a as LineEnt3d, lb = b as LineEnt3d;
			CircArc3d ca = a as CircArc3d, cb = b as CircArc3d;
			Point3d p, p1, p2;
			int n = 0;
			if (la != null && lb != null)
				return la.IntersectWith(lb, out p) ? new[] { p } : new Point3d[0];
			if (ca != null && lb != null ? ca.IntersectWith(lb, out n, out p1, out p2)
				: cb != null && la != null ? cb.IntersectWith(la, out n, out p1, out p2)
				: ca != null && cb != null && ca.IntersectWith(cb, out n, out p1, out p2))
				return new[] { p1, p2 }.Take(n);
			return new Point3d[0];
		}
	}
}

/// <summary>Native interface of the cutter (opaque).</summary>
internal struct ICutter { }

internal unsafe partial class CutterHandle
{
	private void ReleaseHandle() { Pointer = null; }
}
