// Stand-in for the engine's cutter of holed areas behind Pelvira.Services.McHoledAreaCutter
// (IHoledAreaCutter): the booleans (join, cut, intersect, xor) of planar areas, each an outer loop
// with holes. The loops of each side are split where they cross the other side's loops (by the
// cutter's CutContour), each piece is kept or dropped by where it lies against the other area, and
// the kept pieces are chained into loops again: outer loops counter-clockwise about the first
// area's normal, holes clockwise, each hole given to the outer loop around it. Segments and arcs
// are split and turned; other curves go whole. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Geometry;

namespace Pelvira.Engine
{
	internal enum HoledAreaOp { Join, Cut, Intersect, Xor }

	internal static class HoledAreaBoolean
	{
		private sealed class Piece
		{
			public Curve3d Curve;
			public Point3d S, M, E;
			public int Side;
			public bool Same;

			public static Piece Of(Curve3d c)
			{
				Interval iv = c.GetInterval();
				return new Piece { Curve = c, S = c.EvalPoint(iv.Lower), M = c.EvalPoint((iv.Lower + iv.Upper) / 2), E = c.EvalPoint(iv.Upper) };
			}

			public Piece Reversed()
			{
				CircArc3d arc = Curve as CircArc3d;
				Curve3d c = Curve is LineSeg3d ? new LineSeg3d(E, S)
					: arc != null && (E - S).Length < (M - S).Length / 2 ? new CircArc3d(arc.Center, -arc.Normal, arc.Radius)
					: arc != null ? (Curve3d)new CircArc3d(E, M, S) : Curve;
				return new Piece { Curve = c, S = E, M = M, E = S, Side = Side, Same = Same };
			}
		}

		/// <summary>The loops of the areas as closed contours, each turned so its inside is on the left of normal.</summary>
		private sealed class Region
		{
			public readonly List<CutContour> Contours = new List<CutContour>();
			public readonly List<List<Piece>> Loops = new List<List<Piece>>();

			public Region(IEnumerable<LocationLoops> areas, ref Vector3d normal, double eps)
			{
				foreach (LocationLoops area in areas)
				{
					if (area == null || area.External == null)
						continue;
					Add(area.External, false, ref normal, eps);
					if (area.Internal != null)
						foreach (Polyline3d hole in area.Internal)
							Add(hole, true, ref normal, eps);
				}
			}

			private void Add(Polyline3d loop, bool hole, ref Vector3d normal, double eps)
			{
				CutContour c = CutContour.From(new EntityGeometry(loop), eps);
				if (c == null)
					return;
				List<Piece> pieces = loop.Segments.Select(Piece.Of).ToList();
				Vector3d n = Newell(pieces);
				if (normal.Length <= eps)
					normal = (hole ? -n : n) / n.Length;
				if ((n.DotProduct(normal) < 0) != hole)
				{
					pieces.Reverse();
					pieces = pieces.Select(p => p.Reversed()).ToList();
				}
				Contours.Add(c);
				Loops.Add(pieces);
			}

			public int Side(Point3d p, double eps)
			{
				return SideOf(Contours, p);
			}

			/// <summary>The loops cut where they cross the other area's loops, each piece with its side.</summary>
			public List<Piece> Split(Region other, double eps)
			{
				List<Piece> result = new List<Piece>();
				foreach (List<Piece> loop in Loops)
					foreach (Piece seg in loop)
						foreach (KeyValuePair<Curve3d, int> kv in CutContour.Split(other.Contours, seg.Curve, eps))
						{
							Piece p = Piece.Of(kv.Key);
							if ((p.S - seg.E).Length <= eps && (p.E - seg.S).Length <= eps && (seg.E - seg.S).Length > eps)
								p = p.Reversed();
							p.Side = other.Side(p.M, eps);
							result.Add(p);
						}
				return result;
			}
		}

		/// <summary>1 inside the areas of the loops (in an odd number of them), -1 outside, 0 on a loop.</summary>
		internal static int SideOf(List<CutContour> loops, Point3d p)
		{
			bool inside = false;
			foreach (CutContour c in loops)
			{
				int s = c.SideOf(p);
				if (s == 0)
					return 0;
				if (s > 0)
					inside = !inside;
			}
			return inside ? 1 : -1;
		}

		private static Vector3d Newell(IEnumerable<Piece> pieces)
		{
			List<Point3d> pts = new List<Point3d>();
			foreach (Piece p in pieces)
			{
				pts.Add(p.S);
				if (p.Curve is LineEnt3d)
					continue;
				Interval iv = p.Curve.GetInterval();
				bool back = (p.Curve.EvalPoint(iv.Upper) - p.S).Length < (p.Curve.EvalPoint(iv.Lower) - p.S).Length;
				for (int i = 1; i < 16; i++)
					pts.Add(p.Curve.EvalPoint(iv.Lower + (iv.Upper - iv.Lower) * (back ? 16 - i : i) / 16));
			}
			Vector3d n = new Vector3d(0, 0, 0);
			for (int i = 0; i < pts.Count; i++)
			{
				Point3d a = pts[i], b = pts[(i + 1) % pts.Count];
				n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
			}
			return n;
		}

