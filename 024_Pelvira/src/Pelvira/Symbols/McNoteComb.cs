using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>A comb note: a row of strokes along a line, with text on its shelf.</summary>
    public class McNoteComb : McCdEntity
    {
        internal unsafe McNoteComb(global::IMcEntityNoteComb* p) : base((global::IMcCdEntity*)p)
        {
        }

        /// <summary>A new note: not yet in a document.</summary>
        public unsafe McNoteComb() : this((global::IMcEntityNoteComb*)null)
        {
        }

        /// <summary>The start of the comb.</summary>
        public Point3d Start
        {
            get { return NativeGet("Start", Point3d.Origin); }
            set { NativeSet("Start", value); }
        }

        /// <summary>The end of the comb (where the shelf is).</summary>
        public Point3d End
        {
            get { return NativeGet("End", Point3d.Origin); }
            set { NativeSet("End", value); }
        }

        /// <summary>The step of the strokes' angle, in radians.</summary>
        public double LineAngleStep
        {
            get { return NativeGet("LineAngleStep", 0.0); }
            set { NativeSet("LineAngleStep", value); }
        }

        /// <summary>Whether the shelf is at the start of the comb.</summary>
        public bool IsOnStart
        {
            get { return NativeGet("IsOnStart", false); }
            set { NativeSet("IsOnStart", value); }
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
