/*
 * Manages a native torus through m_pUmObj. The torus is built from a circular-arc path axis and a
 * radius, default-constructed, copied from another Torus, or adopted from a native pointer. Each
 * owning constructor allocates, constructs a default native torus, stores the pointer and marks
 * success only at the end, so base.Dispose(true) runs if any step throws. MinR, MaxR, TransformBy,
 * streaming and IsEqualTo each forward to one NativeApi call and keep the wrapper reachable until
 * it returns.
 */
using System;
using System.Runtime.InteropServices;


namespace Pelvira.Geometry
{
	[Serializable]
	public class Torus : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		/// <summary>
		/// Returns the native pointer so another Torus can pass it to NativeApi, as IsEqualTo does.
		/// </summary>
		internal unsafe mcsTorus* op_Implicit()
		{
			return (mcsTorus*)m_pUmObj;
		}
		// конструктор объекта
		public unsafe Torus(CircArc3d pathAxis, double pathRadius)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				// A null axis is replaced by a default CircArc3d, so SetTorus always receives an
				// arc.
				if (pathAxis == null) pathAxis = new CircArc3d();
				mcsTorus* exObj;
				mcsTorus* valTmp = (mcsTorus*)NativeApi.AllocateTorus(8uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructTorus(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteTorus, valTmp);
					throw;
				}
				// Создать объект
				m_pUmObj = exObj;
				// Присвоение параметров из полученных ссылок
				NativeApi.SetTorus((mcsTorus*)m_pUmObj, pathAxis.op_Implicit(), pathRadius);
				// Reached only after SetTorus returns; if SetTorus throws, ownItS stays false and
				// the finally block disposes the object already stored in m_pUmObj.
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		// конструктор копирования с проверкой ссылки
		public unsafe Torus(Torus pObj)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsTorus* exObj;
				mcsTorus* valTmp = (mcsTorus*)NativeApi.AllocateTorus(8uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructTorus(valTmp) : null;
				}
				catch
				{
					// Frees the raw allocation through DeleteTorus if construction throws, because
					// m_pUmObj does not hold it yet.
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteTorus, valTmp);
					throw;
				}
				// Создать объект
				m_pUmObj = exObj;
				// A null source leaves the default torus.
				if (pObj != null)
					NativeApi.AssignTorus(exObj, (mcsTorus*)pObj.m_pUmObj);
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}
		public unsafe Torus()
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsTorus* exObj;
				mcsTorus* valTmp = (mcsTorus*)NativeApi.AllocateTorus(8uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructTorus(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteTorus, valTmp);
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
		internal unsafe Torus(mcsTorus* inTor, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool delOnFail = false;
			try
			{
				// Adopts inTor without copying under the caller's delete flag; null throws and the
				// wrapper is disposed.
				if (inTor == null) throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + GetType());
				m_pUmObj = inTor;
				delOnFail = true;
			}
			finally
			{
				if (!delOnFail)
					base.Dispose(true);
			}
		}

		// конструктор по ссылке
		internal unsafe Torus(mcsTorus* inTor)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsTorus* exObj;
				mcsTorus* valTmp = (mcsTorus*)NativeApi.AllocateTorus(8uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructTorus(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteTorus, valTmp);
					throw;
				}
				m_pUmObj = exObj;
				// Copies inTor into the new owned torus; this wrapper never keeps inTor.
				if (inTor != null) NativeApi.AssignTorus(exObj, inTor);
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
			hresult rval = NativeApi.WriteTorus((mcsTorus*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		public virtual unsafe hresult read(McStream stream)
		{
			hresult rval = NativeApi.ReadTorus((mcsTorus*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SupportMcStreamSerialization()
		{
			return true;
		}
		#endregion

		// Свойства
		public unsafe double MinR { get { double rval = NativeApi.TorusMinR((mcsTorus*)m_pUmObj); GC.KeepAlive(this); return rval; } }
		/// <summary>
		/// Like MinR, read from the native torus on every access, with no cached value.
		/// </summary>
		public unsafe double MaxR { get { double rval = NativeApi.TorusMaxR((mcsTorus*)m_pUmObj); GC.KeepAlive(this); return rval; } }

		// Трансформации
		public override unsafe object TransformBy(Matrix3d tfm)
		{
			// Transforms in place and returns this instance rather than a copy.
			NativeApi.TransformTorus((mcsTorus*)m_pUmObj, tfm.op_Implicit());
			GC.KeepAlive(this);
			return this; // Вернуть указатель на себя
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsKindOf(GeEntityId entType)
		{
			return entType == GeEntityId.geTorus;
		}
		public override GeEntityId Type
		{
			get
			{
				return GeEntityId.geTorus;
			}
		}

		// Cопутствующие методы
		public override object Clone()
		{
			// The copy constructor allocates a separate native torus for the clone.
			return new Torus(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsEqualTo(object extObj, Tolerance tol)
		{
			if (extObj == null) return false;
			// Only an exact Torus passes this check; null and subclass instances compare unequal
			// without calling native code.
			if (extObj.GetType() != typeof(Torus)) return false;
			bool rval = NativeApi.TorusIsEqualTo((mcsTorus*)m_pUmObj, ((Torus)extObj).op_Implicit(), tol.op_Implicit());
			GC.KeepAlive(this);
			return rval;
		}
	}
}
