using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;


namespace Pelvira.Geometry
{
	/// <summary>
	/// The EntityGeom class defines a geometry containing container.
	/// </summary>
	[Serializable()]
	public partial class EntityGeometry : System.IDisposable, ISerializable, ICloneable, IMcSerializable, IMcStreamSerializable
	{
		/// <summary>
		/// This is the native geometry container; m_bAutoDelete decides whether releaseNative frees
		/// it.
		/// </summary>
		internal unsafe McsEntityGeometry* m_pUmObj;
		internal bool m_bAutoDelete = false;

		/// <summary>
		/// A variant  of Converting to the native c++ entity object.
		/// </summary>
		/// <param name="obj">The entity object.</param>
		/// <returns>The converted native object.</returns>
		internal unsafe static implicit operator McsEntityGeometry*(EntityGeometry obj)
		{
			return obj.m_pUmObj;
		}

		/// <summary>
		/// The base class <c>EntityGeometry</c> constructor.
		/// </summary>
		/// <param name="extPnt">The pointer to the native c++ object.</param>
		/// <param name="atDel">
		/// A flag that indicates the method of deleting the data in the destructor of the base class.
		/// </param>
		internal unsafe EntityGeometry(McsEntityGeometry* extPnt, [MarshalAs(UnmanagedType.U1)] bool atDel)
		{
			// The flag is stored before the null check, so it is already set if the constructor
			// throws.
			m_bAutoDelete = atDel;
			// A null pointer is rejected so that the native calls below can assume a live
			// container.
			if (extPnt == null)
			{
				throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
			}
			m_pUmObj = extPnt;
		}

		#region Serialization
		public unsafe virtual hresult write(McStream stream)
		{
			return cs.mcsEntityGeomSaveToMS(m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mcsEntityGeomLoadFromMS(m_pUmObj, stream.m_pS);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		#endregion

		/// <summary>
		/// Deleting of used data.
		/// </summary>
		private void freeData()
		{
			// Disposal always goes through releaseNative, so the pointer is cleared exactly once
			// here.
			this.releaseNative();
		}

		/// <summary>
		/// Deleting of used data. 
		/// </summary>
		private unsafe void releaseNative()
		{
			McsEntityGeometry* umObj = this.m_pUmObj;
			// The native object is freed only when this wrapper owns it; a referenced pointer is
			// only forgotten.
			if (umObj != null && m_bAutoDelete)
				cs.deleteMcObject(umObj, 1);
			// The field is cleared even when nothing was freed, so later native calls get null
			// rather than a pointer that may be stale.
			m_pUmObj = null;
		}
		/// <summary>
		/// Creates a copy of the existing object. 
		/// </summary>
		/// <returns>The copied instance of the <see cref="EntityGeometry"/> object.</returns>
		public virtual unsafe object Clone()
		{
			// The copy is built from the same native pointer through a constructor with a
			// different signature, so how the two share or copy data depends on that constructor.
			return new EntityGeometry(m_pUmObj);
		}
		// Properties
		/// <summary>
		/// Text geometry.
		/// </summary>
		/// <value>The text geometry.</value>
		public unsafe TextGeom Text
		{
			set
			{
				// A null value leaves the current text unchanged, because the setter returns
				// without touching native data. The other geometry setters below follow the same
				// rule.
				if (!object.ReferenceEquals(value, null))
				{
					mcsText* newTxt = (mcsText*)value.m_pUmObj;
					// The new text goes into the text slot the container already holds, taken from
					// the getter, not in place of the container itself.
					cs.entityGeomSetText(cs.mcsEntityGeomGetText(this.m_pUmObj), newTxt);
				}
			}
		}

		/// <summary>
		/// Hatch geometry.
		/// </summary>
		/// <value>The hatch geometry.</value>
		public unsafe Hatch HatchGeom
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsHatch* newH = (mcsHatch*)value.m_pUmObj;
					cs.entityGeomSetHatch(cs.mcsEntityGeomGetHatch(this.m_pUmObj), newH);
				}
			}
		}

