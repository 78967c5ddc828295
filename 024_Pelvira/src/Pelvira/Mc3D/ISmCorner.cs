/*
 * Corner closure settings: the edge ids, the prolong and overlap side flags, and the corner and
 * bends types. The gap is exposed only as a read-only variable id.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;

namespace Pelvira.Mc3D
{
    public interface ISmCorner : ISmFeature
    {
        List<McObjectId> EdgeIDs { get; set; }

        bool IsProlong { get; set; }

        bool IsOverlapSide { get; set; }

        McObjectId GapVarID { get; }

        SheetSolidCloseCornerType CornerType { get; set; }

        SheetSolidCloseBendsType BendsType { get; set; }
    }
}
