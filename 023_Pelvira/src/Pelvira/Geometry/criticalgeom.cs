using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Pelvira.Geometry
{
	/// <summary>
	/// The Cylinder class defines a Cylinder geometry entity.
	/// </summary>
	[Serializable]
	public partial class Cylinder : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		#region TypeConverting
		/// <summary>
		/// Hands out the native pointer without copying; it is valid only while this wrapper has
		/// not been disposed.
		/// </summary>
		internal unsafe static implicit operator mcsCylinder*(Cylinder obj)
		{
			return (mcsCylinder*)(obj.m_pUmObj);
		}
		#endregion
		#region Constructor
		/// <summary>
		/// The wrapper takes the native pointer as is, and needDelete decides whether the base
		/// class frees it on disposal.
		/// </summary>
		internal unsafe Cylinder(mcsCylinder* inCyl, GeEntityDelFlag needDelete) : base(needDelete)
		{
			bool success = false;
			try
			{
				// A null pointer is rejected here so that every later native call can assume
				// m_pUmObj is set.
				if (inCyl == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inCyl;
				success = true;
			}
			finally
			{
				// If the constructor throws, the base part has already been built, so it is
				// disposed here before the exception leaves.
				if (!success)
					base.Dispose(true);
			}
		}
		#endregion
		#region Serialization
		/// <summary>
		/// Writes the native cylinder to the stream in binary form and returns the native result
		/// code unchanged.
		/// </summary>
		public unsafe virtual hresult write(McStream stream)
		{
			return cs.mcgeCylinderSaveToMS((mcsCylinder*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mcgeCylinderLoadFromMS((mcsCylinder*)m_pUmObj, stream.m_pS);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		// Properties
		/// <summary>
		/// Radius.
		/// </summary>
		public unsafe double Radius
		{
			get
			{
				return cs.mcgeCylinderGetRadius((mcsCylinder*)m_pUmObj);
			}
		}
		/// <summary>
		/// Height.
		/// </summary>
		public unsafe double Length
		{
			get
			{
				return cs.mcgeCylinderGetLength((mcsCylinder*)m_pUmObj);
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsKindOf(GeEntityId entType)
		{
				// A cylinder also answers true for the generic 3D entity id, so callers testing
				// for geEntity3d accept it.
				return entType == GeEntityId.geMcsCylinder || entType == GeEntityId.geEntity3d;
		}
		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geMcsCylinder;
			}
		}

		/// <summary>
		/// Cloning goes through a constructor that takes another Cylinder, so the copy semantics
		/// are decided there.
		/// </summary>
		public override unsafe object Clone()
		{
			return new Cylinder(this);
		}
	}

	/// <summary>
	/// The Cone class defines a Cone geometry entity.
	/// </summary>
	[Serializable]
	public partial class Cone : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		#region Constructor
		/// <summary>
		/// Follows the same rule as Cylinder: a null pointer throws, and a partly built object is
		/// disposed before the throw leaves.
		/// </summary>
		internal unsafe Cone(mcsCone* inSph, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool success = false;
			try
			{
				if (inSph == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inSph;
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}
		#endregion
		#region Serialization
		public unsafe virtual hresult write(McStream stream)
		{
			return cs.mcgeConeSaveToMS((mcsCone*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mcgeConeLoadFromMS((mcsCone*)m_pUmObj, stream.m_pS);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		// Properties
		/// <summary>
		/// Radius start.
		/// </summary>
		public unsafe double RStart
		{
			get
			{
				return cs.mcgeConeGetRStart((mcsCone*)m_pUmObj);
			}
		}
		/// <summary>
		/// Radius end.
		/// </summary>
		public unsafe double REnd
		{
			get
			{
				return cs.mcgeConeGetREnd((mcsCone*)m_pUmObj);
			}
		}
		/// <summary>
		/// HalfAngle.
		/// </summary>
		public unsafe double HalfAngle
		{
			get
			{
				return cs.mcgeConeGetHalfAngle((mcsCone*)m_pUmObj);
			}
		}
		/// <summary>
		/// Height.
		/// </summary>
		public unsafe double Height
		{
			get
			{
				return cs.mcgeConeGetHeight((mcsCone*)m_pUmObj);
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsKindOf(GeEntityId entType)
		{
				// Like Cylinder, a cone also counts as the generic 3D entity.
				return entType == GeEntityId.geMcsCone || entType == GeEntityId.geEntity3d;
		}
		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geMcsCone;
			}
		}

		public override unsafe object Clone()
		{
			return new Cone(this);
		}
	}

	/// <summary>
	/// The NurbSurface class defines a NurbSurface geometry entity.
	/// </summary>
	[Serializable]
	public partial class NurbSurface : SurfaceEnt3d
	{
		#region Constructor
		/// <summary>
		/// NurbSurface keeps the same null check and the same cleanup on failure as the other
		/// wrappers.
		/// </summary>
		internal unsafe NurbSurface(McGeNurbSurface* pExt, GeEntityDelFlag atDel) : base(atDel)
		{
			bool success = false;
			try
			{
				if (pExt == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)pExt;
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		}
		#endregion
		#region Serialization
		internal unsafe static implicit operator McGeNurbSurface*(NurbSurface obj)
		{
			return (McGeNurbSurface*)(obj.m_pUmObj);
		}

		public unsafe virtual hresult write(McStream stream)
		{
			// The native save and load calls for NURBS surfaces take the stream first and the
			// surface second, the reverse of the other types.
			return cs.saveNurbSurf2MS(stream.m_pS, (McGeNurbSurface*)m_pUmObj);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.loadNurbSurfFromMS(stream.m_pS, (McGeNurbSurface*)m_pUmObj);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
	}
}
