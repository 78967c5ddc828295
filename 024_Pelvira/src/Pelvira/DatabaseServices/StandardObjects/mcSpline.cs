/*
 * Wraps a native spline entity whose NURBS curve is stored as its geometry. SplinePtr is the
 * disposable wrapper used once to obtain the cached native pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbSpline : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcSpline* m_pClass = null;

		internal unsafe IMcSpline* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (SplinePtr handle = new SplinePtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcSpline*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			// Nulled before the base reset so that GetImpObj fetches a fresh pointer next time.
			m_pClass = (IMcSpline*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		public static new readonly Guid TypeID = StdObjectClassIds.Spline;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbSpline() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The spline.</summary>
		public Pelvira.Geometry.NurbCurve3d Spline
		{
			// The stored geometry is turned into a curve and cast with as, so a curve of another
			// type gives null, just as missing geometry does.
			get { return Geometry == null ? null : Geometry.AsCurve() as Pelvira.Geometry.NurbCurve3d; }
			set { Geometry = value; }
		}
		/// <summary>
		/// Each conversion creates a new DbSpline that is not yet in a document and stores the
		/// curve through the Spline setter.
		/// </summary>
		public static implicit operator DbSpline(Pelvira.Geometry.NurbCurve3d obj)
		{
			DbSpline spline = new DbSpline();
			spline.Spline = obj;
			return spline;
		}
	}
}

internal partial class SplinePtr : IDisposable
{
	public unsafe IMcSpline* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcSpline*(SplinePtr ptr)
	{
		return ptr.Handle;
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Destroy();
		}
		else
		{
			Release();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
