/*
 * Manages a native hatch object through m_pUmObj. The hatch is built from a contour polyline, an
 * angle, a spacing and a boolean flag, or it is default-constructed, copied or adopted from a
 * native pointer. Construction follows the allocate, construct, store, then mark-success pattern,
 * calling base.Dispose(true) if it fails. Contours exposes the contours as referencing Polyline3d
 * wrappers and replaces them with clear-then-add calls. Clone and IsEqualTo both pass the native
 * pointer from op_Implicit to NativeApi.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace Pelvira.Geometry
{
	[Serializable]
	public class Hatch : GeEntity3d, ICloneable, IMcStreamSerializable
	{
		// конструктор
		public unsafe Hatch(Polyline3d contour, double angle, double spacing, [MarshalAs(UnmanagedType.U1)] bool patternDouble)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				// A null contour is replaced by an empty Polyline3d, so the native constructor
				// always receives a polyline.
				if (contour == null) contour = new Polyline3d();
				mcsHatch* exObj;
				mcsHatch* valTmp = (mcsHatch*)NativeApi.AllocateHatch(192uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructHatch(valTmp, contour.op_Implicit(), angle, spacing, patternDouble) : null;
				}
				catch
				{
					// Frees the raw block through DeleteHatch if construction throws.
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteHatch, valTmp);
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
		public unsafe Hatch()
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsHatch* exObj;
				mcsHatch* valTmp = (mcsHatch*)NativeApi.AllocateHatch(192uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructHatch(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteHatch, valTmp);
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
		internal unsafe Hatch(mcsHatch* inHch, GeEntityDelFlag needDelete)
			: base(needDelete)
		{
			bool delOnFail = false;
			try
			{
				// Adopts inHch without copying and passes needDelete to the base; null throws and
				// the wrapper is disposed.
				if (inHch == null) throw new System.NullReferenceException("Исключение в конструкторе объекта типа " + GetType());
				m_pUmObj = inHch;
				delOnFail = true;
			}
			finally
			{
				if (!delOnFail)
					base.Dispose(true);
			}
		}

		// конструктор по ссылке
		internal unsafe Hatch(mcsHatch* inHatch)
			: base(GeEntityDelFlag.kOwnIt)
		{
			bool ownItS = false;
			try
			{
				mcsHatch* exObj;
				mcsHatch* valTmp = (mcsHatch*)NativeApi.AllocateHatch(192uL);
				try
				{
					exObj = (valTmp != null) ? NativeApi.ConstructHatch(valTmp) : null;
				}
				catch
				{
					NativeApi.___CxxCallUnwindDelDtor(&NativeApi.DeleteHatch, valTmp);
					throw;
				}
				m_pUmObj = exObj;
				// Copies inHatch into the new owned object; Clone relies on this.
				if (inHatch != null) NativeApi.AssignHatch(exObj, inHatch);
				GC.KeepAlive(this);
				ownItS = true;
			}
			finally
			{
				if (!ownItS) base.Dispose(true);
			}
		}

		/// <summary>
		/// Exposes the native pointer for NativeApi calls made with another Hatch, as in Clone and
		/// IsEqualTo.
		/// </summary>
		internal unsafe mcsHatch* op_Implicit()
		{
			return (mcsHatch*)m_pUmObj;
		}

		#region Stream members
		public virtual unsafe hresult write(McStream stream)
		{
			hresult rval = NativeApi.WriteHatch((mcsHatch*)m_pUmObj, stream.m_pS);
			GC.KeepAlive(this);
			return rval;
		}
		public virtual unsafe hresult read(McStream stream)
		{
			hresult rval = NativeApi.ReadHatch((mcsHatch*)m_pUmObj, stream.m_pS);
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
		public unsafe List<Polyline3d> Contours
		{
			get
			{
				uint cnt;
				uint fCnt = (uint)NativeApi.HatchContourCount((et*)m_pUmObj);
				// With no contours the getter returns null, not an empty list.
				if (fCnt != 0)
				{
					Polyline3d ppl; // ссылка на полилинию 3D
					List<Polyline3d> lsPlln = new List<Polyline3d>((int)fCnt);
					cnt = 0;
					if (0 < fCnt)
					{
						// Создать и заполнить полилинии 3d
						do
						{
							// Each element wraps the native contour at index cnt with kReference
							// and is tied to this hatch by SetSourceGeomOwner; for three contours
							// the list holds indexes 0, 1 and 2 in native order.
							ppl = new Polyline3d(NativeApi.HatchContourAt((et*)m_pUmObj, cnt), GeEntityDelFlag.kReference);
							ppl.SetSourceGeomOwner(this);
							lsPlln.Add(ppl);
							++cnt;
						} while (cnt < fCnt);
					}
					GC.KeepAlive(this);
					return lsPlln;
				}
				GC.KeepAlive(this);
				return null;
			}
			set
			{
				// A null list is ignored, and an empty list also leaves the existing contours
				// untouched, because the clear only runs inside the Count check.
				if (value != null)
				{
					if (value.Count != 0)
					{
						uint cnt;
						uint fCnt = (uint)value.Count;
						NativeApi.ClearHatchContours((et*)m_pUmObj);
						cnt = 0;
						if (0 < fCnt)
						{
							do
							{
								// Null entries are skipped, so a list of a, null, b leaves two
								// contours, a then b.
								if (value[(int)cnt] != null)
								{
									NativeApi.AddHatchContour((et*)m_pUmObj, value[(int)cnt].op_Implicit());
								}
								++cnt;
							} while (cnt < fCnt);
						}
					}
					GC.KeepAlive(this);
				}
			}
		}

		public override unsafe object TransformBy(Matrix3d tfm)
		{
			NativeApi.TransformHatch((mcsHatch*)m_pUmObj, tfm.op_Implicit());
			GC.KeepAlive(this);
			return this; // Вернуть указатель на себя
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsSolid()
		{
			bool rval = NativeApi.HatchIsSolid((mcsHatch*)m_pUmObj);
			GC.KeepAlive(this);
			return rval;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsKindOf(GeEntityId entType)
		{
			return entType == GeEntityId.geHatch;
		}
		public override GeEntityId Type
		{
			get
			{
				return GeEntityId.geHatch;
			}
		}

		// Cопутствующие методы
		public override unsafe object Clone()
		{
			// Copies through the internal pointer constructor, so the clone owns a separate native
			// hatch.
			Hatch nHch = new Hatch(op_Implicit());
			return nHch;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool IsEqualTo(object cw, Tolerance tol)
		{
			if (cw == null) return false;
			// Requires the exact Hatch type, so null and subclass instances compare unequal before
			// the native comparison runs.
			if (cw.GetType() != typeof(Pelvira.Geometry.Hatch)) return false;
			bool rval = NativeApi.HatchIsEqualTo((mcsHatch*)m_pUmObj, ((Hatch)cw).op_Implicit(), tol.op_Implicit());
			GC.KeepAlive(this);
			return rval;
		}
	}
}
