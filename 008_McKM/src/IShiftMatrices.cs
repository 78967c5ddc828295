using System.Collections.Generic;
using Pelvira.Geometry;

namespace McKM
{
    /// <summary>Gives the shifts that place copies of an object (one matrix each).</summary>
    public interface IShiftMatrices
    {
        IEnumerable<Matrix3d> GetMatrices();
    }
}
