// Stand-in for the native triangle and repeated shape of the geometric kernel behind Triangle and
// RepeatedShape (mcsTriangle, mcsRepeatedShape and their member functions): native blocks, a
// triangle laid out as its three corners, a repeated shape as the entity geometry of its path
// (built in place, so that RepeatedShape.Path reads it by address). Compiled into the core, where
// the native code was.
using System;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>Native triangle: its three corners.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mcsTriangle
{
	public Point3d P0, P1, P2;

	/// <summary>A new native triangle, a copy of src when it is not zero (else the degenerate one at the origin).</summary>
	internal static IntPtr sys_alloc_init(IntPtr src)
	{
		mcsTriangle* t = (mcsTriangle*)GeHandles.Raw((ulong)sizeof(mcsTriangle));
		if (src != IntPtr.Zero)
			*t = *(mcsTriangle*)src;
		return (IntPtr)t;
	}

	internal hresult write(IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		return ms.PutPoint(P0) && ms.PutPoint(P1) && ms.PutPoint(P2) ? hresult.s_Ok : hresult.e_Fail;
	}

	internal hresult read(IMcsStream* s)
	{
		McStream ms = McStream.FromNative(s);
		Point3d a = Point3d.Origin, b = Point3d.Origin, c = Point3d.Origin;
		if (!(ms.GetPoint(ref a) && ms.GetPoint(ref b) && ms.GetPoint(ref c)))
			return hresult.e_Fail;
		P0 = a;
		P1 = b;
		P2 = c;
		return hresult.s_Ok;
	}

	internal void transformBy(McGeMatrix3d* m)
	{
		Matrix3d tfm = Matrix3d.FromNative(m);
		P0 = P0.TransformBy(tfm);
		P1 = P1.TransformBy(tfm);
		P2 = P2.TransformBy(tfm);
	}

	internal bool isEqualTo(mcsTriangle* other, McGeTol* tol)
	{
		Tolerance t = GeScratch.Tol(tol);
		return P0.IsEqualTo(other->P0, t) && P1.IsEqualTo(other->P1, t) && P2.IsEqualTo(other->P2, t);
	}

	/// <summary>True when the projection of pt on the triangle's plane lies in it (its edges within the tolerance).</summary>
	internal bool isProjInBounds(McGePoint3d* pt, McGeTol* tol)
	{
		Tolerance t = GeScratch.Tol(tol);
		Point3d p = new Point3d(pt);
		Vector3d n = (P1 - P0).CrossProduct(P2 - P0);
		if (n.IsZeroLength())
			return false;
		n = n.GetNormal();
		Point3d q = p - n * (p - P0).DotProduct(n);
		Point3d[] c = { P0, P1, P2 };
		for (int i = 0; i < 3; i++)
		{
			Vector3d edge = c[(i + 1) % 3] - c[i];
			// the signed distance of q from the edge, inward positive
			double d = n.CrossProduct(edge).GetNormal().DotProduct(q - c[i]);
			if (d < -t.EqualPoint)
				return false;
		}
		return true;
	}
}

/// <summary>Native repeated shape: the entity geometry of its path.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mcsRepeatedShape
{
	public McsEntityGeometry _path;

	/// <summary>A new native repeated shape, a copy of src when it is not zero; freeing it destroys its path.</summary>
	internal static IntPtr sys_alloc_init(IntPtr src)
	{
		mcsRepeatedShape* r = (mcsRepeatedShape*)GeHandles.Raw((ulong)sizeof(mcsRepeatedShape), b => Kernel.Destroy(&((mcsRepeatedShape*)b)->_path));
		Kernel.ConstructEntityGeometry(&r->_path);
		if (src != IntPtr.Zero)
			Kernel.AssignEntityGeometry(&r->_path, &((mcsRepeatedShape*)src)->_path);
		return (IntPtr)r;
	}

	internal hresult write(IMcsStream* s)
	{
		fixed (McsEntityGeometry* p = &_path)
			return Kernel.WriteEntityGeometry(p, s);
	}

	internal hresult read(IMcsStream* s)
	{
		fixed (McsEntityGeometry* p = &_path)
			return Kernel.ReadEntityGeometry(p, s);
	}

	internal void transformBy(McGeMatrix3d* m)
	{
		fixed (McsEntityGeometry* p = &_path)
			Kernel.TransformBy(p, m);
	}

	internal bool isEqualTo(mcsRepeatedShape* other, McGeTol* tol)
	{
		fixed (McsEntityGeometry* p = &_path)
			return Kernel.IsEqualTo(p, &other->_path, tol, false);
	}
}
