using System.Collections.Generic;

namespace McKM
{
    /// <summary>The child components of a component of a 3D joint, or the root components of the joint.</summary>
    public interface IKmJoint3dComponentCollection : IEnumerable<IKmJoint3dComponent>
    {
        IKmJoint3dComponent this[int index] { get; }

        int Count { get; }
    }
}
