// Stand-in for the native geometric kernel's flat functions that the core's geometry classes call
// (mcadincl: bound blocks and the stream form of lines, arcs and planes; NativeMethods: tolerances,
// positions and geometry references; Module1.initGeomExt), working on the kernel objects of
// GeometryKernel.cs. Compiled into the core, where the native code was.
using System;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

internal static unsafe class mcadincl
{
	private static GeBoundBlock B(mcsBoundBlock* p) { return GeHandles.Get<GeBoundBlock>(p); }

	internal static mcsBoundBlock* NewMbbObj() { return (mcsBoundBlock*)GeHandles.New(new GeBoundBlock()); }
	internal static mcsBoundBlock* NewMbbObj2() { return NewMbbObj(); }
	internal static mcsBoundBlock* NewMbbObj3(bool isOrtogonal) { return (mcsBoundBlock*)GeHandles.New(new GeBoundBlock { Orthogonal = isOrtogonal }); }
	internal static void DeleteMbbObj(mcsBoundBlock* p, uint flags) { GeHandles.Free(p); }

	internal static void MbbCopyConstruct(mcsBoundBlock* dst, mcsBoundBlock* src)
	{
		GeBoundBlock s = (GeBoundBlock)B(src).Copy(), d = B(dst);
		d.BasePoint = s.BasePoint;
		d.Dir = s.Dir;
		d.Orthogonal = s.Orthogonal;
		d.Valid = s.Valid;
	}

	internal static void MbbExtendTo(mcsBoundBlock* p, Point3d pnt) { B(p).ExtendTo(pnt); }
	internal static void MbbSet2(mcsBoundBlock* p, Point3d basePoint, Vector3d d1, Vector3d d2, Vector3d d3) { B(p).Set(basePoint, d1, d2, d3); }
	internal static bool MbbGetIsOrthogonal(mcsBoundBlock* p) { return B(p).Orthogonal; }
	internal static void MbbMakeOrthogonal(mcsBoundBlock* p) { B(p).MakeOrthogonal(); }
	internal static double[] MbbGetBasePoint4d(mcsBoundBlock* p) { Point3d b = B(p).BasePoint; return new[] { b.X, b.Y, b.Z, 1.0 }; }
	internal static void MbbSetBasePoint(mcsBoundBlock* p, Point3d pnt) { B(p).BasePoint = pnt; B(p).Valid = true; }
	internal static void MbbInvalidate(mcsBoundBlock* p) { B(p).Valid = false; B(p).Dir = new[] { Vector3d.Zero, Vector3d.Zero, Vector3d.Zero }; }
	internal static void MbbSwellByPnt(mcsBoundBlock* p, double distance) { B(p).Swell(distance); }
	internal static void MbbRotateBy(mcsBoundBlock* p, double angle, Vector3d axis, Point3d wrtPoint) { B(p).Transform(Matrix3d.Rotation(angle, axis, wrtPoint)); }
	internal static void MbbTranslateBy(mcsBoundBlock* p, Vector3d offset) { B(p).Transform(Matrix3d.Displacement(offset)); }
	internal static void MbbTransformBy(mcsBoundBlock* p, Matrix3d tfm) { B(p).Transform(tfm); }
	internal static bool MbbIsValid(mcsBoundBlock* p) { return B(p).Valid; }
	internal static bool MbbContains2(mcsBoundBlock* p, Point3d pnt, double tol) { return B(p).Contains(pnt, tol); }
	internal static double MbbDistToPnt(mcsBoundBlock* p, Point3d pnt) { return B(p).DistanceTo(pnt); }
	internal static double[] MbbGetDir4d(mcsBoundBlock* p, int i) { Vector3d d = B(p).Dir[i]; return new[] { d.X, d.Y, d.Z, 0.0 }; }
	internal static void MbbSetDir(mcsBoundBlock* p, int i, Vector3d dir) { B(p).Dir[i] = dir; B(p).Orthogonal = false; }
	internal static double MbbGetSizeByX(mcsBoundBlock* p) { return B(p).Dir[0].Length; }
	internal static double MbbGetSizeByY(mcsBoundBlock* p) { return B(p).Dir[1].Length; }
	internal static double MbbGetSizeByZ(mcsBoundBlock* p) { return B(p).Dir[2].Length; }
	/// <summary>Scales the box about its centre.</summary>
	internal static void MbbMakeCanonical(mcsBoundBlock* p, double scale) { B(p).Scale(scale); }
	/// <summary>Shrinks the box about its centre.</summary>
	internal static void MbbCompress(mcsBoundBlock* p, double scale) { B(p).Scale(1.0 / scale); }
	internal static bool MbbIsEqualTo3(mcsBoundBlock* p, mcsBoundBlock* p2) { return B(p).IsEqualTo(B(p2), Tolerance.Global.EqualPoint); }

