/*
 * Caches the native curve interface of an object. Unlike the other standard objects, DbCurve
 * derives from McObject rather than DbGeometry and has no geometry property. CurvePtr is the
 * disposable wrapper that yields the pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	/// <summary>
	/// Class of MultiCAD geometry curve.
	/// </summary>
	public class DbCurve : McObject
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcCurve* m_pClass = null;

		internal unsafe IMcCurve* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					// Only the first call builds the wrapper; later calls return the cached
					// pointer until mcs_reset clears it.
					using (CurvePtr handle = new CurvePtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcCurve*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcCurve*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion
	}
}

internal partial class CurvePtr : IDisposable
{
	public unsafe IMcCurve* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcCurve*(CurvePtr ptr)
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
