// Stand-in for the native solids of the geometric kernel behind Sphere, Cylinder and Cone
// (SphereUtils and its mcsSphere/mcsCylinder/mcsCone): each is a kernel object with its defining
// data, transformed, compared and streamed. Compiled into the core, where the native code was.
using System;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.Engine
{
	internal sealed class GeSphere : GeObject
	{
		public Point3d Center;
		public double Radius;

		public override GeObject Copy() { return (GeObject)MemberwiseClone(); }

		public override void Transform(Matrix3d m)
		{
			Radius *= m.GetScale();
			Center = Center.TransformBy(m);
		}
	}

	/// <summary>A cylinder (REnd equal to RStart) or a cone: the base point, the unit axis, the radii at both ends and the height.</summary>
	internal sealed unsafe class GeCone : GeObject
	{
		public Point3d Base;
		public Vector3d Axis = Vector3d.ZAxis;
		public double RStart, REnd, Height;

		public override GeObject Copy() { return (GeObject)MemberwiseClone(); }

		public override void Transform(Matrix3d m)
		{
			double s = m.GetScale();
			Base = Base.TransformBy(m);
			Axis = Axis.TransformBy(m).GetNormal();
			RStart *= s;
			REnd *= s;
			Height *= s;
		}

		public bool IsEqualTo(GeCone o, Tolerance tol)
		{
			return Base.IsEqualTo(o.Base, tol) && Axis.IsEqualTo(o.Axis, tol) && Math.Abs(RStart - o.RStart) <= tol.EqualPoint
				&& Math.Abs(REnd - o.REnd) <= tol.EqualPoint && Math.Abs(Height - o.Height) <= tol.EqualPoint;
		}

		public bool Write(IMcsStream* s)
		{
			McStream ms = McStream.FromNative(s);
			return ms.PutPoint(Base) && ms.PutVector(Axis) && ms.PutDouble(RStart) && ms.PutDouble(REnd) && ms.PutDouble(Height);
		}

		public bool Read(IMcsStream* s)
		{
			McStream ms = McStream.FromNative(s);
			Point3d b = Point3d.Origin;
			Vector3d a = Vector3d.ZAxis;
			double rs, re, h;
			if (!(ms.GetPoint(ref b) && ms.GetVector(ref a) && ms.GetDouble(out rs) && ms.GetDouble(out re) && ms.GetDouble(out h)))
				return false;
			Base = b; Axis = a; RStart = rs; REnd = re; Height = h;
			return true;
		}
	}
}

internal static unsafe class SphereUtils
{
	/// <summary>A native sphere: the handle of a kernel GeSphere.</summary>
	internal struct mcsSphere
	{
		private void* p;
		public static implicit operator void*(mcsSphere s) { return s.p; }
		public static implicit operator mcsSphere(void* p) { return new mcsSphere { p = p }; }
		public static bool operator ==(mcsSphere a, mcsSphere b) { return a.p == b.p; }
		public static bool operator !=(mcsSphere a, mcsSphere b) { return a.p != b.p; }
		public override bool Equals(object o) { return o is mcsSphere && ((mcsSphere)o).p == p; }
		public override int GetHashCode() { return ((IntPtr)p).GetHashCode(); }
	}

	/// <summary>A native cylinder: the handle of a kernel GeCone with equal radii.</summary>
	internal struct mcsCylinder
	{
		private void* p;
		public static implicit operator void*(mcsCylinder s) { return s.p; }
		public static implicit operator mcsCylinder(void* p) { return new mcsCylinder { p = p }; }
		public static bool operator ==(mcsCylinder a, mcsCylinder b) { return a.p == b.p; }
		public static bool operator !=(mcsCylinder a, mcsCylinder b) { return a.p != b.p; }
		public override bool Equals(object o) { return o is mcsCylinder && ((mcsCylinder)o).p == p; }
		public override int GetHashCode() { return ((IntPtr)p).GetHashCode(); }
	}

	/// <summary>A native cone: the handle of a kernel GeCone.</summary>
	internal struct mcsCone
	{
		private void* p;
		public static implicit operator void*(mcsCone s) { return s.p; }
		public static implicit operator mcsCone(void* p) { return new mcsCone { p = p }; }
		public static bool operator ==(mcsCone a, mcsCone b) { return a.p == b.p; }
		public static bool operator !=(mcsCone a, mcsCone b) { return a.p != b.p; }
		public override bool Equals(object o) { return o is mcsCone && ((mcsCone)o).p == p; }
		public override int GetHashCode() { return ((IntPtr)p).GetHashCode(); }
	}

	private static GeSphere S(void* p) { return GeHandles.Get<GeSphere>(p); }
	private static GeCone C(void* p) { return GeHandles.Get<GeCone>(p); }

	internal static mcsSphere newsphere() { return GeHandles.New(new GeSphere()); }
	internal static void setsph(mcsSphere dst, mcsSphere src) { GeSphere s = S(src); S(dst).Center = s.Center; S(dst).Radius = s.Radius; }
	internal static void setsphdat(mcsSphere p, Point3d center, double radius) { S(p).Center = center; S(p).Radius = radius; }
	internal static void setsphcnt(mcsSphere p, Point3d center, double radius) { setsphdat(p, center, radius); }
	internal static double getsphrad(mcsSphere p) { return S(p).Radius; }
	internal static Point3d getsphcnt(mcsSphere p) { return S(p).Center; }
	internal static void herSphMatTransf(mcsSphere p, Matrix3d m) { S(p).Transform(m); }

