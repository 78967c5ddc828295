/*
 * Serializable type whose deserialization constructor and GetObjectData are both empty, so
 * serializing an instance writes no values and deserializing it reads none back.
 */
using System;
using System.Security.Principal;
using System.Security.Policy;

namespace Pelvira.CustomObjectBase.Serialization
{
    [Serializable]
    internal class FakeNetFrameworkSerializationType : System.Runtime.Serialization.ISerializable
    {
        public FakeNetFrameworkSerializationType(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }
    }
}
