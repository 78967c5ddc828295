// Stand-in for the native polyline of the geometric kernel (mcsPline3d and its vertices): the
// functions that Polyline3d and Pline3dVertex call, working on the kernel's GePline. Compiled into
// the core, where the native code was.
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

internal unsafe partial class Module1
{
	private static GePline Pl(mcsPline3d* p)
	{
		return GeHandles.Get<GePline>(p);
	}

	private static bool ValidVertex(mcsPline3d* p, uint index)
	{
		return index < (uint)Pl(p).Vertices.Count;
	}

	/// <summary>Length.</summary>
	internal static double emo(mcsPline3d* p) { return Pl(p).Length; }

	/// <summary>Closed, or open with its ends together.</summary>
	internal static bool emq(mcsPline3d* p) { return Pl(p).IsClosed(Tolerance.Global.EqualPoint); }

	/// <summary>The point inside (or on) the closed polyline.</summary>
	internal static bool ems(mcsPline3d* p, Point3d pnt, Tolerance tol) { return Pl(p).Contains(pnt, tol.EqualPoint); }

	internal static double ena(mcsPline3d* p) { return Pl(p).Thickness; }

	/// <summary>At least one segment and no segment shorter than the tolerance.</summary>
	internal static bool enb(mcsPline3d* p, Tolerance tol)
	{
		GePline pl = Pl(p);
		if (pl.SegmentCount == 0)
			return false;
		for (int i = 0; i < pl.SegmentCount; i++)
			if (pl.Segment(i).Length <= tol.EqualPoint)
				return false;
		return true;
	}

	/// <summary>Drops zero-length segments and joins successive collinear lines.</summary>
	internal static bool enc(mcsPline3d* p, bool fLinkSequentialNURBs, Tolerance tol, long reserved)
	{
		GePline pl = Pl(p);
		bool changed = false;
		for (int i = pl.Vertices.Count - 1; i > 0; i--)
		{
			if (pl.Vertices[i].Point.IsEqualTo(pl.Vertices[i - 1].Point, tol) && (i < pl.Vertices.Count - 1 || !pl.Closed))
			{
				pl.Vertices[i - 1].Bulge = pl.Vertices[i].Bulge;
				pl.Vertices.RemoveAt(i);
				changed = true;
			}
		}
		for (int i = pl.Vertices.Count - 2; i > 0; i--)
		{
			GeVertex a = pl.Vertices[i - 1], b = pl.Vertices[i], c = pl.Vertices[i + 1];
			if (a.Bulge == 0 && b.Bulge == 0 && a.Curve == null && b.Curve == null
				&& (b.Point - a.Point).IsCodirectionalTo(c.Point - b.Point, tol))
			{
				pl.Vertices.RemoveAt(i);
				changed = true;
			}
		}
		return changed || pl.SegmentCount > 0;
	}

	internal static void ene(mcsPline3d* p, void* data) { Pl(p).UserData = (ulong)data; }
	internal static ulong enf(mcsPline3d* p) { return Pl(p).UserData; }
	internal static void enh(mcsPline3d* p, double thickness) { Pl(p).Thickness = thickness; }

	/// <summary>Opens or closes; a closed polyline whose last vertex repeats the first drops it.</summary>
	internal static void eni(mcsPline3d* p, bool fClosed, bool fCloseByNURB)
	{
		GePline pl = Pl(p);
		if (fClosed && pl.Vertices.Count > 2 && pl.Vertices[pl.Vertices.Count - 1].Point.IsEqualTo(pl.Vertices[0].Point))
			pl.Vertices.RemoveAt(pl.Vertices.Count - 1);
		pl.Closed = fClosed;
	}

	/// <summary>Inserts the polyline's segments before segment index.</summary>
	internal static bool enl(mcsPline3d* p, uint index, Polyline3d polyline, Tolerance tol)
	{
		GePline src = polyline.Pline;
		for (int i = src.SegmentCount - 1; i >= 0; i--)
			Pl(p).InsertSegment((int)index, src.Segment(i), src.Vertices[i].StartWidth, src.Vertices[i].EndWidth);
		return src.SegmentCount > 0;
	}

	/// <summary>Appends the polyline's segments.</summary>
	internal static bool enm(mcsPline3d* p, Polyline3d polyline, Tolerance tol)
	{
		GePline src = polyline.Pline;
		for (int i = 0; i < src.SegmentCount; i++)
			Pl(p).AddSegment(src.Segment(i), src.Vertices[i].StartWidth, src.Vertices[i].EndWidth, tol.EqualPoint);
		return src.SegmentCount > 0;
	}

