/*
 * Wraps a native geometry object in a managed class. Each instance holds a pointer to native
 * memory that a constructor allocates and builds through Kernel, or that an internal constructor
 * adopts as it is. Most members forward to a Kernel function with that pointer and then call
 * GC.KeepAlive(this), so the wrapper stays reachable until the native call returns. The getters of
 * the typed shape properties return views that wrap the same native pointer. Their setters pass a
 * shape's pointer to Kernel along with the matching sub-object. Releasing deletes the native
 * object only when m_bAutoDelete is true, and it always sets the pointer to null afterwards.
 */
using System;
using System.Text;

namespace Pelvira.Geometry
{
    #region EntityGeometry
    [Serializable]
    public unsafe partial class EntityGeometry : System.IDisposable, System.Runtime.Serialization.ISerializable,
        ICloneable, IMcSerializable, IMcStreamSerializable
    {
        #region Static section
        /// <summary>
        /// A class-wide version pair, set to 1 and 1 by the static constructor at the end of the
        /// class.
        /// </summary>
        private unsafe static int _MajorVersion;
        private unsafe static int _MinorVersion;
        #endregion
        #region Properties
        /// <summary>
        /// The native object that every Kernel call here works on. It is null after ReleaseNative
        /// runs, or when Kernel.Allocate returned null in a constructor.
        /// </summary>
        internal unsafe McsEntityGeometry* m_pUmObj;
        /// <summary>
        /// Decides ownership: when true, ReleaseNative deletes the native object; when false,
        /// ReleaseNative only sets m_pUmObj to null and leaves the native object alive.
        /// </summary>
        internal bool m_bAutoDelete;
        #endregion
        /// <summary>
        /// Returns the raw pointer without copying, so other wrappers can hand this geometry to
        /// Kernel. The pointer is usable only until this object's native object is released.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal unsafe McsEntityGeometry* op_Implicit()
        {
            return this.m_pUmObj;
        }

        /// <summary>
        /// Builds an empty native geometry, then passes it and the source's pointer to
        /// Kernel.AssignEntityGeometry. A null source leaves the new geometry empty.
        /// </summary>
        public unsafe EntityGeometry(EntityGeometry obj)
        {
            m_bAutoDelete = true;
            // Allocates a 64-byte block and constructs the native object in it. If the construct
            // call throws, constructed stays false and the finally block frees the block. If
            // Allocate returns null, created is null, nothing is freed and m_pUmObj ends up null.
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            if (obj != null)
            {
                Kernel.AssignEntityGeometry(this.m_pUmObj, obj.m_pUmObj);
            }
            ;
            // Keeps this object reachable up to this point, so a finalizer cannot release m_pUmObj
            // while a Kernel call above is still using it.
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// A null argument is replaced by a default-constructed ObjGeomRef, so the native geometry
        /// is built from that object's pointer instead.
        /// </summary>
        public unsafe EntityGeometry(ObjGeomRef obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                // The replacement happens before Allocate, so no native memory is taken if this
                // default construction throws.
                obj = new ObjGeomRef();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The Torus, Cylinder, Sphere, Mesh, RepeatedShape, Hatch, TextGeom and Plane3d
        /// constructors repeat the ObjGeomRef pattern. A null argument becomes a new default
        /// instance of its own type, then the native geometry is constructed from its op_Implicit
        /// pointer.
        /// </summary>
        public unsafe EntityGeometry(Torus obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new Torus();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(Cylinder obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new Cylinder();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(Sphere obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new Sphere();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(Mesh obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new Mesh();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(RepeatedShape obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new RepeatedShape();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(Hatch obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new Hatch();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(TextGeom obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new TextGeom();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        public unsafe EntityGeometry(Plane3d obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new Plane3d();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, obj.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Unlike the shape constructors, the curve goes through Polyline3d.convertToNativeCurve,
        /// and a null curve becomes a new LineSeg3d.
        /// </summary>
        public unsafe EntityGeometry(Curve3d obj)
        {
            m_bAutoDelete = true;
            if (object.ReferenceEquals(obj, null))
            {
                obj = new LineSeg3d();
            }
            ;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, Polyline3d.convertToNativeCurve(obj)) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// No null replacement is made here; pn.op_Implicit() supplies the native point directly.
        /// </summary>
        public unsafe EntityGeometry(Point3d pn)
        {
            m_bAutoDelete = true;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory, pn.op_Implicit()) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// An empty native geometry that this instance owns and deletes when released.
        /// </summary>
        public unsafe EntityGeometry()
        {
            m_bAutoDelete = true;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Adopts an existing native pointer without allocating anything. With atDel false,
        /// releasing this wrapper sets m_pUmObj to null but leaves the native object alive. A null
        /// pointer throws NullReferenceException before m_pUmObj is set.
        /// </summary>
        internal unsafe EntityGeometry(McsEntityGeometry* extPnt, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool atDel)
        {
            m_bAutoDelete = atDel;
            if (extPnt == null)
            {
                throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
            }
            ;
            this.m_pUmObj = extPnt;
        }

        /// <summary>
        /// Unlike the adopting constructor, this one allocates and constructs its own native object
        /// and then assigns extPnt into it, so the wrapper always owns its allocation. A null
        /// extPnt yields an empty geometry. Clone relies on this constructor.
        /// </summary>
        internal unsafe EntityGeometry(McsEntityGeometry* extPnt)
        {
            m_bAutoDelete = true;
            McsEntityGeometry* memory = (McsEntityGeometry*)Kernel.Allocate(64ul);
            bool constructed = false;
            McsEntityGeometry* created;
            try
            {
                created = memory != null ? Kernel.ConstructEntityGeometry(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Kernel.Free(memory);
                }
            }
            this.m_pUmObj = created;
            if (extPnt != null) { Kernel.AssignEntityGeometry(this.m_pUmObj, extPnt); };
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes the native object and the stream's native handle to Kernel and returns Kernel's
        /// hresult unchanged. read below does the same through Kernel.ReadEntityGeometry.
        /// </summary>
        public virtual unsafe hresult write(McStream stream)
        {
            hresult MarshalReturn = Kernel.WriteEntityGeometry(this.m_pUmObj, stream.m_pS);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        public virtual unsafe hresult read(McStream stream)
        {
            hresult MarshalReturn = Kernel.ReadEntityGeometry(this.m_pUmObj, stream.m_pS);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        /// <summary>
        /// Always true, which tells IMcStreamSerializable callers that write and read can be used
        /// for this type.
        /// </summary>
        public virtual unsafe bool SupportMcStreamSerialization()
        {
            return true;
        }

        #region Dispose
        /// <summary>
        /// Reached from Dispose(true); it performs the same native release as the Dispose(false)
        /// path.
        /// </summary>
        private unsafe void DisposeManaged()
        {
            ReleaseNative();
        }

        /// <summary>
        /// Deletes only a non-null, owned object. Example: calling Dispose twice deletes once,
        /// because the first call sets m_pUmObj to null and the second then sees p == null.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            McsEntityGeometry* p = this.m_pUmObj;
            if (p != null && m_bAutoDelete)
            {
                Kernel.DeleteEntityGeometry(p, 1u);
            }
            ;
            this.m_pUmObj = null;
            System.GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// Uses the allocating internal constructor, so the clone has its own native allocation,
        /// owned and deleted by the clone.
        /// </summary>
        public virtual unsafe object Clone()
        {
            var source = this.m_pUmObj;
            return new EntityGeometry(source);
        }

        public unsafe TextGeom Text
        {
            get
            {
                // A view of the TextGeom held (null when another kind is held), valid while this
                // geometry lives.
                TextGeom held = Kernel.Held<TextGeom>(this.m_pUmObj);
                if (held == null)
                {
                    return null;
                }
                // The view wraps the same native pointer with GeEntityDelFlag.kReference.
                // SetSourceGeomOwner links the view to this geometry.
                TextGeom view = new TextGeom(held.op_Implicit(), GeEntityDelFlag.kReference);
                view.SetSourceGeomOwner(this);
                System.GC.KeepAlive(this);
                return view;
            }
            set
            {
                // A null value is ignored. Otherwise the value's pointer goes to Kernel.AssignText
                // together with the text sub-object that Kernel.GetText returns.
                if (value != null)
                {
                    Kernel.AssignText(Kernel.GetText(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        public unsafe Hatch HatchGeom
        {
            get
            {
                // A view of the Hatch held (null when another kind is held), valid while this
                // geometry lives.
                Hatch held = Kernel.Held<Hatch>(this.m_pUmObj);
                if (held == null)
                {
                    return null;
                }
                // Hatch's constructor is given false as its second argument here, where the other
                // views pass GeEntityDelFlag.kReference.
                Hatch view = new Hatch(held.op_Implicit(), false);
                view.SetSourceGeomOwner(this);
                System.GC.KeepAlive(this);
                return view;
            }
            set
            {
                if (value != null)
                {
                    // As with Text, a null value is skipped. Otherwise the target is the hatch
                    // sub-object returned by Kernel.GetHatch.
                    Kernel.AssignHatch(Kernel.GetHatch(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        public unsafe Mesh MeshSurf
        {
            get
            {
                // A view of the Mesh held (null when another kind is held), valid while this
                // geometry lives.
                Mesh held = Kernel.Held<Mesh>(this.m_pUmObj);
                if (held == null)
                {
                    return null;
                }
                Mesh view = new Mesh(held.op_Implicit(), GeEntityDelFlag.kReference);
                view.SetSourceGeomOwner(this);
                System.GC.KeepAlive(this);
                return view;
            }
            set
            {
                if (value != null)
                {
                    Kernel.AssignMesh(Kernel.GetMeshSurf(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        /// <summary>
        /// Write-only: there is no getter, so the sphere held cannot be read back through this
        /// property.
        /// </summary>
        public unsafe Sphere SphereSurf
        {
            set
            {
                if (value != null)
                {
                    Kernel.AssignSphere(Kernel.GetSphereSurf(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        public unsafe Cylinder CylinderSurf
        {
            get
            {
                // A view of the Cylinder held (null when another kind is held), valid while this
                // geometry lives.
                Cylinder held = Kernel.Held<Cylinder>(this.m_pUmObj);
                if (held == null)
                {
                    return null;
                }
                // Unlike the Text, HatchGeom and MeshSurf views, this view is not linked to this
                // geometry through SetSourceGeomOwner.
                Cylinder view = new Cylinder(held.op_Implicit(), GeEntityDelFlag.kReference);
                System.GC.KeepAlive(this);
                return view;
            }
            set
            {
                if (value != null)
                {
                    Kernel.AssignCylinder(Kernel.GetCylinderSurf(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        /// <summary>
        /// Write-only like SphereSurf; a null value is ignored.
        /// </summary>
        public unsafe Torus TorusSurf
        {
            set
            {
                if (value != null)
                {
                    Kernel.AssignTorus(Kernel.GetTorusSurf(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        public unsafe ObjGeomRef RefObj
        {
            get
            {
                // A view of the reference held (null when another kind is held), valid while this
                // geometry lives.
                ObjGeomRef held = Kernel.Held<ObjGeomRef>(this.m_pUmObj);
                if (held == null)
                {
                    return null;
                }
                // As with CylinderSurf, no SetSourceGeomOwner call is made on this view.
                ObjGeomRef view = new ObjGeomRef(held.op_Implicit(), GeEntityDelFlag.kReference);
                System.GC.KeepAlive(this);
                return view;
            }
            set
            {
                if (value != null)
                {
                    Kernel.AssignRefObj(Kernel.GetRefObj(this.m_pUmObj), value.op_Implicit());
                    System.GC.KeepAlive(this);
                }
                ;
            }
        }

        #region Methods
        /// <summary>
        /// Returns this, so calls can be chained, for example geom.SetNull().Set(point).
        /// </summary>
        public unsafe EntityGeometry SetNull()
        {
            Kernel.SetNull(this.m_pUmObj);
            System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// A null curve becomes a new LineSeg3d before conversion, as in the Curve3d constructor.
        /// The method returns this for chaining.
        /// </summary>
        public unsafe EntityGeometry Set(Curve3d obj)
        {
            if (object.ReferenceEquals(obj, null))
            {
                obj = new LineSeg3d();
            }
            ;
            Kernel.Set(this.m_pUmObj, Polyline3d.convertToNativeCurve(obj));
            System.GC.KeepAlive(this);
            return this;
        }

        public unsafe EntityGeometry Set(Point3d obj)
        {
            Kernel.Set(this.m_pUmObj, obj.op_Implicit());
            System.GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// A null otherGeom returns false without calling Kernel. Otherwise this overload matches
        /// the three-argument one with fCmpGeomOnly set to false.
        /// </summary>
        public unsafe bool IsEqualTo(EntityGeometry otherGeom, Tolerance tol)
        {
            if (object.ReferenceEquals(otherGeom, null))
            {
                return false;
            }
            ;
            var otherPtr = otherGeom.op_Implicit();
            var tolPtr = tol.op_Implicit();
            bool MarshalReturn = Kernel.IsEqualTo(this.m_pUmObj, otherPtr, tolPtr, false);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        /// <summary>
        /// fCmpGeomOnly is passed unchanged to Kernel.IsEqualTo; a null otherGeom still gives
        /// false.
        /// </summary>
        public unsafe bool IsEqualTo(EntityGeometry otherGeom, Tolerance tol, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fCmpGeomOnly)
        {
            if (object.ReferenceEquals(otherGeom, null))
            {
                return false;
            }
            ;
            var otherPtr = otherGeom.op_Implicit();
            var tolPtr = tol.op_Implicit();
            bool MarshalReturn = Kernel.IsEqualTo(this.m_pUmObj, otherPtr, tolPtr, fCmpGeomOnly);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        /// <summary>
        /// Does nothing for a null otherGeom. props is cast to McMatchPropEnum, so the two enums
        /// must share numeric values.
        /// </summary>
        public unsafe void SetPropertiesFrom(EntityGeometry otherGeom, MatchPropEnum props)
        {
            if (object.ReferenceEquals(otherGeom, null) == false)
            {
                Kernel.SetPropertiesFrom(this.m_pUmObj, otherGeom.op_Implicit(), (McMatchPropEnum)props);
                System.GC.KeepAlive(this);
            }
            ;
        }

        /// <summary>
        /// The matrix goes to Kernel as its native pointer; the bool result comes straight from
        /// Kernel.TransformBy.
        /// </summary>
        public unsafe bool TransformBy(Matrix3d tfm)
        {
            var matrix = tfm.op_Implicit();
            bool MarshalReturn = Kernel.TransformBy(this.m_pUmObj, matrix);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        /// <summary>
        /// Wraps Kernel's curve with GeEntityDelFlag.kReference and links it to this geometry. When
        /// convertFromNativeCurve returns null, null is returned and no owner is set.
        /// </summary>
        public unsafe Curve3d AsCurve()
        {
            Curve3d MarshalReturn = Polyline3d.convertFromNativeCurve(Kernel.AsCurve(this.m_pUmObj), GeEntityDelFlag.kReference);
            if (MarshalReturn != null)
            {
                MarshalReturn.SetSourceGeomOwner(this);
            }
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }
        #endregion
        public unsafe EntityGeomType GeometryType
        {
            get
            {
                // Casts between EntityGeometryTypeEnum and EntityGeomType in both directions, so
                // the two enums must keep matching numeric values.
                EntityGeometryTypeEnum type = Kernel.GetGeometryType(this.m_pUmObj);
                System.GC.KeepAlive(this);
                return (EntityGeomType)type;
            }
            set
            {
                Kernel.SetGeometryType(this.m_pUmObj, (EntityGeometryTypeEnum)value);
                System.GC.KeepAlive(this);
            }
        }

        public unsafe bool IsNull()
        {
            bool MarshalReturn = Kernel.IsNull(this.m_pUmObj);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        public unsafe int LineType
        {
            get
            {
                // Unlike the extended properties below, line type has its own Kernel getter and
                // setter instead of a keyed lookup.
                int result = Kernel.GetLineType(this.m_pUmObj);
                System.GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetLineType(this.m_pUmObj, value);
                System.GC.KeepAlive(this);
            }
        }

        #region Enums
        /// <summary>
        /// NotOverlapped is 0 and every other status is negative, so a test for value &lt; 0
        /// separates any overlap from none.
        /// </summary>
        public enum GeomOverlappingStatus : int
        {
            Equal = -5,
            Overlapped = -4,
            OverlappedReversed = -3,
            BaseOverlapped = -2,
            BaseOverlappedReversed = -1,
            NotOverlapped = 0,
        }
        #endregion
        /// <summary>
        /// Marshalled as a one-byte boolean (UnmanagedType.U1) in both directions.
        /// </summary>
        public unsafe bool Visible
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                bool MarshalReturn = Kernel.GetVisible(this.m_pUmObj);
                ;
                System.GC.KeepAlive(this);
                return MarshalReturn;
            }

            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                Kernel.SetVisible(this.m_pUmObj, value);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// GSMarker, CutMode, LineTypeScale, LineTypeName and Layer are extended properties. Each
        /// is read and written by its EMcGeomExtendedProperties key through Kernel's typed getters
        /// and setters.
        /// </summary>
        public unsafe int GSMarker
        {
            get
            {
                int result = Kernel.GetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kGSMarker);
                System.GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kGSMarker, value);
                System.GC.KeepAlive(this);
            }
        }

        public unsafe int CutMode
        {
            get
            {
                int result = Kernel.GetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kCutMode);
                System.GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetInteger(this.m_pUmObj, EMcGeomExtendedProperties.kCutMode, value);
                System.GC.KeepAlive(this);
            }
        }

        public unsafe double LineTypeScale
        {
            get
            {
                double result = Kernel.GetDouble(this.m_pUmObj, EMcGeomExtendedProperties.kLineTypeScale);
                System.GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetDouble(this.m_pUmObj, EMcGeomExtendedProperties.kLineTypeScale, value);
                System.GC.KeepAlive(this);
            }
        }

        public unsafe string LineTypeName
        {
            get
            {
                // The getter converts Kernel's native string with BimCvt.convert. The setter
                // passes the managed string straight to Kernel.SetString.
                string MarshalReturn = BimCvt.convert(Kernel.GetString(this.m_pUmObj, EMcGeomExtendedProperties.kLineTypeName));
                ;
                System.GC.KeepAlive(this);
                return MarshalReturn;
            }

            set
            {
                Kernel.SetString(this.m_pUmObj, EMcGeomExtendedProperties.kLineTypeName, value);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Read-only: it only looks up kLayerName and has no setter.
        /// </summary>
        public unsafe string Layer
        {
            get
            {
                string MarshalReturn = BimCvt.convert(Kernel.GetString(this.m_pUmObj, EMcGeomExtendedProperties.kLayerName));
                ;
                System.GC.KeepAlive(this);
                return MarshalReturn;
            }
        }

        /// <summary>
        /// The face or edge of a solid that this is the geometry of; McObjectId.Null for none.
        /// </summary>
        public unsafe McObjectId SubentId
        {
            get
            {
                // Read and written as a McObjectId value through Kernel's dedicated sub-entity
                // accessors.
                McObjectId result = Kernel.GetSubentId(this.m_pUmObj);
                System.GC.KeepAlive(this);
                return result;
            }

            set
            {
                Kernel.SetSubentId(this.m_pUmObj, value);
                System.GC.KeepAlive(this);
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static unsafe bool operator ==(EntityGeometry obj, EntityGeometry obj2)
        {
            // The reference check covers both "same instance" and "both null". With exactly one
            // side null the result is false; otherwise Kernel.IsEqual decides. Example: a == null
            // is false for a non-null a, and null == null is true.
            if (object.ReferenceEquals(obj, obj2))
            {
                return true;
            }
            ;
            if (object.ReferenceEquals(obj, null) == false && object.ReferenceEquals(obj2, null) == false)
            {
                var otherPtr = obj2.m_pUmObj;
                return Kernel.IsEqual(obj.m_pUmObj, otherPtr);
            }
            ;
            return false;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool operator !=(EntityGeometry obj, EntityGeometry obj2)
        {
            // Defined as the negation of ==, so the two operators cannot disagree.
            return !(obj == obj2);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public sealed override unsafe bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null))
            {
                return false;
            }
            ;
            // Derived types pass this check, so a derived instance can equal a base instance
            // whenever Kernel.IsEqual reports the native objects equal. The method is sealed, so
            // derived types cannot change this rule.
            if (typeof(EntityGeometry).IsAssignableFrom(obj.GetType()) == false)
            {
                return false;
            }
            ;
            EntityGeometry other = obj as EntityGeometry;
            if (object.ReferenceEquals(other, null))
            {
                return false;
            }
            ;
            var otherPtr = other.m_pUmObj;
            bool MarshalReturn = Kernel.IsEqual(this.m_pUmObj, otherPtr);
            ;
            System.GC.KeepAlive(this);
            return MarshalReturn;
        }

        /// <summary>
        /// Passes false as the second argument of the two-argument overload.
        /// </summary>
        public double DistanceTo(Point3d pnt)
        {
            return DistanceTo(pnt, false);
        }

        /// <summary>
        /// Both paths release the native object. disposing is true when called from Dispose() and false
        /// from a finalizer.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in ReleaseNative, so ownership through m_bAutoDelete governs
            // deletion in either case.
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the runtime from finalizing this object after the native release has already
            // run. Even so, a second release would find m_pUmObj null and do nothing.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once before the type is first used and sets both version numbers to 1.
        /// </summary>
        static EntityGeometry()
        {
            _MinorVersion = 1;
            _MajorVersion = 1;
        }
    }
    #endregion
}
