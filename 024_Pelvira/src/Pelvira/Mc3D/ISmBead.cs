/*
 * Settings for a bead feature built on a sketch: the direction flag, the bottom width, and the
 * bead and end types. Height, base radius, bottom radius, angle and gap can only be read, and only
 * as variable ids.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Security;

namespace Pelvira.Mc3D
{
    public interface ISmBead : ISmFeature
    {
        McObjectId SketchID { get; set; }

        bool IsReverse { get; set; }

        double BottomWidth { get; set; }

        SheetSolidBeadType BeadType { get; set; }

        SheetSolidBeadEndType EndType { get; set; }

        McObjectId HeightVarID { get; }

        McObjectId RadiusBaseVarID { get; }

        McObjectId RadiusBottomVarID { get; }

        McObjectId AngleVarID { get; }

        McObjectId GapVarID { get; }
    }
}
