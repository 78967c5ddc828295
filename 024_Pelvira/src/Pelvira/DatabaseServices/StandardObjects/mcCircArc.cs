/*
 * Wraps a native arc entity whose arc is stored as its geometry. ArcPtr is the disposable wrapper
 * used once to obtain and cache the native arc pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbCircArc : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcArc* m_pClass = null;

		internal unsafe IMcArc* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					// The pointer is taken through ArcPtr's conversion and kept after the wrapper
					// is disposed.
					using (ArcPtr handle = new ArcPtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcArc*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcArc*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		public static new readonly Guid TypeID = StdObjectClassIds.Arc;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbCircArc() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The arc.</summary>
		public Pelvira.Geometry.CircArc3d Arc
		{
			get { return Geometry == null ? null : Geometry.CircArc; }
			// Goes through DbGeometry.Geometry, so the value is both stored natively and passed to
			// Module1.SetGeometryProperties.
			set { Geometry = value; }
		}

		/// <summary>
		/// Builds a new arc object that is not yet in a document; a null arc is passed on to the
		/// setter as is.
		/// </summary>
		public static implicit operator DbCircArc(Pelvira.Geometry.CircArc3d obj)
		{
			DbCircArc arc = new DbCircArc();
			arc.Arc = obj;
			return arc;
		}
	}
}

internal partial class ArcPtr : IDisposable
{
	public unsafe IMcArc* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcArc*(ArcPtr ptr)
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
