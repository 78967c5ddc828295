/*
 * Wraps a native cone held in m_pUmObj, so it can be built, queried, transformed, cloned and
 * serialized from managed code. Most constructors allocate a fresh native cone through
 * SphereUtils.newcone and then fill it. The internal two-argument form instead adopts an existing
 * handle, under an ownership flag the caller supplies. The getters, SetData and TransformBy each
 * forward to one SphereUtils call on that handle, then call GC.KeepAlive so the wrapper outlives
 * the native call. Serialization runs either through McStream write/read, or through GetObjectData
 * paired with the protected serialization constructor, and those two must agree on five key names.
 */
using System;

namespace Pelvira.Geometry
{
    [Serializable]
    public partial class Cone : GeEntity3d, ICloneable, IMcStreamSerializable
    {
        // конструктор сериализации
        protected Cone(System.Runtime.Serialization.SerializationInfo info,
                       System.Runtime.Serialization.StreamingContext context)
            : base(GeEntityDelFlag.kOwnIt)
        {
            // bOk is set only once construction has finished. If anything below throws, such as a
            // null info or a missing key, the finally block disposes the half-built instance
            // before the exception propagates.
            bool bOk = false;
            try
            {
                if (info == null)
                    throw new System.ArgumentNullException("info");
                unsafe
                {
                    // The native cone is allocated before any value is read. A failing GetValue or
                    // GetDouble therefore leaves an allocated instance for the finally block to
                    // dispose.
                    m_pUmObj = SphereUtils.newcone();
                    Point3d cBase = (Point3d)info.GetValue("BasePnt", typeof(Point3d));
                    Vector3d cVect = (Vector3d)info.GetValue("DirAxis", typeof(Vector3d));

                    // This uses the two-radius-and-height form of conesetdat. The keys SRadius,
                    // ERadius and Height must match what GetObjectData writes, or deserialization
                    // throws.
                    SphereUtils.conesetdat(m_pUmObj, cBase, cVect,
                                          info.GetDouble("SRadius"), info.GetDouble("ERadius"), info.GetDouble("Height"));
                }
                bOk = true;
                // Keeps the wrapper reachable until the native calls above have returned, so a
                // finalizer cannot run against m_pUmObj mid-call.
                GC.KeepAlive(this);
            }
            finally
            {
                if (!bOk)
                    Dispose(true);
            }
        }

        /// <summary>
        /// Base point, axis, start and end radii and height go to conesetdat unchanged. Its success
        /// flag is dropped here, whereas SetData returns it.
        /// </summary>
        public Cone(Point3d basePt, Vector3d dirAxis, double rStart, double rEnd, double h)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newcone();
                    SphereUtils.conesetdat(m_pUmObj, basePt, dirAxis, rStart, rEnd, h);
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

