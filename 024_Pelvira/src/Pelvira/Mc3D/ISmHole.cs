/*
 * Hole settings: the profile id, a thickness value, and flags for in-thickness, cutting and
 * opposite direction.
 */
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace Pelvira.Mc3D
{
    public interface ISmHole : ISmFeature
    {
        McObjectId ProfileID { get; set; }

        bool InThickness { get; set; }

        bool IsCutting { get; set; }

        bool IsOppositeDirection { get; set; }

        double Thickness { get; set; }
    }
}
