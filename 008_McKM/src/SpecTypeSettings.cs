/*
 * Holds the display and inclusion settings of one specification type. Each property is a
 * dictionary keyed by object id: the McObjectId.Null entry carries the type-wide value, and any
 * other entry carries a per-object override that is kept only while it differs from that value.
 * Static predicates on the type's TypeRef and SubtypeRef decide which properties a type uses, and
 * the constructors and the XML writer and reader consult them. Type-wide setters drop existing
 * overrides, and per-object setters compare against the aggregate getter before storing. Settings
 * round-trip through a versioned McStream block, with either type-wide values only or all entries,
 * and through attributes of a SpecType XML element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Pelvira;
using Multicad.ApplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

using McKM.UI.ViewModels;

namespace McKM
{
    /// <summary>
    /// Serializes through the write and read pair on McStream plus SupportMcStreamSerialization.
    /// The bolted-connection mark content is keyed by BoltedConnectionCompID instead of McObjectId.
    /// There, the ids returned by GetIdForComponentType play the role that the Null id plays in
    /// every other dictionary.
    /// </summary>
    public class SpecTypeSettings : IMcStreamSerializable
    {
        /// <summary>
        /// XML attribute names shared by write(XmlDocument, XmlElement) and read(XmlElement). Both
        /// sides must use the same constant for each property, because read skips an attribute it
        /// cannot find and leaves that property without a type-wide entry.
        /// </summary>
        private const string m_TypeRefXmlAttr = "TypeRef";
        private const string m_SubtypeRefXmlAttr = "SubtypeRef";

        private const string m_IsIncludedXmlAttr = "IsIncluded";

        private const string m_PresentTypeXmlAttr = "PresentType";

        private const string m_ShowSectionHatchXmlAttr = "ShowSectionHatch";

        private const string m_ShowHolesXmlAttr = "ShowHoles";

        private const string m_MarkNoteTypeXmlAttr = "MarkNoteType";

        private const string m_MarkContentTypeXmlAttr = "MarkContentType";

        /// <summary>
        /// Used only for a type that has both the KmObject mark note and the bolted-connection mark
        /// note. For other Part types, the bolted-connection mark note is written under
        /// MarkNoteType, so that attribute name carries different enums for different types.
        /// </summary>
        private const string m_BoltedConnMarkNoteTypeXmlAttr = "BoltedConnMarkNoteType";

        /// <summary>
        /// Version stamped by both the McStream and XML writers. Readers reject any other major.
        /// The stream reader uses minor to decide which trailing sections exist: 1 adds mark note
        /// and content, 2 adds bolted-connection note and content, and 3 adds bolted-connection
        /// present type.
        /// </summary>
        private const int m_Major = 1;
        private const int m_Minor = 3;


        // Default values

        private const bool DEFVALUE_IsIncluded = false;

        /// <summary>
        /// Type-wide values that the SpecTypeID constructor seeds into the Null entries. The
        /// aggregate getters also report these when a dictionary has no Null entry, as happens for
        /// properties a type does not use.
        /// </summary>
        private const KmObject.KmPresentType DEFVALUE_PresentType = KmObject.KmPresentType.kExact;

        private const bool DEFVALUE_ShowSectionHatch = false;

        private const bool DEFVALUE_ShowHoles = false;

        private const KmObject.KmMarkNoteType DEFVALUE_MarkNoteType = KmObject.KmMarkNoteType.kNone;

        private const KmObject.KmMarkContentType DEFVALUE_MarkContentType = KmObject.KmMarkContentType.kPosition;

        private const KmBoltedConnectionInstance.MarkNoteType DEFVALUE_BoltedConnMarkNoteType
            = KmBoltedConnectionInstance.MarkNoteType.None;

        /// <summary>
        /// One default shared by every component-type key seeded in the constructor and when
        /// GetBoltedConnMarkContentType rebuilds a missing dictionary.
        /// </summary>
        private const KmBoltedConnectionInstance.MarkNoteFlags DEFVALUE_BoltedConnMarkContentType
            = KmBoltedConnectionInstance.MarkNoteFlags.None;

        private const KmBoltedConnectionInstance.ViewType2D DEFVALUE_BoltedConnPresentType
            = KmBoltedConnectionInstance.ViewType2D.Full;


        /// <summary>
        /// Identifies the specification type by TypeRef and SubtypeRef. The empty pair set here is
        /// only kept by the private constructor until read replaces it.
        /// </summary>
        private SpecTypeID m_ID = new SpecTypeID(string.Empty, string.Empty);

        /// <summary>
        /// In each dictionary below, McObjectId.Null maps to the type-wide value and other ids map
        /// to per-object overrides. A dictionary for a property the type does not use stays empty,
        /// because the constructors seed only the used ones.
        /// </summary>
        private Dictionary<McObjectId, bool> m_IsIncluded_Dict = new Dictionary<McObjectId, bool>();

        private Dictionary<McObjectId, KmObject.KmPresentType> m_PresentType_Dict
            = new Dictionary<McObjectId, KmObject.KmPresentType>();

        private Dictionary<McObjectId, bool> m_ShowSectionHatch_Dict
            = new Dictionary<McObjectId, bool>();

        private Dictionary<McObjectId, bool> m_ShowHoles_Dict = new Dictionary<McObjectId, bool>();

        private Dictionary<McObjectId, KmObject.KmMarkNoteType> m_MarkNoteType_Dict
            = new Dictionary<McObjectId, KmObject.KmMarkNoteType>();

        private Dictionary<McObjectId, KmObject.KmMarkContentType> m_MarkContentType_Dict
            = new Dictionary<McObjectId, KmObject.KmMarkContentType>();

        private Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType> m_BoltedConnMarkNoteType_Dict
            = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>();

        /// <summary>
        /// The keys returned by BoltedConnectionCompID.GetIdForComponentType hold the type-wide
        /// flags of each component type, such as Bolt, TieStud, Nut, Washer and Rivet. Every other
        /// key carries both a component type and an object, and holds that object's override for
        /// that component.
        /// </summary>
        private Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags> m_BoltedConnMarkContentType_Dict
            = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>();

        private Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D> m_BoltedConnPresentType_Dict
            = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>();

        //------------------------------------------------------------------------------------------------------//

        /// <summary>
        /// Copy-конструктор.
        /// </summary>
        /// <param name="specTypeSettings">Копируемый объект.</param>
        public SpecTypeSettings(SpecTypeSettings specTypeSettings)
        {
            // Builds a new SpecTypeID from the source's strings. Each used dictionary is copied
            // into a new instance, so adding or removing entries on either object leaves the other
            // one unchanged.
            m_ID = new SpecTypeID(specTypeSettings.ID.TypeRef, specTypeSettings.ID.SubtypeRef);
            m_IsIncluded_Dict = new Dictionary<McObjectId, bool>(specTypeSettings.m_IsIncluded_Dict);
            // Only dictionaries for properties the type uses are copied. The rest keep the empty
            // dictionaries from the field initializers, so any entries the source held for unused
            // properties are not carried over.
            if (ArePresentTypeRequired(m_ID))
            {
                m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>(specTypeSettings.m_PresentType_Dict);
            }

            if (AreSectionHatchRequired(m_ID))
            {
                m_ShowSectionHatch_Dict
                    = new Dictionary<McObjectId, bool>(specTypeSettings.m_ShowSectionHatch_Dict);
            }

            if (AreShowHolesRequired(m_ID))
            {
                m_ShowHoles_Dict = new Dictionary<McObjectId, bool>(specTypeSettings.m_ShowHoles_Dict);
            }

            if (AreMarkNoteTypeRequired(m_ID))
            {
                m_MarkNoteType_Dict
                    = new Dictionary<McObjectId, KmObject.KmMarkNoteType>(specTypeSettings.m_MarkNoteType_Dict);
            }

            if (AreMarkContentTypeRequired(m_ID))
            {
                m_MarkContentType_Dict
                    = new Dictionary<McObjectId, KmObject.KmMarkContentType>(specTypeSettings.m_MarkContentType_Dict);
            }

            if (AreBoltedConnectionMarkNoteTypeRequired(m_ID))
            {
                m_BoltedConnMarkNoteType_Dict
                    = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>(specTypeSettings.m_BoltedConnMarkNoteType_Dict);
            }

            if (AreBoltedConnectionMarkContentTypeRequired(m_ID))
            {
                m_BoltedConnMarkContentType_Dict
                    = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>(specTypeSettings.m_BoltedConnMarkContentType_Dict);
            }

            if (AreBoltedConnectionPresentTypeRequired(m_ID))
            {
                m_BoltedConnPresentType_Dict
                    = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>(specTypeSettings.m_BoltedConnPresentType_Dict);
            }
        }

        /// <summary>
        /// Used by ReadFromStream and ReadFromXml, which fill m_ID and the dictionaries through
        /// read. Until then the field initializers leave every dictionary empty and the id built
        /// from two empty strings.
        /// </summary>
        private SpecTypeSettings()
        { }

        /// <summary>
        /// Seeds the Null entry of each property the type uses with its default, so every aggregate
        /// getter finds a type-wide value. Inclusion is seeded for every type, whatever its TypeRef
        /// or SubtypeRef.
        /// </summary>
        public SpecTypeSettings(SpecTypeID typeID)
        {
            m_ID = typeID;

            m_IsIncluded_Dict[McObjectId.Null] = DEFVALUE_IsIncluded;

            if (ArePresentTypeRequired(m_ID))
            {
                m_PresentType_Dict[McObjectId.Null] = DEFVALUE_PresentType;
            }

            if (AreSectionHatchRequired(m_ID))
            {
                m_ShowSectionHatch_Dict[McObjectId.Null] = DEFVALUE_ShowSectionHatch;
            }

            if (AreShowHolesRequired(m_ID))
            {
                m_ShowHoles_Dict[McObjectId.Null] = DEFVALUE_ShowHoles;
            }

            if (AreMarkNoteTypeRequired(m_ID))
            {
                m_MarkNoteType_Dict[McObjectId.Null] = DEFVALUE_MarkNoteType;
            }

            if (AreMarkContentTypeRequired(m_ID))
            {
                m_MarkContentType_Dict[McObjectId.Null] = DEFVALUE_MarkContentType;
            }

            if (AreBoltedConnectionMarkNoteTypeRequired(m_ID))
            {
                m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = DEFVALUE_BoltedConnMarkNoteType;
            }

            // This property has no Null entry. Instead one component-type key per component is
            // seeded. The count checks in SetBoltedConnMarkContentType and the type-wide stream
            // section compare against BoltedConnectionCompID.IncludedComponentTypes, not against
            // these five keys.
            if (AreBoltedConnectionMarkContentTypeRequired(m_ID))
            {
                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Bolt)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.TieStud)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Nut)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Washer)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Rivet)]
                    = DEFVALUE_BoltedConnMarkContentType;
            }

            if (AreBoltedConnectionPresentTypeRequired(m_ID))
            {
                m_BoltedConnPresentType_Dict[McObjectId.Null] = DEFVALUE_BoltedConnPresentType;
            }
        }

        //------------------------------------------------------------------------------------------------------//

        public SpecTypeID ID
        {
            get { return m_ID; }
        }

        //------------------------------------------------------------------------------------------------------//

        public static bool ArePresentTypeRequired(SpecTypeID typeID)
        {
            // Column and Profile subtypes of any TypeRef except Part use the KmObject present
            // type. For example, SubtypeRef "ProfileI" with a non-Part TypeRef qualifies. TypeRef
            // "Part" with SubtypeRef "ColumnX" does not qualify, and gets the bolted-connection
            // present type instead. Matching is by prefix on SubtypeRef and by exact Equals on
            // TypeRef.
            return (typeID.SubtypeRef.StartsWith("Column")
                || typeID.SubtypeRef.StartsWith("Profile")) && !typeID.TypeRef.Equals("Part");
        }

        public static bool AreSectionHatchRequired(SpecTypeID typeID)
        {
            // Same condition as ArePresentTypeRequired, so every type with a KmObject present type
            // also has a section-hatch setting, and no other type has one.
            return (typeID.SubtypeRef.StartsWith("Column")
                || typeID.SubtypeRef.StartsWith("Profile")) && !typeID.TypeRef.Equals("Part");
        }

        public static bool AreShowHolesRequired(SpecTypeID typeID)
        {
            // Only the exact, case-sensitive TypeRef "Part" uses show holes. The three
            // bolted-connection predicates below use the same test, so these four properties
            // always appear together.
            return typeID.TypeRef.Equals("Part");
        }

        public static bool AreMarkNoteTypeRequired(SpecTypeID typeID)
        {
            // Plate, Column and Profile subtypes use the KmObject mark note whatever their
            // TypeRef. A Part with one of these subtypes therefore has this mark note and the
            // bolted-connection mark note, and the XML code picks attribute names from that
            // overlap.
            return typeID.SubtypeRef.StartsWith("Plate")
                || typeID.SubtypeRef.StartsWith("Column")
                || typeID.SubtypeRef.StartsWith("Profile");
        }

        public static bool AreMarkContentTypeRequired(SpecTypeID typeID)
        {
            // Same condition as AreMarkNoteTypeRequired, so KmObject mark note and mark content
            // are always present together.
            return typeID.SubtypeRef.StartsWith("Plate")
                || typeID.SubtypeRef.StartsWith("Column")
                || typeID.SubtypeRef.StartsWith("Profile");
        }

        public static bool AreBoltedConnectionMarkNoteTypeRequired(SpecTypeID typeID)
        {
            return typeID.TypeRef.Equals("Part");
        }

        public static bool AreBoltedConnectionMarkContentTypeRequired(SpecTypeID typeID)
        {
            // When this holds, the constructor seeds the component-type keys. The XML code then
            // writes and reads one MarkContentType attribute per included component type.
            return typeID.TypeRef.Equals("Part");
        }

        public static bool AreBoltedConnectionPresentTypeRequired(SpecTypeID typeID)
        {
            // Part types only. Because ArePresentTypeRequired excludes Part, a type uses at most
            // one of the two present-type dictionaries.
            return typeID.TypeRef.Equals("Part");
        }

        //------------------------------------------------------------------------------------------------------//

        public void ClearPropertiesOverride(ProjectionSettings projectionSettings)
        {
            // Resets the type-wide present type from the projection settings. Going through the
            // type-wide setters also discards every per-object override of that property. Non-Part
            // Column or Profile types take the value as is, although a kUndefined value is
            // rejected by SetPresentType and changes nothing. Part types map the value to a
            // bolted-connection view. All other types are left untouched.
            if (ArePresentTypeRequired(ID))
            {
                SetPresentType(projectionSettings.PresentType);
                return;
            }

            if (AreBoltedConnectionPresentTypeRequired(ID))
            {
                // kSimple and kExact both give a Full bolted view. Any other present type,
                // kUndefined included, falls through to PermanentBolts.
                if (projectionSettings.PresentType == KmObject.KmPresentType.kSimple
                    || projectionSettings.PresentType == KmObject.KmPresentType.kExact)
                {
                    SetBoltedConnPresentType(KmBoltedConnectionInstance.ViewType2D.Full);
                    return;
                }
                SetBoltedConnPresentType(KmBoltedConnectionInstance.ViewType2D.PermanentBolts);
            }
        }

        public void ClearPropertiesOverride(McObjectId objectId)
        {
            // Removes the object's entry in every dictionary, inclusion included.
            // Dictionary.Remove ignores missing keys, so an object without overrides is
            // unaffected. Passing McObjectId.Null would delete the type-wide entries, after which
            // the getters report their defaults.
            m_IsIncluded_Dict.Remove(objectId);

            m_PresentType_Dict.Remove(objectId);

            m_ShowSectionHatch_Dict.Remove(objectId);

            m_ShowHoles_Dict.Remove(objectId);

            m_MarkNoteType_Dict.Remove(objectId);

            m_MarkContentType_Dict.Remove(objectId);

            m_BoltedConnMarkNoteType_Dict.Remove(objectId);

            // Keys are gathered into a separate list first, because a Dictionary cannot be
            // modified while its key collection is being enumerated.
            foreach (var key in GetAllKeysForObject(objectId))
            {
                m_BoltedConnMarkContentType_Dict.Remove(key);
            }

            m_BoltedConnPresentType_Dict.Remove(objectId);
        }

        /// <summary>
        /// Returns every bolted-connection mark content key whose object part matches the given id,
        /// across all component types. Whether a key matches is decided by
        /// BoltedConnectionCompID.CompareMcObjectId.
        /// </summary>
        private List<BoltedConnectionCompID> GetAllKeysForObject(McObjectId mcObjectId)
        {
            List<BoltedConnectionCompID> result = new List<BoltedConnectionCompID>();
            foreach (BoltedConnectionCompID key in m_BoltedConnMarkContentType_Dict.Keys)
            {
                if (key.CompareMcObjectId(mcObjectId))
                {
                    result.Add(key);
                }
            }

            return result;
        }

        public bool IsAnyObjectPropertyOverriden(McObjectId objectId)
        {
            // Reports whether the object has a value differing from the type-wide one in any
            // property except inclusion, which is not checked here. Each per-object getter is
            // tried in turn and the first override ends the search. If none is found, the final
            // return passes on a false flag.
            bool isOverridden = false;

            GetPresentType(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            GetShowSectionHatch(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            GetShowHoles(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            GetMarkNoteType(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            GetMarkContentType(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            GetBoltedConnMarkNoteType(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            // One object can hold several bolted-connection content overrides, one per component,
            // so each matching key is checked separately.
            foreach (var key in GetAllKeysForObject(objectId))
            {
                GetBoltedConnMarkContentType(key, out isOverridden);
                if (isOverridden)
                {
                    return true;
                }
            }

            GetBoltedConnPresentType(objectId, out isOverridden);
            if (isOverridden)
            {
                return true;
            }

            return isOverridden;
        }

        public void ClearObjectPropertyOverride(PropertyID propID, McObjectId objectId)
        {
            // Clears one property of one object, chosen by PropertyID. The Beam, Column and Plate
            // variants of mark note and mark content share a single dictionary. Properties not
            // listed here, inclusion among them, hit the default branch and nothing is removed.
            switch (propID.Property)
            {
                default:
                    return;
                case PropertyID.eProperty.SpecType_PresentType:
                    ClearOverridePresentType(objectId);
                    return;
                case PropertyID.eProperty.SpecType_ShowSectionHatch:
                    ClearOverrideShowSectionHatch(objectId);
                    return;
                case PropertyID.eProperty.SpecType_ShowHoles:
                    ClearOverrideShowHoles(objectId);
                    return;
                case PropertyID.eProperty.SpecType_MarkNoteType_Beam:
                case PropertyID.eProperty.SpecType_MarkNoteType_Column:
                case PropertyID.eProperty.SpecType_MarkNoteType_Plate:
                    ClearOverrideMarkNoteType(objectId);
                    return;
                case PropertyID.eProperty.SpecType_MarkContentType_Beam:
                case PropertyID.eProperty.SpecType_MarkContentType_Column:
                case PropertyID.eProperty.SpecType_MarkContentType_Plate:
                    ClearOverrideMarkContentType(objectId);
                    return;
                case PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection:
                    ClearOverrideBoltedConnMarkNoteType(objectId);
                    return;
                case PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection:
                {
                    // The component to clear comes from the BoltConnCompPropertyID subtype, not
                    // from objectId. A plain PropertyID leaves the switch through break, and
                    // nothing is removed.
                    BoltConnCompPropertyID propIdMarkOverride = propID as BoltConnCompPropertyID;
                    if (propIdMarkOverride == null)
                    {
                        break;
                    }
                    ClearOverrideBoltedConnMarkContentType(propIdMarkOverride.BoltedConnectionCompID);
                    return;
                }
                case PropertyID.eProperty.SpecType_PresentType_BoltedConnection:
                    ClearOverrideBoltedConnPresentType(objectId);
                    return;
            }
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetIsIncluded(out bool isIncluded, out bool isOverridden)
        {
            // Returns the type-wide inclusion and whether any object differs from it. Unlike the
            // other aggregate getters, it creates the dictionary or the Null entry with the
            // default when missing. That guarantees SetIsIncluded(McObjectId, bool) a dictionary
            // and a base value to compare against.
            isIncluded = DEFVALUE_IsIncluded;
            isOverridden = false;

            if (m_IsIncluded_Dict == null)
            {
                m_IsIncluded_Dict = new Dictionary<McObjectId, bool>();
                m_IsIncluded_Dict[McObjectId.Null] = DEFVALUE_IsIncluded;
            }

            if (!m_IsIncluded_Dict.ContainsKey(McObjectId.Null))
            {
                m_IsIncluded_Dict[McObjectId.Null] = DEFVALUE_IsIncluded;
            }

            isIncluded = m_IsIncluded_Dict[McObjectId.Null];

            // Stops at the first non-Null entry whose value differs. Entries equal to the
            // type-wide value, which a full stream read can load, do not count as overrides.
            foreach (McObjectId key in m_IsIncluded_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_IsIncluded_Dict[key] != isIncluded)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the type-wide inclusion and discards overrides. The dictionary is cleared when it
        /// holds more than one entry, or exactly one entry that is not Null. For example, {Null:
        /// false, A: true} has count 2, is cleared, and ends as {Null: true}. {Null: false} alone
        /// is overwritten in place.
        /// </summary>
        public void SetIsIncluded(bool isIncluded)
        {
            if (m_IsIncluded_Dict == null)
            {
                m_IsIncluded_Dict = new Dictionary<McObjectId, bool>();
            }

            bool clearNeeded = false;
            if (m_IsIncluded_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_IsIncluded_Dict.Count == 1 && !m_IsIncluded_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_IsIncluded_Dict.Clear();
            }
            m_IsIncluded_Dict[McObjectId.Null] = isIncluded;
        }

        /// <summary>
        /// Returns the object's stored entry if it has one, otherwise the type-wide value, seeding
        /// the Null entry with the default when it is missing. It reports no override flag. A
        /// stored entry is returned even when it equals the type-wide value.
        /// </summary>
        public bool GetIsIncluded(McObjectId objectID)
        {
            if (m_IsIncluded_Dict == null)
            {
                m_IsIncluded_Dict = new Dictionary<McObjectId, bool>();
                m_IsIncluded_Dict[McObjectId.Null] = DEFVALUE_IsIncluded;
            }

            if (m_IsIncluded_Dict.ContainsKey(objectID))
            {
                return m_IsIncluded_Dict[objectID];
            }

            if (!m_IsIncluded_Dict.ContainsKey(McObjectId.Null))
            {
                m_IsIncluded_Dict[McObjectId.Null] = DEFVALUE_IsIncluded;
            }

            return m_IsIncluded_Dict[McObjectId.Null];
        }

        /// <summary>
        /// Stores an override only when it differs from the current type-wide value, and removes
        /// the object's entry otherwise, so this path adds no redundant overrides. The Null id is
        /// ignored, so the type-wide entry cannot be changed here. With type-wide false,
        /// SetIsIncluded(A, true) adds A, and a later SetIsIncluded(A, false) removes it again.
        /// </summary>
        public void SetIsIncluded(McObjectId objectID, bool objIsIncluded)
        {
            if (objectID.IsNull)
            {
                return;
            }

            bool dictIncluded;
            bool dictOverriden;
            GetIsIncluded(out dictIncluded, out dictOverriden);

            bool ovveride = false;
            if (objIsIncluded != dictIncluded)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_IsIncluded_Dict[objectID] = objIsIncluded;
            }
            else
            {
                m_IsIncluded_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideIsIncluded(McObjectId objectID)
        {
            // Drops the object's inclusion override, so GetIsIncluded(objectID) falls back to the
            // type-wide value. A key that is not present is ignored.
            m_IsIncluded_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetPresentType(out KmObject.KmPresentType presentType, out bool isOverridden)
        {
            // Returns the type-wide present type and whether any object differs from it. When the
            // Null entry is absent, as for a type that does not use present type, the default
            // kExact is reported with no override, and the dictionary is left unchanged.
            presentType = DEFVALUE_PresentType;
            isOverridden = false;

            if (m_PresentType_Dict == null)
            {
                m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>();
                m_PresentType_Dict[McObjectId.Null] = DEFVALUE_PresentType;
            }

            if (!m_PresentType_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            presentType = m_PresentType_Dict[McObjectId.Null];

            // Returns at the first override that differs. Entries equal to the type-wide value are
            // skipped, so they never set the flag.
            foreach (McObjectId key in m_PresentType_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_PresentType_Dict[key] != presentType)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        public void SetPresentType(KmObject.KmPresentType presentType)
        {
            // kUndefined is logged through McContext.DebugOutputMessage and ignored before the
            // dictionary is touched. Otherwise overrides are discarded by the same clear rule as
            // SetIsIncluded, and the Null entry takes the new value.
            if (presentType == KmObject.KmPresentType.kUndefined)
            {
                McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmPresentType");
                return;
            }

            if (m_PresentType_Dict == null)
            {
                m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>();
            }

            bool clearNeeded = false;
            if (m_PresentType_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_PresentType_Dict.Count == 1 && !m_PresentType_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_PresentType_Dict.Clear();
            }
            m_PresentType_Dict[McObjectId.Null] = presentType;
        }

        public KmObject.KmPresentType GetPresentType(McObjectId objectID, out bool isOverriden)
        {
            // Flags the object as overridden only when it has an entry that differs from the
            // type-wide value, and then returns that entry. Otherwise the type-wide value is
            // returned. Without a Null entry, the default kExact is returned and any object entry
            // is not consulted.
            isOverriden = false;

            if (m_PresentType_Dict == null)
            {
                m_PresentType_Dict[McObjectId.Null] = DEFVALUE_PresentType;
            }

            if (!m_PresentType_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_PresentType;
            }

            if (m_PresentType_Dict.ContainsKey(objectID) && m_PresentType_Dict[objectID] != m_PresentType_Dict[McObjectId.Null])
            {
                isOverriden = true;
                return m_PresentType_Dict[objectID];
            }

            return m_PresentType_Dict[McObjectId.Null];
        }

        public void SetPresentType(McObjectId objectID, KmObject.KmPresentType objPresentType)
        {
            // Null ids and kUndefined are rejected before any comparison. The value is then
            // compared with the type-wide one from the aggregate getter. If no Null entry exists,
            // that getter returns kExact, so setting an object to kExact on such a type removes
            // its entry instead of storing it.
            if (objectID.IsNull)
            {
                return;
            }

            if (objPresentType == KmObject.KmPresentType.kUndefined)
            {
                McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmPresentType");
                return;
            }

            KmObject.KmPresentType dictPresentType;
            bool dictOverriden;
            GetPresentType(out dictPresentType, out dictOverriden);

            bool ovveride = false;
            if (objPresentType != dictPresentType)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_PresentType_Dict[objectID] = objPresentType;
            }
            else
            {
                m_PresentType_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverridePresentType(McObjectId objectID)
        {
            // Removes the object's present-type override. This is the target of the
            // SpecType_PresentType case in ClearObjectPropertyOverride.
            m_PresentType_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetShowSectionHatch(out bool bShowSectionHatch, out bool isOverridden)
        {
            // Same pattern as GetPresentType, applied to the hatch flag. A missing dictionary is
            // recreated with the default. A dictionary without a Null entry, as for non-Column,
            // non-Profile types, reports false with no override.
            bShowSectionHatch = DEFVALUE_ShowSectionHatch;
            isOverridden = false;

            if (m_ShowSectionHatch_Dict == null)
            {
                m_ShowSectionHatch_Dict = new Dictionary<McObjectId, bool>();
                m_ShowSectionHatch_Dict[McObjectId.Null] = DEFVALUE_ShowSectionHatch;
            }

            if (!m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            bShowSectionHatch = m_ShowSectionHatch_Dict[McObjectId.Null];

            foreach (McObjectId key in m_ShowSectionHatch_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_ShowSectionHatch_Dict[key] != bShowSectionHatch)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the type-wide hatch flag. After the clear rule runs, only the Null entry can
        /// remain, so every per-object hatch override is gone.
        /// </summary>
        public void SetShowSectionHatch(bool bShowSectionHatch)
        {
            if (m_ShowSectionHatch_Dict == null)
            {
                m_ShowSectionHatch_Dict = new Dictionary<McObjectId, bool>();
            }

            bool clearNeeded = false;
            if (m_ShowSectionHatch_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_ShowSectionHatch_Dict.Count == 1 && !m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_ShowSectionHatch_Dict.Clear();
            }
            m_ShowSectionHatch_Dict[McObjectId.Null] = bShowSectionHatch;
        }

        public bool GetShowSectionHatch(McObjectId objectID, out bool isOverridden)
        {
            // Returns the object's hatch flag. The override flag is set only when the object's
            // entry exists and differs from the type-wide flag. With type-wide true and entry
            // A=false, A reports false and overridden.
            isOverridden = false;

            if (m_ShowSectionHatch_Dict == null)
            {
                m_ShowSectionHatch_Dict = new Dictionary<McObjectId, bool>();
                m_ShowSectionHatch_Dict[McObjectId.Null] = DEFVALUE_ShowSectionHatch;
            }

            if (!m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_ShowSectionHatch;
            }

            if (m_ShowSectionHatch_Dict.ContainsKey(objectID) && m_ShowSectionHatch_Dict[objectID] != m_ShowSectionHatch_Dict[McObjectId.Null])
            {
                isOverridden = true;
                return m_ShowSectionHatch_Dict[objectID];
            }

            return m_ShowSectionHatch_Dict[McObjectId.Null];
        }

        public void SetShowSectionHatch(McObjectId objectID, bool bShowSectionHatch)
        {
            // With type-wide false, passing true stores an override for the object and passing
            // false removes one. Null ids are ignored.
            if (objectID.IsNull)
            {
                return;
            }

            bool dictShowSectionHatch;
            bool dictOverriden;
            GetShowSectionHatch(out dictShowSectionHatch, out dictOverriden);

            bool ovveride = false;
            if (bShowSectionHatch != dictShowSectionHatch)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_ShowSectionHatch_Dict[objectID] = bShowSectionHatch;
            }
            else
            {
                m_ShowSectionHatch_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideShowSectionHatch(McObjectId objectID)
        {
            // Removes the object's hatch override, so its per-object getter returns the type-wide
            // flag again.
            m_ShowSectionHatch_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetShowHoles(out bool bShowHoles, out bool isOverridden)
        {
            // Show holes is used only by Part types. For other types the dictionary stays empty,
            // and this reports the default false with no override.
            bShowHoles = DEFVALUE_ShowHoles;
            isOverridden = false;

            if (m_ShowHoles_Dict == null)
            {
                m_ShowHoles_Dict = new Dictionary<McObjectId, bool>();
                m_ShowHoles_Dict[McObjectId.Null] = DEFVALUE_ShowHoles;
            }

            if (!m_ShowHoles_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            bShowHoles = m_ShowHoles_Dict[McObjectId.Null];

            foreach (McObjectId key in m_ShowHoles_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_ShowHoles_Dict[key] != bShowHoles)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Type-wide show holes. Overrides are removed by the same count-based clear as the other
        /// type-wide setters, before the Null entry is written.
        /// </summary>
        public void SetShowHoles(bool bShowHoles)
        {
            if (m_ShowHoles_Dict == null)
            {
                m_ShowHoles_Dict = new Dictionary<McObjectId, bool>();
            }

            bool clearNeeded = false;
            if (m_ShowHoles_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_ShowHoles_Dict.Count == 1 && !m_ShowHoles_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_ShowHoles_Dict.Clear();
            }
            m_ShowHoles_Dict[McObjectId.Null] = bShowHoles;
        }

        public bool GetShowHoles(McObjectId objectID, out bool isOverridden)
        {
            // Returns the object's entry only when it exists and differs from the type-wide flag.
            // In every other case the type-wide flag is returned, or false when there is none.
            isOverridden = false;

            if (m_ShowHoles_Dict == null)
            {
                m_ShowHoles_Dict = new Dictionary<McObjectId, bool>();
                m_ShowHoles_Dict[McObjectId.Null] = DEFVALUE_ShowHoles;
            }

            if (!m_ShowHoles_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_ShowHoles;
            }

            if (m_ShowHoles_Dict.ContainsKey(objectID) && m_ShowHoles_Dict[objectID] != m_ShowHoles_Dict[McObjectId.Null])
            {
                isOverridden = true;
                return m_ShowHoles_Dict[objectID];
            }

            return m_ShowHoles_Dict[McObjectId.Null];
        }

        public void SetShowHoles(McObjectId objectID, bool objShowHoles)
        {
            // Compares against the aggregate getter's value, so on a type with no Null entry, a
            // false request removes the object's entry.
            if (objectID.IsNull)
            {
                return;
            }

            bool dictShowHoles;
            bool dictOverriden;
            GetShowHoles(out dictShowHoles, out dictOverriden);

            bool ovveride = false;
            if (objShowHoles != dictShowHoles)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_ShowHoles_Dict[objectID] = objShowHoles;
            }
            else
            {
                m_ShowHoles_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideShowHoles(McObjectId objectID)
        {
            // Removes the object's show-holes override. Missing keys are ignored.
            m_ShowHoles_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetMarkNoteType(out KmObject.KmMarkNoteType markNoteType, out bool isOverridden)
        {
            // Returns the type-wide KmObject mark note and whether any object differs. For types
            // outside Plate, Column and Profile, no Null entry exists, and kNone is reported.
            markNoteType = DEFVALUE_MarkNoteType;
            isOverridden = false;

            if (m_MarkNoteType_Dict == null)
            {
                m_MarkNoteType_Dict = new Dictionary<McObjectId, KmObject.KmMarkNoteType>();
                m_MarkNoteType_Dict[McObjectId.Null] = DEFVALUE_MarkNoteType;
            }

            if (!m_MarkNoteType_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            markNoteType = m_MarkNoteType_Dict[McObjectId.Null];

            foreach (McObjectId key in m_MarkNoteType_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_MarkNoteType_Dict[key] != markNoteType)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        public void SetMarkNoteType(KmObject.KmMarkNoteType markNoteType)
        {
            // kUndefined is logged and refused without any change. Any other value clears existing
            // overrides by the count rule and becomes the Null entry.
            if (markNoteType == KmObject.KmMarkNoteType.kUndefined)
            {
                McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkNoteType");
                return;
            }

            if (m_MarkNoteType_Dict == null)
            {
                m_MarkNoteType_Dict = new Dictionary<McObjectId, KmObject.KmMarkNoteType>();
            }

            bool clearNeeded = false;
            if (m_MarkNoteType_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_MarkNoteType_Dict.Count == 1 && !m_MarkNoteType_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_MarkNoteType_Dict.Clear();
            }
            m_MarkNoteType_Dict[McObjectId.Null] = markNoteType;
        }

        public KmObject.KmMarkNoteType GetMarkNoteType(McObjectId objectID, out bool isOverriden)
        {
            // Returns the object's mark note, flagged as overridden only if its entry exists and
            // differs from the type-wide value. Without a Null entry it returns kNone.
            isOverriden = false;

            if (m_MarkNoteType_Dict == null)
            {
                m_MarkNoteType_Dict[McObjectId.Null] = DEFVALUE_MarkNoteType;
            }

            if (!m_MarkNoteType_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_MarkNoteType;
            }

            if (m_MarkNoteType_Dict.ContainsKey(objectID) && m_MarkNoteType_Dict[objectID] != m_MarkNoteType_Dict[McObjectId.Null])
            {
                isOverriden = true;
                return m_MarkNoteType_Dict[objectID];
            }

            return m_MarkNoteType_Dict[McObjectId.Null];
        }

        public void SetMarkNoteType(McObjectId objectID, KmObject.KmMarkNoteType objMarkNoteType)
        {
            // Rejects Null ids and kUndefined, then stores the value only if it differs from the
            // type-wide mark note, removing the object's entry otherwise.
            if (objectID.IsNull)
            {
                return;
            }

            if (objMarkNoteType == KmObject.KmMarkNoteType.kUndefined)
            {
                McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkNoteType");
                return;
            }

            KmObject.KmMarkNoteType dictMarkNoteType;
            bool dictOverriden;
            GetMarkNoteType(out dictMarkNoteType, out dictOverriden);

            bool ovveride = false;
            if (objMarkNoteType != dictMarkNoteType)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_MarkNoteType_Dict[objectID] = objMarkNoteType;
            }
            else
            {
                m_MarkNoteType_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideMarkNoteType(McObjectId objectID)
        {
            // Removes the object's mark note override. It is shared by the Beam, Column and Plate
            // mark note property ids.
            m_MarkNoteType_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetMarkContentType(out KmObject.KmMarkContentType markContentType, out bool isOverridden)
        {
            // Returns the type-wide KmObject mark content and whether any object differs. When no
            // Null entry exists, the default kPosition is reported with no override.
            markContentType = DEFVALUE_MarkContentType;
            isOverridden = false;

            if (m_MarkContentType_Dict == null)
            {
                m_MarkContentType_Dict = new Dictionary<McObjectId, KmObject.KmMarkContentType>();
                m_MarkContentType_Dict[McObjectId.Null] = DEFVALUE_MarkContentType;
            }

            if (!m_MarkContentType_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            markContentType = m_MarkContentType_Dict[McObjectId.Null];

            foreach (McObjectId key in m_MarkContentType_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_MarkContentType_Dict[key] != markContentType)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        public void SetMarkContentType(KmObject.KmMarkContentType markContentType)
        {
            // kUndefined is logged and ignored. Other values discard per-object overrides and
            // become the type-wide mark content.
            if (markContentType == KmObject.KmMarkContentType.kUndefined)
            {
                McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkContentType");
                return;
            }

            if (m_MarkContentType_Dict == null)
            {
                m_MarkContentType_Dict = new Dictionary<McObjectId, KmObject.KmMarkContentType>();
            }

            bool clearNeeded = false;
            if (m_MarkContentType_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_MarkContentType_Dict.Count == 1 && !m_MarkContentType_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_MarkContentType_Dict.Clear();
            }
            m_MarkContentType_Dict[McObjectId.Null] = markContentType;
        }

        public KmObject.KmMarkContentType GetMarkContentType(McObjectId objectID, out bool isOverriden)
        {
            // Returns the object's entry when it exists and differs from the type-wide value,
            // flagging it as overridden. Otherwise the type-wide value is returned, or kPosition
            // when none is set.
            isOverriden = false;

            if (m_MarkContentType_Dict == null)
            {
                m_MarkContentType_Dict[McObjectId.Null] = DEFVALUE_MarkContentType;
            }

            if (!m_MarkContentType_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_MarkContentType;
            }

            if (m_MarkContentType_Dict.ContainsKey(objectID) && m_MarkContentType_Dict[objectID] != m_MarkContentType_Dict[McObjectId.Null])
            {
                isOverriden = true;
                return m_MarkContentType_Dict[objectID];
            }

            return m_MarkContentType_Dict[McObjectId.Null];
        }

        public void SetMarkContentType(McObjectId objectID, KmObject.KmMarkContentType objMarkContentType)
        {
            // Same store-or-remove rule as the other per-object setters, after refusing Null ids
            // and kUndefined.
            if (objectID.IsNull)
            {
                return;
            }

            if (objMarkContentType == KmObject.KmMarkContentType.kUndefined)
            {
                McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkContentType");
                return;
            }

            KmObject.KmMarkContentType dictMarkContentType;
            bool dictOverriden;
            GetMarkContentType(out dictMarkContentType, out dictOverriden);

            bool ovveride = false;
            if (objMarkContentType != dictMarkContentType)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_MarkContentType_Dict[objectID] = objMarkContentType;
            }
            else
            {
                m_MarkContentType_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideMarkContentType(McObjectId objectID)
        {
            // Removes the object's mark content override. It is shared by the Beam, Column and
            // Plate mark content property ids.
            m_MarkContentType_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetBoltedConnMarkNoteType(
            out KmBoltedConnectionInstance.MarkNoteType markNoteType, out bool isOverridden)
        {
            // Returns the type-wide bolted-connection mark note and whether any object differs
            // from it. On non-Part types the dictionary is empty, and None is reported with no
            // override.
            markNoteType = DEFVALUE_BoltedConnMarkNoteType;
            isOverridden = false;

            if (m_BoltedConnMarkNoteType_Dict == null)
            {
                m_BoltedConnMarkNoteType_Dict
                    = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>();
                m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = DEFVALUE_BoltedConnMarkNoteType;
            }

            if (!m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            markNoteType = m_BoltedConnMarkNoteType_Dict[McObjectId.Null];

            foreach (McObjectId key in m_BoltedConnMarkNoteType_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_BoltedConnMarkNoteType_Dict[key] != markNoteType)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        public void SetBoltedConnMarkNoteType(KmBoltedConnectionInstance.MarkNoteType markNoteType)
        {
            // Unlike the KmObject setters, no value is rejected here. Overrides are discarded by
            // the count rule before the Null entry is written.
            if (m_BoltedConnMarkNoteType_Dict == null)
            {
                m_BoltedConnMarkNoteType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>();
            }

            bool clearNeeded = false;
            if (m_BoltedConnMarkNoteType_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_BoltedConnMarkNoteType_Dict.Count == 1 && !m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_BoltedConnMarkNoteType_Dict.Clear();
            }
            m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = markNoteType;
        }

        public KmBoltedConnectionInstance.MarkNoteType GetBoltedConnMarkNoteType(McObjectId objectID, out bool isOverriden)
        {
            // Returns the object's bolted-connection mark note, flagged as overridden only when
            // its entry exists and differs from the type-wide value. Without a Null entry it
            // returns None.
            isOverriden = false;

            if (m_BoltedConnMarkNoteType_Dict == null)
            {
                m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = DEFVALUE_BoltedConnMarkNoteType;
            }

            if (!m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_BoltedConnMarkNoteType;
            }

            if (m_BoltedConnMarkNoteType_Dict.ContainsKey(objectID) && m_BoltedConnMarkNoteType_Dict[objectID] != m_BoltedConnMarkNoteType_Dict[McObjectId.Null])
            {
                isOverriden = true;
                return m_BoltedConnMarkNoteType_Dict[objectID];
            }

            return m_BoltedConnMarkNoteType_Dict[McObjectId.Null];
        }

        public void SetBoltedConnMarkNoteType(McObjectId objectID, KmBoltedConnectionInstance.MarkNoteType objMarkNoteType)
        {
            // Null ids are ignored. A value equal to the type-wide mark note removes the object's
            // entry, and a different value is stored.
            if (objectID.IsNull)
            {
                return;
            }

            KmBoltedConnectionInstance.MarkNoteType dictMarkNoteType;
            bool dictOverriden;
            GetBoltedConnMarkNoteType(out dictMarkNoteType, out dictOverriden);

            bool ovveride = false;
            if (objMarkNoteType != dictMarkNoteType)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_BoltedConnMarkNoteType_Dict[objectID] = objMarkNoteType;
            }
            else
            {
                m_BoltedConnMarkNoteType_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideBoltedConnMarkNoteType(McObjectId objectID)
        {
            // Removes the object's bolted-connection mark note override. Missing keys are ignored.
            m_BoltedConnMarkNoteType_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public void GetBoltedConnMarkContentType(KmBoltedConnectionInstance.ComponentType componentType,
            out KmBoltedConnectionInstance.MarkNoteFlags markContentType, out bool isOverridden)
        {
            // Returns one component type's type-wide flags and whether any override differs. A
            // missing dictionary is rebuilt with the five component-type defaults. If the
            // component's type key is absent, the default flags are returned with no override.
            markContentType = DEFVALUE_BoltedConnMarkContentType;
            isOverridden = false;

            if (m_BoltedConnMarkContentType_Dict == null)
            {
                m_BoltedConnMarkContentType_Dict
                    = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>();

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Bolt)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.TieStud)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Nut)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Washer)]
                    = DEFVALUE_BoltedConnMarkContentType;

                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Rivet)]
                    = DEFVALUE_BoltedConnMarkContentType;
            }

            if (!m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.GetIdForComponentType(componentType)))
            {
                return;
            }

            markContentType = m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(componentType)];

            // Every key that is not a component-type key is compared against this component type's
            // flags, whichever component that key belongs to.
            foreach (var key in m_BoltedConnMarkContentType_Dict.Keys)
            {
                if (key.IsCompTypeID()) // if id is equal BoltedConnectionCompID.ID_COMPTYPE_...
                {
                    continue;
                }
                if (m_BoltedConnMarkContentType_Dict[key] != markContentType)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        public void SetBoltedConnMarkContentType(KmBoltedConnectionInstance.ComponentType componentType,
            KmBoltedConnectionInstance.MarkNoteFlags markContentType)
        {
            if (m_BoltedConnMarkContentType_Dict == null)
            {
                m_BoltedConnMarkContentType_Dict = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>();
            }

            bool clearNeeded = false;
            // Overrides are taken to exist when the dictionary holds more entries than
            // IncludedComponentTypes lists, or exactly as many but without this component type's
            // key.
            if (m_BoltedConnMarkContentType_Dict.Count > BoltedConnectionCompID.IncludedComponentTypes.Count)
            {
                clearNeeded = true;
            }
            else if (m_BoltedConnMarkContentType_Dict.Count == BoltedConnectionCompID.IncludedComponentTypes.Count
                && !m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.GetIdForComponentType(componentType)))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                // Only overrides of the same component type are removed, and component-type keys
                // are kept. For example, with overrides (A, Nut) and (A, Bolt) present and the
                // check passing, setting Bolt removes (A, Bolt) and keeps (A, Nut). The keys are
                // listed with ToList before removal, so the dictionary is not changed while it is
                // enumerated.
                var keysToRemove = m_BoltedConnMarkContentType_Dict.Keys.Where(x => (x.ComponentType == componentType) && !x.IsCompTypeID()).ToList();
                foreach (var key in keysToRemove)
                {
                    m_BoltedConnMarkContentType_Dict.Remove(key);
                }
            }
            // The type key is written whether or not anything was removed, so it exists afterwards
            // even if the dictionary started empty.
            m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(componentType)] = markContentType;
        }

        public KmBoltedConnectionInstance.MarkNoteFlags GetBoltedConnMarkContentType(BoltedConnectionCompID compID, out bool isOverriden)
        {
            // The type-wide value is looked up through compID's own component type, so a Washer
            // override is compared only with the Washer flags. Without that type key, the default
            // flags are returned and nothing is flagged.
            isOverriden = false;

            if (m_BoltedConnMarkContentType_Dict == null)
            {
                m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(compID.ComponentType)] = DEFVALUE_BoltedConnMarkContentType;
            }

            if (!m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.GetIdForComponentType(compID.ComponentType)))
            {
                return DEFVALUE_BoltedConnMarkContentType;
            }

            if (m_BoltedConnMarkContentType_Dict.ContainsKey(compID) && m_BoltedConnMarkContentType_Dict[compID] != m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(compID.ComponentType)])
            {
                isOverriden = true;
                return m_BoltedConnMarkContentType_Dict[compID];
            }

            return m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(compID.ComponentType)];
        }

        public void SetBoltedConnMarkContentType(BoltedConnectionCompID compID, KmBoltedConnectionInstance.MarkNoteFlags objMarkContentType)
        {
            // Component-type ids are refused, so type-wide flags change only through the
            // componentType overload. For other ids, the override is stored when it differs from
            // its component type's flags and removed when equal.
            if (compID.IsCompTypeID())
            {
                return;
            }

            KmBoltedConnectionInstance.MarkNoteFlags dictMarkContentType
                = KmBoltedConnectionInstance.MarkNoteFlags.None;
            bool dictOverriden = false;
            GetBoltedConnMarkContentType(compID.ComponentType,
                out dictMarkContentType, out dictOverriden);

            bool ovveride = false;
            if (objMarkContentType != dictMarkContentType)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_BoltedConnMarkContentType_Dict[compID] = objMarkContentType;
            }
            else
            {
                m_BoltedConnMarkContentType_Dict.Remove(compID);
            }

            return;
        }

        public void ClearOverrideBoltedConnMarkContentType(BoltedConnectionCompID compID)
        {
            // Removes one component's override, identified by the full compID rather than by
            // object id alone.
            m_BoltedConnMarkContentType_Dict.Remove(compID);
            return;
        }

        public void GetBoltedConnPresentType(out KmBoltedConnectionInstance.ViewType2D presentType, out bool isOverridden)
        {
            // Returns the type-wide bolted-connection view and whether any object differs. When
            // the Null entry is missing, Full is reported with no override.
            presentType = DEFVALUE_BoltedConnPresentType;
            isOverridden = false;

            if (m_BoltedConnPresentType_Dict == null)
            {
                m_BoltedConnPresentType_Dict
                    = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>();
                m_BoltedConnPresentType_Dict[McObjectId.Null] = DEFVALUE_BoltedConnPresentType;
            }

            if (!m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null))
            {
                return;
            }

            presentType = m_BoltedConnPresentType_Dict[McObjectId.Null];

            foreach (McObjectId key in m_BoltedConnPresentType_Dict.Keys)
            {
                if (key.IsNull)
                {
                    continue;
                }
                if (m_BoltedConnPresentType_Dict[key] != presentType)
                {
                    isOverridden = true;
                    return;
                }
            }
        }

        public void SetBoltedConnPresentType(KmBoltedConnectionInstance.ViewType2D presentType)
        {
            // Called by ClearPropertiesOverride for Part types. The count-based clear drops every
            // per-object view before the Null entry is set.
            if (m_BoltedConnPresentType_Dict == null)
            {
                m_BoltedConnPresentType_Dict
                    = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>();
            }

            bool clearNeeded = false;
            if (m_BoltedConnPresentType_Dict.Count > 1)
            {
                clearNeeded = true;
            }
            else if (m_BoltedConnPresentType_Dict.Count == 1 && !m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null))
            {
                clearNeeded = true;
            }

            if (clearNeeded)
            {
                m_BoltedConnPresentType_Dict.Clear();
            }
            m_BoltedConnPresentType_Dict[McObjectId.Null] = presentType;
        }

        public KmBoltedConnectionInstance.ViewType2D GetBoltedConnPresentType(McObjectId objectID, out bool isOverriden)
        {
            // Returns the object's view only when its entry exists and differs from the type-wide
            // one, setting the override flag. Otherwise it returns the type-wide view, or Full
            // when none is set.
            isOverriden = false;

            if (m_BoltedConnPresentType_Dict == null)
            {
                m_BoltedConnPresentType_Dict[McObjectId.Null] = DEFVALUE_BoltedConnPresentType;
            }

            if (!m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null))
            {
                return DEFVALUE_BoltedConnPresentType;
            }

            if (m_BoltedConnPresentType_Dict.ContainsKey(objectID) && m_BoltedConnPresentType_Dict[objectID] != m_BoltedConnPresentType_Dict[McObjectId.Null])
            {
                isOverriden = true;
                return m_BoltedConnPresentType_Dict[objectID];
            }

            return m_BoltedConnPresentType_Dict[McObjectId.Null];
        }

        public void SetBoltedConnPresentType(McObjectId objectID, KmBoltedConnectionInstance.ViewType2D objPresentType)
        {
            // Null ids are ignored. The view is stored when it differs from the type-wide view,
            // and the object's entry is removed when it matches.
            if (objectID.IsNull)
            {
                return;
            }

            KmBoltedConnectionInstance.ViewType2D dictPresentType;
            bool dictOverriden;
            GetBoltedConnPresentType(out dictPresentType, out dictOverriden);

            bool ovveride = false;
            if (objPresentType != dictPresentType)
            {
                ovveride = true;
            }

            if (ovveride)
            {
                m_BoltedConnPresentType_Dict[objectID] = objPresentType;
            }
            else
            {
                m_BoltedConnPresentType_Dict.Remove(objectID);
            }

            return;
        }

        public void ClearOverrideBoltedConnPresentType(McObjectId objectID)
        {
            // Removes the object's bolted-connection view override. Missing keys are ignored.
            m_BoltedConnPresentType_Dict.Remove(objectID);
            return;
        }

        //------------------------------------------------------------------------------------------------------//

        public hresult write(McStream stream)
        {
            // The single-argument form stores only the type-wide values, through the false branch
            // of the overload below.
            return write(stream, false);
        }

        public hresult write(McStream stream, bool writeObjectsData)
        {
            // The version header here and WriteVersionBlockEnd at the end bracket the block. read
            // checks both, so sections must be written in exactly the order read consumes them.
            stream.PutVersion(m_Major, m_Minor);

            // The id is written first. A failure returns the id's hresult before any dictionary
            // data is written.
            hresult hr = m_ID.write(stream);
            if (hr.IsFailure())
            {
                return hr;
            }

            // Full form: each dictionary is written as a count followed by that many key/value
            // pairs. The fixed order is inclusion, present type, hatch, holes, mark note, mark
            // content, bolted note, bolted content and bolted present type.
            if (writeObjectsData)
            {
                int iDictCount = 0;
                if (m_IsIncluded_Dict != null)
                {
                    iDictCount = m_IsIncluded_Dict.Count;
                }
                stream.PutInt(iDictCount);
                McObjectId objectID = new McObjectId();
                bool bProp = new bool();
                // Keys go out through PutId, and values through PutBool or PutEnumerable, matching
                // GetId, GetBool and GetEnumerable on read.
                foreach (McObjectId key in m_IsIncluded_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    bProp = m_IsIncluded_Dict[key];
                    stream.PutBool(bProp);
                }

                iDictCount = 0;
                if (m_PresentType_Dict != null)
                {
                    iDictCount = m_PresentType_Dict.Count;
                }
                stream.PutInt(iDictCount);
                KmObject.KmPresentType objPresentType = new KmObject.KmPresentType();
                foreach (McObjectId key in m_PresentType_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    objPresentType = m_PresentType_Dict[key];
                    stream.PutEnumerable<KmObject.KmPresentType>(objPresentType);
                }

                iDictCount = 0;
                if (m_ShowSectionHatch_Dict != null)
                {
                    iDictCount = m_ShowSectionHatch_Dict.Count;
                }
                stream.PutInt(iDictCount);
                foreach (McObjectId key in m_ShowSectionHatch_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    bProp = m_ShowSectionHatch_Dict[key];
                    stream.PutBool(bProp);
                }

                iDictCount = 0;
                if (m_ShowHoles_Dict != null)
                {
                    iDictCount = m_ShowHoles_Dict.Count;
                }
                stream.PutInt(iDictCount);
                foreach (McObjectId key in m_ShowHoles_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    bProp = m_ShowHoles_Dict[key];
                    stream.PutBool(bProp);
                }

                iDictCount = 0;
                if (m_MarkNoteType_Dict != null)
                {
                    iDictCount = m_MarkNoteType_Dict.Count;
                }
                stream.PutInt(iDictCount);
                KmObject.KmMarkNoteType objMarkNoteType = new KmObject.KmMarkNoteType();
                foreach (McObjectId key in m_MarkNoteType_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    objMarkNoteType = m_MarkNoteType_Dict[key];
                    stream.PutEnumerable<KmObject.KmMarkNoteType>(objMarkNoteType);
                }

                iDictCount = 0;
                if (m_MarkContentType_Dict != null)
                {
                    iDictCount = m_MarkContentType_Dict.Count;
                }
                stream.PutInt(iDictCount);
                KmObject.KmMarkContentType objMarkContentType = new KmObject.KmMarkContentType();
                foreach (McObjectId key in m_MarkContentType_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    objMarkContentType = m_MarkContentType_Dict[key];
                    stream.PutEnumerable<KmObject.KmMarkContentType>(objMarkContentType);
                }

                iDictCount = 0;
                if (m_BoltedConnMarkNoteType_Dict != null)
                {
                    iDictCount = m_BoltedConnMarkNoteType_Dict.Count;
                }
                stream.PutInt(iDictCount);
                KmBoltedConnectionInstance.MarkNoteType objBoltedConnMarkNoteType
                    = new KmBoltedConnectionInstance.MarkNoteType();
                foreach (McObjectId key in m_BoltedConnMarkNoteType_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    objBoltedConnMarkNoteType = m_BoltedConnMarkNoteType_Dict[key];
                    stream.PutEnumerable<KmBoltedConnectionInstance.MarkNoteType>(objBoltedConnMarkNoteType);
                }

                iDictCount = 0;
                if (m_BoltedConnMarkContentType_Dict != null)
                {
                    iDictCount = m_BoltedConnMarkContentType_Dict.Count;
                }
                stream.PutInt(iDictCount);
                BoltedConnectionCompID compID;
                foreach (BoltedConnectionCompID key in m_BoltedConnMarkContentType_Dict.Keys)
                {
                    compID = key;
                    compID.write(stream);
                    // Bolted content keys serialize themselves through
                    // BoltedConnectionCompID.write. The flags are written as a plain int, which
                    // read casts back to MarkNoteFlags.
                    stream.PutInt((int)m_BoltedConnMarkContentType_Dict[key]);
                }

                iDictCount = 0;
                if (m_BoltedConnPresentType_Dict != null)
                {
                    iDictCount = m_BoltedConnPresentType_Dict.Count;
                }
                stream.PutInt(iDictCount);
                KmBoltedConnectionInstance.ViewType2D objBoltedConnPresentType
                    = new KmBoltedConnectionInstance.ViewType2D();
                foreach (McObjectId key in m_BoltedConnPresentType_Dict.Keys)
                {
                    objectID = key;
                    stream.PutId(objectID);
                    objBoltedConnPresentType = m_BoltedConnPresentType_Dict[key];
                    stream.PutEnumerable<KmBoltedConnectionInstance.ViewType2D>(objBoltedConnPresentType);
                }
            }
            else
            {
                // Type-wide form: the layout stays the same as the full form, so read needs no
                // flag to tell them apart. Each section is a count of 0 or 1, followed by the Null
                // entry when it exists. For a Part type, for example, the KmObject present-type
                // section is written as count 0.
                bool containsNull = m_IsIncluded_Dict != null && m_IsIncluded_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutBool(m_IsIncluded_Dict[McObjectId.Null]);
                }

                containsNull = m_PresentType_Dict != null && m_PresentType_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable<KmObject.KmPresentType>(m_PresentType_Dict[McObjectId.Null]);
                }

                containsNull = m_ShowSectionHatch_Dict != null && m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutBool(m_ShowSectionHatch_Dict[McObjectId.Null]);
                }

                containsNull = m_ShowHoles_Dict != null && m_ShowHoles_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutBool(m_ShowHoles_Dict[McObjectId.Null]);
                }

                containsNull = m_MarkNoteType_Dict != null && m_MarkNoteType_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable<KmObject.KmMarkNoteType>(m_MarkNoteType_Dict[McObjectId.Null]);
                }

                containsNull = m_MarkContentType_Dict != null && m_MarkContentType_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable<KmObject.KmMarkContentType>(m_MarkContentType_Dict[McObjectId.Null]);
                }

                containsNull = m_BoltedConnMarkNoteType_Dict != null
                    && m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable<KmBoltedConnectionInstance.MarkNoteType>(m_BoltedConnMarkNoteType_Dict[McObjectId.Null]);
                }

                // запись числа записей по умолчанию для каждого типа компонента
                bool isAllComponentTypesPresent = true;
                // Bolted content has no Null entry. Its type-wide section therefore holds either
                // every included component type's key and flags, or nothing at all, as soon as one
                // of those keys is missing.
                if (m_BoltedConnMarkContentType_Dict != null)
                {
                    foreach (KmBoltedConnectionInstance.ComponentType componentType in BoltedConnectionCompID.IncludedComponentTypes)
                    {
                        if (!m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.GetIdForComponentType(componentType)))
                        {
                            isAllComponentTypesPresent = false;
                            break;
                        }
                    }
                }
                stream.PutInt(isAllComponentTypesPresent ? BoltedConnectionCompID.IncludedComponentTypes.Count : 0);

                if (isAllComponentTypesPresent)
                {
                    foreach (KmBoltedConnectionInstance.ComponentType componentType in BoltedConnectionCompID.IncludedComponentTypes)
                    {
                        var key = BoltedConnectionCompID.GetIdForComponentType(componentType);
                        key.write(stream);
                        stream.PutInt((int)m_BoltedConnMarkContentType_Dict[key]);
                    }
                }

                containsNull = m_BoltedConnPresentType_Dict != null
                    && m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null);
                stream.PutInt(containsNull ? 1 : 0);
                if (containsNull)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable<KmBoltedConnectionInstance.ViewType2D>(m_BoltedConnPresentType_Dict[McObjectId.Null]);
                }
            }

            stream.WriteVersionBlockEnd();

            // Returns eOk once the end marker is written. Only the id write can report a failure.
            return hresult.eOk;
        }

        public hresult read(McStream stream)
        {
            // Every dictionary is emptied before parsing, so a failure partway through leaves only
            // the entries read up to that point.
            m_IsIncluded_Dict.Clear();
            m_PresentType_Dict.Clear();
            m_ShowSectionHatch_Dict.Clear();
            m_ShowHoles_Dict.Clear();
            m_MarkNoteType_Dict.Clear();
            m_MarkContentType_Dict.Clear();
            m_BoltedConnMarkNoteType_Dict.Clear();
            m_BoltedConnMarkContentType_Dict.Clear();
            m_BoltedConnPresentType_Dict.Clear();

            short major;
            short minor;
            // A missing header returns E_FAIL, and a different major returns eNotImplemented. Any
            // minor is accepted, and the sections present are chosen by the minor checks below.
            if (!stream.GetVersion(out major, out minor))
            {
                return hresult.E_FAIL;
            }
            if (major != m_Major)
            {
                return hresult.eNotImplemented;
            }

            hresult hr = m_ID.read(stream);
            if (hr.IsFailure())
            {
                return hr;
            }

            // Each section is a count followed by pairs. Any Get call that fails returns E_FAIL at
            // once.
            int dictCount = 0;
            if (!stream.GetInt(out dictCount))
            {
                return hresult.E_FAIL;
            }

            int i;

            McObjectId objectID = new McObjectId();
            bool bProp = new bool();
            for (i = 0; i < dictCount; i++)
            {
                if (!stream.GetId(ref objectID))
                {
                    return hresult.E_FAIL;
                }
                if (!stream.GetBool(out bProp))
                {
                    return hresult.E_FAIL;
                }
                // A duplicate key is only logged, and the later value overwrites the earlier one.
                if (m_IsIncluded_Dict.ContainsKey(objectID))
                {
                    StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_IsIncluded_Dict already contains key \"");
                    strBuilder.Append(objectID.ToString());
                    strBuilder.Append("\".");
                    McContext.DebugOutputMessage(strBuilder.ToString());
                }
                m_IsIncluded_Dict[objectID] = bProp;
            }

            dictCount = 0;
            if (!stream.GetInt(out dictCount))
            {
                return hresult.E_FAIL;
            }
            KmObject.KmPresentType objPresentType = new KmObject.KmPresentType();
            for (i = 0; i < dictCount; i++)
            {
                if (!stream.GetId(ref objectID))
                {
                    return hresult.E_FAIL;
                }
                if (!stream.GetEnumerable<KmObject.KmPresentType>(ref objPresentType))
                {
                    return hresult.E_FAIL;
                }
                if (m_PresentType_Dict.ContainsKey(objectID))
                {
                    StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_PresentType_Dict already contains key \"");
                    strBuilder.Append(objectID.ToString());
                    strBuilder.Append("\".");
                    McContext.DebugOutputMessage(strBuilder.ToString());
                }
                m_PresentType_Dict[objectID] = objPresentType;
            }

            dictCount = 0;
            if (!stream.GetInt(out dictCount))
            {
                return hresult.E_FAIL;
            }

            for (i = 0; i < dictCount; i++)
            {
                if (!stream.GetId(ref objectID))
                {
                    return hresult.E_FAIL;
                }
                if (!stream.GetBool(out bProp))
                {
                    return hresult.E_FAIL;
                }
                if (m_ShowSectionHatch_Dict.ContainsKey(objectID))
                {
                    StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_ShowSectionHatch_Dict already contains key \"");
                    strBuilder.Append(objectID.ToString());
                    strBuilder.Append("\".");
                    McContext.DebugOutputMessage(strBuilder.ToString());
                }
                m_ShowSectionHatch_Dict[objectID] = bProp;
            }

            dictCount = 0;
            if (!stream.GetInt(out dictCount))
            {
                return hresult.E_FAIL;
            }

            for (i = 0; i < dictCount; i++)
            {
                if (!stream.GetId(ref objectID))
                {
                    return hresult.E_FAIL;
                }
                if (!stream.GetBool(out bProp))
                {
                    return hresult.E_FAIL;
                }
                if (m_ShowHoles_Dict.ContainsKey(objectID))
                {
                    StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_ShowSectionHatch_Dict already contains key \"");
                    strBuilder.Append(objectID.ToString());
                    strBuilder.Append("\".");
                    McContext.DebugOutputMessage(strBuilder.ToString());
                }
                m_ShowHoles_Dict[objectID] = bProp;
            }

            // Streams stamped with minor 0 end after show holes, so the mark sections are read
            // only from minor 1. Dictionaries for sections that are not read stay empty, and their
            // getters report defaults.
            if (minor >= 1)
            {
                dictCount = 0;
                if (!stream.GetInt(out dictCount))
                {
                    return hresult.E_FAIL;
                }
                KmObject.KmMarkNoteType objMarkNoteType = new KmObject.KmMarkNoteType();
                for (i = 0; i < dictCount; i++)
                {
                    if (!stream.GetId(ref objectID))
                    {
                        return hresult.E_FAIL;
                    }
                    if (!stream.GetEnumerable<KmObject.KmMarkNoteType>(ref objMarkNoteType))
                    {
                        return hresult.E_FAIL;
                    }
                    if (m_MarkNoteType_Dict.ContainsKey(objectID))
                    {
                        StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_MarkNoteType_Dict already contains key \"");
                        strBuilder.Append(objectID.ToString());
                        strBuilder.Append("\".");
                        McContext.DebugOutputMessage(strBuilder.ToString());
                    }
                    m_MarkNoteType_Dict[objectID] = objMarkNoteType;
                }

                dictCount = 0;
                if (!stream.GetInt(out dictCount))
                {
                    return hresult.E_FAIL;
                }
                KmObject.KmMarkContentType objMarkContentType = new KmObject.KmMarkContentType();
                for (i = 0; i < dictCount; i++)
                {
                    if (!stream.GetId(ref objectID))
                    {
                        return hresult.E_FAIL;
                    }
                    if (!stream.GetEnumerable<KmObject.KmMarkContentType>(ref objMarkContentType))
                    {
                        return hresult.E_FAIL;
                    }
                    if (m_MarkContentType_Dict.ContainsKey(objectID))
                    {
                        StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_MarkContentType_Dict already contains key \"");
                        strBuilder.Append(objectID.ToString());
                        strBuilder.Append("\".");
                        McContext.DebugOutputMessage(strBuilder.ToString());
                    }
                    m_MarkContentType_Dict[objectID] = objMarkContentType;
                }
            }

            // Minor 2 adds the bolted-connection mark note and content sections.
            if (minor >= 2)
            {
                dictCount = 0;
                if (!stream.GetInt(out dictCount))
                {
                    return hresult.E_FAIL;
                }
                KmBoltedConnectionInstance.MarkNoteType objBoltedConnMarkNoteType
                    = new KmBoltedConnectionInstance.MarkNoteType();
                for (i = 0; i < dictCount; i++)
                {
                    if (!stream.GetId(ref objectID))
                    {
                        return hresult.E_FAIL;
                    }
                    if (!stream.GetEnumerable<KmBoltedConnectionInstance.MarkNoteType>(ref objBoltedConnMarkNoteType))
                    {
                        return hresult.E_FAIL;
                    }
                    if (m_BoltedConnMarkNoteType_Dict.ContainsKey(objectID))
                    {
                        StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_BoltedConnMarkNoteType_Dict already contains key \"");
                        strBuilder.Append(objectID.ToString());
                        strBuilder.Append("\".");
                        McContext.DebugOutputMessage(strBuilder.ToString());
                    }
                    m_BoltedConnMarkNoteType_Dict[objectID] = objBoltedConnMarkNoteType;
                }

                dictCount = 0;
                if (!stream.GetInt(out dictCount))
                {
                    return hresult.E_FAIL;
                }
                BoltedConnectionCompID compID;
                int markContentTypeFlags;
                for (i = 0; i < dictCount; i++)
                {
                    // Keys are rebuilt through BoltedConnectionCompID.ReadFromStream, and its
                    // hresult is returned on failure.
                    hr = BoltedConnectionCompID.ReadFromStream(out compID, stream);
                    if (hr.IsFailure())
                    {
                        return hr;
                    }
                    if (!stream.GetInt(out markContentTypeFlags))
                    {
                        return hresult.E_FAIL;
                    }
                    // The stored int is cast straight back to MarkNoteFlags, restoring whatever
                    // bits write stored.
                    KmBoltedConnectionInstance.MarkNoteFlags objBoltedConnMarkContentType
                        = (KmBoltedConnectionInstance.MarkNoteFlags)markContentTypeFlags;
                    if (m_BoltedConnMarkContentType_Dict.ContainsKey(compID))
                    {
                        StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_BoltedConnMarkNoteType_Dict already contains key \"");
                        strBuilder.Append(compID.ToString());
                        strBuilder.Append("\".");
                        McContext.DebugOutputMessage(strBuilder.ToString());
                    }
                    m_BoltedConnMarkContentType_Dict[compID] = objBoltedConnMarkContentType;
                }
            }

            // Minor 3 adds the bolted-connection present type. Streams with a lower minor leave
            // that dictionary empty, and GetBoltedConnPresentType then reports Full.
            if (minor >= 3)
            {
                dictCount = 0;
                if (!stream.GetInt(out dictCount))
                {
                    return hresult.E_FAIL;
                }
                KmBoltedConnectionInstance.ViewType2D objBoltedConnPresentType
                    = new KmBoltedConnectionInstance.ViewType2D();
                for (i = 0; i < dictCount; i++)
                {
                    if (!stream.GetId(ref objectID))
                    {
                        return hresult.E_FAIL;
                    }
                    if (!stream.GetEnumerable<KmBoltedConnectionInstance.ViewType2D>(ref objBoltedConnPresentType))
                    {
                        return hresult.E_FAIL;
                    }
                    if (m_BoltedConnPresentType_Dict.ContainsKey(objectID))
                    {
                        StringBuilder strBuilder = new StringBuilder("McKM.SpecTypeSettings.read() : m_BoltedConnPresentType_Dict already contains key \"");
                        strBuilder.Append(objectID.ToString());
                        strBuilder.Append("\".");
                        McContext.DebugOutputMessage(strBuilder.ToString());
                    }
                    m_BoltedConnPresentType_Dict[objectID] = objBoltedConnPresentType;
                }
            }

            // The end marker must be found, or the whole read returns E_FAIL, even after every
            // section has parsed.
            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.E_FAIL;
            }

            return hresult.eOk;
        }

        //------------------------------------------------------------------------------------------------------//

        public bool SupportMcStreamSerialization()
        {
            // Tells callers that the McStream write and read above are available for this type.
            return true;
        }

        public hresult write(XmlDocument xDoc, XmlElement parentNode)
        {
            #region Element for SpecType Created

            // Appends one SpecType element to parentNode, carrying the version, the id and the
            // type-wide values as attributes. Per-object overrides are not written to XML. A
            // missing Null entry yields default(T) through TryGetValue, such as false for a bool,
            // not the DEFVALUE constants.
            XmlElement thisNode = xDoc.CreateElement("SpecType");

            #endregion

            #region Element's Attributes Created

            // major and minor are written as decimal text. read(XmlElement) compares only major.
            XmlAttribute major = xDoc.CreateAttribute("major");

            XmlText szVersionMajor = xDoc.CreateTextNode(m_Major.ToString());
            major.AppendChild(szVersionMajor);

            XmlAttribute minor = xDoc.CreateAttribute("minor");

            XmlText szVersionMinor = xDoc.CreateTextNode(m_Minor.ToString());
            minor.AppendChild(szVersionMinor);

            XmlAttribute typeRef = xDoc.CreateAttribute(m_TypeRefXmlAttr);

            XmlText szTypeRef = xDoc.CreateTextNode(ID.TypeRef);
            typeRef.AppendChild(szTypeRef);

            XmlAttribute subtypeRef = xDoc.CreateAttribute(m_SubtypeRefXmlAttr);

            XmlText szSubtypeRef = xDoc.CreateTextNode(ID.SubtypeRef);
            subtypeRef.AppendChild(szSubtypeRef);

            // Inclusion is written for every type. bool.ToString produces True or False, which
            // bool.Parse accepts on read.
            XmlAttribute isIncluded = xDoc.CreateAttribute(m_IsIncludedXmlAttr);

            bool isIncludedForNull;
            m_IsIncluded_Dict.TryGetValue(McObjectId.Null, out isIncludedForNull);
            XmlText szIsIncluded = xDoc.CreateTextNode(isIncludedForNull.ToString());
            isIncluded.AppendChild(szIsIncluded);

            thisNode.Attributes.Append(major);
            thisNode.Attributes.Append(minor);
            thisNode.Attributes.Append(typeRef);
            thisNode.Attributes.Append(subtypeRef);
            thisNode.Attributes.Append(isIncluded);

            // Each optional attribute is guarded by the same predicate that read(XmlElement) uses,
            // so a type reads back exactly the attributes it wrote.
            if (ArePresentTypeRequired(m_ID))
            {
                XmlAttribute presentType = xDoc.CreateAttribute(m_PresentTypeXmlAttr);

                KmObject.KmPresentType presentTypeForNull
                    = new KmObject.KmPresentType();
                m_PresentType_Dict.TryGetValue(McObjectId.Null, out presentTypeForNull);
                XmlText szPresentType = xDoc.CreateTextNode(presentTypeForNull.ToString());
                presentType.AppendChild(szPresentType);

                thisNode.Attributes.Append(presentType);
            }

            if (AreSectionHatchRequired(m_ID))
            {
                XmlAttribute showSectionHatch = xDoc.CreateAttribute(m_ShowSectionHatchXmlAttr);

                bool showSectionHatchForNull;
                m_ShowSectionHatch_Dict.TryGetValue(McObjectId.Null, out showSectionHatchForNull);
                XmlText szShowSectionHatch = xDoc.CreateTextNode(showSectionHatchForNull.ToString());
                showSectionHatch.AppendChild(szShowSectionHatch);

                thisNode.Attributes.Append(showSectionHatch);
            }

            if (AreShowHolesRequired(m_ID))
            {
                XmlAttribute showHoles = xDoc.CreateAttribute(m_ShowHolesXmlAttr);

                bool showHolesForNull;
                m_ShowHoles_Dict.TryGetValue(McObjectId.Null, out showHolesForNull);
                XmlText szShowHoles = xDoc.CreateTextNode(showHolesForNull.ToString());
                showHoles.AppendChild(szShowHoles);

                thisNode.Attributes.Append(showHoles);
            }

            if (AreMarkNoteTypeRequired(m_ID))
            {
                XmlAttribute markNoteType = xDoc.CreateAttribute(m_MarkNoteTypeXmlAttr);

                KmObject.KmMarkNoteType markNoteTypeForNull;
                m_MarkNoteType_Dict.TryGetValue(McObjectId.Null, out markNoteTypeForNull);
                XmlText szMarkNoteType = xDoc.CreateTextNode(markNoteTypeForNull.ToString());
                markNoteType.AppendChild(szMarkNoteType);

                thisNode.Attributes.Append(markNoteType);
            }

            if (AreMarkContentTypeRequired(m_ID))
            {
                XmlAttribute markContentType = xDoc.CreateAttribute(m_MarkContentTypeXmlAttr);

                KmObject.KmMarkContentType markContentTypeForNull;
                m_MarkContentType_Dict.TryGetValue(McObjectId.Null, out markContentTypeForNull);
                XmlText szMarkContentType = xDoc.CreateTextNode(markContentTypeForNull.ToString());
                markContentType.AppendChild(szMarkContentType);

                thisNode.Attributes.Append(markContentType);
            }

            if (AreBoltedConnectionMarkNoteTypeRequired(m_ID))
            {
                // A type that has the KmObject mark note too (a Part with a Plate subtype) writes
                // this one as BoltedConnMarkNoteType.
                XmlAttribute markNoteType = xDoc.CreateAttribute(AreMarkNoteTypeRequired(m_ID) ? m_BoltedConnMarkNoteTypeXmlAttr : m_MarkNoteTypeXmlAttr);

                KmBoltedConnectionInstance.MarkNoteType markNoteTypeForNull;
                m_BoltedConnMarkNoteType_Dict.TryGetValue(McObjectId.Null, out markNoteTypeForNull);
                XmlText szMarkNoteType = xDoc.CreateTextNode(markNoteTypeForNull.ToString());
                markNoteType.AppendChild(szMarkNoteType);

                thisNode.Attributes.Append(markNoteType);
            }

            if (AreBoltedConnectionMarkContentTypeRequired(m_ID))
            {
                // Writes one attribute per included component type, named MarkContentType followed
                // by the component's enum name, for example MarkContentTypeBolt. The value is the
                // flags' ToString text.
                foreach (var componentType in BoltedConnectionCompID.IncludedComponentTypes)
                {
                    XmlAttribute markContentType
                        = xDoc.CreateAttribute(m_MarkContentTypeXmlAttr + componentType.ToString());

                    KmBoltedConnectionInstance.MarkNoteFlags markContentTypeForNull;
                    m_BoltedConnMarkContentType_Dict.TryGetValue(
                        BoltedConnectionCompID.GetIdForComponentType(componentType), out markContentTypeForNull);
                    XmlText szMarkContentType = xDoc.CreateTextNode(markContentTypeForNull.ToString());
                    markContentType.AppendChild(szMarkContentType);

                    thisNode.Attributes.Append(markContentType);
                }
            }

            if (AreBoltedConnectionPresentTypeRequired(m_ID))
            {
                // Part types write the bolted-connection view under PresentType.
                // ArePresentTypeRequired excludes Part, so for any one type this attribute holds
                // only one of the two enums.
                XmlAttribute presentType = xDoc.CreateAttribute(m_PresentTypeXmlAttr);

                KmBoltedConnectionInstance.ViewType2D presentTypeForNull;
                m_BoltedConnPresentType_Dict.TryGetValue(McObjectId.Null, out presentTypeForNull);
                XmlText szPresentType = xDoc.CreateTextNode(presentTypeForNull.ToString());
                presentType.AppendChild(szPresentType);

                thisNode.Attributes.Append(presentType);
            }

            #endregion

            // The element is attached only after all its attributes are set. Every path returns
            // eOk.
            parentNode.AppendChild(thisNode);

            return hresult.eOk;
        }

        public hresult read(XmlElement node)
        {
            // Rebuilds a settings object from a SpecType element's attributes, restoring only
            // type-wide values. All dictionaries are cleared first, so no per-object override
            // survives a read.
            m_IsIncluded_Dict.Clear();
            m_PresentType_Dict.Clear();
            m_ShowSectionHatch_Dict.Clear();
            m_ShowHoles_Dict.Clear();
            m_MarkNoteType_Dict.Clear();
            m_MarkContentType_Dict.Clear();
            m_BoltedConnMarkNoteType_Dict.Clear();
            m_BoltedConnMarkContentType_Dict.Clear();
            m_BoltedConnPresentType_Dict.Clear();

            XmlAttributeCollection atrColl = node.Attributes;

            // Both start at -1, so a missing major attribute fails the major check. Text that does
            // not parse becomes 0 through TryParse and fails it as well. Minor is parsed but not
            // compared.
            int iMajor = -1;
            int iMinor = -1;

            XmlNode majorNode = atrColl.GetNamedItem("major");
            if (majorNode != null)
            {
                int.TryParse(majorNode.Value, out iMajor);
            }
            XmlNode minorNode = atrColl.GetNamedItem("minor");
            if (minorNode != null)
            {
                int.TryParse(minorNode.Value, out iMinor);
            }
            if (iMajor != m_Major)
            {
                return hresult.eNotImplemented;
            }

            string szTypeRef = string.Empty;
            string szSubtypeRef = string.Empty;
            XmlNode typeRefNode = atrColl.GetNamedItem(m_TypeRefXmlAttr);
            if (typeRefNode != null)
            {
                szTypeRef = typeRefNode.Value;
            }
            XmlNode subtypeRefNode = atrColl.GetNamedItem(m_SubtypeRefXmlAttr);
            if (subtypeRefNode != null)
            {
                szSubtypeRef = subtypeRefNode.Value;
            }
            // An element lacking a non-empty TypeRef or SubtypeRef is rejected with E_FAIL. At
            // that point the dictionaries are already cleared, but m_ID is not yet replaced.
            if (string.IsNullOrEmpty(szTypeRef) || string.IsNullOrEmpty(szSubtypeRef))
            {
                return hresult.E_FAIL;
            }

            SpecTypeID specTypeId = new SpecTypeID(szTypeRef, szSubtypeRef);
            // m_ID is set before the optional attributes are read, because the predicates below
            // use it to decide which attributes apply.
            m_ID = specTypeId;

            XmlNode isIncludedNode = atrColl.GetNamedItem(m_IsIncludedXmlAttr);
            if (isIncludedNode != null)
            {
                // bool.Parse and Enum.Parse throw on text they do not recognise. A missing
                // attribute leaves that dictionary without a Null entry, so its getters report
                // defaults.
                m_IsIncluded_Dict[McObjectId.Null] = bool.Parse(isIncludedNode.Value);
            }

            if (ArePresentTypeRequired(m_ID))
            {
                XmlNode presentTypeNode = atrColl.GetNamedItem(m_PresentTypeXmlAttr);
                if (presentTypeNode != null)
                {
                    m_PresentType_Dict[McObjectId.Null]
                        = (KmObject.KmPresentType)(Enum.Parse(typeof(KmObject.KmPresentType), presentTypeNode.Value));
                }
            }

            if (AreSectionHatchRequired(m_ID))
            {
                XmlNode showSectionHatchNode = atrColl.GetNamedItem(m_ShowSectionHatchXmlAttr);
                if (showSectionHatchNode != null)
                {
                    m_ShowSectionHatch_Dict[McObjectId.Null] = bool.Parse(showSectionHatchNode.Value);
                }
            }

            if (AreShowHolesRequired(m_ID))
            {
                XmlNode showHolesNode = atrColl.GetNamedItem(m_ShowHolesXmlAttr);
                if (showHolesNode != null)
                {
                    m_ShowHoles_Dict[McObjectId.Null] = bool.Parse(showHolesNode.Value);
                }
            }

            if (AreMarkNoteTypeRequired(m_ID))
            {
                XmlNode markNoteTypeNode = atrColl.GetNamedItem(m_MarkNoteTypeXmlAttr);
                if (markNoteTypeNode != null)
                {
                    m_MarkNoteType_Dict[McObjectId.Null]
                        = (KmObject.KmMarkNoteType)(Enum.Parse(typeof(KmObject.KmMarkNoteType), markNoteTypeNode.Value));
                }
            }

            if (AreMarkContentTypeRequired(m_ID))
            {
                XmlNode markContentTypeNode = atrColl.GetNamedItem(m_MarkContentTypeXmlAttr);
                if (markContentTypeNode != null)
                {
                    m_MarkContentType_Dict[McObjectId.Null]
                        = (KmObject.KmMarkContentType)(Enum.Parse(typeof(KmObject.KmMarkContentType), markContentTypeNode.Value));
                }
            }

            if (AreBoltedConnectionMarkNoteTypeRequired(m_ID))
            {
                // Mirrors the writer's name choice: BoltedConnMarkNoteType when the type also has
                // the KmObject mark note, MarkNoteType otherwise.
                XmlNode markNoteTypeNode = atrColl.GetNamedItem(AreMarkNoteTypeRequired(m_ID) ? m_BoltedConnMarkNoteTypeXmlAttr : m_MarkNoteTypeXmlAttr);
                if (markNoteTypeNode != null)
                {
                    m_BoltedConnMarkNoteType_Dict[McObjectId.Null]
                        = (KmBoltedConnectionInstance.MarkNoteType)(Enum.Parse(typeof(KmBoltedConnectionInstance.MarkNoteType), markNoteTypeNode.Value));
                }
            }

            if (AreBoltedConnectionMarkContentTypeRequired(m_ID))
            {
                foreach (var componentType in BoltedConnectionCompID.IncludedComponentTypes)
                {
                    XmlNode markContentTypeNode = atrColl.GetNamedItem(m_MarkContentTypeXmlAttr + componentType.ToString());
                    if (markContentTypeNode != null)
                    {
                        // Only component types found as attributes get a type key. If one is
                        // missing, GetBoltedConnMarkContentType returns default flags for it, and
                        // write(stream, false) stores count 0 for the whole section.
                        m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.GetIdForComponentType(componentType)]
                            = (KmBoltedConnectionInstance.MarkNoteFlags)(Enum.Parse(typeof(KmBoltedConnectionInstance.MarkNoteFlags), markContentTypeNode.Value));
                    }
                }
            }

            if (AreBoltedConnectionPresentTypeRequired(m_ID))
            {
                XmlNode presentTypeNode = atrColl.GetNamedItem(m_PresentTypeXmlAttr);
                if (presentTypeNode != null)
                {
                    m_BoltedConnPresentType_Dict[McObjectId.Null]
                        = (KmBoltedConnectionInstance.ViewType2D)(Enum.Parse(typeof(KmBoltedConnectionInstance.ViewType2D), presentTypeNode.Value));
                }
            }

            return hresult.eOk;
        }

        public static hresult ReadFromStream(out SpecTypeSettings stSettings, McStream stream)
        {
            // The out object is created before the null check, so a caller gets a non-null object
            // even when E_INVALIDARG is returned. Otherwise the result is the hresult of
            // read(McStream).
            stSettings = new SpecTypeSettings();
            if (stream == null)
            {
                return hresult.E_INVALIDARG;
            }

            return stSettings.read(stream);
        }

        public static hresult ReadFromXml(out SpecTypeSettings stSettings, XmlElement node)
        {
            // Creates an empty object and fills it from the element. The hresult returned is the
            // one from read(XmlElement).
            stSettings = new SpecTypeSettings();

            return stSettings.read(node);
        }
    }
}
