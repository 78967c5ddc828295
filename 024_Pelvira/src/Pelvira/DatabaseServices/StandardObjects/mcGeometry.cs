/*
 * Base for the standard geometric objects. It stores an entity's geometry in the native object
 * under a name, and subclasses reach it through typed properties. GeometryPtr is the disposable
 * wrapper used once to obtain the cached native pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	/// <summary>
	/// Class of MultiCAD geometry entity.
	/// </summary>
	public partial class DbGeometry : McEntity
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcGeometry* m_pClass = null;

		internal unsafe IMcGeometry* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (GeometryPtr handle = new GeometryPtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcGeometry*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcGeometry*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		/// <summary>
		/// Declared without new here; each subclass declares its own TypeID and overrides ClassID
		/// to return it.
		/// </summary>
		public static readonly Guid TypeID = StdObjectClassIds.Geometry;

		/// <summary>
		/// Pointer constructor; each standard subclass passes null through its parameterless
		/// constructor, which makes an object not yet in a document.
		/// </summary>
		internal unsafe DbGeometry(IMcEntity* p) : base(p)
		{
		}

		/// <summary>A new geometric object, not yet in a document.</summary>
		public unsafe DbGeometry() : this((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The geometry of the object, held by its native entity.</summary>
		public Pelvira.Geometry.EntityGeometry Geometry
		{
			// A missing stored value gives null.
			get { return NativeGet<Pelvira.Geometry.EntityGeometry>("Geometry", null); }
			set
			{
				// The value is stored first, and then the same value is passed with this object to
				// Module1.SetGeometryProperties.
				NativeSet("Geometry", value);
				Module1.SetGeometryProperties(this, value);
			}
		}
	}

}

internal partial class GeometryPtr : IDisposable
{
	public unsafe IMcGeometry* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcGeometry*(GeometryPtr ptr)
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