	internal static int MbbWrite2MS(mcsBoundBlock* p, IMcsStream* s)
	{
		GeBoundBlock b = B(p);
		McStream ms = McStream.FromNative(s);
		bool ok = ms.PutBool(b.Valid) && ms.PutBool(b.Orthogonal) && ms.PutPoint(b.BasePoint)
			&& ms.PutVector(b.Dir[0]) && ms.PutVector(b.Dir[1]) && ms.PutVector(b.Dir[2]);
		return (int)(ok ? hresult.s_Ok : hresult.e_Fail);
	}

	internal static int MbbReadFromMS(mcsBoundBlock* p, IMcsStream* s)
	{
		GeBoundBlock b = B(p);
		McStream ms = McStream.FromNative(s);
		bool valid, ortho;
		Point3d bp = Point3d.Origin;
		Vector3d d0 = Vector3d.Zero, d1 = Vector3d.Zero, d2 = Vector3d.Zero;
		if (!(ms.GetBool(out valid) && ms.GetBool(out ortho) && ms.GetPoint(ref bp) && ms.GetVector(ref d0) && ms.GetVector(ref d1) && ms.GetVector(ref d2)))
			return (int)hresult.e_Fail;
		b.Valid = valid;
		b.Orthogonal = ortho;
		b.BasePoint = bp;
		b.Dir = new[] { d0, d1, d2 };
		return (int)hresult.s_Ok;
	}

	// The stream form of a curve or plane: its defining numbers in one array.

	private static bool Save(IMcsStream* s, double[] data)
	{
		McStream ms = McStream.FromNative(s);
		return ms.PutInt(data.Length) && Array.TrueForAll(data, ms.PutDouble);
	}

	private static double[] Load(IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		int n;
		if (!ms.GetInt(out n))
			return null;
		double[] data = new double[n];
		for (int i = 0; i < n; i++)
			if (!ms.GetDouble(out data[i]))
				return null;
		return data;
	}

	private static Point3d P(double[] a, int i) { return new Point3d(a[i], a[i + 1], a[i + 2]); }
	private static Vector3d V(double[] a, int i) { return new Vector3d(a[i], a[i + 1], a[i + 2]); }

	internal static bool saveCircArc2MS(IMcsStream* s, McGeCircArc3d* p)
	{
		GeArc a = GeHandles.Get<GeArc>(p);
		return Save(s, new[] { a.Center.X, a.Center.Y, a.Center.Z, a.Normal.X, a.Normal.Y, a.Normal.Z, a.RefVec.X, a.RefVec.Y, a.RefVec.Z, a.Radius, a.StartAng, a.EndAng });
	}

	internal static bool loadCircArcFromMS(IMcsStream* s, McGeCircArc3d* p)
	{
		double[] d = Load(s);
		if (d == null || d.Length != 12)
			return false;
		GeArc a = GeHandles.Get<GeArc>(p), r = new GeArc(P(d, 0), V(d, 3), V(d, 6), d[9], d[10], d[11]);
		a.Center = r.Center; a.Normal = r.Normal; a.RefVec = r.RefVec; a.Radius = r.Radius; a.StartAng = r.StartAng; a.EndAng = r.EndAng;
		return true;
	}

	internal static bool saveEllipArc2MS(IMcsStream* s, McGeEllipArc3d* p)
	{
		GeEllipArc e = GeHandles.Get<GeEllipArc>(p);
		return Save(s, new[] { e.Center.X, e.Center.Y, e.Center.Z, e.MajorAxis.X, e.MajorAxis.Y, e.MajorAxis.Z, e.MinorAxis.X, e.MinorAxis.Y, e.MinorAxis.Z, e.MajorRadius, e.MinorRadius, e.StartAng, e.EndAng });
	}

	internal static bool loadEllipArcFromMS(IMcsStream* s, McGeEllipArc3d* p)
	{
		double[] d = Load(s);
		if (d == null || d.Length != 13)
			return false;
		GeEllipArc e = GeHandles.Get<GeEllipArc>(p);
		e.Center = P(d, 0); e.MajorAxis = V(d, 3); e.MinorAxis = V(d, 6); e.MajorRadius = d[9]; e.MinorRadius = d[10]; e.StartAng = d[11]; e.EndAng = d[12];
		return true;
	}

