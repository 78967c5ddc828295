/*
 * Wraps a natively allocated polyline vertex, which holds either an elliptical-arc segment or a
 * NURBS segment, in a disposable managed object. Each constructor allocates a native block,
 * initializes it through one of the native init functions, and stores the result in m_pUmObj. The
 * properties and methods then forward that pointer to native getters, setters and queries.
 * _DestructCore releases the block once, and both Dispose overloads route through it.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Pelvira.Geometry
{
	[Serializable]
	public partial class Pline3dVertex : IDisposable, ISerializable, IMcSerializable
	{
		/// <summary>
		/// Native vertex owned by this object. It stays null if allocation returned null, and it is
		/// reset to null after destruction.
		/// </summary>
		internal unsafe mcsPline3dVertex* m_pUmObj;

		private static int _MajorVersion;

		private static int _MinorVersion;

		/// <summary>
		/// Hands the raw native pointer to internal callers without copying the vertex.
		/// </summary>
		[SpecialName]
		internal unsafe mcsPline3dVertex* op_Implicit()
		{
			return m_pUmObj;
		}

		public unsafe Pline3dVertex(NurbCurve3d splineSegment)
		{
			// A null segment is replaced by a default-constructed curve, so the native init always
			// receives a valid curve pointer.
			if (splineSegment == null)
			{
				splineSegment = new NurbCurve3d();
			}
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			// If allocation failed, the block is not initialized and the object is left holding a
			// null pointer.
			try
			{
				if (memory != null)
				{
					McGeNurbCurve3d* pointer = (McGeNurbCurve3d*)splineSegment.m_pUmObj;
					created = Pline3dVertex.MCNET_PLINE3DVT_InitNurbCurve(memory, pointer, 0.0, 0.0, false, false);
				}
				else
				{
					created = null;
				}
			}
			catch
			{
				// Initialization threw, so the raw block is freed here before rethrowing, because
				// it never reaches m_pUmObj and would otherwise leak.
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			this.m_pUmObj = created;
		}

		/// <summary>
		/// Same as the single-argument NURBS overload, but with caller-supplied segment widths. The
		/// tangent-keeping flags stay false.
		/// </summary>
		public unsafe Pline3dVertex(NurbCurve3d splineSegment, double startWidth, double endWidth)
		{
			if (splineSegment == null)
			{
				splineSegment = new NurbCurve3d();
			}
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			try
			{
				if (memory != null)
				{
					McGeNurbCurve3d* pointer = (McGeNurbCurve3d*)splineSegment.m_pUmObj;
					created = Pline3dVertex.MCNET_PLINE3DVT_InitNurbCurve(memory, pointer, startWidth, endWidth, false, false);
				}
				else
				{
					created = null;
				}
			}
			catch
			{
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			this.m_pUmObj = created;
		}

		/// <summary>
		/// Passes both tangent flags through to the native init. The shorter overloads pass false
		/// for each flag and 0.0 for each width.
		/// </summary>
		public unsafe Pline3dVertex(NurbCurve3d splineSegment, double startWidth, double endWidth, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd)
		{
			if (splineSegment == null)
			{
				splineSegment = new NurbCurve3d();
			}
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			try
			{
				if (memory != null)
				{
					McGeNurbCurve3d* pointer = (McGeNurbCurve3d*)splineSegment.m_pUmObj;
					created = Pline3dVertex.MCNET_PLINE3DVT_InitNurbCurve(memory, pointer, startWidth, endWidth, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd);
				}
				else
				{
					created = null;
				}
			}
			catch
			{
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			m_pUmObj = created;
		}

		/// <summary>
		/// Elliptical-arc variant of the constructor. The shorter overload uses 0.0 for both
		/// widths.
		/// </summary>
		public unsafe Pline3dVertex(EllipArc3d elliseSegment)
		{
			if (elliseSegment == null)
			{
				elliseSegment = new EllipArc3d();
			}
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			try
			{
				if (memory != null)
				{
					McGeEllipArc3d* pointer = (McGeEllipArc3d*)elliseSegment.m_pUmObj;
					created = Pline3dVertex.MCNET_PLINE3DVT_InitEllipse(memory, pointer, 0.0, 0.0);
				}
				else
				{
					created = null;
				}
			}
			catch
			{
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			this.m_pUmObj = created;
		}

		public unsafe Pline3dVertex(EllipArc3d elliseSegment, double startWidth, double endWidth)
		{
			if (elliseSegment == null)
			{
				elliseSegment = new EllipArc3d();
			}
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			try
			{
				if (memory != null)
				{
					McGeEllipArc3d* pointer = (McGeEllipArc3d*)elliseSegment.m_pUmObj;
					created = Pline3dVertex.MCNET_PLINE3DVT_InitEllipse(memory, pointer, startWidth, endWidth);
				}
				else
				{
					created = null;
				}
			}
			catch
			{
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			this.m_pUmObj = created;
		}

		public unsafe Pline3dVertex()
		{
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			try
			{
				created = memory != null ? MCNET_PLINE3DVT_InitZero(memory) : null;
			}
			catch
			{
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			m_pUmObj = created;
		}

		/// <summary>
		/// Builds a zero vertex first, then copies the native vertex data in through SetExt when
		/// pExt is non-null. A null pExt leaves the zero vertex as it is.
		/// </summary>
		internal unsafe Pline3dVertex(mcsPline3dVertex* pExt)
		{
			mcsPline3dVertex* memory = (mcsPline3dVertex*)MCNET_PLINE3DVT_Alloc(136UL);
			mcsPline3dVertex* created;
			try
			{
				created = memory != null ? MCNET_PLINE3DVT_InitZero(memory) : null;
			}
			catch
			{
				MCNET_PLINE3DVT_Free(memory);
				throw;
			}
			m_pUmObj = created;
			if (pExt != null)
			{
				MCNET_PLINE3DVT_SetExt(this.m_pUmObj, pExt);
			}
		}

		private void _Destruct()
		{
			_DestructCore();
		}

		/// <summary>
		/// Uninit runs before Free so the native contents are torn down before their memory is
		/// released. Nulling the field afterwards makes any repeated call skip the native calls.
		/// </summary>
		private unsafe void _DestructCore()
		{
			mcsPline3dVertex* pUmObj = m_pUmObj;
			if (pUmObj != null)
			{
				MCNET_PLINE3DVT_Uninit(pUmObj);
				MCNET_PLINE3DVT_Free(pUmObj);
			}
			m_pUmObj = null;
		}

		public unsafe EllipArc3d Ellipse
		{
			get
			{
				// Each read wraps the native result in a new EllipArc3d object.
				return new EllipArc3d(MCNET_PLINE3DVT_GetEllipse(m_pUmObj));
			}
			set
			{
				// A null value is silently ignored, leaving the current segment unchanged.
				if (value != null)
				{
					MCNET_PLINE3DVT_SetEllipse(m_pUmObj, (McGeEllipArc3d*)value.m_pUmObj);
				}
			}
		}

		public unsafe NurbCurve3d Nurb
		{
			get
			{
				return new NurbCurve3d(MCNET_PLINE3DVT_GetNurbCurve(m_pUmObj));
			}
			set
			{
				if (value != null)
				{
					// Equivalent to SetNurb(value, false, false).
					MCNET_PLINE3DVT_SetNurbCurveEx(m_pUmObj, (McGeNurbCurve3d*)value.m_pUmObj, false, false);
				}
			}
		}

		public unsafe void SetNurb(NurbCurve3d nrb, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsStart, [MarshalAs(UnmanagedType.U1)] bool fKeepTanAtNURBsEnd)
		{
			if (nrb != null)
			{
				MCNET_PLINE3DVT_SetNurbCurveEx(m_pUmObj, (McGeNurbCurve3d*)nrb.m_pUmObj, fKeepTanAtNURBsStart, fKeepTanAtNURBsEnd);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsZeroBulge()
		{
			return MCNET_PLINE3DVT_IsZeroBulge(m_pUmObj);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPoint()
		{
			return MCNET_PLINE3DVT_IsPoint(m_pUmObj);
		}

		public unsafe void ConvertToPoint()
		{
			MCNET_PLINE3DVT_ConvertToPoint(m_pUmObj, false);
		}

		public unsafe void ConvertToPoint([MarshalAs(UnmanagedType.U1)] bool fSetAutoadded)
		{
			MCNET_PLINE3DVT_ConvertToPoint(m_pUmObj, fSetAutoadded);
		}

		/// <summary>
		/// The native curve is wrapped with the kReference flag, and this vertex is recorded as the
		/// curve's source owner through SetSourceGeomOwner. A null conversion result is returned as
		/// is.
		/// </summary>
		public unsafe Curve3d HeldCurve()
		{
			Curve3d curve = Curve3d.convertFromNativeCurve(MCNET_PLINE3DVT_GetHeldCurve(m_pUmObj), GeEntityDelFlag.kReference);
			if (curve != null)
			{
				curve.SetSourceGeomOwner(this);
			}
			return curve;
		}

		/// <summary>
		/// Both branches perform the same native release, so finalizer and explicit disposal free
		/// the block identically.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				_DestructCore();
				return;
			}
			_DestructCore();
		}

		public void Dispose()
		{
			Dispose(true);
			// The native block has already been freed here, so finalization is suppressed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Sets the class version numbers to 1.1.
		/// </summary>
		static Pline3dVertex()
		{
			Pline3dVertex._MinorVersion = 1;
			Pline3dVertex._MajorVersion = 1;
		}
	}
}
