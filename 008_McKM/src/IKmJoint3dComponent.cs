using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;

namespace McKM
{
    /// <summary>A component of a 3D joint: a profile, plate or cutting of the joint, with its place in the joint's tree.</summary>
    public interface IKmJoint3dComponent
    {
        KmJoint3dComponentClass ComponentClass { get; }

        string Qualifier { get; }

        McObjectId ObjectId { get; }

        string Script { get; }

        KmJoint3dInstance Joint { get; }

        IKmJoint3dComponent Parent { get; }

        IKmJoint3dComponentCollection Children { get; }

        /// <summary>The object of the component: its profile, plate or cutting tool.</summary>
        object GetObject();

        /// <summary>The extension of the component of a type (its transformation ...), or null.</summary>
        T GetExtension<T>() where T : KmJoint3dComponentExtension;

        /// <summary>Adds the component's properties to the list; their count.</summary>
        int GetProperties(List<McDynamicProperty> properties);

        bool GetPropertyValue(string propertyName, out object value);

        bool SetPropertyValue(string propertyName, object value);
    }
}