		/// <summary>The areas that the operation makes of the areas a and b.</summary>
		internal static List<LocationLoops> Run(IEnumerable<LocationLoops> a, IEnumerable<LocationLoops> b, HoledAreaOp op, double eps)
		{
			Vector3d normal = new Vector3d(0, 0, 0);
			Region ra = new Region(a, ref normal, eps);
			Region rb = new Region(b, ref normal, eps);
			List<Piece> pa = ra.Split(rb, eps), pb = rb.Split(ra, eps);
			foreach (Piece p in pa.Where(x => x.Side == 0))
			{
				Piece twin = pb.FirstOrDefault(q => q.Side == 0 && (q.M - p.M).Length <= eps * 10);
				p.Same = twin != null && (twin.S - p.S).Length <= (twin.S - p.E).Length;
			}
			List<Piece> kept = new List<Piece>();
			foreach (Piece p in pa)
			{
				if (p.Side < 0 && op != HoledAreaOp.Intersect)
					kept.Add(p);
				else if (p.Side > 0 && op == HoledAreaOp.Intersect)
					kept.Add(p);
				else if (p.Side > 0 && op == HoledAreaOp.Xor)
					kept.Add(p.Reversed());
				else if (p.Side == 0 && op != HoledAreaOp.Xor && p.Same == (op != HoledAreaOp.Cut))
					kept.Add(p);
			}
			foreach (Piece p in pb)
			{
				if (p.Side < 0 && (op == HoledAreaOp.Join || op == HoledAreaOp.Xor))
					kept.Add(p);
				else if (p.Side > 0 && op == HoledAreaOp.Intersect)
					kept.Add(p);
				else if (p.Side > 0 && (op == HoledAreaOp.Cut || op == HoledAreaOp.Xor))
					kept.Add(p.Reversed());
			}
			return Assemble(Chain(kept, eps), normal, eps);
		}

		/// <summary>The pieces joined end to start into closed loops; open chains are dropped.</summary>
		private static List<List<Piece>> Chain(List<Piece> pieces, double eps)
		{
			List<List<Piece>> loops = new List<List<Piece>>();
			List<Piece> left = new List<Piece>(pieces);
			while (left.Count > 0)
			{
				List<Piece> loop = new List<Piece> { left[0] };
				left.RemoveAt(0);
				while ((loop[loop.Count - 1].E - loop[0].S).Length > eps * 10)
				{
					Point3d end = loop[loop.Count - 1].E;
					int next = left.FindIndex(p => (p.S - end).Length <= eps * 10);
					if (next < 0)
					{
						loop = null;
						break;
					}
					loop.Add(left[next]);
					left.RemoveAt(next);
				}
				if (loop != null)
					loops.Add(loop);
			}
			return loops;
		}

		private static List<LocationLoops> Assemble(List<List<Piece>> loops, Vector3d normal, double eps)
		{
			List<KeyValuePair<Polyline3d, double>> outer = new List<KeyValuePair<Polyline3d, double>>();
			List<KeyValuePair<Polyline3d, Point3d>> holes = new List<KeyValuePair<Polyline3d, Point3d>>();
			foreach (List<Piece> loop in loops)
			{
				double area = Newell(loop).DotProduct(normal) / 2;
				if (Math.Abs(area) <= eps * eps)
					continue;
				Polyline3d pline = new Polyline3d();
				foreach (Piece p in loop)
					pline.AddGeometry(p.Curve);
				pline.SetClosed(true);
				if (area > 0)
					outer.Add(new KeyValuePair<Polyline3d, double>(pline, area));
				else
					holes.Add(new KeyValuePair<Polyline3d, Point3d>(pline, loop[0].M));
			}
			outer = outer.OrderBy(o => o.Value).ToList();
			List<LocationLoops> result = outer.Select(o => new LocationLoops(o.Key)).ToList();
			foreach (KeyValuePair<Polyline3d, Point3d> hole in holes)
			{
				for (int i = 0; i < outer.Count; i++)
				{
					CutContour c = CutContour.From(new EntityGeometry(outer[i].Key), eps);
					if (c != null && c.SideOf(hole.Value) > 0)
					{
						result[i].Internal.Add(hole.Key);
						break;
					}
				}
			}
			return result;
		}
	}
}

/// <summary>Native interface of the cutter of holed areas (opaque).</summary>
internal struct IHoledAreaCutter { }

internal unsafe partial class HoledAreaCutterHandle
{
	public HoledAreaCutterHandle(IUnknown* unknown) { Pointer = (IHoledAreaCutter*)unknown; }

	private void ReleaseHandle() { Pointer = null; }
}
