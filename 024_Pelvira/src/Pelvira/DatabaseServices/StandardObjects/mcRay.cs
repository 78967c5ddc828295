/*
 * Wraps a native ray entity. It adds only its type identifier and the cached native pointer, with
 * RayPtr as the disposable wrapper that obtains the pointer. The ray's shape is reached through
 * the inherited Geometry property.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public class DbRay : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcRay* m_pClass = null;

		internal unsafe IMcRay* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (RayPtr handle = new RayPtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcRay*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcRay*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		/// <summary>
		/// Hides DbGeometry.TypeID so that ClassID reports the ray type rather than plain geometry.
		/// </summary>
		public static new readonly Guid TypeID = StdObjectClassIds.Ray;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbRay() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}
	}
}

internal partial class RayPtr : IDisposable
{
	public unsafe IMcRay* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcRay*(RayPtr ptr)
	{
		return ptr.Handle;
	}

	/// <summary>
	/// Both branches end in Release, since Destroy does nothing else.
	/// </summary>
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
