using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Pelvira.Geometry
{
	/// <summary>
	/// The Arrow class defines an Arrow geometry entity.
	/// </summary>
	[Serializable]
	public partial class Arrow : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		#region TypeConverting
		/// <summary>
		/// Unlike the other types, this conversion is explicit, so callers must cast to get the
		/// native arrow pointer.
		/// </summary>
		internal unsafe static explicit operator mcsArrow*(Arrow obj)
		{
			return (mcsArrow*)(obj.m_pUmObj);
		}
		#endregion
		#region Constructor
		internal unsafe Arrow(mcsArrow* inArr, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool success = false;
			try
			{
				if (inArr == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inArr;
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
			return cs.mcshArrowSaveToMS((mcsArrow*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mcshArrowLoadFromMS((mcsArrow*)m_pUmObj, stream.m_pS);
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
				// An arrow does not answer true for geEntity3d, unlike Cylinder and Cone.
				return entType == GeEntityId.geArrow;
		}

		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geArrow;
			}
		}

		public override unsafe object Clone()
		{
			return new Arrow(this);
		}

		/// <summary>
		/// The Arrow BasePoint.
		/// </summary>
		public unsafe Point3d BasePoint
		{
			get
			{
				// Reads the base point by treating the start of the native arrow as a 3D point, so
				// it depends on the native layout.
				Point3d res = new Point3d((McGePoint3d*)m_pUmObj);
				return res;
			}
		}
	}

	/// <summary>
	/// The DimArrow class defines an DimArrow geometry entity.
	/// </summary>
	[Serializable]
	public partial class DimArrow : GeEntity3d, IMcStreamSerializable
	{
		#region Constructor
		/// <summary>
		/// A DimArrow is not ICloneable, unlike the other wrappers in this file.
		/// </summary>
		internal unsafe DimArrow(mcsDimArrow* inArr, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool success = false;
			try
			{
				if (inArr == null)
				{
					throw new NullReferenceException("Исключение в конструкторе объекта типа " + this.GetType().ToString());
				}
				m_pUmObj = (void*)inArr;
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
			return cs.mcdhDimArrowSaveToMS((mcsDimArrow*)m_pUmObj, stream.m_pS);
		}
		/// <summary>
		/// Извлекает данные об объекте из потока в бинарном формате.
		/// </summary>
		/// <returns>mkOk, если объект успешно извлечен из потока.</returns>
		public unsafe virtual hresult read(McStream stream)
		{
			return cs.mcdhDimArrowLoadFromMS((mcsDimArrow*)m_pUmObj, stream.m_pS);
		}
		#endregion
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool SupportMcStreamSerialization()
		{
			return true;
		}
		/// <summary>
		/// Returns type Id.
		/// </summary>
		public override unsafe GeEntityId Type
		{
			get
			{
				return GeEntityId.geDimArrow;
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsKindOf(GeEntityId entType)
		{
			return entType == GeEntityId.geDimArrow;
		}
		/// <summary>	
		///  SolidHatch segment.
		/// </summary>
		public unsafe LineSeg3d LineSeg
		{
			get
			{
				// The segment is read from the start of the native dim arrow and wrapped as a
				// reference, without copying.
				LineSeg3d lsg3d = new LineSeg3d((McGeLineSeg3d*)m_pUmObj, GeEntityDelFlag.kReference);
				// The segment keeps a link back to this wrapper, presumably so its native data
				// stays valid.
				lsg3d.m_pExtGeomCnt = this;
				return lsg3d;
			}
		}
	}
}
