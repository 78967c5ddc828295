using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>A chain note: a leader through several points, with text on its shelf.</summary>
    public class McNoteChain : McCdEntity
    {
        internal unsafe McNoteChain(global::IMcEntityNoteChain* p) : base((global::IMcCdEntity*)p)
        {
        }

        /// <summary>A new note: not yet in a document.</summary>
        public unsafe McNoteChain() : this((global::IMcEntityNoteChain*)null)
        {
        }

        /// <summary>The point of the shelf, where the leader's branches end.</summary>
        public Point3d Origin
        {
            get { return NativeGet("Origin", Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The arrow of the leader.</summary>
        public Arrows Arrow
        {
            get { return NativeGet("Arrow", Arrows.Dotsmall); }
            set { NativeSet("Arrow", value); }
        }

        /// <summary>The text above the shelf.</summary>
        public string FirstLine
        {
            get { return NativeGet("FirstLine", ""); }
            set { NativeSet("FirstLine", value); }
        }

        /// <summary>The text under the shelf.</summary>
        public string SecondLine
        {
            get { return NativeGet("SecondLine", ""); }
            set { NativeSet("SecondLine", value); }
        }

        /// <summary>The alignment of the text.</summary>
        public HorizTextAlign Align
        {
            get { return NativeGet("Align", HorizTextAlign.Left); }
            set { NativeSet("Align", value); }
        }

        /// <summary>The leader of the note.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }
    }
}