	internal static bool enx(mcsPline3d* p, uint index, Vector3d nrm)
	{
		if (!ValidVertex(p, index))
			return false;
		Pl(p).Normal = nrm.GetNormal();
		return true;
	}

	internal static bool enz(mcsPline3d* p, uint index, double bulge)
	{
		if (!ValidVertex(p, index))
			return false;
		Pl(p).Vertices[(int)index].Bulge = bulge;
		Pl(p).Vertices[(int)index].Curve = null;
		return true;
	}

	/// <summary>Removes the last segment (its end vertex, or the closing of a closed one).</summary>
	internal static bool eoa(mcsPline3d* p)
	{
		GePline pl = Pl(p);
		if (pl.SegmentCount == 0)
			return false;
		if (pl.Closed)
			pl.Closed = false;
		else
			pl.Vertices.RemoveAt(pl.Vertices.Count - 1);
		return true;
	}

	/// <summary>The segment nearest the point; -1 when there is none.</summary>
	internal static int eob(mcsPline3d* p, Point3d pickPoint, Tolerance tol)
	{
		GePline pl = Pl(p);
		int best = -1;
		double bestD = double.MaxValue;
		for (int i = 0; i < pl.SegmentCount; i++)
		{
			double d = pl.Segment(i).DistanceTo(pickPoint);
			if (d < bestD)
			{
				bestD = d;
				best = i;
			}
		}
		return best;
	}

	internal static mcsPline3d.SegType eoc(mcsPline3d* p, uint index, Tolerance tol)
	{
		GePline pl = Pl(p);
		if (index >= (uint)pl.SegmentCount)
			return mcsPline3d.SegType.kEmpty;
		GeVertex v = pl.Vertices[(int)index];
		GeCurve seg = pl.Segment((int)index);
		if (seg.Length <= tol.EqualPoint)
			return mcsPline3d.SegType.kCoincident;
		if (v.Curve is GeEllipArc)
			return mcsPline3d.SegType.kEllipse;
		if (v.Curve != null && !(v.Curve is GeArc))
			return mcsPline3d.SegType.kSpline;
		return seg is GeArc ? mcsPline3d.SegType.kArc : mcsPline3d.SegType.kLine;
	}

	internal static int eoe(mcsPline3d* p) { return Pl(p).SegmentCount; }
	internal static bool eof(mcsPline3d* p) { return Pl(p).Vertices.TrueForAll(v => v.Curve == null && v.Bulge == 0); }
	internal static bool eog(mcsPline3d* p) { return Pl(p).Vertices.Exists(v => v.Curve != null && !(v.Curve is GeArc) && !(v.Curve is GeEllipArc)); }
	internal static bool eoh(mcsPline3d* p) { return Pl(p).Vertices.Exists(v => v.Curve is GeEllipArc); }
	internal static bool eoi(mcsPline3d* p) { return Pl(p).Vertices.Exists(v => v.Bulge != 0); }

	/// <summary>A copy of segment index, handed over to the caller.</summary>
	internal static McGeCurve3d* eon(mcsPline3d* p, uint index, bool fAcceptNURBAutoTangents)
	{
		GePline pl = Pl(p);
		if (index >= (uint)pl.SegmentCount)
			return null;
		return (McGeCurve3d*)GeHandles.New(pl.Segment((int)index));
	}

	internal static bool eoo(mcsPline3d* p, uint index, McGeCurve3d* curve, double startWidth, double endWidth, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd, bool fAutoLinkNurbs, Tolerance tol)
	{
		GeCurve c = GeHandles.Get<GeCurve>(curve);
		return c != null && Pl(p).InsertSegment((int)index, c, startWidth, endWidth);
	}

	internal static bool eop(mcsPline3d* p, uint index, Curve3d curve, double startWidth, double endWidth, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd, bool fAutoLinkNurbs, Tolerance tol)
	{
		return eop(p, index, curve, startWidth, endWidth, tol);
	}

	internal static bool eop(mcsPline3d* p, uint index, Curve3d curve, double startWidth, double endWidth, Tolerance tol)
	{
		return eoo(p, index, Polyline3d.convertToNativeCurve(curve), startWidth, endWidth, false, false, false, tol);
	}

	internal static bool eoq(mcsPline3d* p, Curve3d curve, double startWidth, double endWidth, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd, bool fAutoLinkNurbs, Tolerance tol)
	{
		return eoq(p, curve, startWidth, endWidth, tol);
	}

	internal static bool eoq(mcsPline3d* p, Curve3d curve, double startWidth, double endWidth, Tolerance tol)
	{
		return epr(p, Polyline3d.convertToNativeCurve(curve), startWidth, endWidth, false, false, false, tol);
	}

