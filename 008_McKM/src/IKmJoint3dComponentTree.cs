using System;
using System.Collections.Generic;
using Pelvira;

namespace McKM
{
    /// <summary>The tree of the components of a 3D joint.</summary>
    public interface IKmJoint3dComponentTree
    {
        IKmJoint3dComponentCollection Components { get; }

        /// <summary>Calls the procedure for each component with its depth, while it returns true.</summary>
        bool Enumerate(Func<IKmJoint3dComponent, int, bool> enumProc);

        /// <summary>The component of an object, or null.</summary>
        IKmJoint3dComponent GetComponent(McObjectId objectId);

        /// <summary>The component of a qualifier, or null.</summary>
        IKmJoint3dComponent GetComponent(string qualifier);

        /// <summary>Adds the ids of the objects of the components of the classes; their count.</summary>
        int GetComponentIds(HashSet<KmJoint3dComponentClass> componentClasses, ICollection<McObjectId> componentIdCollection);

        /// <summary>Adds the components of the classes; their count.</summary>
        int GetComponents(HashSet<KmJoint3dComponentClass> componentClasses, ICollection<IKmJoint3dComponent> componentCollection);
    }
}
