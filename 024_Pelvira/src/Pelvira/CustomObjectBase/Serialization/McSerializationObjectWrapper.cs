/*
 * Carries an arbitrary object through McSerializationInfo: OnMcSerialization writes Major 1, Minor
 * 0, an isObjNull flag and, only for a non-null object, the object under "WrappedObject";
 * OnMcDeserialization reads the same keys back, so both methods must keep the key names in step.
 */
namespace Pelvira.CustomObjectBase.Serialization
{
    using System;

    internal class McSerializationObjectWrapper : IMcSerializable
    {
        private static readonly hresult VersionError = unchecked((hresult)(int)0x8004BA10);

        private object m_WrappedObject = null;

        public McSerializationObjectWrapper(object wrappedObject)
        {
            this.m_WrappedObject = wrappedObject;
        }

        public virtual hresult OnMcDeserialization(McSerializationInfo info)
        {
            // Cleared first, so a rejected version or a set null flag leaves WrappedObject null
            // instead of its earlier value.
            this.m_WrappedObject = null;
            int iMajor = 0;
            int iMinor = 0;
            info.GetValue("Major", out iMajor);
            info.GetValue("Minor", out iMinor);
            // Only the major number is checked and Minor is read but unused, so data marked 1.5
            // loads while 2.0 returns VersionError.
            if (iMajor != 1)
            {
                GC.KeepAlive(this);
                return VersionError;
            }
            bool isObjNull = false;
            info.GetValue("isObjNull", out isObjNull);
            if (!isObjNull)
            {
                info.GetValue("WrappedObject", out this.m_WrappedObject);
            }
            GC.KeepAlive(this);
            return ECmError.eOk;
        }

        public virtual hresult OnMcSerialization(McSerializationInfo info)
        {
            info.Add("Major", 1);
            info.Add("Minor", 0);
            bool isObjNull = this.m_WrappedObject == null;
            info.Add("isObjNull", isObjNull);
            if (!isObjNull)
            {
                info.Add("WrappedObject", this.m_WrappedObject);
            }
            GC.KeepAlive(this);
            return ECmError.eOk;
        }

        public object WrappedObject
        {
            get
            {
                return this.m_WrappedObject;
            }
        }
    }
}
