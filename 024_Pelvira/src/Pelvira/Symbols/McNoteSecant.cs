using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>A secant note: the strokes of a cut knot with its number and sheet.</summary>
    public class McNoteSecant : McCdEntity
    {
        internal unsafe McNoteSecant(global::IMcEntityNoteSecant* p) : base((global::IMcCdEntity*)p)
        {
        }

        /// <summary>A new note: not yet in a document.</summary>
        public unsafe McNoteSecant() : this((global::IMcEntityNoteSecant*)null)
        {
        }

        /// <summary>The point of the first stroke.</summary>
        public Point3d FirstPnt
        {
            get { return NativeGet("FirstPnt", Point3d.Origin); }
            set { NativeSet("FirstPnt", value); }
        }

        /// <summary>The point of the second stroke.</summary>
        public Point3d SecondPnt
        {
            get { return NativeGet("SecondPnt", Point3d.Origin); }
            set { NativeSet("SecondPnt", value); }
        }

        /// <summary>Whether the note has one stroke only.</summary>
        public bool SingleStroke
        {
            get { return NativeGet("SingleStroke", false); }
            set { NativeSet("SingleStroke", value); }
        }

        /// <summary>The point of the shelf.</summary>
        public Point3d Rack
        {
            get { return NativeGet("Rack", Point3d.Origin); }
            set { NativeSet("Rack", value); }
        }

        /// <summary>The alignment of the text.</summary>
        public HorizTextAlign Align
        {
            get { return NativeGet("Align", HorizTextAlign.Left); }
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
    }
}