	internal static bool eor(mcsPline3d* p, uint idx) { return ValidVertex(p, idx); }

	internal static bool eot(mcsPline3d* p, uint index, double startWidth, double endWidth)
	{
		if (!ValidVertex(p, index))
			return false;
		Pl(p).Vertices[(int)index].StartWidth = startWidth;
		Pl(p).Vertices[(int)index].EndWidth = endWidth;
		return true;
	}

	internal static void eou(mcsPline3d* p, double width)
	{
		foreach (GeVertex v in Pl(p).Vertices)
			v.StartWidth = v.EndWidth = width;
	}

	internal static int eow(mcsPline3d* p) { return Pl(p).Vertices.Count; }

	/// <summary>Cuts the corner at a vertex between two lines by dist along each.</summary>
	internal static bool eox(mcsPline3d* p, int idxVert, double dist)
	{
		return Corner(Pl(p), idxVert, dist, false);
	}

	/// <summary>Rounds the corner at a vertex between two lines with an arc of radius r.</summary>
	internal static bool eoy(mcsPline3d* p, int idxVert, double r)
	{
		return Corner(Pl(p), idxVert, r, true);
	}

	private static bool Corner(GePline pl, int i, double size, bool fillet)
	{
		int n = pl.Vertices.Count;
		if (i < 0 || i >= n || (!pl.Closed && (i == 0 || i == n - 1)))
			return false;
		GeVertex prev = pl.Vertices[(i + n - 1) % n], at = pl.Vertices[i];
		if (prev.Bulge != 0 || at.Bulge != 0 || prev.Curve != null || at.Curve != null)
			return false;
		Point3d next = pl.Vertices[(i + 1) % n].Point;
		Vector3d a = (prev.Point - at.Point).GetNormal(), b = (next - at.Point).GetNormal();
		double angle = a.GetAngleTo(b);
		if (angle < 1e-9 || Math.PI - angle < 1e-9)
			return false;
		double back = fillet ? size / Math.Tan(angle / 2.0) : size;
		if (back > prev.Point.DistanceTo(at.Point) || back > next.DistanceTo(at.Point))
			return false;
		Point3d p1 = at.Point + a * back, p2 = at.Point + b * back;
		double bulge = 0.0;
		if (fillet)
		{
			double sweep = Math.PI - angle;
			bulge = Math.Tan(sweep / 4.0) * (a.CrossProduct(b).DotProduct(pl.Normal) > 0 ? -1 : 1);
		}
		at.Point = p1;
		at.Bulge = bulge;
		pl.Vertices.Insert(i + 1, new GeVertex { Point = p2, StartWidth = at.StartWidth, EndWidth = at.EndWidth });
		return true;
	}

	internal static long eoz(mcsPline3d* p, uint idxVert) { return ValidVertex(p, idxVert) ? Pl(p).Vertices[(int)idxVert].PersistentData : 0; }

	internal static bool epa(mcsPline3d* p, uint idxVert, long data)
	{
		if (!ValidVertex(p, idxVert))
			return false;
		Pl(p).Vertices[(int)idxVert].PersistentData = data;
		return true;
	}

	internal static double epb(mcsPline3d* p, uint index) { return ValidVertex(p, index) ? Pl(p).Vertices[(int)index].RData : 0.0; }

	internal static bool epc(mcsPline3d* p, uint index, double data)
	{
		if (!ValidVertex(p, index))
			return false;
		Pl(p).Vertices[(int)index].RData = data;
		return true;
	}

	/// <summary>Clears the masked bits of every vertex's data.</summary>
	internal static void epd(mcsPline3d* p, UIntPtr mask)
	{
		foreach (GeVertex v in Pl(p).Vertices)
			v.Data &= ~mask.ToUInt64();
	}

	internal static ulong epe(mcsPline3d* p, uint index) { return ValidVertex(p, index) ? Pl(p).Vertices[(int)index].Data : 0; }

	internal static bool epf(mcsPline3d* p, uint index, UIntPtr data, ulong mask)
	{
		if (!ValidVertex(p, index))
			return false;
		GeVertex v = Pl(p).Vertices[(int)index];
		v.Data = (v.Data & ~mask) | (data.ToUInt64() & mask);
		return true;
	}

	internal static bool epf(mcsPline3d* p, uint index, UIntPtr data, UIntPtr mask)
	{
		return epf(p, index, data, mask.ToUInt64());
	}

