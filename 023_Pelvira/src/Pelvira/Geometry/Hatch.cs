using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Pelvira.Geometry
{
	/// <summary>
	/// The Hatch class defines an Hatch geometry entity.
	/// </summary>
	[Serializable]
	public partial class Hatch : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		#region TypeConverting
		internal unsafe static implicit operator mcsHatch*(Hatch obj)
		{
			return (mcsHatch*)(obj.m_pUmObj);
		}
		#endregion
		#region Constructor
		internal unsafe Hatch(mcsHatch* inHch, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool success = false;
			try
			{
				if (inHch == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inHch;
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
			return cs.mchHatchSaveToMS((mcsHatch*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mchHatchLoadFromMS((mcsHatch*)m_pUmObj, stream.m_pS);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		// Methods
		/// <summary>
		/// Returns true, if the hatch is solid hatch.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsSolid()
		{
			return cs.mchHatchIsSolid((mcsHatch*)m_pUmObj);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsKindOf(GeEntityId entType)
		{
				return entType == GeEntityId.geHatch;
		}

		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geHatch;
			}
		}

		public override unsafe object Clone()
		{
			// Unlike the sibling Clone methods, this passes the raw native pointer rather than
			// this object.
			return new Hatch((mcsHatch*)m_pUmObj);
		}

		public override string ToString()
		{
			// Passes a null format provider, so the overload's default formatting applies.
			return ToString((IFormatProvider)null);
		}
	}

	/// <summary>
	/// The RepeatedShape class defines a RepeatedShape geometry entity.
	/// </summary>
	[Serializable]
	public partial class RepeatedShape : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		#region TypeConverting
		internal unsafe static implicit operator mcsRepeatedShape*(RepeatedShape obj)
		{
			return (mcsRepeatedShape*)(obj.m_pUmObj);
		}
		#endregion
		#region Constructor
		internal unsafe RepeatedShape(mcsRepeatedShape* inRep, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool success = false;
			try
			{
				if (inRep == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inRep;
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
			return cs.mchRepeatedShapeSaveToMS((mcsRepeatedShape*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mchRepeatedShapeLoadFromMS((mcsRepeatedShape*)m_pUmObj, stream.m_pS);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		/// <summary>
		/// Путь для создания копий блока.
		/// </summary>
		public unsafe EntityGeometry Path
		{
			get
			{
				// The returned wrapper is built on this shape's own native pointer cast to a
				// container, not on a separate path object.
				return new EntityGeometry((McsEntityGeometry*)m_pUmObj);
			}
			set
			{
				// A null path leaves the current one unchanged.
				if (!object.ReferenceEquals(value, null))
				{
					cs.mchRepeatedShapSetPath((McsEntityGeometry*)m_pUmObj, value.m_pUmObj);
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsKindOf(GeEntityId entType)
		{
				// Only geRepeatedShape matches; the generic 3D entity id does not.
				return entType == GeEntityId.geRepeatedShape;
		}

		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geRepeatedShape;
			}
		}

		public override unsafe object Clone()
		{
			return new RepeatedShape(this);
		}
	}

	/// <summary>
	/// The Triangle class defines a Triangle geometry entity.
	/// </summary>
	[Serializable]
	public partial class Triangle : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		#region TypeConverting
		internal unsafe static implicit operator mcsTriangle*(Triangle obj)
		{
			return (mcsTriangle*)(obj.m_pUmObj);
		}
		#endregion
		#region Constructor
		internal unsafe Triangle(mcsTriangle* inTr, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool success = false;
			try
			{
				if (inTr == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inTr;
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
			return cs.mchTriangleSaveToMS((mcsTriangle*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mchTriangleLoadFromMS((mcsTriangle*)m_pUmObj, stream.m_pS);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsKindOf(GeEntityId entType)
		{
				// Only geTriangle matches; the generic 3D entity id does not.
				return entType == GeEntityId.geTriangle;
		}

		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geTriangle;
			}
		}

		public override unsafe object Clone()
		{
			return new Triangle(this);
		}
	}
}