        /// <summary>
        /// Copy constructor: the new instance gets its own native cone, filled from pObj's handle,
        /// so the two never share m_pUmObj. A null pObj yields a default cone instead of throwing.
        /// Clone relies on this.
        /// </summary>
        public Cone(Cone pObj)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newcone();
                    if (pObj != null)
                    {
                        SphereUtils.conesetcon(m_pUmObj, pObj.m_pUmObj);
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

        public Cone()
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    // Default cone: only allocated, with no data set.
                    m_pUmObj = SphereUtils.newcone();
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
        internal unsafe Cone(SphereUtils.mcsCone inSph, GeEntityDelFlag needDelete)
            : base(needDelete)
        {
            bool bOk = false;
            try
            {
                // Adopts inSph without allocating or copying. needDelete, passed to the base,
                // decides whether this wrapper owns the handle. A null handle throws
                // NullReferenceException, and the finally block disposes the instance.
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
        ////SphereUtils.mcsCone класс, зарезервированный name for internal use not supported in SDK
        internal Cone(SphereUtils.mcsCone inCyl)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    // Unlike the adopting constructor, this one allocates a new native cone and
                    // fills it from inCyl. A null inCyl leaves the cone at its defaults.
                    m_pUmObj = SphereUtils.newcone();
                    if (inCyl != null)
                    {
                        SphereUtils.conesetcon(m_pUmObj, inCyl);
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
        ////SphereUtils.mcsCone класс, зарезервированный name for internal use not supported in SDK
        internal Cone(in SphereUtils.mcsCone inCyl)
            : base(GeEntityDelFlag.kOwnIt)
        {
            bool bOk = false;
            try
            {
                unsafe
                {
                    m_pUmObj = SphereUtils.newcone();
                    // Fills the fresh native cone from inCyl, as the by-value overload does when
                    // inCyl is not null.
                    SphereUtils.conesetcon(m_pUmObj, inCyl);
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
                // Writes the native cone into the stream's native handle; true maps to s_Ok and
                // false to e_Fail. A null stream throws as soon as m_pS is read.
                bResult = SphereUtils.writecon(m_pUmObj, stream.m_pS);
            }
            GC.KeepAlive(this);
            return bResult ? hresult.s_Ok : hresult.e_Fail;
        }

        public virtual hresult read(McStream stream)
        {
            bool bResult;
            unsafe
            {
                // Reads into the current native cone. m_pUmObj is not reassigned, so the handle
                // stays the same while its contents change.
                bResult = SphereUtils.readcon(m_pUmObj, stream.m_pS);
            }
            GC.KeepAlive(this);
            return bResult ? hresult.s_Ok : hresult.e_Fail;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // Always true, so cones always take part in McStream serialization.
            return true;
        }


        public double RStart
        {
            get
            {
                double rs;
                unsafe
                {
                    // Each access reads the native object, and nothing is cached on the managed
                    // side; the same holds for REnd, HalfAngle and Height.
                    rs = SphereUtils.getconrs(m_pUmObj);
                }
                GC.KeepAlive(this);
                return rs;
            }
        }
        public double REnd
        {
            get
            {
                double re;
                unsafe
                {
                    re = SphereUtils.getconre(m_pUmObj);
                }
                GC.KeepAlive(this);
                return re;
            }
        }
        public double HalfAngle
        {
            get
            {
                double ha;
                unsafe
                {
                    // The half-angle is obtained from the native side on each access. The
                    // four-argument SetData takes it in place of an end radius and height.
                    ha = SphereUtils.getconha(m_pUmObj);
                }
                GC.KeepAlive(this);
                return ha;
            }
        }
        public double Height
        {
            get
            {
                double h;
                unsafe
                {
                    h = SphereUtils.getconh(m_pUmObj);
                }
                GC.KeepAlive(this);
                return h;
            }
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetData(Point3d basePt, Vector3d dirAxis, double rStart, double halfAng)
        {
            bool result;
            unsafe
            {
                // Half-angle form: sets the cone from base point, axis, start radius and
                // half-angle, and returns the native success flag.
                result = SphereUtils.conesetdat(m_pUmObj, basePt, dirAxis, rStart, halfAng);
            }
            GC.KeepAlive(this);
            return result;
        }

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool SetData(Point3d basePt, Vector3d dirAxis, double rStart, double rEnd, double H)
        {
            bool result;
            unsafe
            {
                // Two-radius form, the same call the value and serialization constructors make.
                // Here the success flag reaches the caller.
                result = SphereUtils.conesetdat(m_pUmObj, basePt, dirAxis, rStart, rEnd, H);
            }
            GC.KeepAlive(this);
            return result;
        }
        //Реализация стандартных интерфейсов

        public override object TransformBy(Matrix3d tfm)
        {
            unsafe
            {
                // Transforms the native cone in place and returns this same instance, not a copy,
                // so existing references see the change.
                SphereUtils.trcone(m_pUmObj, tfm);
            }
            GC.KeepAlive(this);
            return this;
        }

        //Наследуемые методы

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsKindOf(GeEntityId entType)
        {

            // Matches only geCone; any other id yields false.
            return entType == GeEntityId.geCone;
        }

        public override GeEntityId Type
        {
            get
            {
                return GeEntityId.geCone;
            }
        }

        public override object Clone()
        {
            // Goes through the copy constructor, so the clone owns a separate native cone.
            return new Cone(this);
        }
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                    System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new System.ArgumentNullException("info");

            // The five keys written here are exactly the ones the serialization constructor reads
            // back, so renaming one breaks deserialization.
            Point3d cBase = this.BasePoint;
            info.AddValue("BasePnt", cBase);
            Vector3d cVect = this.DirAxis;
            info.AddValue("DirAxis", cVect);
            info.AddValue("SRadius", this.RStart);
            info.AddValue("ERadius", this.REnd);
            info.AddValue("Height", this.Height);
        }
    }
}
