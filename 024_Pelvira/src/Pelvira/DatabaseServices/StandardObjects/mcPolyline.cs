/*
 * Wraps a native polyline entity whose Polyline3d is stored as its geometry. PolylinePtr is the
 * disposable wrapper used once to obtain the cached native pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbPolyline : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcPolyline* m_pClass = null;

		internal unsafe IMcPolyline* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (PolylinePtr handle = new PolylinePtr((global::IUnknown*)GetIntPtr()))
					{
						// The conversion reads the handle before the using block disposes the
						// wrapper, so only the pointer value is kept.
						m_pClass = (IMcPolyline*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcPolyline*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		public static new readonly Guid TypeID = StdObjectClassIds.Polyline;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbPolyline() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The polyline.</summary>
		public Pelvira.Geometry.Polyline3d Polyline
		{
			// Gives null when no geometry is stored; Geometry is read twice, each time a native
			// read.
			get { return Geometry == null ? null : Geometry.Polyline; }
			set { Geometry = value; }
		}
		/// <summary>
		/// A Polyline3d converts to a new DbPolyline that is not yet in a document, with its
		/// geometry set through the Polyline setter.
		/// </summary>
		public static implicit operator DbPolyline(Pelvira.Geometry.Polyline3d obj)
		{
			DbPolyline polyline = new DbPolyline();
			polyline.Polyline = obj;
			return polyline;
		}
	}
}

internal partial class PolylinePtr : IDisposable
{
	public unsafe IMcPolyline* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcPolyline*(PolylinePtr ptr)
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
