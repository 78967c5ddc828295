/*
 * Identifies one component of a bolted connection by pairing the connection's object id with the
 * component's order number. Two instances with the same pair compare and hash as equal, so they
 * can serve as dictionary keys. A shared sentinel with a null id and order -1 stands for the
 * object type itself rather than a real component. write and read store and restore the pair
 * inside a versioned block in the same order, and the static ReadFromStream builds an empty
 * instance and fills it through read.
 */
using System;
using Pelvira;

namespace McKM
{
    public class BoltedConnectionCompID : IEquatable<BoltedConnectionCompID>, IMcStreamSerializable
    {
        /// <summary>
        /// Created on the first access through ObjTypeID and reused after that.
        /// </summary>
        static BoltedConnectionCompID m_ObjTypeID;

        McObjectId m_BoltedConnId;
        int m_iCompOrder;

        /// <summary>
        /// Leaves the id and the order at their defaults, and is called only by ReadFromStream
        /// before read fills them.
        /// </summary>
        BoltedConnectionCompID()
        {
        }

        public BoltedConnectionCompID(McObjectId boltConnId, int iCompOrder)
        {
            m_BoltedConnId = boltConnId;
            m_iCompOrder = iCompOrder;
        }
                
        public static BoltedConnectionCompID ObjTypeID
        {
            get
            {
                if(null == m_ObjTypeID)
                {
                    m_ObjTypeID = new BoltedConnectionCompID(McObjectId.Null, -1);
                }
                return m_ObjTypeID;
            }
        }

        /// <summary>
        /// Compares by value, so any instance holding McObjectId.Null and order -1 counts as the
        /// sentinel, not just the shared one.
        /// </summary>
        public bool IsObjTypeID()
        {
            return this.Equals(BoltedConnectionCompID.ObjTypeID);
        }

        /// <summary>
        /// Checks only the connection id, so every component of the same connection matches
        /// whatever its order.
        /// </summary>
        public bool CompareMcObjectId(McObjectId mcObjectId)
        {
            return m_BoltedConnId.Equals(mcObjectId);
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            return Equals(obj as BoltedConnectionCompID);
        }

        public bool Equals(BoltedConnectionCompID other)
        {
            if (null == other)
                return false;

            if (false == m_BoltedConnId.Equals(other.m_BoltedConnId))
                return false;

            if (m_iCompOrder != other.m_iCompOrder)
                return false;

            return true;
        }

        /// <summary>
        /// Adding both hashes keeps equal pairs on equal hashes, as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            return m_BoltedConnId.GetHashCode() + m_iCompOrder.GetHashCode();
        }

        public hresult write(McStream stream)
        {
            stream.PutVersion((short)MainVersion.eVersion_1, (short)SubVersion.eVersion_0);

            stream.PutId(m_BoltedConnId);
            stream.PutInt(m_iCompOrder);

            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Only the main version must match, and the sub version is read but not checked. Fields
        /// are read in the order write put them. A failed step returns e_Fail, and any field
        /// already read keeps its new value.
        /// </summary>
        public hresult read(McStream stream)
        {
            if (false == stream.GetVersion(out short mainVersion, out short subVersion))
                return hresult.e_Fail;
            if ((short)MainVersion.eVersion_1 != mainVersion)
                return hresult.e_Fail;

            if (false == stream.GetId(ref m_BoltedConnId))
                return hresult.e_Fail;
            if (false == stream.GetInt(out m_iCompOrder))
                return hresult.e_Fail;

            if (false == stream.ReadVersionBlockEnd())
                return hresult.e_Fail;

            return hresult.s_Ok;
        }

        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        public static hresult ReadFromStream(out BoltedConnectionCompID compId, McStream stream)
        {
            // compId is assigned before the stream check, so callers still receive an instance
            // when e_InvalidArg is returned.
            compId = new BoltedConnectionCompID();

            if (null == stream)
                return hresult.e_InvalidArg;

            return compId.read(stream);
        }
    }
}
