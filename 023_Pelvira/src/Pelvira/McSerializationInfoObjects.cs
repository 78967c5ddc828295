using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Pelvira {
    /// <summary>
    /// The members of McSerializationInfo beside McSerializationInfo.CS.cs: nested objects that
    /// save and restore themselves, each under its own level of names.
    /// </summary>
    public sealed partial class McSerializationInfo {
        /// <summary>
        /// Writes an object through the OnMcSerialization of typeObject (the object's own type or
        /// one of its bases) under the name; its values are registered one level below it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Add(string name, object value, Type typeObject) {
            IMcSerializable objS = value as IMcSerializable;
            if (string.IsNullOrEmpty(name) || null == objS || null == typeObject) {
                return false;
            }
            string nameF = _MakeFullName(name);
            m_mapKeys[nameF] = true;
            hresult hr = _Call(objS, "OnMcSerialization", typeObject, name);
            m_mapObjResults[nameF] = hr;
            return (int)hr >= 0;
        }

        /// <summary>Reads an object written by Add under the name, through typeObject's OnMcDeserialization.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetObject(string name, IMcSerializable obj, Type typeObject) {
            if (string.IsNullOrEmpty(name) || null == obj || null == typeObject) {
                return false;
            }
            string nameF = _MakeFullName(name);
            if (!m_mapKeys.ContainsKey(nameF)) {
                return false;
            }
            hresult hr = _Call(obj, "OnMcDeserialization", typeObject, name);
            m_mapObjResults[nameF] = hr;
            return (int)hr >= 0;
        }

        /// <summary>
        /// Whether Add stores values of the type as they are (enums, stored as Int32, and objects
        /// aside); false before the first McSerializationInfo has made the list.
        /// </summary>
        internal static bool IsSupportedType(Type type) {
            return null != m_mapSupportedTypes && m_mapSupportedTypes.ContainsKey(type);
        }

        /// <summary>Writes version 1.1, the format of the geometry's own values.</summary>
        internal void AddVersion() {
            Add("Major", 1);
            Add("Minor", 1);
        }

        /// <summary>
        /// Reads the version written by AddVersion: s_Ok for 1, e_MakeMeProxy for a newer major
        /// version (the caller keeps the data as a proxy), e_Fail otherwise.
        /// </summary>
        internal hresult ReadVersion() {
            int major = -1;
            GetValue("Major", out major);
            if (major > 1) {
                return hresult.e_MakeMeProxy;
            }
            return 1 == major ? hresult.s_Ok : hresult.e_Fail;
        }

        private hresult _Call(IMcSerializable objS, string nameMethod, Type typeObject, string name) {
            _Start(name);
            try {
                MethodInfo mi = _GetMethod(objS, nameMethod, typeObject);
                // A type of an object of the core whose method is only McObject's keeps nothing of
                // its own (calling the object's own method here would recurse).
                object result = null != mi
                    ? _InvokeNotOverride(mi, objS, new object[] { this })
                    : objS is McObject ? hresult.e_NotImplemented
                    : (nameMethod == "OnMcSerialization" ? objS.OnMcSerialization(this) : objS.OnMcDeserialization(this));
                return result is hresult ? (hresult)result : hresult.e_Fail;
            }
            finally {
                _Stop();
            }
        }
    }
}
