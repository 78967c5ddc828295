using System;
using System.Collections.Generic;
using Pelvira;

namespace McKM {
    /// <summary>
    /// This class represents the (unique) ID for a component of a bolted connection in Mc. (or SpecTypeRef)
    /// </summary>
    public class SpecTypeID : IEquatable<SpecTypeID>, IMcStreamSerializable {
        private string m_strTypeRef = string.Empty;
        private string m_strSubtypeRef = string.Empty;

        /// <summary>
        /// Initializes a new instance of the SpecTypeID class
        /// </summary>
        /// <param name="strTypeRef">Component's TypeRef</param>
        /// <param name="strSubtypeRef">Component's SubtypeRef</param>
        public SpecTypeID(string strTypeRef, string strSubtypeRef) {
            m_strTypeRef = strTypeRef;
            m_strSubtypeRef = strSubtypeRef;
        }

        /// <summary>
        /// Component's TypeRef
        /// </summary>
        public string TypeRef {
            get { return m_strTypeRef; }
        }

        /// <summary>
        /// Component's SubtypeRef
        /// </summary>
        public string SubtypeRef {
            get { return m_strSubtypeRef; }
        }

        #region serialization       
        /// <summary>Save to stream.</summary>
        /// <param name="stream">Stream</param>
        /// <returns>Error code</returns>
        public hresult write(McStream stream) {
            stream.PutVersion(1, 0); // class version
            // Read expects the type ref before the subtype ref, so keep this order.
            stream.PutString(m_strTypeRef); // serialize type ref
            stream.PutString(m_strSubtypeRef); // serialize subtype ref
            stream.WriteVersionBlockEnd();
            return hresult.S_OK;
        }
        /// <summary>Read from stream.</summary>
        /// <param name="stream">Stream</param>
        /// <returns>Error code</returns>
        public hresult read(McStream stream) {
            short iClassVersion, iAssemblyVersion;
            if (!stream.GetVersion(out iClassVersion, out iAssemblyVersion)) return hresult.E_FAIL;
            // Only the class version is checked; the assembly version is read but not used.
            if (iClassVersion != 1) return hresult.E_MCSTREAM_VERSIONFAILED;

            if (!stream.GetString(out m_strTypeRef)) return hresult.E_FAIL;
            if (!stream.GetString(out m_strSubtypeRef)) return hresult.E_FAIL;

            if (!stream.ReadVersionBlockEnd())
                return hresult.E_FAIL;
            return hresult.S_OK;
        }
        public bool SupportMcStreamSerialization() {
            return true;
        }
        #endregion

        public override bool Equals(Object obj) {
            if (obj == null) return false;
            // A non-SpecTypeID object becomes null here and so compares unequal.
            return Equals(obj as SpecTypeID);
        }
        public bool Equals(SpecTypeID other) {
            if (other == null) { return false; }

            // Case-sensitive, culture-insensitive comparison. Both references must be non-null, or
            // Equals and GetHashCode throw.
            if (!m_strTypeRef.Equals(other.m_strTypeRef)) {
                return false;
            }
            if (!m_strSubtypeRef.Equals(other.m_strSubtypeRef)) {
                return false;
            }
            return true;
        }
        public override int GetHashCode() {
            // Swapped pairs such as ("A", "B") and ("B", "A") hash alike but are not equal. The
            // sum wraps on overflow in the default unchecked context.
            return  m_strTypeRef.GetHashCode()
                  + m_strSubtypeRef.GetHashCode();
        }
    }

    /// <summary>
    /// Bolted connection's component ID data 
    /// </summary>
    public class BoltedConnectionCompID : IEquatable<BoltedConnectionCompID>, IMcStreamSerializable {
        private KmBoltedConnectionInstance.ComponentType m_ComponentType = KmBoltedConnectionInstance.ComponentType.Undefined;
        private static Dictionary<KmBoltedConnectionInstance.ComponentType, BoltedConnectionCompID> m_CompTypeToID;
        private static Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.ComponentType> m_CompIDToType;

        /// <summary>
        /// A list of bolted connection's component types that are supported in AT.
        /// </summary>
        public static readonly HashSet<KmBoltedConnectionInstance.ComponentType> IncludedComponentTypes
            = new HashSet<KmBoltedConnectionInstance.ComponentType> {
                KmBoltedConnectionInstance.ComponentType.Bolt,
                KmBoltedConnectionInstance.ComponentType.TieStud,
                KmBoltedConnectionInstance.ComponentType.Nut,
                KmBoltedConnectionInstance.ComponentType.Washer,
                KmBoltedConnectionInstance.ComponentType.Rivet
            };

        /// <summary>
        /// The dictionary must be assigned before the loop. GetIdForComponentType looks it up,
        /// misses while it is still empty, and so builds each type-id as (McObjectId.Null, order
        /// -1, type). IncludedComponentTypes is already filled because field initializers run
        /// before this body.
        /// </summary>
        static BoltedConnectionCompID() {
            m_CompTypeToID = new Dictionary<KmBoltedConnectionInstance.ComponentType, BoltedConnectionCompID>();
            foreach (var compType in IncludedComponentTypes) {
                m_CompTypeToID[compType] = GetIdForComponentType(compType);
            }

            // Reverse map keyed by value equality, so any instance equal to a singleton finds its
            // component type here.
            m_CompIDToType = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.ComponentType>();
            foreach (var kv in m_CompTypeToID) {
                m_CompIDToType[kv.Value] = kv.Key;
            }
        }

        /// <summary>
        /// Leaves the default id, order 0 and Undefined type, for read to fill in.
        /// </summary>
        private BoltedConnectionCompID() { }