	/// <summary>The distance from the point to the sphere's surface.</summary>
	internal static double getdistcp(mcsSphere p, Point3d pnt) { return Math.Abs(S(p).Center.DistanceTo(pnt) - S(p).Radius); }

	/// <summary>The other sphere lies inside this one.</summary>
	internal static bool isin_ssph(mcsSphere p, mcsSphere other)
	{
		return S(p).Center.DistanceTo(S(other).Center) + S(other).Radius <= S(p).Radius;
	}

	/// <summary>The other sphere lies wholly outside this one.</summary>
	internal static bool isout_ssph(mcsSphere p, mcsSphere other)
	{
		return S(p).Center.DistanceTo(S(other).Center) >= S(p).Radius + S(other).Radius;
	}

	internal static bool isequsph(mcsSphere p, mcsSphere other, McGeTol* tol)
	{
		Tolerance t = GeScratch.Tol(tol);
		return S(p).Center.IsEqualTo(S(other).Center, t) && Math.Abs(S(p).Radius - S(other).Radius) <= t.EqualPoint;
	}

	internal static bool writesph(mcsSphere p, IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		return ms.PutPoint(S(p).Center) && ms.PutDouble(S(p).Radius);
	}

	internal static bool readsph(mcsSphere p, IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		Point3d c = Point3d.Origin;
		double r;
		if (!(ms.GetPoint(ref c) && ms.GetDouble(out r)))
			return false;
		setsphdat(p, c, r);
		return true;
	}

	internal static mcsCylinder newcylinder() { return GeHandles.New(new GeCone { RStart = 1, REnd = 1, Height = 1 }); }
	internal static void cylsetcyl(mcsCylinder dst, mcsCylinder src) { CopyCone(dst, src); }

	internal static bool cylsetdat(mcsCylinder p, Point3d basePt, Vector3d dirAxis, double radius, double length)
	{
		if (dirAxis.IsZeroLength() || radius <= 0 || length <= 0)
			return false;
		GeCone c = C(p);
		c.Base = basePt; c.Axis = dirAxis.GetNormal(); c.RStart = c.REnd = radius; c.Height = length;
		return true;
	}

	internal static double getcylrad(mcsCylinder p) { return C(p).RStart; }
	internal static double getcyllen(mcsCylinder p) { return C(p).Height; }
	internal static void cyl3d(mcsCylinder p, Matrix3d m) { C(p).Transform(m); }
	internal static bool isequcyl(mcsCylinder p, mcsCylinder other, McGeTol* tol) { return C(p).IsEqualTo(C(other), GeScratch.Tol(tol)); }
	internal static bool writecyl(mcsCylinder p, IMcsStream* s) { return C(p).Write(s); }
	internal static bool readcyl(mcsCylinder p, IMcsStream* s) { return C(p).Read(s); }

	internal static mcsCone newcone() { return GeHandles.New(new GeCone { RStart = 1, REnd = 0, Height = 1 }); }
	internal static void conesetcon(mcsCone dst, mcsCone src) { CopyCone(dst, src); }

	private static void CopyCone(void* dst, void* src)
	{
		GeCone s = C(src), d = C(dst);
		d.Base = s.Base; d.Axis = s.Axis; d.RStart = s.RStart; d.REnd = s.REnd; d.Height = s.Height;
	}

	/// <summary>A cone from its start radius and half angle, up to its apex.</summary>
	internal static bool conesetdat(mcsCone p, Point3d basePt, Vector3d dirAxis, double rStart, double halfAngle)
	{
		if (halfAngle <= 0 || halfAngle >= Math.PI / 2)
			return false;
		return conesetdat(p, basePt, dirAxis, rStart, 0.0, rStart / Math.Tan(halfAngle));
	}

	internal static bool conesetdat(mcsCone p, Point3d basePt, Vector3d dirAxis, double rStart, double rEnd, double height)
	{
		if (dirAxis.IsZeroLength() || rStart < 0 || rEnd < 0 || height <= 0)
			return false;
		GeCone c = C(p);
		c.Base = basePt; c.Axis = dirAxis.GetNormal(); c.RStart = rStart; c.REnd = rEnd; c.Height = height;
		return true;
	}

	internal static double getconrs(mcsCone p) { return C(p).RStart; }
	internal static double getconre(mcsCone p) { return C(p).REnd; }
	internal static double getconh(mcsCone p) { return C(p).Height; }

	/// <summary>The half angle at the apex: the slope of the side against the axis.</summary>
	internal static double getconha(mcsCone p) { return Math.Atan2(Math.Abs(C(p).RStart - C(p).REnd), C(p).Height); }

	internal static void trcone(mcsCone p, Matrix3d m) { C(p).Transform(m); }
	internal static bool writecon(mcsCone p, IMcsStream* s) { return C(p).Write(s); }
	internal static bool readcon(mcsCone p, IMcsStream* s) { return C(p).Read(s); }
}