	internal static bool saveLine2MS(IMcsStream* s, McGeLine3d* p)
	{
		GeLine l = GeHandles.Get<GeLine>(p);
		return Save(s, new[] { l.Origin.X, l.Origin.Y, l.Origin.Z, l.Dir.X, l.Dir.Y, l.Dir.Z });
	}

	internal static bool loadLineFromMS(IMcsStream* s, McGeLine3d* p)
	{
		double[] d = Load(s);
		if (d == null || d.Length != 6)
			return false;
		GeLine l = GeHandles.Get<GeLine>(p);
		l.Origin = P(d, 0);
		l.Dir = V(d, 3).GetNormal();
		return true;
	}

	internal static bool saveLineSeg2MS(IMcsStream* s, McGeLineSeg3d* p)
	{
		GeLineSeg l = GeHandles.Get<GeLineSeg>(p);
		return Save(s, new[] { l.P0.X, l.P0.Y, l.P0.Z, l.P1.X, l.P1.Y, l.P1.Z });
	}

	internal static bool loadLineSegFromMS(IMcsStream* s, McGeLineSeg3d* p)
	{
		double[] d = Load(s);
		if (d == null || d.Length != 6)
			return false;
		GeLineSeg l = GeHandles.Get<GeLineSeg>(p);
		l.P0 = P(d, 0);
		l.P1 = P(d, 3);
		return true;
	}

	internal static bool savePlane2MS(IMcsStream* s, McGePlane* p)
	{
		GePlane q = GeHandles.Get<GePlane>(p);
		return Save(s, new[] { q.Origin.X, q.Origin.Y, q.Origin.Z, q.U.X, q.U.Y, q.U.Z, q.V.X, q.V.Y, q.V.Z });
	}

	internal static bool loadPlaneFromMS(IMcsStream* s, McGePlane* p)
	{
		double[] d = Load(s);
		if (d == null || d.Length != 9)
			return false;
		GePlane q = GeHandles.Get<GePlane>(p), r = new GePlane(P(d, 0), V(d, 3), V(d, 6));
		q.Origin = r.Origin; q.Normal = r.Normal; q.U = r.U; q.V = r.V;
		return true;
	}
}

/// <summary>
/// The native functions of tolerances, positions and geometry references. A geometry reference
/// is a native block of 0xa8 bytes that starts with the work id of the object it refers to,
/// followed by its hard-reference and snap flags.
/// </summary>
internal static unsafe partial class NativeMethods
{
	private const int HardOffset = 0x20, SnapOffset = 0x21;

	internal static void* @new(ulong size)
	{
		void* p = (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
		for (ulong i = 0; i < size; i++)
			((byte*)p)[i] = 0;
		return p;
	}

	internal static void delete(void* p, ulong size)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
	}

	internal static double GetEqualPoint(McGeTol* tol) { return GeScratch.Tol(tol).EqualPoint; }
	internal static double GetEqualVector(McGeTol* tol) { return GeScratch.Tol(tol).EqualVector; }

	internal static mcsObjGeomRef* ConstructObjGeomRef(mcsObjGeomRef* p)
	{
		for (int i = 0; i < 0xa8; i++)
			((byte*)p)[i] = 0;
		((byte*)p)[SnapOffset] = 1;
		return p;
	}

	internal static void CopyObjGeomRef(mcsObjGeomRef* dst, mcsObjGeomRef* src)
	{
		for (int i = 0; i < 0xa8; i++)
			((byte*)dst)[i] = ((byte*)src)[i];
	}

	internal static bool GetHardReference(mcsObjGeomRef* p) { return ((byte*)p)[HardOffset] != 0; }
	internal static void SetHardReference(mcsObjGeomRef* p, bool value) { ((byte*)p)[HardOffset] = (byte)(value ? 1 : 0); }
	internal static bool GetSnapable(mcsObjGeomRef* p) { return ((byte*)p)[SnapOffset] != 0; }
	internal static void SetSnapable(mcsObjGeomRef* p, bool value) { ((byte*)p)[SnapOffset] = (byte)(value ? 1 : 0); }

	/// <summary>The same referred object and flags.</summary>
	internal static bool IsEqualObjGeomRef(mcsObjGeomRef* p, mcsObjGeomRef* p2, McGeTol* tol)
	{
		for (int i = 0; i <= SnapOffset; i++)
			if (((byte*)p)[i] != ((byte*)p2)[i])
				return false;
		return true;
	}

	/// <summary>A reference has no geometry of its own to move.</summary>
	internal static void TransformObjGeomRef(mcsObjGeomRef* p, McGeMatrix3d* xfm)
	{
	}

