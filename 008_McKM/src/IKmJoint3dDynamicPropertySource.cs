/*
 * Contract for a 3D joint's dynamic properties: they are listed into a caller's list and read or
 * written by name, and TryModify takes KmJoint3dUpdateFlags.
 */
using Pelvira;
using System.Collections.Generic;

namespace McKM
{
    public interface IKmJoint3dDynamicPropertySource
    {
        int GetProperties(List<McDynamicProperty> properties);
        bool GetPropertyValue(string propertyName, out object value);
        bool SetPropertyValue(string propertyName, object value);
        void TryModify(KmJoint3dUpdateFlags updateFlags);
    }
}