        /// <summary>
        /// Initializes a new instance of the BoltedConnectionCompId class
        /// </summary>
        /// <param name="boltConnId">Bolted connection's id</param>
        /// <param name="iCompOrder">Bolted connection's component order</param>
        /// <param name="compType">Bolted connection's component type</param>
        public BoltedConnectionCompID(McObjectId boltConnId, int iCompOrder, KmBoltedConnectionInstance.ComponentType compType) {
            m_BoltedConnId = boltConnId;
            m_iCompOrder = iCompOrder;
            m_ComponentType = compType;
        }

        /// <summary>
        /// Bolted connection's component type
        /// </summary>
        public KmBoltedConnectionInstance.ComponentType ComponentType {
            get { return m_ComponentType; }
        }

        /// <summary>
        /// Gets the singleton id for a given component type.
        /// </summary>
        /// <param name="compType">The KmBoltedConnectionInstance.ComponentType for which to get an ID.</param>
        /// <returns>
        /// A singleton (type-)id for given component type.
        /// If the component type is not compatible with this id, an empty (erroneous) id is returned.
        /// </returns>
        public static BoltedConnectionCompID GetIdForComponentType(KmBoltedConnectionInstance.ComponentType compType) {
            BoltedConnectionCompID compId;
            if(!m_CompTypeToID.TryGetValue(compType, out compId)) {
                // Types outside IncludedComponentTypes get a fresh instance on every call. It is
                // never cached, and IsCompTypeID returns false for it.
                compId = new BoltedConnectionCompID(McObjectId.Null, -1, compType);
            }
            return compId;
        }

        /// <summary>
        /// If this BoltedConnectionCompID is a singleton type-id.
        /// </summary>
		public bool IsCompTypeID() {
            // Compares by value, not by reference. Any id built with McObjectId.Null, order -1 and
            // an included type counts as a type-id.
            return m_CompIDToType.ContainsKey(this);
        }


        /// <summary>
        /// Return if this component's bolted connection id is equal to a given mcObjId
        /// </summary>
        /// <param name="mcObjectId">Other object id</param>
        /// <returns>true if this component belongs to the bolted connection with the given id.</returns>
        public bool CompareMcObjectId(McObjectId mcObjectId) {
            return m_BoltedConnId.Equals(mcObjectId);

        }

        public override bool Equals(Object obj) {
            if (obj == null) return false;
            return Equals(obj as BoltedConnectionCompID);
        }
        public bool Equals(BoltedConnectionCompID other) {
            if (other == null) { return false; }

            if (!m_BoltedConnId.Equals(other.m_BoltedConnId)) {
                return false;
            }
            if (m_iCompOrder != other.m_iCompOrder) {
                return false;
            }
            if (m_ComponentType != other.m_ComponentType) {
                return false;
            }
            return true;
        }
        public override int GetHashCode() {
            // Uses the same three fields as Equals, so equal ids hash alike.
            return m_BoltedConnId.GetHashCode() + (m_iCompOrder, m_ComponentType).GetHashCode();
        }

        #region serialization
        /// <summary>
        /// Equality and hashing depend on these fields as well as the component type.
        /// </summary>
        private McObjectId m_BoltedConnId;
        private int m_iCompOrder;

        /// <summary>Save to stream.</summary>
        /// <param name="stream">Stream</param>
        /// <returns>Error code</returns>
        public hresult write(McStream stream) {
            // The second number is the assembly version that read uses to decide whether the
            // component type follows.
            stream.PutVersion(1, 1); // class version
            stream.PutId(m_BoltedConnId); // serialize bolted connection id
            stream.PutInt(m_iCompOrder); // serialize component index
            stream.PutEnumerable<KmBoltedConnectionInstance.ComponentType>(m_ComponentType); // serialize component type
            stream.WriteVersionBlockEnd();
            return hresult.S_OK;
        }
        /// <summary>Read from stream.</summary>
        /// <param name="stream">Stream</param>
        /// <returns>Error code</returns>
        public hresult read(McStream stream) {
            short iClassVersion, iAssemblyVersion;
            if (!stream.GetVersion(out iClassVersion, out iAssemblyVersion)) return hresult.E_FAIL;
            // The class version must stay 1 for older drawings to load. Add new fields behind the
            // assembly version, as the component type is.
            if (iClassVersion != 1) return hresult.E_MCSTREAM_VERSIONFAILED;

            if (!stream.GetId(ref m_BoltedConnId)) return hresult.E_FAIL;
            if (!stream.GetInt(out m_iCompOrder)) return hresult.E_FAIL;
            // The component type exists only from assembly version 1 on. A block written as
            // PutVersion(1, 0) has no type, so m_ComponentType keeps its current value; after
            // ReadFromStream that is Undefined.
            if (iAssemblyVersion >= 1) { 
                if (!stream.GetEnumerable<KmBoltedConnectionInstance.ComponentType>(ref m_ComponentType)) return hresult.E_FAIL;
            }
     
            if (!stream.ReadVersionBlockEnd())
                return hresult.E_FAIL;
            return hresult.S_OK;
        }
        public bool SupportMcStreamSerialization() {
            return true;
        }

        /// <summary>
        /// Create instance from file. Caller is responsible for clean up.
        /// </summary>
        /// <param name="compId">Out param, new instance of component id.</param>
        /// <param name="stream">Stream</param>
        /// <returns> Returns S_OK if success or an appropriate error code. </returns>
        public static hresult ReadFromStream(out BoltedConnectionCompID compId, McStream stream) {
            // Assigned before the null check, so the out parameter is a non-null default instance
            // even when E_INVALIDARG or a read error is returned.
            compId = new BoltedConnectionCompID();
            if (stream == null) return hresult.E_INVALIDARG;
            return compId.read(stream);
        }
        #endregion
    }
}
