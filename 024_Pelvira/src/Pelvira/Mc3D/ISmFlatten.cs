/*
 * Flatten settings: the base face id plus flags for unbending, building a separate part and
 * exclusion from projections.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace Pelvira.Mc3D
{
    public interface ISmFlatten : ISmFeature
    {
        McObjectId FaceID { get; set; }

        bool IsUnbended { get; set; }

        bool IsBuildToSeparatePart { get; set; }

        bool IsExcludeFromProjections { get; set; }
    }
}
