/*
 * Bend feature settings: a single face id plus a settable list of bend face ids.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;

namespace Pelvira.Mc3D
{
    public interface ISmBendCommon : ISmFeature
    {
        McObjectId FaceID { get; set; }

        List<McObjectId> BendFaceIDs { get; set; }
    }
}
