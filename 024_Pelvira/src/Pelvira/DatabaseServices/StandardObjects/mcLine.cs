/*
 * Wraps a native line entity whose segment is stored as its geometry. LinePtr is the disposable
 * wrapper used once to obtain the cached native pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbLine : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		[NonSerialized]
		internal unsafe IMcLine* m_pClass = null;

		internal unsafe IMcLine* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (LinePtr handle = new LinePtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcLine*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcLine*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		/// <summary>
		/// Hides DbGeometry.TypeID; ClassID returns this one, whatever type the caller holds the
		/// object as.
		/// </summary>
		public static new readonly Guid TypeID = StdObjectClassIds.Line;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbLine() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The segment of the line.</summary>
		public Pelvira.Geometry.LineSeg3d Line
		{
			// Gives null when there is no geometry; otherwise the segment comes from
			// Geometry.LineSeg, which reads the native value a second time.
			get { return Geometry == null ? null : Geometry.LineSeg; }
			set { Geometry = value; }
		}

		/// <summary>
		/// Lets a LineSeg3d be used where a DbLine is expected; each conversion makes a new object
		/// that is not in a document.
		/// </summary>
		public static implicit operator DbLine(Pelvira.Geometry.LineSeg3d obj)
		{
			DbLine line = new DbLine();
			line.Line = obj;
			return line;
		}
	}
}

internal partial class LinePtr : IDisposable
{
	public unsafe IMcLine* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcLine*(LinePtr ptr)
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