		/// <summary>
		/// Repeated shape geometry.
		/// </summary>
		/// <value>The repeated shape geometry.</value>
		public unsafe RepeatedShape RptShape
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsRepeatedShape* newR = (mcsRepeatedShape*)value.m_pUmObj;
					cs.entityGeomSetRepeatedShape(cs.mcsEntityGeomGetRepeatedShape(this.m_pUmObj), newR);
				}
			}
		}

		/// <summary>
		/// Mesh geometry.
		/// </summary>
		/// <value>The mesh geometry.</value>
		public unsafe Mesh MeshSurf
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsMesh* newM = (mcsMesh*)value.m_pUmObj;
					cs.entityGeomSetMesh(cs.mcsEntityGeomGetMesh(this.m_pUmObj), newM);
				}
			}
		}

		/// <summary>
		/// Sphere geometry.
		/// </summary>
		/// <value>The sphere geometry.</value>
		public unsafe Sphere SphereSurf
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsSphere* newSph = (mcsSphere*)value.m_pUmObj;
					cs.entityGeomSetSphere(cs.mcsEntityGeomGetSphere(this.m_pUmObj), newSph);
				}
			}
		}

		/// <summary>
		/// Cylinder geometry.
		/// </summary>
		/// <value>The cylinder geometry.</value>
		public unsafe Cylinder CylinderSurf
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsCylinder* newCyl = (mcsCylinder*)value.m_pUmObj;
					cs.entityGeomSetCylinder(cs.mcsEntityGeomGetCylinder(this.m_pUmObj), newCyl);
				}
			}
		}

		/// <summary>
		/// Torus geometry.
		/// </summary>
		/// <value>The torus geometry.</value>
		public unsafe Torus TorusSurf
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsTorus* newTor = (mcsTorus*)value.m_pUmObj;
					cs.entityGeomSetTorus(cs.mcsEntityGeomGetTorus(this.m_pUmObj), newTor);
				}
			}
		}

		/// <summary>
		/// 3DImage geometry.
		/// </summary>
		/// <value>The 3DImage geometry.</value>
		public unsafe Image3d Image3D
		{
			set
			{
				// Unlike the other setters, value is used without a null check, so a null Image3d
				// throws here; a null native image is skipped.
				Mc3dImage* new3d = value.m_pNative3dImg;
				if (new3d != null)
				{
					cs.mcsEntityGeomSet3dImage(m_pUmObj, new3d);
				}
			}
		}

		/// <summary>
		/// Reference object.
		/// </summary>
		/// <value>The reference object.</value>
		public unsafe ObjGeomRef RefObj
		{
			set
			{
				if (!object.ReferenceEquals(value, null))
				{
					mcsObjGeomRef* newBlk = (mcsObjGeomRef*)value.m_pUmObj;
					cs.entityGeomSetObjGeomRef(cs.mcsEntityGeomGetObjGeomRef(this.m_pUmObj), newBlk);
				}
			}
		}

		// Methods
		/// <summary>
		/// Sets an empty geometry.
		/// </summary>
		/// <returns>The object after call this method.</returns>
		public unsafe EntityGeometry SetNull()
		{
			cs.mcsEntityGeomSetNull(this.m_pUmObj);
			return this;
		}

		/// <summary>
		/// Sets the curve geometry.
		/// </summary>
		/// <param name="obj">The new value.</param>
		/// <returns>The object after call this method.</returns>
		public unsafe EntityGeometry Set(Curve3d obj)
		{
			// A null curve is replaced by a default LineSeg3d, so the container always receives
			// some curve.
			if (object.ReferenceEquals(obj, null))
				obj = new LineSeg3d();
			cs.mcsEntityGeomSetCurve(this.m_pUmObj, (McGeCurve3d*)(obj.m_pUmObj));
			return this;
		}

		/// <summary>
		/// Sets only some properties (not geometry) from the otherGeom object to this one. Other properties 
		/// (except of listed ones below) remains unchanged.
		/// Almost always geometry isn't set.
		/// </summary>
		/// <param name="otherGeom">Geometry to take properties from</param>
		/// <param name="props">Which properties to set</param>
		public unsafe void SetPropertiesFrom(EntityGeometry otherGeom, MatchPropEnum props)
		{
			// A null source leaves this geometry untouched.
			if (!object.ReferenceEquals(otherGeom, null))
			{
				cs.mcsEntityGeomSetProperties(this.m_pUmObj, otherGeom.m_pUmObj, (McMatchPropEnum)props);
			}
		}
		/// <summary>
		/// Returns the curve geometry or null if the geometry type is not surface, curve or annotation.
		/// </summary>
		/// <returns>The curve geometry.</returns>
		public unsafe Curve3d AsCurve()
		{
			// The curve is wrapped as a reference, so disposing it does not free the container's
			// data.
			Curve3d result = Curve3d.convertFromNativeCurve(cs.mcsEntityGeomGetCurve(m_pUmObj), GeEntityDelFlag.kReference);
			if (!object.ReferenceEquals(result, null))
				result.SetSourceGeomOwner(this);
			return result;
		}
		/// <summary>
		/// The overlapping status of two geometries.
		/// </summary>
		public enum GeomOverlappingStatus
		{
			/// <summary>
			/// The overlap states are all negative, and only NotOverlapped is zero.
			/// </summary>
			Equal = -5,
			Overlapped = -4,
			OverlappedReversed = -3,
			BaseOverlapped = -2,
			BaseOverlappedReversed = -1,
			NotOverlapped = 0,
		}

		#region Properties
		/// <summary>Gets or sets the type of the geometry.</summary>
		public unsafe EntityGeomType GeometryType
		{
			get
			{
				return (EntityGeomType)cs.mcsEntityGeomGetGeometryType(m_pUmObj);
			}
			set
			{
				cs.mcsEntityGeomSetGeometryType(m_pUmObj, (EntityGeometryTypeEnum)value);
			}
		}
		/// <summary>
		/// Sets the type of the line entity by the value from the specified list.
		/// </summary>
		public unsafe int LineType
		{
			set
			{
				cs.mcsEntityGeomSetLineType(m_pUmObj, value);
			}
		}
		#endregion

		#region Version control
		/// <summary>
		/// Minor version
		/// </summary>
		private static int _MinorVersion = 1;
		/// <summary>
		/// Major version.
		/// </summary>
		private static int _MajorVersion = 1;
		#endregion
		#region Comparations (regular)
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(EntityGeometry obj, EntityGeometry obj2)
		{
			// The same reference, including two nulls, counts as equal without any native call.
			if (Object.ReferenceEquals(obj, obj2))
				return true;
			if (!object.ReferenceEquals(obj, null) &&
				!object.ReferenceEquals(obj2, null))
			{
				unsafe
				{
					// Two distinct non-null wrappers are compared by their native geometry, not by
					// reference.
					return cs.mcsEntityGeomIsEqual(obj.m_pUmObj, obj2.m_pUmObj);
				}
			}
			return false;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(EntityGeometry obj, EntityGeometry obj2)
		{
			return !(obj == obj2);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public sealed override unsafe bool Equals(object obj)
		{
			if (obj == null)
				return false;
			Type t = obj.GetType();
			// An object of any type that is not EntityGeometry or derived from it is never equal.
			if (!typeof(EntityGeometry).IsAssignableFrom(t))
				return false;
			EntityGeometry eg = obj as EntityGeometry;
			if (object.ReferenceEquals(eg, null))
				return false;
			return cs.mcsEntityGeomIsEqual(m_pUmObj, eg.m_pUmObj);
		}
		#endregion
		#region Distance calculation
		public double DistanceTo(Point3d pnt)
		{
			// This overload passes false as the second argument of the two-argument DistanceTo.
			return this.DistanceTo(pnt, false);
		}

		#endregion
		/// <summary>
		/// Disposal may run native code that corrupts process state, and this attribute lets such
		/// exceptions reach managed handlers.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			freeData();
		}
		public void Dispose()
		{
			this.Dispose(true);
			// The finalizer is suppressed because the native data has already been released.
			GC.SuppressFinalize(this);
		}
	}
}
