/*
 * Curling settings on a set of edges: the curling type, the coefficient, and the flags for
 * reversed direction, corner cutting and equal radius. Edge ids pass as collections through a get
 * and set method pair. The two bend lengths, the cutting and sweeping angles and the two radii are
 * read-only variable ids.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;
using System.Security;

namespace Pelvira.Mc3D
{
    public interface ISmCurling : ISmFeature
    {
        ICollection<McObjectId> GetEdgesIds();

        void SetEdgesIds(ICollection<McObjectId> EdgesIds);

        SheetSolidCurlingType CurlingType { get; set; }

        double Coefficient { get; set; }

        McObjectId BendLengthVarID { get; }

        McObjectId BendLength2VarID { get; }

        bool IsReversedDirection { get; set; }

        bool IsCuttingCorners { get; set; }

        bool IsEqualRadius { get; set; }

        McObjectId CuttingAngleVarID { get; }

        McObjectId SweepingAngleVarID { get; }

        McObjectId RadiusVarID { get; }

        McObjectId Radius2VarID { get; }
    }
}