	/// <summary>Removes all vertices (room for numVerts kept when reuse is asked).</summary>
	internal static void epg(mcsPline3d* p, bool reuse, uint numVerts)
	{
		GePline pl = Pl(p);
		pl.Vertices.Clear();
		pl.Closed = false;
		if (reuse)
			pl.Vertices.Capacity = Math.Max(pl.Vertices.Capacity, (int)numVerts);
	}

	internal static bool eph(mcsPline3d* p, uint index)
	{
		if (!ValidVertex(p, index))
			return false;
		Pl(p).Vertices.RemoveAt((int)index);
		return true;
	}

	internal static void epk(mcsPline3d* p, uint index, Pline3dVertex vertex)
	{
		if (ValidVertex(p, index))
			Pl(p).Vertices[(int)index] = vertex.Vertex.Clone();
	}

	internal static bool epl(mcsPline3d* p, uint index, Pline3dVertex vertex, bool fAutoLinkNurbs, Tolerance tol)
	{
		if (index > (uint)Pl(p).Vertices.Count)
			return false;
		Pl(p).Vertices.Insert((int)index, vertex.Vertex.Clone());
		return true;
	}

	internal static bool epm(mcsPline3d* p, Pline3dVertex vertex, bool fAutoLinkNurbs, Tolerance tol)
	{
		Pl(p).Vertices.Add(vertex.Vertex.Clone());
		return true;
	}

	/// <summary>Makes the polyline the closed rectangle of the two corners (in XY at the first's Z).</summary>
	internal static void epn(mcsPline3d* p, Point3d leftBottom, Point3d rightTop)
	{
		GePline pl = Pl(p);
		pl.Vertices.Clear();
		pl.Normal = Vector3d.ZAxis;
		double z = leftBottom.Z;
		foreach (Point3d c in new[] { new Point3d(leftBottom.X, leftBottom.Y, z), new Point3d(rightTop.X, leftBottom.Y, z), new Point3d(rightTop.X, rightTop.Y, z), new Point3d(leftBottom.X, rightTop.Y, z) })
			pl.Vertices.Add(new GeVertex { Point = c });
		pl.Closed = true;
	}

	/// <summary>Makes room for num_verts vertices at the origin.</summary>
	internal static void epo(mcsPline3d* p, uint numVerts)
	{
		GePline pl = Pl(p);
		pl.Vertices.Clear();
		for (uint i = 0; i < numVerts; i++)
			pl.Vertices.Add(new GeVertex { Point = Point3d.Origin });
	}

	/// <summary>Reads the polyline from the stream (its text form).</summary>
	internal static hresult epp(mcsPline3d* p, mcStream* stream)
	{
		string text;
		if (!McStream.FromNative((IMcsStream*)stream).GetString(out text))
			return hresult.e_Fail;
		GePline read = GePlineText.Parse(text);
		GePline pl = Pl(p);
		pl.Vertices = read.Vertices;
		pl.Closed = read.Closed;
		pl.Normal = read.Normal;
		return hresult.s_Ok;
	}

	internal static hresult epq(mcsPline3d* p, mcStream* stream)
	{
		return McStream.FromNative((IMcsStream*)stream).PutString(GePlineText.Write(Pl(p))) ? hresult.s_Ok : hresult.e_Fail;
	}

	/// <summary>Appends a curve as a segment.</summary>
	internal static bool epr(mcsPline3d* p, McGeCurve3d* curve, double startWidth, double endWidth, bool fKeepTanAtNURBsStart, bool fKeepTanAtNURBsEnd, bool fAutoLinkNurbs, Tolerance tol)
	{
		GeCurve c = GeHandles.Get<GeCurve>(curve);
		if (c == null)
			return false;
		GePline pl = Pl(p);
		GeArc arc = c as GeArc;
		if (arc != null && pl.Vertices.Count == 0)
			pl.Normal = arc.Normal.Z < 0 ? -arc.Normal : arc.Normal;
		return pl.AddSegment(c, startWidth, endWidth, tol.EqualPoint);
	}
}

/// <summary>Native array of polylines (the loops of LocationLoops).</summary>
internal struct mcsPolylineArray { }

/// <summary>The native array's element access.</summary>
internal struct et { }

internal unsafe partial class Module1
{
	/// <summary>The number of polylines in the array.</summary>
	internal static int ddv(et* arr) { return GeHandles.Get<List<GePline>>(arr).Count; }

	/// <summary>The polyline at index i.</summary>
	internal static mcsPline3d* fzs(et* arr, int i) { return (mcsPline3d*)GeHandles.New(GeHandles.Get<List<GePline>>(arr)[i]); }
}
