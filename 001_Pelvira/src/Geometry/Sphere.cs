/*
 * Wraps a native sphere held in m_pUmObj, defined by a centre and radius, with distance,
 * containment and equality tests forwarded to SphereUtils. Constructors either allocate a fresh
 * native sphere and fill it, or, in the internal two-argument form, adopt an existing handle under
 * a caller-given ownership flag. IntersectBy is the one method computed in managed code: it
 * projects the sphere's centre onto the line and steps along the line by the half-chord.
 * Serialization runs through McStream write/read, or through GetObjectData with the protected
 * constructor; those two share the keys Centr and Radius.
 */
using System;

namespace Pelvira.Geometry
{
    [Serializable]
    public class Sphere : GeEntity3d, ICloneable, IMcStreamSerializable
    {
        // конструктор сериализации
        protected Sphere(System.Runtime.Serialization.SerializationInfo info,
                       System.Runtime.Serialization.StreamingContext context)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // If reading info or filling the sphere throws, bOk stays false and the finally block
            // disposes the half-built instance.
            bool bOk = false;
            try
            {
                if (info == null)
                    throw new System.ArgumentNullException("info");
                unsafe
                {
                    m_pUmObj = SphereUtils.newsphere();
                    Point3d cPnt = (Point3d)info.GetValue("Centr", typeof(Point3d));
                    // Centr and Radius must match the keys GetObjectData writes, including the
                    // spelling Centr.
                    SphereUtils.setsphdat(m_pUmObj, cPnt, info.GetDouble("Radius"));
                }
                // Keeps the wrapper reachable until the native calls have returned, so a finalizer
                // cannot release m_pUmObj mid-call.
                GC.KeepAlive(this);
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        public Sphere(Sphere pObj)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    // Copy constructor: the copy gets its own native sphere, filled from pObj's
                    // handle. A null pObj leaves a default sphere.
                    m_pUmObj = SphereUtils.newsphere();
                    if (pObj != null)
                    {
                        SphereUtils.setsph(m_pUmObj, pObj.m_pUmObj);
                    }
                }
                GC.KeepAlive(this);
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        /// <summary>A sphere of a centre and radius.</summary>
        public Sphere(Point3d center, double radius)
            : this()
        {
            unsafe
            {
                // this() has already allocated the native sphere under its bOk guard, so this body
                // only sets the centre and radius together.
                SphereUtils.setsphcnt(m_pUmObj, center, radius);
            }
            GC.KeepAlive(this);
        }

        /// <summary>The points where a line (within its bounds) crosses the sphere's surface, added to points (made when null); false when there is none.</summary>
        public bool IntersectBy(LineEnt3d line, ref System.Collections.Generic.List<Point3d> points)
        {
            // A null list is replaced by a new one, which the caller sees through ref. Points
            // already in the list are kept but do not count toward the result.
            if (points == null)
                points = new System.Collections.Generic.List<Point3d>();
            Point3d center = Center;
            // The direction is normalized so that the dot product below gives a signed distance
            // along the line.
            Vector3d dir = line.Direction.GetNormal();
            // foot is the point on the infinite line closest to the centre. Example: centre
            // (0,0,0), radius 5, line through (-10,3,0) with direction (2,0,0). Then dir is
            // (1,0,0), the dot product of (10,-3,0) with dir is 10, and foot is (0,3,0).
            Point3d foot = line.PointOnLine + dir * (center - line.PointOnLine).DotProduct(dir);
            double dist = foot.DistanceTo(center), radius = Radius;
            // A line farther from the centre than radius plus the global point tolerance misses
            // the sphere. In the example dist is 3, so the method continues.
            if (dist > radius + Tolerance.Global.EqualPoint)
                return false;
            // Half-chord length by Pythagoras. Max clamps the small negative value a near-tangent
            // line inside the tolerance would give. In the example, half = sqrt(25 - 9) = 4.
            double half = System.Math.Sqrt(System.Math.Max(0.0, radius * radius - dist * dist));
            int count = points.Count;
            // There are two candidates, foot minus and plus dir times half: here (-4,3,0) and
            // (4,3,0). When half is within tolerance the line counts as tangent and foot is the
            // only candidate. IsOn drops candidates outside the line's bounds.
            foreach (Point3d pnt in half > Tolerance.Global.EqualPoint ? new[] { foot - dir * half, foot + dir * half } : new[] { foot })
                if (line.IsOn(pnt))
                    points.Add(pnt);
            // True only when this call added at least one point.
            return points.Count > count;
        }

