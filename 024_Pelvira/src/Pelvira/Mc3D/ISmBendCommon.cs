using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using System.Collections.Generic;
using vc.cppcli.attributes.w;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// FaceID and BendFaceIDs are set independently, so callers keep them consistent themselves.
    /// </summary>
    public interface ISmBendCommon : ISmFeature
    {
        McObjectId FaceID { get; set; }

        List<McObjectId> BendFaceIDs { get; set; }
    }
}
