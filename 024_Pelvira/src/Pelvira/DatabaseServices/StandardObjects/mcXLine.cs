/*
 * Wraps a native construction-line entity whose Line3d is stored as its geometry. XLinePtr is the
 * disposable wrapper used once to obtain the cached native pointer.
 */
using System;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{
	public partial class DbXLine : DbGeometry
	{
		#region Import object (OOP Invoke Mode)

		/// <summary>
		/// Not serialized, so after deserialization it is null and GetImpObj fetches the pointer
		/// again.
		/// </summary>
		[NonSerialized]
		internal unsafe IMcXLine* m_pClass = null;

		internal unsafe IMcXLine* GetImpObj()
		{
			unsafe
			{
				if (m_pClass == null)
				{
					using (XLinePtr handle = new XLinePtr((global::IUnknown*)GetIntPtr()))
					{
						m_pClass = (IMcXLine*)handle;
					}
				}
				return m_pClass;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			m_pClass = (IMcXLine*)0;
			base.mcs_reset(bCallFromDispose);
		}

		#endregion

		public static new readonly Guid TypeID = StdObjectClassIds.XLine;

		/// <summary>A new object, not yet in a document.</summary>
		public unsafe DbXLine() : base((IMcEntity*)null)
		{
		}

		public override Guid ClassID
		{
			get { return TypeID; }
		}

		/// <summary>The construction line.</summary>
		public Pelvira.Geometry.Line3d XLine
		{
			// Converted to a curve and cast with as; missing geometry, or a curve that is not a
			// Line3d, gives null.
			get { return Geometry == null ? null : Geometry.AsCurve() as Pelvira.Geometry.Line3d; }
			set { Geometry = value; }
		}

		/// <summary>
		/// A Line3d converts to a new DbXLine that is not yet in a document, stored through the
		/// XLine setter.
		/// </summary>
		public static implicit operator DbXLine(Pelvira.Geometry.Line3d obj)
		{
			DbXLine line = new DbXLine();
			line.XLine = obj;
			return line;
		}
	}
}

internal partial class XLinePtr : IDisposable
{
	public unsafe IMcXLine* Handle;

	private void Destroy()
	{
		Release();
	}

	public static unsafe implicit operator IMcXLine*(XLinePtr ptr)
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
