namespace Pelvira.Symbols
{
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	public class McNoteVS : McEntityVS
	{
		/// <summary>
		/// Circle=0, Rectangle=1; keep the order if the values are stored.
		/// </summary>
		public enum TypesViews
		{
			Circle,
			Rectangle,
			EView
		}

		/// <summary>
		/// This field hides the base m_pClass; both caches exist, and each mcs_reset clears its own
		/// before chaining down.
		/// </summary>
		[global::System.NonSerialized]
		internal unsafe global::IMcEntityEView* m_pClass;

		internal unsafe McNoteVS(global::IMcEntityEView* p)
			: base((global::IMcEntityVS*)p)
		{
		}

		/// <summary>A new note of a detail view (the outline of the detail with its letter): not yet in a document.</summary>
		public unsafe McNoteVS() : this((global::IMcEntityEView*)null)
		{
		}

		/// <summary>The outline of the detail.</summary>
		public TypesViews Type
		{
		    get { return NativeGet("Type", TypesViews.Circle); }
		    set { NativeSet("Type", value); }
		}

		/// <summary>The center of the outline.</summary>
		public Pelvira.Geometry.Point3d Center
		{
		    get { return NativeGet("Center", Pelvira.Geometry.Point3d.Origin); }
		    set { NativeSet("Center", value); }
		}

		/// <summary>The radius of the outline along X.</summary>
		public double XRadius
		{
		    get { return NativeGet("XRadius", 0.0); }
		    set { NativeSet("XRadius", value); }
		}

		/// <summary>The radius of the outline along Y.</summary>
		public double YRadius
		{
		    get { return NativeGet("YRadius", 0.0); }
		    set { NativeSet("YRadius", value); }
		}

		/// <summary>Whether the letter stands on a shelf.</summary>
		public bool DrawRack
		{
		    get { return NativeGet("DrawRack", false); }
		    set { NativeSet("DrawRack", value); }
		}

		/// <summary>The point of the shelf.</summary>
		public Pelvira.Geometry.Point3d Rack
		{
		    get { return NativeGet("Rack", Pelvira.Geometry.Point3d.Origin); }
		    set { NativeSet("Rack", value); }
		}

		/// <summary>
		/// Caches the view interface on first use; the temporary handle is released once the
		/// pointer is stored.
		/// </summary>
		internal unsafe global::IMcEntityEView* GetImpObj()
		{
			global::McEntityEViewHandle handle;
			global::McEntityEViewHandle pending = default(global::McEntityEViewHandle);
			if (this.m_pClass == null)
			{
				handle = new global::McEntityEViewHandle((global::IUnknown*)base.GetIntPtr());
				bool copied = false;
				try
				{
					pending = handle;
					this.m_pClass = (global::IMcEntityEView*)handle;
					copied = true;
				}
				finally
				{
					if (!copied)
					{
						((global::System.IDisposable)pending).Dispose();
					}
				}
				((global::System.IDisposable)handle).Dispose();
			}
			return this.m_pClass;
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bCallFromDispose)
		{
			this.m_pClass = null;
			base.mcs_reset(bCallFromDispose);
		}
	}
}
