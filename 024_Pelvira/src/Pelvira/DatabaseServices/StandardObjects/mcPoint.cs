/*
 * Wraps a native point entity that stores its position both as a named value and as its geometry.
 * PointPtr is the disposable wrapper used once to obtain the cached native pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public class DbPoint : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcPoint* m_pClass = null;

		internal unsafe IMcPoint* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (PointPtr handle = new PointPtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcPoint*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcPoint*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		/// <summary>
		/// Hides DbGeometry.TypeID so that ClassID reports the point type.
		/// </summary>
		public static new readonly Guid TypeID = StdObjectClassIds.Point;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbPoint() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The position of the point.</summary>
		public Pelvira.Geometry.Point3d Position
		{
			// A missing stored position reads as Point3d.Origin.
			get { return NativeGet("Position", Pelvira.Geometry.Point3d.Origin); }
			set
			{
				// Position is written first, then Geometry is rebuilt from the same point through
				// the DbGeometry setter, so both stored values agree after a set.
				NativeSet("Position", value);
				Geometry = new Pelvira.Geometry.EntityGeometry(value);
			}
		}
	}
}

internal partial class PointPtr : IDisposable
{
	public unsafe IMcPoint* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcPoint*(PointPtr ptr)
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