	internal static hresult WriteObjGeomRef(mcsObjGeomRef* p, IMcsStream* s)
	{
		byte[] data = new byte[SnapOffset + 1];
		Marshal.Copy((IntPtr)p, data, 0, data.Length);
		return McStream.FromNative(s).PutBuffer(data) ? hresult.s_Ok : hresult.e_Fail;
	}

	internal static hresult ReadObjGeomRef(mcsObjGeomRef* p, IMcsStream* s)
	{
		byte[] data = McStream.FromNative(s).GetBuffer();
		if (data == null || data.Length != SnapOffset + 1)
			return hresult.e_Fail;
		Marshal.Copy(data, 0, (IntPtr)p, data.Length);
		return hresult.s_Ok;
	}

	internal static void SetPosition(McGePosition3d* p, McGePoint3d* pnt)
	{
		GeHandles.Get<GePosition>(p).P = new Point3d(pnt);
	}

	internal static void SetPosition(McGePosition3d* p, double x, double y, double z)
	{
		GeHandles.Get<GePosition>(p).P = new Point3d(x, y, z);
	}
}

internal unsafe partial class Module1
{
	/// <summary>
	/// The native host joined the geometry extensions to its kernel here; the kernel stand-in
	/// asks GeomExtension's registered extensions itself (Polyline3d.GetTrimmedOffset).
	/// </summary>
	internal static void initGeomExt()
	{
	}
}

/// <summary>The native functions of splines and offset curves.</summary>
internal static unsafe class GeEntity
{
	/// <summary>Writes degree, control points, knots, weights and fit points.</summary>
	internal static int saveSpline2MS(IMcsStream* s, McGeNurbCurve3d* p)
	{
		GeNurbs n = GeHandles.Get<GeNurbs>(p);
		McStream ms = McStream.FromNative(s);
		bool ok = ms.PutInt(n.Degree) && ms.PutInt(n.ControlPoints.Count) && n.ControlPoints.TrueForAll(ms.PutPoint)
			&& ms.PutInt(n.Knots.Count) && n.Knots.TrueForAll(ms.PutDouble) && ms.PutInt(n.Weights.Count) && n.Weights.TrueForAll(ms.PutDouble)
			&& ms.PutInt(n.FitPoints.Count) && n.FitPoints.TrueForAll(ms.PutPoint);
		return (int)(ok ? hresult.s_Ok : hresult.e_Fail);
	}

	internal static int loadSplineFromMS(IMcsStream* s, McGeNurbCurve3d* p)
	{
		GeNurbs n = GeHandles.Get<GeNurbs>(p);
		McStream ms = McStream.FromNative(s);
		int degree, count;
		GeNurbs r = new GeNurbs();
		if (!ms.GetInt(out degree))
			return (int)hresult.e_Fail;
		r.Degree = degree;
		bool ok = ms.GetInt(out count);
		for (int i = 0; ok && i < count; i++)
		{
			Point3d pt = Point3d.Origin;
			ok = ms.GetPoint(ref pt);
			r.ControlPoints.Add(pt);
		}
		foreach (System.Collections.Generic.List<double> list in new[] { r.Knots, r.Weights })
		{
			ok = ok && ms.GetInt(out count);
			for (int i = 0; ok && i < count; i++)
			{
				double d;
				ok = ms.GetDouble(out d);
				list.Add(d);
			}
		}
		ok = ok && ms.GetInt(out count);
		for (int i = 0; ok && i < count; i++)
		{
			Point3d pt = Point3d.Origin;
			ok = ms.GetPoint(ref pt);
			r.FitPoints.Add(pt);
		}
		if (!ok)
			return (int)hresult.e_Fail;
		n.Degree = r.Degree; n.ControlPoints = r.ControlPoints; n.Knots = r.Knots; n.Weights = r.Weights; n.FitPoints = r.FitPoints;
		return (int)hresult.s_Ok;
	}

	/// <summary>The distance of an offset curve.</summary>
	internal static double jde(McGeOffsetCurve3d* p) { return GeHandles.Get<GeOffsetCurve>(p).Distance; }

	internal static void jdd(McGeOffsetCurve3d* p, double distance) { GeHandles.Get<GeOffsetCurve>(p).Distance = distance; }
}

/// <summary>The native helpers of 023's constants.</summary>
internal static class cs
{
	/// <summary>The colour of a 32-bit ARGB value (the reserved modes keep their high byte).</summary>
	internal static System.Drawing.Color hexToRgb(uint clr)
	{
		return System.Drawing.Color.FromArgb(unchecked((int)clr));
	}
}
