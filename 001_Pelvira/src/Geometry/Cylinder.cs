/*
 * Wraps a native cylinder held in m_pUmObj, defined by a base point, axis direction, radius and
 * length. Constructors allocate a native cylinder through newcylinder and fill it. The internal
 * two-argument form instead adopts an existing handle, under a caller-supplied ownership flag.
 * Queries, SetData, TransformBy and IsEqualTo forward to SphereUtils, and op_Implicit exposes
 * another instance's handle for comparisons. State is saved either through McStream write/read, or
 * through GetObjectData and the protected serialization constructor, which share the keys BasePnt,
 * DirAxis, Radius and Len.
 */
using System;

namespace Pelvira.Geometry
{
    [Serializable]
    public partial class Cylinder : GeEntity3d, ICloneable, IMcStreamSerializable
    {
        // SphereUtils.mcsCylinder класс, зарезервированный name for internal use not supported in SDK

        internal SphereUtils.mcsCylinder op_Implicit()
        {
            unsafe
            {
                // Returns the live handle itself rather than a copy. IsEqualTo uses it only for
                // the duration of a single native call.
                return ((SphereUtils.mcsCylinder)m_pUmObj);
            }
        }

        // конструктор сериализации
        protected Cylinder(System.Runtime.Serialization.SerializationInfo info,
                           System.Runtime.Serialization.StreamingContext context)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // If any step below throws, bOk stays false and the finally block disposes the partly
            // built instance.
            bool bOk = false;
            try
            {
                if (info == null)
                    throw new System.ArgumentNullException("info");
                unsafe
                {
                    // Allocation comes before the keys are read, so a missing key still leaves an
                    // instance to dispose. Radius and Len must match the keys GetObjectData
                    // writes.
                    m_pUmObj = SphereUtils.newcylinder();
                    Point3d cBase = (Point3d)info.GetValue("BasePnt", typeof(Point3d));
                    Vector3d cVect = (Vector3d)info.GetValue("DirAxis", typeof(Vector3d));
                    SphereUtils.cylsetdat(m_pUmObj, cBase, cVect,
                                          info.GetDouble("Radius"), info.GetDouble("Len"));
                }
                bOk = true;
                // Keeps the wrapper reachable until the native calls have returned, so a finalizer
                // cannot release m_pUmObj in the middle of one.
                GC.KeepAlive(this);
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        public Cylinder(Point3d BasePt, Vector3d DirAxis, double Radius, double Length)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newcylinder();
                    // Values go to cylsetdat unchanged and its success flag is dropped; SetData
                    // returns the same flag instead.
                    SphereUtils.cylsetdat(m_pUmObj, BasePt, DirAxis, Radius, Length);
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

        public Cylinder(Cylinder pObj)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    // Copy constructor: allocates its own native cylinder, so it never shares
                    // pObj's handle. A null pObj yields a default cylinder; Clone relies on this.
                    m_pUmObj = SphereUtils.newcylinder();
                    if (pObj != null)
                        SphereUtils.cylsetcyl(m_pUmObj, pObj.m_pUmObj);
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

        //Конструкторы

        public Cylinder()
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    // Only allocates; no base point, axis, radius or length is set.
                    m_pUmObj = SphereUtils.newcylinder();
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
        internal unsafe Cylinder(SphereUtils.mcsCylinder inCyl, GeEntityDelFlag needDelete)
            : base(needDelete)
        {
            bool bOk = false;
            try
            {
                // Adopts inCyl without allocating, and needDelete decides ownership through the
                // base. A null handle throws NullReferenceException, and the finally block
                // disposes the instance.
                if (inCyl == null)
                {
                    throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
                }
                m_pUmObj = inCyl;
                bOk = true;
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        // SphereUtils.mcsCylinder класс, зарезервированный name for internal use not supported in SDK
        internal Cylinder(SphereUtils.mcsCylinder inCyl)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newcylinder();
                    // Allocates a fresh cylinder and fills it from inCyl; null leaves it at its
                    // defaults.
                    if (inCyl != null)
                    {
                        SphereUtils.cylsetcyl(m_pUmObj, inCyl);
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
        // SphereUtils.mcsCylinder класс, зарезервированный name for internal use not supported in SDK
        internal Cylinder(in SphereUtils.mcsCylinder inCyl)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newcylinder();
                    // Fills the fresh native cylinder from inCyl, as the by-value overload does
                    // when inCyl is not null.
                    SphereUtils.cylsetcyl(m_pUmObj, inCyl);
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
                bResult = SphereUtils.writecyl(m_pUmObj, stream.m_pS);
            }
            GC.KeepAlive(this);
            return bResult ? hresult.s_Ok : hresult.e_Fail;
        }


        public virtual hresult read(McStream stream)
        {
            bool bResult;
            unsafe
            {
                // Reads into the existing native cylinder; m_pUmObj keeps the same handle.
                bResult = SphereUtils.readcyl(m_pUmObj, stream.m_pS);
            }
            GC.KeepAlive(this);
            return bResult ? hresult.s_Ok : hresult.e_Fail;

        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true, so cylinders always take part in McStream serialization.
            return true;
        }


        public double Radius
        {
            get
            {
                double rad;
                unsafe
                {
                    // Read from the native object on each access; Length behaves the same way.
                    rad = SphereUtils.getcylrad(m_pUmObj);
                }
                GC.KeepAlive(this);
                return rad;
            }
        }
        public double Length
        {
            get
            {
                double len;
                unsafe
                {
                    len = SphereUtils.getcyllen(m_pUmObj);
                }
                GC.KeepAlive(this);
                return len;
            }
        }
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetData(Point3d basePt, Vector3d dirAxis, double radius, double length)
        {
            bool result;
            unsafe
            {
                // Returns the native success flag, which the value constructor discards.
                result = SphereUtils.cylsetdat(m_pUmObj, basePt, dirAxis, radius, length);
            }
            GC.KeepAlive(this);
            return result;
        }

        //Реализация стандартных интерфейсов

        public override object TransformBy(Matrix3d tfm)
        {
            unsafe
            {
                // Transforms the native cylinder in place and returns this same instance, not a
                // copy.
                SphereUtils.cyl3d(m_pUmObj, tfm);
            }
            GC.KeepAlive(this);
            return this;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsEqualTo(object t, Tolerance tol)
        {
            // A null argument, or anything whose runtime type is not exactly Cylinder (a subclass
            // included), compares unequal before any native call is made.
            if (t == null)
                return false;
            if (t.GetType() != typeof(Cylinder))
                return false;
            bool result;
            unsafe
            {
                // The other cylinder's handle and the tolerance's native form go to isequcyl, so
                // equality within tol is decided natively.
                result = SphereUtils.isequcyl(m_pUmObj, ((Cylinder)t).op_Implicit(), tol.op_Implicit());

            }
            GC.KeepAlive(this);
            return result;
        }

        //Наследуемые методы

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {
            // Matches only geCylinder; any other id yields false.
            return entType == GeEntityId.geCylinder;
        }

        public override GeEntityId Type
        {
            get
            {
                return GeEntityId.geCylinder;
            }
        }

        public override object Clone()
        {
            // Goes through the copy constructor, so the clone owns a separate native cylinder.
            return new Cylinder(this);
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                    System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new System.ArgumentNullException("info");

            // BasePnt and Axis are read through properties, but the key names written here are
            // what the serialization constructor expects. Renaming one breaks deserialization.
            Point3d cBase = this.BasePnt;
            info.AddValue("BasePnt", cBase);
            Vector3d cVect = this.Axis;
            info.AddValue("DirAxis", cVect);
            info.AddValue("Radius", this.Radius);
            info.AddValue("Len", this.Length);
        }
    }
}
