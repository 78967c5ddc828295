/*
 * Wraps a native arrow object in a managed GeEntity3d, with the pointer held in m_pUmObj. Each
 * owning constructor allocates native memory, constructs the arrow in it, stores the pointer and
 * only then sets its success flag, so its finally block calls base.Dispose(true) if anything
 * throws first. The internal constructors either adopt an existing pointer under a caller-chosen
 * delete flag or copy it into a fresh owned object. McStream I/O goes through write and read,
 * while .NET serialization pairs GetObjectData with the protected constructor through the same
 * five key names.
 */
using System;
using System.Runtime.InteropServices;

using System.Runtime.Serialization;

namespace Pelvira.Geometry
{
	[Serializable]
	public partial class Arrow : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		/// <summary>
		/// Deserialization constructor: reads the values GetObjectData stored under bPnt, dir,
		/// type, Size and wdth and builds a new owned native arrow from them, so renaming a key on
		/// either side breaks round-tripping.
		/// </summary>
		protected unsafe Arrow(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(GeEntityDelFlag.kOwnIt)
		{
			// Stays false until m_pUmObj is set, so an exception before that point makes the
			// finally block dispose the partly built wrapper.
			bool ownItS = false;
			try
			{
				if (info == null) throw new ArgumentNullException("info");
				Point3d _pnt = (Point3d)info.GetValue("bPnt", typeof(Point3d));
				Vector3d _dir = (Vector3d)info.GetValue("dir", typeof(Vector3d));
				Arrows _eType = (Arrows)info.GetValue("type", typeof(Arrows));
				mcsArrow* exObj;
				mcsArrow* valTmp = (mcsArrow*)NativeApi.AllocateArrow(72uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructArrow(valTmp, _pnt.op_Implicit(), _dir.op_Implicit(), (MCS_ARROW)_eType, info.GetDouble("Size"), info.GetDouble("wdth")) : null;
				}
				catch
				{
					// If the native constructor throws, the raw allocation is released through
					// DeleteArrow before rethrowing, because m_pUmObj does not hold it yet and
					// Dispose could not reach it.
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteArrow, valTmp);
					throw;
				}
				m_pUmObj = exObj;
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		// конструктор
		public unsafe Arrow(Point3d _pnt, Vector3d _dir, Arrows _eType, double _rSize, double _rWidth)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsArrow* exObj;
				mcsArrow* valTmp = (mcsArrow*)NativeApi.AllocateArrow(72uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructArrow(valTmp, _pnt.op_Implicit(), _dir.op_Implicit(), (MCS_ARROW)_eType, _rSize, _rWidth) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteArrow, valTmp);
					throw;
				}
				// Создать объект
				m_pUmObj = exObj;
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		// конструктор копирования с проверкой ссылки
		public unsafe Arrow(Arrow pObj)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsArrow* exObj;
				mcsArrow* valTmp = (mcsArrow*)NativeApi.AllocateArrow(72uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructArrow(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteArrow, valTmp);
					throw;
				}
				// Создать объект
				m_pUmObj = exObj;
				// A null source is accepted and leaves the default-constructed arrow; otherwise
				// the source's native state is assigned into the new object.
				if (pObj != null)
					NativeApi.AssignArrow(exObj, (mcsArrow*)pObj.m_pUmObj);
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}
		public unsafe Arrow()
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsArrow* exObj;
				mcsArrow* valTmp = (mcsArrow*)NativeApi.AllocateArrow(72uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructArrow(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteArrow, valTmp);
					throw;
				}
				// Создать объект
				m_pUmObj = exObj;
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		// конструктор по ссылке
		internal unsafe Arrow(mcsArrow* inArr, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool delOnFail = false;
			try
			{
				// Adopts inArr without copying and hands needDelete to the base instead of kOwnIt;
				// a null pointer throws, and the finally block then disposes the empty wrapper.
				if (inArr == null) throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + GetType());
				m_pUmObj = inArr;
				delOnFail = true;
			}
			finally
			{
				if (!delOnFail)
					base.Dispose(true);
			}
		}

		// конструктор по ссылке
		internal unsafe Arrow(mcsArrow* inArr)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsArrow* exObj;
				mcsArrow* valTmp = (mcsArrow*)NativeApi.AllocateArrow(72uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructArrow(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteArrow, valTmp);
					throw;
				}
				m_pUmObj = exObj;
				// Unlike the two-argument internal constructor, this one copies inArr into a newly
				// allocated owned arrow and never stores inArr itself; null gives a default arrow.
				if (inArr != null) NativeApi.AssignArrow(exObj, inArr);
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		#region Stream members
		public virtual unsafe hresult write(McStream stream)
		{
			hresult rval = NativeApi.WriteArrow((mcsArrow*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		public virtual unsafe hresult read(McStream stream)
		{
			hresult rval = NativeApi.ReadArrow((mcsArrow*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SupportMcStreamSerialization()
		{
			return true;
		}
		#endregion

		// Трансформации
		public override unsafe object TransformBy(Matrix3d tfm)
		{
			// Transforms the native arrow in place and returns this same instance, not a copy.
			NativeApi.TransformArrow((mcsArrow*)m_pUmObj, tfm.op_Implicit());
			GC.KeepAlive(this);
			return this; // Вернуть указатель на себя
		}

		/// <summary>
		/// Matches geArrow only, so a query with any other entity id returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsKindOf(GeEntityId entType)
		{
			return entType == GeEntityId.geArrow;
		}
		public override GeEntityId Type
		{
			get
			{
				return GeEntityId.geArrow;
			}
		}

		// Cопутствующие методы
		public override object Clone()
		{
			return new Arrow(this);
		}

		public Point3d BasePoint
		{
			get
			{
				unsafe
				{
					// Reinterprets the arrow's native pointer as a point pointer, so the Point3d
					// is built from the address where the native arrow begins.
					Point3d rval = new Point3d((McGePoint3d*)m_pUmObj);
					return rval;
				}
			}
		}

		#region Serialization members
		public override unsafe void GetObjectData(SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			if (info == null) throw new ArgumentNullException("info");
			Point3d bPnt = this.BasePoint;
			info.AddValue("bPnt", bPnt);
			Vector3d dir = this.Direction;
			info.AddValue("dir", dir);

			info.AddValue("type", this.VisualType);
			info.AddValue("Size", this.Size);
			info.AddValue("wdth", this.Width);
		}
		#endregion

	}
}
