using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of GeEntity3d beside its native shell (McStream.cs): the virtual geometry API
    /// that the derived classes override, ownership of the native object and serialization.
    /// </summary>
    public partial class GeEntity3d
    {
        /// <summary>The kernel object behind m_pUmObj.</summary>
        internal unsafe GeObject GeObj
        {
            get { return GeHandles.Get<GeObject>(m_pUmObj); }
        }

        /// <summary>The native object under the name that 024's shapes (Hatch, DimArrow) use.</summary>
        internal unsafe void* pUmObj
        {
            get { return m_pUmObj; }
            set { m_pUmObj = value; }
        }

        /// <summary>024's shapes pass whether the wrapper owns (deletes) its native object.</summary>
        internal GeEntity3d(bool needDelete)
            : this(needDelete ? GeEntityDelFlag.kOwnIt : GeEntityDelFlag.kReference)
        {
        }

        /// <summary>Attaches a new kernel object that this wrapper owns.</summary>
        internal unsafe void Attach(GeObject obj)
        {
            m_pUmObj = GeHandles.New(obj);
            m_bAutoDelete = GeEntityDelFlag.kOwnIt;
        }

        /// <summary>
        /// Deserialization of a curve that the derived class wrote with GetObjectData: the
        /// geometry is rebuilt from the values stored under the keys of its entity type.
        /// </summary>
        internal GeEntity3d(SerializationInfo info, StreamingContext context, GeEntityId currId)
            : this(GeEntityDelFlag.kOwnIt)
        {
            switch (currId)
            {
                case GeEntityId.geCircArc3d:
                    Attach(new GeArc((Point3d)info.GetValue("CntPnt", typeof(Point3d)), (Vector3d)info.GetValue("NrmVct", typeof(Vector3d)),
                        (Vector3d)info.GetValue("RefVct", typeof(Vector3d)), info.GetDouble("Radius"), info.GetDouble("StAngl"), info.GetDouble("EndAngl")));
                    break;
                case GeEntityId.geLineSeg3d:
                    Attach(new GeLineSeg((Point3d)info.GetValue("StartPnt", typeof(Point3d)), (Point3d)info.GetValue("EndPnt", typeof(Point3d))));
                    break;
                case GeEntityId.geEllipArc3d:
                    Attach(new GeEllipArc((Point3d)info.GetValue("CntPnt", typeof(Point3d)), (Vector3d)info.GetValue("MajAx", typeof(Vector3d)),
                        (Vector3d)info.GetValue("MinAx", typeof(Vector3d)), info.GetDouble("MajRad"), info.GetDouble("MinRad"), info.GetDouble("Angl1"), info.GetDouble("Angl2")));
                    break;
                case GeEntityId.geMcPolyline:
                    Attach(GePlineText.Parse(info.GetString("Pline")));
                    break;
            }
        }

        /// <summary>Frees the native object when this wrapper owns it.</summary>
        internal unsafe void ReleaseNative()
        {
            if (m_pUmObj != null && m_bAutoDelete == GeEntityDelFlag.kOwnIt)
            {
                // a geometry reference is a native block, the others are kernel objects
                if (this is ObjGeomRef)
                    NativeMethods.delete(m_pUmObj, 0xa8uL);
                else
                    GeHandles.Free(m_pUmObj);
            }
            m_pUmObj = null;
        }

        internal void ReleaseUnmanaged()
        {
            ReleaseNative();
        }

        ~GeEntity3d()
        {
            Dispose(false);
        }

        /// <summary>The type of the geometric entity.</summary>
        public virtual GeEntityId Type
        {
            get { return GeEntityId.geEntity3d; }
        }

        /// <summary>True when the entity is of entType or derived from it.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsKindOf(GeEntityId entType)
        {
            for (GeEntityId id = Type; ; id = Parents[id])
            {
                if (id == entType)
                    return true;
                if (!Parents.ContainsKey(id))
                    return entType == GeEntityId.geEntity3d;
            }
        }

        /// <summary>The base type of each entity type that has one below GeEntity3d.</summary>
        private static readonly System.Collections.Generic.Dictionary<GeEntityId, GeEntityId> Parents = new System.Collections.Generic.Dictionary<GeEntityId, GeEntityId>
        {
            { GeEntityId.geLineSeg3d, GeEntityId.geLinearEnt3d },
            { GeEntityId.geLine3d, GeEntityId.geLinearEnt3d },
            { GeEntityId.geLinearEnt3d, GeEntityId.geCurve3d },
            { GeEntityId.geCircArc3d, GeEntityId.geCurve3d },
            { GeEntityId.geEllipArc3d, GeEntityId.geCurve3d },
            { GeEntityId.geNurbCurve3d, GeEntityId.geSplineEnt3d },
            { GeEntityId.geSplineEnt3d, GeEntityId.geCurve3d },
            { GeEntityId.geOffsetCurve3d, GeEntityId.geCurve3d },
            { GeEntityId.geMcPolyline, GeEntityId.geCurve3d },
            { GeEntityId.gePlane, GeEntityId.gePlanarEnt },
            { GeEntityId.gePlanarEnt, GeEntityId.geSurface },
            { GeEntityId.gePointOnCurve3d, GeEntityId.gePointEnt3d },
            { GeEntityId.gePosition3d, GeEntityId.gePointEnt3d },
        };

        /// <summary>Transforms the entity in place and returns it.</summary>
        public virtual object TransformBy(Matrix3d xfm)
        {
            GeObject obj = GeObj;
            if (obj != null)
                obj.Transform(xfm);
            return this;
        }

        /// <summary>A copy with its own native object.</summary>
        public virtual object Clone()
        {
            GeEntity3d copy = (GeEntity3d)MemberwiseClone();
            GeObject obj = GeObj;
            unsafe
            {
                copy.m_pUmObj = null;
            }
            if (obj != null)
                copy.Attach(obj.Copy());
            copy.m_pExtGeomCnt = null;
            return copy;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOn(Point3d pnt)
        {
            return IsOn(pnt, Tolerance.Global);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsOn(Point3d pnt, Tolerance gt)
        {
            GeCurve curve = GeObj as GeCurve;
            if (curve != null)
                return curve.IsOn(pnt, gt.EqualPoint);
            GePlane plane = GeObj as GePlane;
            return plane != null && Math.Abs(plane.SignedDistance(pnt)) <= gt.EqualPoint;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEqualTo(object extObj)
        {
            return IsEqualTo(extObj, Tolerance.Global);
        }

        /// <summary>Equal geometry of the same type within the tolerance.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEqualTo(object extObj, Tolerance tol)
        {
            GeEntity3d other = extObj as GeEntity3d;
            if ((object)other == null || other.GetType() != GetType())
                return false;
            return GeCompare.Equal(GeObj, other.GeObj, tol);
        }

        /// <summary>The same object, or both of one type with equal geometry.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(GeEntity3d obj, GeEntity3d obj2)
        {
            if (ReferenceEquals(obj, obj2))
                return true;
            if ((object)obj == null || (object)obj2 == null)
                return false;
            return obj.IsEqualTo(obj2, Tolerance.Global);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>The base writes a polyline, which adds nothing of its own.</summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            GePline pline = GeObj as GePline;
            if (pline != null)
                info.AddValue("Pline", GePlineText.Write(pline));
        }

        /// <summary>Writes the version; the derived classes add their data.</summary>
        public virtual hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            info.AddVersion();
            return hresult.s_Ok;
        }

        public virtual hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            return info.ReadVersion();
        }
    }
}
