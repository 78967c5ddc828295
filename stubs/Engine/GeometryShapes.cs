// Stand-in for the native shapes of the geometric kernel behind Torus and Arrow (NativeApi,
// mcsTorus, mcsArrow): a torus is a kernel object (a path circle and a tube radius); an arrow is a
// native block laid out as its base point, direction, kind, size and width, which Arrow reads
// directly. Compiled into the core, where the native code was.
using System;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>Native torus (opaque: the handle of a kernel GeTorus).</summary>
internal struct mcsTorus { }

/// <summary>The native kinds of arrow heads, numbered as Arrows.</summary>
internal enum MCS_ARROW
{
}

/// <summary>Native arrow head.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct mcsArrow
{
	public Point3d BasePoint;
	public Vector3d Direction;
	public MCS_ARROW Type;
	public double Size;
	public double Width;
}

namespace Pelvira.Engine
{
	/// <summary>A torus: the circle its tube follows and the tube's radius.</summary>
	internal sealed class GeTorus : GeObject
	{
		public GeArc Path = new GeArc(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, 1.0, 0.0, 2.0 * Math.PI);
		public double Radius;

		public override GeObject Copy() { return new GeTorus { Path = (GeArc)Path.Copy(), Radius = Radius }; }

		public override void Transform(Matrix3d m)
		{
			Radius *= m.GetScale();
			Path.Transform(m);
		}
	}
}

internal static unsafe class NativeApi
{
	private static GeTorus T(mcsTorus* p) { return GeHandles.Get<GeTorus>(p); }

	internal static void* AllocateTorus(ulong size) { return GeHandles.New(new GeTorus()); }
	internal static mcsTorus* ConstructTorus(mcsTorus* p) { return p; }
	internal static void DeleteTorus(mcsTorus* p) { GeHandles.Free(p); }

	/// <summary>Frees a block whose construction failed.</summary>
	internal static void ___CxxCallUnwindDelDtor(delegate*<mcsTorus*, void> dtor, mcsTorus* p) { dtor(p); }
	internal static void ___CxxCallUnwindDelDtor(delegate*<mcsArrow*, void> dtor, mcsArrow* p) { dtor(p); }

	internal static void AssignTorus(mcsTorus* dst, mcsTorus* src)
	{
		GeTorus s = (GeTorus)T(src).Copy();
		T(dst).Path = s.Path;
		T(dst).Radius = s.Radius;
	}

	internal static void SetTorus(mcsTorus* p, McGeCircArc3d* path, double radius)
	{
		T(p).Path = (GeArc)GeHandles.Get<GeArc>(path).Copy();
		T(p).Radius = radius;
	}

	internal static double TorusMinR(mcsTorus* p) { return T(p).Path.Radius - T(p).Radius; }
	internal static double TorusMaxR(mcsTorus* p) { return T(p).Path.Radius + T(p).Radius; }
	internal static void TransformTorus(mcsTorus* p, McGeMatrix3d* m) { T(p).Transform(Matrix3d.FromNative(m)); }

	internal static bool TorusIsEqualTo(mcsTorus* p, mcsTorus* other, McGeTol* tol)
	{
		Tolerance t = GeScratch.Tol(tol);
		return GeCompare.Equal(T(p).Path, T(other).Path, t) && Math.Abs(T(p).Radius - T(other).Radius) <= t.EqualPoint;
	}

	internal static hresult WriteTorus(mcsTorus* p, IMcsStream* s)
	{
		GeArc a = T(p).Path;
		McStream ms = McStream.FromNative(s);
		bool ok = ms.PutPoint(a.Center) && ms.PutVector(a.Normal) && ms.PutVector(a.RefVec) && ms.PutDouble(a.Radius)
			&& ms.PutDouble(a.StartAng) && ms.PutDouble(a.EndAng) && ms.PutDouble(T(p).Radius);
		return ok ? hresult.s_Ok : hresult.e_Fail;
	}

	internal static hresult ReadTorus(mcsTorus* p, IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		Point3d c = Point3d.Origin;
		Vector3d n = Vector3d.ZAxis, r = Vector3d.XAxis;
		double radius, start, end, tube;
		if (!(ms.GetPoint(ref c) && ms.GetVector(ref n) && ms.GetVector(ref r) && ms.GetDouble(out radius) && ms.GetDouble(out start) && ms.GetDouble(out end) && ms.GetDouble(out tube)))
			return hresult.e_Fail;
		T(p).Path = new GeArc(c, n, r, radius, start, end);
		T(p).Radius = tube;
		return hresult.s_Ok;
	}

	internal static void* AllocateArrow(ulong size) { return GeHandles.Raw(size); }
	internal static void DeleteArrow(mcsArrow* p) { GeHandles.Free(p); }

	internal static mcsArrow* ConstructArrow(mcsArrow* p)
	{
		return ConstructArrow(p, Point3d.Origin.op_Implicit(), Vector3d.XAxis.op_Implicit(), (MCS_ARROW)Arrows.Arrow, 1.0, 0.0);
	}

	internal static mcsArrow* ConstructArrow(mcsArrow* p, McGePoint3d* basePoint, McGeVector3d* dir, MCS_ARROW type, double size, double width)
	{
		p->BasePoint = new Point3d(basePoint);
		p->Direction = new Vector3d(dir);
		p->Type = type;
		p->Size = size;
		p->Width = width;
		return p;
	}

	internal static void AssignArrow(mcsArrow* dst, mcsArrow* src) { *dst = *src; }

	internal static void TransformArrow(mcsArrow* p, McGeMatrix3d* m)
	{
		Matrix3d tfm = Matrix3d.FromNative(m);
		double s = tfm.GetScale();
		p->BasePoint = p->BasePoint.TransformBy(tfm);
		p->Direction = p->Direction.TransformBy(tfm);
		p->Size *= s;
		p->Width *= s;
	}

	internal static hresult WriteArrow(mcsArrow* p, IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		bool ok = ms.PutPoint(p->BasePoint) && ms.PutVector(p->Direction) && ms.PutInt((int)p->Type) && ms.PutDouble(p->Size) && ms.PutDouble(p->Width);
		return ok ? hresult.s_Ok : hresult.e_Fail;
	}

	internal static hresult ReadArrow(mcsArrow* p, IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		Point3d b = Point3d.Origin;
		Vector3d d = Vector3d.XAxis;
		int type;
		double size, width;
		if (!(ms.GetPoint(ref b) && ms.GetVector(ref d) && ms.GetInt(out type) && ms.GetDouble(out size) && ms.GetDouble(out width)))
			return hresult.e_Fail;
		*p = new mcsArrow { BasePoint = b, Direction = d, Type = (MCS_ARROW)type, Size = size, Width = width };
		return hresult.s_Ok;
	}
}
