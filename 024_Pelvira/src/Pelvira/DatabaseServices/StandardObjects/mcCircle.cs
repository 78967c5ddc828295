/*
 * Wraps a native circle entity whose shape is stored as a full CircArc3d geometry, and derives its
 * centre from that arc. CirclePtr is the disposable wrapper used to obtain the cached native
 * pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbCircle : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcCircle* m_pClass = null;

		internal unsafe IMcCircle* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (CirclePtr handle = new CirclePtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcCircle*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			// Cleared first so the next GetImpObj fetches the pointer again after the base reset.
			m_pClass = (IMcCircle*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		public static new readonly Guid TypeID = StdObjectClassIds.Circle;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbCircle() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The circle as a full arc.</summary>
		public Pelvira.Geometry.CircArc3d Arc
		{
			get { return Geometry == null ? null : Geometry.CircArc; }
			set { Geometry = value; }
		}

		/// <summary>The centre of the circle.</summary>
		public Pelvira.Geometry.Point3d Center
		{
			// With no geometry the centre is Point3d.Origin, so an empty circle and one centred at
			// the origin return the same value; Arc is read twice, each time a native read.
			get { return Arc == null ? Pelvira.Geometry.Point3d.Origin : Arc.Center; }
		}
		/// <summary>
		/// The new circle is not in a document yet; its arc becomes its geometry.
		/// </summary>
		public static implicit operator DbCircle(Pelvira.Geometry.CircArc3d obj)
		{
			DbCircle circle = new DbCircle();
			circle.Arc = obj;
			return circle;
		}
	}
}

internal partial class CirclePtr : IDisposable
{
	public unsafe IMcCircle* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcCircle*(CirclePtr ptr)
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
