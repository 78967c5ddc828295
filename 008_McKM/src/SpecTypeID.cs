/*
 * Names a specification type by a type reference and a subtype reference, with value equality over
 * both strings so instances can be compared and used as keys. write puts both strings into a
 * versioned block, and read takes them back in the same order, accepting only main version 1.
 */
using System;

namespace McKM
{
    public class SpecTypeID : IEquatable<SpecTypeID>, Pelvira.IMcStreamSerializable
    {
        /// <summary>
        /// Both references start empty and are replaced by the constructor and by read.
        /// </summary>
        string m_strTypeRef = string.Empty;
        string m_strSubtypeRef = string.Empty;

        public SpecTypeID(string strTypeRef, string strSubtypeRef)
        {
            m_strTypeRef = strTypeRef;
            m_strSubtypeRef = strSubtypeRef;
        }

        public string TypeRef { get { return m_strTypeRef; } }
        public string SubtypeRef { get { return m_strSubtypeRef; } }

        public Pelvira.hresult write(Pelvira.McStream stream)
        {
            stream.PutVersion((short)MainVersion.eVersion_1, (short)SubVersion.eVersion_0);
            stream.PutString(m_strTypeRef);
            stream.PutString(m_strSubtypeRef);
            stream.WriteVersionBlockEnd();
            return Pelvira.hresult.s_Ok;
        }

        /// <summary>
        /// Each step returns e_Fail on failure, and a string read before a later step fails stays
        /// overwritten.
        /// </summary>
        public Pelvira.hresult read(Pelvira.McStream stream)
        {
            if (false == stream.GetVersion(out short mainVersion, out short subVersion))
                return Pelvira.hresult.e_Fail;
            if ((short)MainVersion.eVersion_1 != mainVersion)
                return Pelvira.hresult.e_Fail;

            if (false == stream.GetString(out m_strTypeRef))
                return Pelvira.hresult.e_Fail;
            if (false == stream.GetString(out m_strSubtypeRef))
                return Pelvira.hresult.e_Fail;

            if (false == stream.ReadVersionBlockEnd())
                return Pelvira.hresult.e_Fail;

            return Pelvira.hresult.s_Ok;
        }

        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return Equals(obj as SpecTypeID);
        }

        /// <summary>
        /// String.Equals here is ordinal and case-sensitive, so "Bolt" and "bolt" differ.
        /// </summary>
        public bool Equals(SpecTypeID other)
        {
            if (other == null)
                return false;
            if (false == m_strTypeRef.Equals(other.m_strTypeRef))
                return false;
            if (false == m_strSubtypeRef.Equals(other.m_strSubtypeRef))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Summing the two hashes gives ("A","B") and ("B","A") the same hash, though Equals
            // tells them apart.
            return m_strTypeRef.GetHashCode() + m_strSubtypeRef.GetHashCode();
        }
    }
}
