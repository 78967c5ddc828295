using System;

namespace Pelvira.Symbols
{
    public partial class McNoteKnot : Pelvira.DatabaseServices.McCdEntity
    {
		/// <summary>
		/// Cached native interface pointer. It is null until GetImpObj first runs and is reset to
		/// null by mcs_reset. It is marked NonSerialized because a native pointer has no meaning
		/// outside this process.
		/// </summary>
		[NonSerialized()]
		internal unsafe IMcEntityNoteKnot* m_pClass = null;
		
		/// <summary>
		/// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
		/// and this class refer to one native object.
		/// </summary>
		internal unsafe McNoteKnot(IMcEntityNoteKnot* p) : base((IMcCdEntity*)p)
		{}

		/// <summary>A new knot note (the oval of a drawing's knot with its number and sheet): not yet in a document.</summary>
		public unsafe McNoteKnot() : this((IMcEntityNoteKnot*)null)
		{
		}

		/// <summary>The center of the oval.</summary>
		public Pelvira.Geometry.Point3d Center
		{
		    get { return NativeGet("Center", Pelvira.Geometry.Point3d.Origin); }
		    set { NativeSet("Center", value); }
		}

		/// <summary>The point of the shelf.</summary>
		public Pelvira.Geometry.Point3d Rack
		{
		    get { return NativeGet("Rack", Pelvira.Geometry.Point3d.Origin); }
		    set { NativeSet("Rack", value); }
		}

		/// <summary>The radius of the oval along X.</summary>
		public double XRadius
		{
		    get { return NativeGet("XRadius", 0.0); }
		    set { NativeSet("XRadius", value); }
		}

		/// <summary>The radius of the oval along Y.</summary>
		public double YRadius
		{
		    get { return NativeGet("YRadius", 0.0); }
		    set { NativeSet("YRadius", value); }
		}

		/// <summary>Whether the oval is a circle.</summary>
		public bool Circle
		{
		    get { return NativeGet("Circle", false); }
		    set { NativeSet("Circle", value); }
		}

		/// <summary>The angle of the shelf, in radians.</summary>
		public double DAngl
		{
		    get { return NativeGet("DAngl", 0.0); }
		    set { NativeSet("DAngl", value); }
		}

		/// <summary>The alignment of the text.</summary>
		public Pelvira.Geometry.HorizTextAlign Align
		{
		    get { return NativeGet("Align", Pelvira.Geometry.HorizTextAlign.Left); }
		    set { NativeSet("Align", value); }
		}

		/// <summary>The number of the knot.</summary>
		public string Knot
		{
		    get { return NativeGet("Knot", ""); }
		    set { NativeSet("Knot", value); }
		}

		/// <summary>Where the knot is drawn (its address).</summary>
		public string Note
		{
		    get { return NativeGet("Note", ""); }
		    set { NativeSet("Note", value); }
		}

		/// <summary>The number of the sheet.</summary>
		public string Sheet
		{
		    get { return NativeGet("Sheet", ""); }
		    set { NativeSet("Sheet", value); }
		}

		internal unsafe IMcEntityNoteKnot* GetImpObj()
		{
			// The interface is queried only once. Later calls return the cached pointer until
			// mcs_reset clears it.
			if(m_pClass == null)
			{
                // The pointer is taken through the implicit conversion inside the using block,
                // before the handle is disposed.
                using (KnotHandle note = new KnotHandle((IUnknown*)GetIntPtr()))
                    m_pClass = note;
			}
			return m_pClass;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override unsafe void mcs_reset(bool bCallFromDispose)
		{
			// Clears the cached pointer before the base reset runs, so a later GetImpObj queries
			// the object again instead of reusing a stale pointer.
			m_pClass = null;
			base.mcs_reset (bCallFromDispose);
		}
		public bool isCircle()
		{
			// Returns the Circle member.
			return Circle;
		}
	}
}