        public Sphere()
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    // Default sphere: only allocated, with no centre or radius set.
                    m_pUmObj = SphereUtils.newsphere();
                }
                GC.KeepAlive(this);
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        // это для внутреннего использования, поэтому internal
        internal unsafe Sphere(SphereUtils.mcsSphere inSph, GeEntityDelFlag needDelete) : base(needDelete)
        {
            bool bOk = false;
            try
            {
                // Adopts inSph without allocating, and needDelete decides ownership through the
                // base. A null handle throws NullReferenceException, and the finally block
                // disposes the instance.
                if (inSph == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = inSph;
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        // SphereUtils.mcsSphere класс, зарезервированный name for internal use not supported in SDK
        internal Sphere(SphereUtils.mcsSphere inSph) : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newsphere();
                    // Allocates a fresh sphere and fills it from inSph; null leaves it at its
                    // defaults.
                    if (inSph != null)
                    {
                        SphereUtils.setsph(m_pUmObj, inSph);
                    }
                }
                GC.KeepAlive(this);
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        // SphereUtils.mcsSphere класс, зарезервированный name for internal use not supported in SDK
        internal Sphere(in SphereUtils.mcsSphere inSph) : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newsphere();
                    // Fills the fresh native sphere from inSph, as the by-value overload does when
                    // inSph is not null.
                    SphereUtils.setsph(m_pUmObj, inSph );
                }
                GC.KeepAlive(this);
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        public virtual hresult write(McStream stream)
        {
            bool bResult;
            unsafe
            {
                // The native success flag becomes s_Ok or e_Fail. A null stream throws once m_pS
                // is read.
                bResult = SphereUtils.writesph(m_pUmObj, stream.m_pS);
            }
            GC.KeepAlive(this);
            return bResult ? hresult.s_Ok : hresult.e_Fail;
        }

        public virtual hresult read(McStream stream)
        {
            bool bResult;
            unsafe
            {
                // Reads into the existing native sphere; m_pUmObj keeps the same handle.
                bResult = SphereUtils.readsph(m_pUmObj, stream.m_pS);
            }
            GC.KeepAlive(this);
            return bResult ? hresult.s_Ok : hresult.e_Fail;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true, so spheres always take part in McStream serialization.
            return true;
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                    System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new System.ArgumentNullException("info");
            {
                unsafe
                {
                    // The radius is read straight from the native object and the centre through
                    // Center. Both keys must match what the serialization constructor reads.
                    info.AddValue("Radius", SphereUtils.getsphrad(m_pUmObj));
                }
                Point3d cPnt = this.Center;
                info.AddValue("Centr", cPnt);
            }
            GC.KeepAlive(this);
        }


        // SphereUtils.mcsSphere класс, зарезервированный name for internal use not supported in SDK
        internal SphereUtils.mcsSphere op_Implicit()
        {
            unsafe
            {
                // Returns the live handle rather than a copy. IsArgInside, IsArgOutside and
                // IsEqualTo use it to pass the other sphere to native calls.
                return m_pUmObj;
            }
        }

        public Point3d Center
        {
            get
            {
                unsafe
                {
                    // Read from the native object on each access.
                    return SphereUtils.getsphcnt(m_pUmObj);
                }
            }
            set
            {
                unsafe
                {
                    // setsphcnt sets centre and radius together, so the current radius is read
                    // first and passed back to leave it unchanged.
                    SphereUtils.setsphcnt(m_pUmObj, value, SphereUtils.getsphrad(m_pUmObj));
                }
                GC.KeepAlive(this);
            }
        }

        public double Radius
        {
            get
            {
                double rad;
                unsafe
                {
                    // Read from the native object on each access; there is no setter.
                    rad = SphereUtils.getsphrad(m_pUmObj);
                }
                GC.KeepAlive(this);
                return rad;
            }
        }

        public override object TransformBy(Matrix3d inPar)
        {
            unsafe
            {
                // Transforms the native sphere in place and returns this same instance, not a
                // copy.
                SphereUtils.herSphMatTransf(m_pUmObj, inPar);
            }
            GC.KeepAlive(this);
            return this;
        }

        public double DistanceTo(Point3d pnt)
        {
            double dist;
            unsafe
            {
                // The distance is computed natively from this sphere's handle and the point.
                dist = SphereUtils.getdistcp(m_pUmObj, pnt);
            }
            GC.KeepAlive(this);
            return dist;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsArgInside(Sphere inSph)
        {
            // A null argument returns false here and in IsArgOutside alike. A false from one test
            // therefore does not mean the other is true.
            if (inSph == null)
                return false;

            bool result;
            unsafe
            {
                // Passes inSph's handle to the native test; both spheres stay unchanged.
                result = SphereUtils.isin_ssph(m_pUmObj, inSph.op_Implicit());
            }
            GC.KeepAlive(this);
            return result;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsArgOutside(Sphere inSph)
        {
            if (inSph == null)
                return false;

            bool result;
            unsafe
            {
                // Same shape as IsArgInside, but using the native outside test.
                result = SphereUtils.isout_ssph(m_pUmObj, inSph.op_Implicit());
            }
            GC.KeepAlive(this);
            return result;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            // Matches only geSphere; any other id yields false.
            return entType == GeEntityId.geSphere;
        }

        public override GeEntityId Type
        {
            get
            {
                return GeEntityId.geSphere;
            }
        }
        //Реализация стандартных интерфейсов

        public override object Clone()
        {
            // Clone builds the copy by hand rather than through the copy constructor. A new native
            // sphere is filled from this one, then adopted with kOwnIt, so the clone owns it and
            // the adopting constructor allocates nothing more.
            SphereUtils.mcsSphere LL;
            unsafe
            {
                LL = SphereUtils.newsphere();
            }
            unsafe
            {
                SphereUtils.setsph(LL, m_pUmObj);
            }
            GC.KeepAlive(this);
            return new Sphere(LL, GeEntityDelFlag.kOwnIt);
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsEqualTo(object extObj, Tolerance tol)
        {
            // A null argument, or anything whose runtime type is not exactly Sphere (a subclass
            // included), compares unequal before any native call.
            if (extObj == null)
                return false;
            if (extObj.GetType() != typeof(Sphere))
                return false;
            bool result;
            unsafe
            {
                // The other sphere's handle and the tolerance's native form go to isequsph, so
                // equality within tol is decided natively.
                result = SphereUtils.isequsph(m_pUmObj, ((Sphere)extObj).op_Implicit(), tol.op_Implicit());
            }
            GC.KeepAlive(this);
            return result;
        }

    }
}
