/*
 * Manages a native mcsDimArrow through the pointer in m_pUmObj, using the same allocate,
 * construct, store, then mark-success pattern as the other entity wrappers, with
 * base.Dispose(true) on failure. Instances are created empty, copied from another DimArrow or
 * native pointer, or wrap an existing pointer under a given delete flag. Its geometry is exposed
 * as a LineSeg3d view, and it is transformed and streamed through NativeApi.
 */
using System;
using System.Runtime.InteropServices;


namespace Pelvira.Geometry
{
	[Serializable]
	public class DimArrow : GeEntity3d, IMcStreamSerializable
	{
		// конструктор копирования с проверкой ссылки
		public unsafe DimArrow(DimArrow pObj) :
			base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsDimArrow* exObj;
				mcsDimArrow* valTmp = (mcsDimArrow*)NativeApi.AllocateDimArrow(80uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructDimArrow(valTmp) : null;
				}
				catch
				{
					// Frees the raw allocation through DeleteDimArrow if construction throws,
					// because m_pUmObj does not hold it yet.
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteDimArrow, valTmp);
					throw;
				}
				// Создать объект
				m_pUmObj = exObj;
				// A null source leaves the default native state in place.
				if (pObj != null)
					NativeApi.AssignDimArrow(exObj, (mcsDimArrow*)pObj.m_pUmObj);
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		// конструктор
		public unsafe DimArrow()
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsDimArrow* exObj;
				mcsDimArrow* valTmp = (mcsDimArrow*)NativeApi.AllocateDimArrow(80uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructDimArrow(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteDimArrow, valTmp);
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
		internal unsafe DimArrow(mcsDimArrow* inArr, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool delOnFail = false;
			try
			{
				// Adopts inArr without copying and passes needDelete to the base; a null pointer
				// throws, and the finally block disposes the wrapper.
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
		internal unsafe DimArrow(mcsDimArrow* inArr)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsDimArrow* exObj;
				mcsDimArrow* valTmp = (mcsDimArrow*)NativeApi.AllocateDimArrow(80uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructDimArrow(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteDimArrow, valTmp);
					throw;
				}
				m_pUmObj = exObj;
				// Copies inArr into the new owned object; this wrapper never stores inArr itself.
				if (inArr != null) NativeApi.AssignDimArrow(exObj, inArr);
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
			hresult rval = NativeApi.WriteDimArrow((mcsDimArrow*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		public virtual unsafe hresult read(McStream stream)
		{
			hresult rval = NativeApi.ReadDimArrow((mcsDimArrow*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SupportMcStreamSerialization()
		{
			return true;
		}
		#endregion
		public override GeEntityId Type
		{
			get
			{
				return GeEntityId.geDimArrow;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsKindOf(GeEntityId entType)
		{
			return entType == GeEntityId.geDimArrow;
		}

		// Свойства
		public unsafe LineSeg3d LineSeg
		{
			get
			{
				// Wraps this object's native pointer, reinterpreted as a line-segment pointer,
				// with kReference, and records this DimArrow as the source owner; each call builds
				// a new wrapper.
				LineSeg3d rval = new LineSeg3d((McGeLineSeg3d*)m_pUmObj, GeEntityDelFlag.kReference);
				rval.SetSourceGeomOwner(this);
				return rval;
			}
		}

		// Трансформации
		public override unsafe object TransformBy(Matrix3d tfm)
		{
			// Transforms in place and returns this instance.
			NativeApi.TransformDimArrow((mcsDimArrow*)m_pUmObj, tfm.op_Implicit());
			GC.KeepAlive(this);
			return this; // Вернуть указатель на себя
		}
	}
}
