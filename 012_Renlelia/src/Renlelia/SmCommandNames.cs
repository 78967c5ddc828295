/*
 * Holds the command-name strings as constants and exposes all twenty through one enumerable, so
 * callers can act on the whole set.
 */
using System.Collections.Generic;

namespace Renlelia {
    public static class SmCommandNames {
        public const string Bead = "smbead";
        public const string Bend = "smbend";
        public const string CloseCorner = "smcorner";
        public const string SheetSolid = "smcreate";
        public const string Edge = "smedge";
        public const string Hole = "smhole";
        public const string Jalousie = "smjalousie";
        public const string Jog = "smjog";
        public const string JointBend = "smjointbend";
        public const string BendOverSegment = "smoverseg";
        public const string Plate = "smplate";
        /// <summary>
        /// Here the constant names differ from their strings: Reamer is "smflatten" and, below,
        /// Ruled is "smshell".
        /// </summary>
        public const string Reamer = "smflatten";
        public const string Rib = "smrib";
        public const string Ruled = "smshell";
        public const string RuledLine = "smruledshell";
        public const string Stamp = "smstamp";
        public const string Unbend = "smunbend";
        public const string BendByEdges = "smflanging";
        public const string Curling = "smcurling";
        public const string Jumper = "smjumper";

        /// <summary>
        /// An iterator: each enumeration yields the twenty names afresh, in declaration order. A
        /// new constant appears here only if a yield for it is added.
        /// </summary>
        public static IEnumerable<string> AllCommandNames {
            get {
                yield return Bead;
                yield return Bend;
                yield return CloseCorner;
                yield return SheetSolid;
                yield return Edge;
                yield return Hole;
                yield return Jalousie;
                yield return Jog;
                yield return JointBend;
                yield return BendOverSegment;
                yield return Plate;
                yield return Reamer;
                yield return Rib;
                yield return Ruled;
                yield return RuledLine;
                yield return Stamp;
                yield return Unbend;
                yield return BendByEdges;
                yield return Curling;
                yield return Jumper;
            }
        }
    }
}
