/*
 * Holds the display settings of one specification type, identified by a TypeRef/SubtypeRef pair,
 * together with per-object exceptions, and saves them to a versioned McStream or to the attributes
 * of a SpecType XML element. Each setting lives in its own dictionary, where the McObjectId.Null
 * key (BoltedConnectionCompID.ObjTypeID for bolted-connection mark content) holds the type-level
 * value and any other key holds an override for one object or component. Static Are...Required
 * predicates decide from the ID which settings a type carries, and the constructors and XML
 * methods handle only those. Type-level setters drop every override before storing the new value,
 * while per-object setters store a value only when it differs from the current type-level value.
 * The stream and XML readers clear all dictionaries first and then rebuild them from the data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Pelvira;
using Pelvira.AplicationServices;
using McKM.UI.ViewModels;
using static McKM.KmObject;




namespace McKM
{
	/// <summary>
	/// Implements IMcStreamSerializable, so it can be written with write(McStream) and rebuilt with
	/// ReadFromStream. Per-object overrides survive only in a stream written with writeObjectsData
	/// set; the XML pair and the default stream write keep only type-level values. Instances come
	/// from the SpecTypeID constructor for a new type, from the copy constructor for an independent
	/// duplicate, or from the static readers, which start from the parameterless constructor.
	/// </summary>
	public class SpecTypeSettings : IMcStreamSerializable
	{
		#region Constants

		/// <summary>
		/// These attribute names are shared by the XML write and read methods and so form the
		/// stored format. If TypeRef or SubtypeRef is renamed, read fails on earlier XML; if any
		/// other name changes, read skips that value.
		/// </summary>
		private const string m_TypeRefXmlAttr = "TypeRef";
		private const string m_SubtypeRefXmlAttr = "SubtypeRef";
		private const string m_IsIncludedXmlAttr = "IsIncluded";
		private const string m_PresentTypeXmlAttr = "PresentType";
		private const string m_ShowSectionHatchXmlAttr = "ShowSectionHatch";
		private const string m_ShowHolesXmlAttr = "ShowHoles";
		private const string m_MarkNoteTypeXmlAttr = "MarkNoteType";
		private const string m_MarkContentTypeXmlAttr = "MarkContentType";
		private const string m_BoltedConnMarkNoteTypeXmlAttr = "BoltedConnMarkNoteType";
		private const string m_BoltedConnMarkContentTypeXmlAttr = "BoltedConnMarkContentType";

		// version
		private const int m_Major = 1;
		/// <summary>
		/// Both numbers go into every stream header and XML element. Readers reject any major other
		/// than m_Major but accept older minors. The stream reader reads mark note and mark content
		/// only for minor 1 or higher, bolted note and content for 2 or higher, and the bolted
		/// present type for 3 or higher. A new stream section therefore needs a higher m_Minor and
		/// its own gated branch in read.
		/// </summary>
		private const int m_Minor = 3;

		// result returned for an unsupported major version
		private const hresult m_UnsupportedVersion = unchecked((hresult)(-2147173872));

		// Default values
		// Common
		private const Boolean DEFVALUE_IsIncluded = false;
		// Beams, columns, profile-based objects
		private const KmObject.KmPresentType DEFVALUE_PresentType = KmObject.KmPresentType.kExact;
		private const Boolean DEFVALUE_ShowSectionHatch = false;
		// Parts of bolted connections
		private const Boolean DEFVALUE_ShowHoles = false;
		// Beams, columns, plates
		private const KmObject.KmMarkNoteType DEFVALUE_MarkNoteType = KmObject.KmMarkNoteType.kNone;
		private const KmObject.KmMarkContentType DEFVALUE_MarkContentType = KmObject.KmMarkContentType.kPosition;
		// Bolted connection
		private const KmBoltedConnectionInstance.MarkNoteType DEFVALUE_BoltedConnMarkNoteType = KmBoltedConnectionInstance.MarkNoteType.None;
		private const KmBoltedConnectionInstance.MarkNoteFlags DEFVALUE_BoltedConnMarkContentType = KmBoltedConnectionInstance.MarkNoteFlags.None;
		private const KmBoltedConnectionInstance.ViewType2D DEFVALUE_BoltedConnPresentType = KmBoltedConnectionInstance.ViewType2D.Full;

		#endregion

		// Base

		private SpecTypeID m_ID = new SpecTypeID(String.Empty, String.Empty);

		// Common

		private Dictionary<McObjectId, Boolean> m_IsIncluded_Dict = new Dictionary<McObjectId, Boolean>();

		// Beams, columns, profile-based objects

		private Dictionary<McObjectId, KmObject.KmPresentType> m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>();
		/// <summary>
		/// As in every settings dictionary here, the McObjectId.Null entry is the type-level value
		/// and each other key is an object whose value overrides it. A type that doesn't need the
		/// setting keeps this dictionary empty unless a setter or reader adds to it.
		/// </summary>
		private Dictionary<McObjectId, Boolean> m_ShowSectionHatch_Dict = new Dictionary<McObjectId, bool>();

		// Parts of bolted connections

		private Dictionary<McObjectId, Boolean> m_ShowHoles_Dict = new Dictionary<McObjectId, bool>();

		// Beams, columns, plates

		private Dictionary<McObjectId, KmObject.KmMarkNoteType> m_MarkNoteType_Dict = new Dictionary<McObjectId, KmObject.KmMarkNoteType>();
		/// <summary>
		/// Shared by the beam, column and plate mark content properties:
		/// ClearObjectPropertyOverride maps all three property IDs onto this one dictionary, and
		/// the same holds for the mark note dictionary above.
		/// </summary>
		private Dictionary<McObjectId, KmObject.KmMarkContentType> m_MarkContentType_Dict = new Dictionary<McObjectId, KmObject.KmMarkContentType>();

		// Bolted connection

		private Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType> m_BoltedConnMarkNoteType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>();
		/// <summary>
		/// Keyed by component rather than by object. BoltedConnectionCompID.ObjTypeID holds the
		/// type-level flags, and several component keys can match one McObjectId through
		/// CompareMcObjectId. That is why clearing or checking an object goes through
		/// GetAllKeysForObject. Streams store the flags as an int.
		/// </summary>
		private Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags> m_BoltedConnMarkContentType_Dict = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>();
		/// <summary>
		/// Bolted-connection 2D view type per object, using the McObjectId.Null convention. In XML
		/// it shares the PresentType attribute name with m_PresentType_Dict.
		/// </summary>
		private Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D> m_BoltedConnPresentType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>();

		/// <summary>
		/// Builds an independent duplicate. The ID is rebuilt from the source's TypeRef and
		/// SubtypeRef, and each dictionary is a new Dictionary filled with the source's entries, so
		/// adding or removing keys on one object leaves the other unchanged. IsIncluded is copied
		/// for every type. Each other setting is copied only when its Are...Required predicate
		/// allows it for this ID; otherwise the empty dictionary from the field initializer stays.
		/// </summary>
		public SpecTypeSettings(SpecTypeSettings specTypeSettings)
		{
			m_ID = new SpecTypeID(specTypeSettings.ID.TypeRef, specTypeSettings.ID.SubtypeRef);
			m_IsIncluded_Dict = new Dictionary<McObjectId, Boolean>(specTypeSettings.m_IsIncluded_Dict);

			// For example, an ID whose TypeRef is "Part" copies ShowHoles and the three
			// bolted-connection dictionaries but leaves PresentType and ShowSectionHatch empty,
			// even when the source has entries there.
			if (ArePresentTypeRequired(m_ID))
				m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>(specTypeSettings.m_PresentType_Dict);
			
			if (AreSectionHatchRequired(m_ID))
				m_ShowSectionHatch_Dict = new Dictionary<McObjectId, Boolean>(specTypeSettings.m_ShowSectionHatch_Dict);
			
			if (AreShowHolesRequired(m_ID))
				m_ShowHoles_Dict = new Dictionary<McObjectId, Boolean>(specTypeSettings.m_ShowHoles_Dict);
			
			if (AreMarkNoteTypeRequired(m_ID))
				m_MarkNoteType_Dict = new Dictionary<McObjectId, KmObject.KmMarkNoteType>(specTypeSettings.m_MarkNoteType_Dict);
			
			if (AreMarkContentTypeRequired(m_ID))
				m_MarkContentType_Dict = new Dictionary<McObjectId, KmObject.KmMarkContentType>(specTypeSettings.m_MarkContentType_Dict);

			if (AreBoltedConnectionMarkNoteTypeRequired(m_ID))
				m_BoltedConnMarkNoteType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>(specTypeSettings.m_BoltedConnMarkNoteType_Dict);
			
			if (AreBoltedConnectionMarkContentTypeRequired(m_ID))
				m_BoltedConnMarkContentType_Dict = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>(specTypeSettings.m_BoltedConnMarkContentType_Dict);
			
			if (AreBoltedConnectionPresentTypeRequired(m_ID))
				m_BoltedConnPresentType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>(specTypeSettings.m_BoltedConnPresentType_Dict);
		}

		/// <summary>
		/// Called only by ReadFromStream and ReadFromXml. It keeps the field initializers' empty
		/// dictionaries and the ID built from String.Empty, which the read call that follows
		/// replaces.
		/// </summary>
		private SpecTypeSettings()
		{
		}

		/// <summary>
		/// Creates settings for a new type with no overrides: each setting the ID requires gets its
		/// type-level entry with the listed starting value.
		/// </summary>
		public SpecTypeSettings(SpecTypeID typeID)
		{
			m_ID = typeID;

			// IsIncluded is seeded for every type, so a freshly created type starts excluded.
			m_IsIncluded_Dict[McObjectId.Null] = false;

			if (ArePresentTypeRequired(m_ID))
				m_PresentType_Dict[McObjectId.Null] = KmObject.KmPresentType.kExact;

			if (AreSectionHatchRequired(m_ID))
				m_ShowSectionHatch_Dict[McObjectId.Null] = false;

			if (AreShowHolesRequired(m_ID))
				m_ShowHoles_Dict[McObjectId.Null] = false;

			if (AreMarkNoteTypeRequired(m_ID))
				m_MarkNoteType_Dict[McObjectId.Null] = KmObject.KmMarkNoteType.kNone;

			if (AreMarkContentTypeRequired(m_ID))
				m_MarkContentType_Dict[McObjectId.Null] = KmObject.KmMarkContentType.kPosition;

			if (AreBoltedConnectionMarkNoteTypeRequired(m_ID))
				m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = KmBoltedConnectionInstance.MarkNoteType.None;

			if (AreBoltedConnectionMarkContentTypeRequired(m_ID))
				m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID] = KmBoltedConnectionInstance.MarkNoteFlags.None;

			if (AreBoltedConnectionPresentTypeRequired(m_ID))
				m_BoltedConnPresentType_Dict[McObjectId.Null] = KmBoltedConnectionInstance.ViewType2D.Full;
		}

		/// <summary>
		/// Read-only: m_ID changes only through the constructors and the two read methods.
		/// </summary>
		public SpecTypeID ID
		{
			get
			{
				return m_ID;
			}
		}

		/// <summary>
		/// True when SubtypeRef starts with "Column" or "Profile", unless TypeRef is exactly
		/// "Part". Excluding "Part" keeps this setting apart from the bolted-connection present
		/// type, which is required exactly for "Part", so the two never both write the PresentType
		/// XML attribute. Example: SubtypeRef "ProfileX" gives true with any TypeRef except "Part",
		/// and false with "Part".
		/// </summary>
		public static Boolean ArePresentTypeRequired(SpecTypeID typeID)
		{
			return (typeID.SubtypeRef.StartsWith("Column") || typeID.SubtypeRef.StartsWith("Profile")) && !typeID.TypeRef.Equals("Part");
		}

		/// <summary>
		/// Same test as ArePresentTypeRequired, so the constructors and XML methods handle hatching
		/// and present type for the same set of types.
		/// </summary>
		public static Boolean AreSectionHatchRequired(SpecTypeID typeID)
		{
			return (typeID.SubtypeRef.StartsWith("Column") || typeID.SubtypeRef.StartsWith("Profile")) && !typeID.TypeRef.Equals("Part");
		}

		/// <summary>
		/// True only when TypeRef equals "Part" under String.Equals, which is ordinal and
		/// case-sensitive. The three bolted-connection predicates below use the same test.
		/// </summary>
		public static Boolean AreShowHolesRequired(SpecTypeID typeID)
		{
			return typeID.TypeRef.Equals("Part");
		}

		/// <summary>
		/// Tests SubtypeRef only, so it can be true together with the "Part" checks. A "Part" with
		/// a "Plate" subtype therefore carries both the KmObject and the bolted-connection mark
		/// settings.
		/// </summary>
		public static Boolean AreMarkNoteTypeRequired(SpecTypeID typeID)
		{
			return typeID.SubtypeRef.StartsWith("Plate") || typeID.SubtypeRef.StartsWith("Column") || typeID.SubtypeRef.StartsWith("Profile");
		}

		/// <summary>
		/// Same subtypes as AreMarkNoteTypeRequired, so mark note and mark content are handled as a
		/// pair.
		/// </summary>
		public static Boolean AreMarkContentTypeRequired(SpecTypeID typeID)
		{
			return typeID.SubtypeRef.StartsWith("Plate") || typeID.SubtypeRef.StartsWith("Column") || typeID.SubtypeRef.StartsWith("Profile");
		}

		public static Boolean AreBoltedConnectionMarkNoteTypeRequired(SpecTypeID typeID)
		{
			return typeID.TypeRef.Equals("Part");
		}

		public static Boolean AreBoltedConnectionMarkContentTypeRequired(SpecTypeID typeID)
		{
			return typeID.TypeRef.Equals("Part");
		}

		public static Boolean AreBoltedConnectionPresentTypeRequired(SpecTypeID typeID)
		{
			return typeID.TypeRef.Equals("Part");
		}

		#region Built-in type specific properties methods

		/// <summary>
		/// Removes the object's entries from all nine dictionaries and leaves the type-level values
		/// in place. Removing an absent key does nothing, so an object with no overrides changes
		/// nothing. Passing McObjectId.Null would remove the type-level entries of the
		/// McObjectId-keyed dictionaries.
		/// </summary>
		public void ClearPropertiesOverride(McObjectId objectId)
		{
			// remove all object properties overrides
			m_IsIncluded_Dict.Remove(objectId);
			m_PresentType_Dict.Remove(objectId);
			m_ShowSectionHatch_Dict.Remove(objectId);
			m_ShowHoles_Dict.Remove(objectId);
			m_MarkNoteType_Dict.Remove(objectId);
			m_MarkContentType_Dict.Remove(objectId);
			m_BoltedConnMarkNoteType_Dict.Remove(objectId);

			// The component keys are collected into a separate list first, because removing from a
			// Dictionary while enumerating its Keys throws InvalidOperationException.
			foreach (var key in GetAllKeysForObject(objectId))
			{
				m_BoltedConnMarkContentType_Dict.Remove(key);
			}
			m_BoltedConnPresentType_Dict.Remove(objectId);
		}

		/// <summary>
		/// Scans the component dictionary linearly and returns every key whose CompareMcObjectId
		/// matches the object, or an empty list when none match. The result is a snapshot, so
		/// callers may change the dictionary while walking it.
		/// </summary>
		private List<BoltedConnectionCompID> GetAllKeysForObject(McObjectId mcObjectId)
		{
			var ret = new List<BoltedConnectionCompID>();
			foreach (var key in m_BoltedConnMarkContentType_Dict.Keys)
			{
				if (key.CompareMcObjectId(mcObjectId))
				{
					ret.Add(key);
				}
			}
			return ret;
		}

		/// <summary>
		/// Reports whether any setting other than IsIncluded carries a differing value for the
		/// object, and stops at the first hit. It reuses the per-object getters, so an entry equal
		/// to the type-level value does not count as overridden. Neither does a setting whose
		/// dictionary has no type-level entry.
		/// </summary>
		public Boolean IsAnyObjectPropertyOverriden(McObjectId objectId)
		{
			Boolean isOverriden = false;

			this.GetPresentType(objectId, out isOverriden);
			if (isOverriden) return true;
			this.GetShowSectionHatch(objectId, out isOverriden);
			if (isOverriden) return true;
			this.GetShowHoles(objectId, out isOverriden);
			if (isOverriden) return true;
			this.GetMarkNoteType(objectId, out isOverriden);
			if (isOverriden) return true;
			this.GetMarkContentType(objectId, out isOverriden);
			if (isOverriden) return true;
			this.GetBoltedConnMarkNoteType(objectId, out isOverriden);
			if (isOverriden) return true;
			// A bolted connection can have several component entries for one object; any one of
			// them that differs is enough.
			foreach (var key in this.GetAllKeysForObject(objectId))
			{
				this.GetBoltedConnMarkContentType(key, out isOverriden);
				if (isOverriden) return true;
			}
			this.GetBoltedConnPresentType(objectId, out isOverriden);
			if (isOverriden) return true;

			// Reached only after every check found no override, so the result here is false.
			return isOverriden;
		}

		/// <summary>
		/// Clears the overriden property for the specified object
		/// </summary>
		/// <param name="propID">The identifier of the property (control)</param>
		/// <param name="objectId">The identifier of the instance</param>
		public void ClearObjectPropertyOverride(PropertyID propID, McObjectId objectId)
		{
			// Dispatches on the property to the matching ClearOverride method. Properties not
			// listed fall to default and nothing is removed.
			switch (propID.Property)
			{
				case PropertyID.eProperty.SpecType_PresentType:
					this.ClearOverridePresentType(objectId);
					break;

				case PropertyID.eProperty.SpecType_ShowSectionHatch:
					this.ClearOverrideShowSectionHatch(objectId);
					break;

				case PropertyID.eProperty.SpecType_ShowHoles:
					this.ClearOverrideShowHoles(objectId);
					break;

				// The beam, column and plate variants share one dictionary, so clearing any of
				// them removes the object's single entry.
				case PropertyID.eProperty.SpecType_MarkNoteType_Beam:
				case PropertyID.eProperty.SpecType_MarkNoteType_Column:
				case PropertyID.eProperty.SpecType_MarkNoteType_Plate:
					this.ClearOverrideMarkNoteType(objectId);
					break;

				case PropertyID.eProperty.SpecType_MarkContentType_Beam:
				case PropertyID.eProperty.SpecType_MarkContentType_Column:
				case PropertyID.eProperty.SpecType_MarkContentType_Plate:
					this.ClearOverrideMarkContentType(objectId);
					break;

				case PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection:
					this.ClearOverrideBoltedConnMarkNoteType(objectId);
					break;

				case PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection:
					// Component overrides are keyed by BoltedConnectionCompID, which only a
					// BoltConnCompPropertyID carries. objectId is ignored here, and if propID is
					// not that subtype nothing is cleared. Only that one component's entry is
					// removed, whereas ClearPropertiesOverride removes every component of the
					// object.
					var compPropId = propID as BoltConnCompPropertyID;
					if (compPropId != null)
						this.ClearOverrideBoltedConnMarkContentType(compPropId.BoltedConnectionCompID);
					break;

				case PropertyID.eProperty.SpecType_PresentType_BoltedConnection:
					this.ClearOverrideBoltedConnPresentType(objectId);
					break;

				default:
					break;
			}
		}

		#endregion

		// Common

		public void GetIsIncluded(out Boolean isIncluded, out Boolean isOverridden)
		{
			// Returns the type-level IsIncluded value and whether any object override disagrees
			// with it. Unlike the other type-level getters, this one adds a false type-level entry
			// when that entry is missing, so afterwards the dictionary always has a
			// McObjectId.Null key.
			isIncluded = false;
			isOverridden = false;

			if (null == m_IsIncluded_Dict)
			{
				m_IsIncluded_Dict = new Dictionary<McObjectId, Boolean>();
				m_IsIncluded_Dict[McObjectId.Null] = false;
			}

			if (!m_IsIncluded_Dict.ContainsKey(McObjectId.Null))
				m_IsIncluded_Dict[McObjectId.Null] = false;

			isIncluded = m_IsIncluded_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_IsIncluded_Dict.Keys)
			{
				// Override entries equal to the type-level value, which a stream read can produce,
				// are not counted. The loop stops at the first real difference.
				if (!objId.IsNull)
				{
					if (m_IsIncluded_Dict[objId] != isIncluded)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Sets the type-level value and discards every per-object override. Any key other than
		/// McObjectId.Null counts as an override. With {Null: false, A: true} the count is 2, so
		/// the dictionary is cleared. With only {A: true} the single key is not Null, so it is
		/// cleared too. With {Null: false} nothing is removed before the value is replaced.
		/// </summary>
		public void SetIsIncluded(Boolean isIncluded)
		{
			if (null == m_IsIncluded_Dict)
			{
				m_IsIncluded_Dict = new Dictionary<McObjectId, Boolean>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_IsIncluded_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_IsIncluded_Dict.Count == 1)
			{
				if (!m_IsIncluded_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_IsIncluded_Dict.Clear();
			}

			m_IsIncluded_Dict[McObjectId.Null] = isIncluded;
		}

		/// <summary>
		/// Gives the effective value for one object: its stored entry if it has one, else the
		/// type-level value. The stored entry is returned without comparing it to the type-level
		/// value, and there is no overridden flag. Like the other IsIncluded getter, it adds a
		/// false type-level entry when that is missing. Passing McObjectId.Null returns the
		/// type-level value.
		/// </summary>
		public Boolean GetIsIncluded(McObjectId objectID)
		{
			if (null == m_IsIncluded_Dict)
			{
				m_IsIncluded_Dict = new Dictionary<McObjectId, Boolean>();
				m_IsIncluded_Dict[McObjectId.Null] = false;
			}

			if (m_IsIncluded_Dict.ContainsKey(objectID))
			{
				return m_IsIncluded_Dict[objectID];
			}
			else
			{
				if (!m_IsIncluded_Dict.ContainsKey(McObjectId.Null))
					m_IsIncluded_Dict[McObjectId.Null] = false;

				return m_IsIncluded_Dict[McObjectId.Null];
			}
		}

		/// <summary>
		/// McObjectId.Null is ignored here; SetIsIncluded(Boolean) sets the type-level value. An
		/// override is stored only when it differs from the current type-level value; otherwise any
		/// existing entry is removed. Example with type-level false: setting A to true adds {A:
		/// true}, and setting A back to false removes A.
		/// </summary>
		public void SetIsIncluded(McObjectId objectID, Boolean objIsIncluded)
		{
			if (!objectID.IsNull)
			{
				// Get parent type current value

				Boolean parentIsIncluded = false;
				Boolean parentOverriden = false;

				// Calling the type-level getter first also ensures the dictionary and its
				// McObjectId.Null entry exist before the indexer or Remove below runs.
				this.GetIsIncluded(out parentIsIncluded, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objIsIncluded != parentIsIncluded)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_IsIncluded_Dict[objectID] = objIsIncluded;
				}
				else
				{
					m_IsIncluded_Dict.Remove(objectID);
				}
			}
		}

		/// <summary>
		/// Removes the object's stored entry, so GetIsIncluded(objectID) falls back to the
		/// type-level value. Unlike ClearPropertiesOverride, it touches only IsIncluded.
		/// </summary>
		public void ClearOverrideIsIncluded(McObjectId objectID)
		{
			m_IsIncluded_Dict.Remove(objectID);
		}

		// Beams, columns, profile-based objects

		public void GetPresentType(out KmObject.KmPresentType presentType, out Boolean isOverridden)
		{
			// Returns the type-level present type and whether any object differs from it. If the
			// McObjectId.Null entry is missing, because the type lacks this setting or the data
			// read had none, the method returns kExact and false and does not add the entry.
			presentType = KmObject.KmPresentType.kExact;
			isOverridden = false;

			if (null == m_PresentType_Dict)
			{
				m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>();
				m_PresentType_Dict[McObjectId.Null] = KmObject.KmPresentType.kExact;
			}

			if (!m_PresentType_Dict.ContainsKey(McObjectId.Null))
				return;

			presentType = m_PresentType_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_PresentType_Dict.Keys)
			{
				// Only object keys are compared. The same scan repeats in every type-level getter
				// below.
				if (!objId.IsNull)
				{
					if (m_PresentType_Dict[objId] != presentType)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// kUndef is rejected with a debug message and no change, so this method only ever stores a
		/// defined present type. Otherwise overrides are discarded exactly as in
		/// SetIsIncluded(Boolean) before the new type-level value is stored.
		/// </summary>
		public void SetPresentType(KmObject.KmPresentType presentType)
		{
			if (presentType == KmPresentType.kUndef)
			{
				McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmPresentType");
				return;
			}

			if (null == m_PresentType_Dict)
			{
				m_PresentType_Dict = new Dictionary<McObjectId, KmObject.KmPresentType>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_PresentType_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_PresentType_Dict.Count == 1)
			{
				if (!m_PresentType_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_PresentType_Dict.Clear();
			}

			m_PresentType_Dict[McObjectId.Null] = presentType;
		}

		/// <summary>
		/// Gives the effective present type for one object. A missing type-level entry yields
		/// kExact with isOverriden false. An object entry is returned, with isOverriden true, only
		/// when it differs from the type-level value; an equal entry or no entry yields the
		/// type-level value. Example: with {Null: kExact, A: other}, A gives other/true and B gives
		/// kExact/false.
		/// </summary>
		public KmObject.KmPresentType GetPresentType(McObjectId objectID, out Boolean isOverriden)
		{
			isOverriden = false;

			if (null == m_PresentType_Dict)
			{
				m_PresentType_Dict[McObjectId.Null] = KmObject.KmPresentType.kExact;
			}

			if (!m_PresentType_Dict.ContainsKey(McObjectId.Null))
				return KmObject.KmPresentType.kExact;

			if (m_PresentType_Dict.ContainsKey(objectID))
			{
				if (m_PresentType_Dict[objectID] != m_PresentType_Dict[McObjectId.Null])
				{
					isOverriden = true;
					return m_PresentType_Dict[objectID];
				}
			}

			return m_PresentType_Dict[McObjectId.Null];
		}

		/// <summary>
		/// kUndef is also rejected, but only after the McObjectId.Null check, so a Null id is
		/// ignored without a message. The comparison base comes from GetPresentType(out, out). When
		/// the type-level entry is missing that base is kExact, so any other value is stored as an
		/// override.
		/// </summary>
		public void SetPresentType(McObjectId objectID, KmObject.KmPresentType objPresentType)
		{
			if (!objectID.IsNull)
			{
				if (objPresentType == KmPresentType.kUndef)
				{
					McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmPresentType");
					return;
				}

				// Get parent type current value

				KmObject.KmPresentType parentPresentType = KmObject.KmPresentType.kExact;
				Boolean parentOverriden = false;

				this.GetPresentType(out parentPresentType, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objPresentType != parentPresentType)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_PresentType_Dict[objectID] = objPresentType;
				}
				else
				{
					m_PresentType_Dict.Remove(objectID);
				}
			}
		}

		/// <summary>
		/// Removes only the object's present-type entry, so the object reads the type-level value
		/// again.
		/// </summary>
		public void ClearOverridePresentType(McObjectId objectID)
		{
			m_PresentType_Dict.Remove(objectID);
		}

		public void GetShowSectionHatch(out Boolean bShowSectionHatch, out Boolean isOverridden)
		{
			// Uses the same scheme as the present-type getters, with false as the fallback. A
			// missing type-level entry gives false and false and is not added.
			bShowSectionHatch = false;
			isOverridden = false;

			if (null == m_ShowSectionHatch_Dict)
			{
				m_ShowSectionHatch_Dict = new Dictionary<McObjectId, Boolean>();
				m_ShowSectionHatch_Dict[McObjectId.Null] = false;
			}

			if (!m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null))
				return;

			bShowSectionHatch = m_ShowSectionHatch_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_ShowSectionHatch_Dict.Keys)
			{
				if (!objId.IsNull)
				{
					if (m_ShowSectionHatch_Dict[objId] != bShowSectionHatch)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stores the type-level hatch flag after discarding all object overrides. No value is
		/// rejected.
		/// </summary>
		public void SetShowSectionHatch(Boolean bShowSectionHatch)
		{
			if (null == m_ShowSectionHatch_Dict)
			{
				m_ShowSectionHatch_Dict = new Dictionary<McObjectId, Boolean>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_ShowSectionHatch_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_ShowSectionHatch_Dict.Count == 1)
			{
				if (!m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_ShowSectionHatch_Dict.Clear();
			}

			m_ShowSectionHatch_Dict[McObjectId.Null] = bShowSectionHatch;
		}

		/// <summary>
		/// Returns the object's entry, with isOverridden true, only when it differs from the
		/// type-level flag; a missing type-level entry gives false. Because the value is a Boolean,
		/// a returned override is always the opposite of the type-level flag.
		/// </summary>
		public Boolean GetShowSectionHatch(McObjectId objectID, out Boolean isOverridden)
		{
			isOverridden = false;

			if (null == m_ShowSectionHatch_Dict)
			{
				m_ShowSectionHatch_Dict = new Dictionary<McObjectId, Boolean>();
				m_ShowSectionHatch_Dict[McObjectId.Null] = false;
			}

			if (!m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null))
				return false;

			if (m_ShowSectionHatch_Dict.ContainsKey(objectID))
			{
				if (m_ShowSectionHatch_Dict[objectID] != m_ShowSectionHatch_Dict[McObjectId.Null])
				{
					isOverridden = true;
					return m_ShowSectionHatch_Dict[objectID];
				}
			}

			return m_ShowSectionHatch_Dict[McObjectId.Null];
		}

		/// <summary>
		/// For a non-Null object, stores the flag only when it differs from the type-level flag and
		/// otherwise removes the object's entry. For example, with type-level true, setting false
		/// adds an entry and setting true removes it again.
		/// </summary>
		public void SetShowSectionHatch(McObjectId objectID, Boolean bShowSectionHatch)
		{
			if (!objectID.IsNull)
			{
				// Get parent type current value

				Boolean parentShowSectionHatch = false;
				Boolean parentOverriden = false;

				this.GetShowSectionHatch(out parentShowSectionHatch, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (bShowSectionHatch != parentShowSectionHatch)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_ShowSectionHatch_Dict[objectID] = bShowSectionHatch;
				}
				else
				{
					m_ShowSectionHatch_Dict.Remove(objectID);
				}
			}
		}

		public void ClearOverrideShowSectionHatch(McObjectId objectID)
		{
			m_ShowSectionHatch_Dict.Remove(objectID);
		}

		// Parts of bolted connections

		public void GetShowHoles(out Boolean bShowHoles, out Boolean isOverridden)
		{
			// Type-level hole display, handled like the hatch flag. The constructors and XML
			// methods handle it only for a TypeRef of "Part".
			bShowHoles = false;
			isOverridden = false;

			if (null == m_ShowHoles_Dict)
			{
				m_ShowHoles_Dict = new Dictionary<McObjectId, Boolean>();
				m_ShowHoles_Dict[McObjectId.Null] = false;
			}

			if (!m_ShowHoles_Dict.ContainsKey(McObjectId.Null))
				return;

			bShowHoles = m_ShowHoles_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_ShowHoles_Dict.Keys)
			{
				if (!objId.IsNull)
				{
					if (m_ShowHoles_Dict[objId] != bShowHoles)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Discards object overrides, creating the dictionary if needed, then stores the flag as
		/// the McObjectId.Null entry.
		/// </summary>
		public void SetShowHoles(Boolean bShowHoles)
		{
			if (null == m_ShowHoles_Dict)
			{
				m_ShowHoles_Dict = new Dictionary<McObjectId, Boolean>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_ShowHoles_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_ShowHoles_Dict.Count == 1)
			{
				if (!m_ShowHoles_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_ShowHoles_Dict.Clear();
			}

			m_ShowHoles_Dict[McObjectId.Null] = bShowHoles;
		}

		/// <summary>
		/// Same comparison rule as GetShowSectionHatch: the object's flag is reported as overridden
		/// only when it differs from the type-level flag.
		/// </summary>
		public Boolean GetShowHoles(McObjectId objectID, out Boolean isOverridden)
		{
			isOverridden = false;

			if (null == m_ShowHoles_Dict)
			{
				m_ShowHoles_Dict = new Dictionary<McObjectId, Boolean>();
				m_ShowHoles_Dict[McObjectId.Null] = false;
			}

			if (!m_ShowHoles_Dict.ContainsKey(McObjectId.Null))
				return false;

			if (m_ShowHoles_Dict.ContainsKey(objectID))
			{
				if (m_ShowHoles_Dict[objectID] != m_ShowHoles_Dict[McObjectId.Null])
				{
					isOverridden = true;
					return m_ShowHoles_Dict[objectID];
				}
			}

			return m_ShowHoles_Dict[McObjectId.Null];
		}

		/// <summary>
		/// A stored override differs from the type-level value at the moment it is set. A later
		/// SetShowHoles(Boolean) removes all such overrides.
		/// </summary>
		public void SetShowHoles(McObjectId objectID, Boolean objShowHoles)
		{
			if (!objectID.IsNull)
			{
				// Get parent type current value

				Boolean parentShowHoles = false;
				Boolean parentOverriden = false;

				this.GetShowHoles(out parentShowHoles, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objShowHoles != parentShowHoles)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_ShowHoles_Dict[objectID] = objShowHoles;
				}
				else
				{
					m_ShowHoles_Dict.Remove(objectID);
				}
			}
		}

		public void ClearOverrideShowHoles(McObjectId objectID)
		{
			m_ShowHoles_Dict.Remove(objectID);
		}

		// Beams, columns, plates

		public void GetMarkNoteType(out KmObject.KmMarkNoteType markNoteType, out Boolean isOverridden)
		{
			// Falls back to kNone, both as the initial output and when the dictionary has no
			// type-level entry.
			markNoteType = KmObject.KmMarkNoteType.kNone;
			isOverridden = false;

			if (null == m_MarkNoteType_Dict)
			{
				m_MarkNoteType_Dict = new Dictionary<McObjectId, KmObject.KmMarkNoteType>();
				m_MarkNoteType_Dict[McObjectId.Null] = KmObject.KmMarkNoteType.kNone;
			}

			if (!m_MarkNoteType_Dict.ContainsKey(McObjectId.Null))
				return;

			markNoteType = m_MarkNoteType_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_MarkNoteType_Dict.Keys)
			{
				if (!objId.IsNull)
				{
					if (m_MarkNoteType_Dict[objId] != markNoteType)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		public void SetMarkNoteType(KmObject.KmMarkNoteType markNoteType)
		{
			// kNone, the seeded and fallback value, is refused with a debug message and the
			// dictionary is left untouched, overrides included. So this method cannot set the
			// type-level value to kNone.
			if (markNoteType == KmMarkNoteType.kNone)
			{
				McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkNoteType");
				return;
			}

			if (null == m_MarkNoteType_Dict)
			{
				m_MarkNoteType_Dict = new Dictionary<McObjectId, KmObject.KmMarkNoteType>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_MarkNoteType_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_MarkNoteType_Dict.Count == 1)
			{
				if (!m_MarkNoteType_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_MarkNoteType_Dict.Clear();
			}

			m_MarkNoteType_Dict[McObjectId.Null] = markNoteType;
		}

		/// <summary>
		/// Gives the effective mark note type for one object. It returns a differing entry with
		/// isOverriden true; otherwise it returns the type-level value, or kNone when none is
		/// stored.
		/// </summary>
		public KmObject.KmMarkNoteType GetMarkNoteType(McObjectId objectID, out Boolean isOverriden)
		{
			isOverriden = false;

			if (null == m_MarkNoteType_Dict)
			{
				m_MarkNoteType_Dict[McObjectId.Null] = KmObject.KmMarkNoteType.kNone;
			}

			if (!m_MarkNoteType_Dict.ContainsKey(McObjectId.Null))
				return KmObject.KmMarkNoteType.kNone;

			if (m_MarkNoteType_Dict.ContainsKey(objectID))
			{
				if (m_MarkNoteType_Dict[objectID] != m_MarkNoteType_Dict[McObjectId.Null])
				{
					isOverriden = true;
					return m_MarkNoteType_Dict[objectID];
				}
			}

			return m_MarkNoteType_Dict[McObjectId.Null];
		}

		public void SetMarkNoteType(McObjectId objectID, KmObject.KmMarkNoteType objMarkNoteType)
		{
			if (!objectID.IsNull)
			{
				// kNone is refused for objects too, before the parent value is read. So when the
				// type-level value is kNone, an object's override can be removed only with
				// ClearOverrideMarkNoteType or ClearPropertiesOverride.
				if (objMarkNoteType == KmMarkNoteType.kNone)
				{
					McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkNoteType");
					return;
				}

				// Get parent type current value

				KmObject.KmMarkNoteType parentMarkNoteType = KmObject.KmMarkNoteType.kNone;
				Boolean parentOverriden = false;

				this.GetMarkNoteType(out parentMarkNoteType, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objMarkNoteType != parentMarkNoteType)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_MarkNoteType_Dict[objectID] = objMarkNoteType;
				}
				else
				{
					m_MarkNoteType_Dict.Remove(objectID);
				}
			}
		}

		public void ClearOverrideMarkNoteType(McObjectId objectID)
		{
			m_MarkNoteType_Dict.Remove(objectID);
		}

		public void GetMarkContentType(out KmObject.KmMarkContentType markContentType, out Boolean isOverridden)
		{
			// Type-level mark content, with kPosition as the fallback when no type-level entry is
			// stored.
			markContentType = KmObject.KmMarkContentType.kPosition;
			isOverridden = false;

			if (null == m_MarkContentType_Dict)
			{
				m_MarkContentType_Dict = new Dictionary<McObjectId, KmObject.KmMarkContentType>();
				m_MarkContentType_Dict[McObjectId.Null] = KmObject.KmMarkContentType.kPosition;
			}

			if (!m_MarkContentType_Dict.ContainsKey(McObjectId.Null))
				return;

			markContentType = m_MarkContentType_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_MarkContentType_Dict.Keys)
			{
				if (!objId.IsNull)
				{
					if (m_MarkContentType_Dict[objId] != markContentType)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		public void SetMarkContentType(KmObject.KmMarkContentType markContentType)
		{
			// kUndef is refused with a debug message. kPosition and every other value are
			// accepted, after which all object overrides are discarded.
			if (markContentType == KmMarkContentType.kUndef)
			{
				McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkContentType");
				return;
			}

			if (null == m_MarkContentType_Dict)
			{
				m_MarkContentType_Dict = new Dictionary<McObjectId, KmObject.KmMarkContentType>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_MarkContentType_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_MarkContentType_Dict.Count == 1)
			{
				if (!m_MarkContentType_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_MarkContentType_Dict.Clear();
			}

			m_MarkContentType_Dict[McObjectId.Null] = markContentType;
		}

		/// <summary>
		/// Same lookup as GetMarkNoteType, falling back to kPosition.
		/// </summary>
		public KmObject.KmMarkContentType GetMarkContentType(McObjectId objectID, out Boolean isOverriden)
		{
			isOverriden = false;

			if (null == m_MarkContentType_Dict)
			{
				m_MarkContentType_Dict[McObjectId.Null] = KmObject.KmMarkContentType.kPosition;
			}

			if (!m_MarkContentType_Dict.ContainsKey(McObjectId.Null))
				return KmObject.KmMarkContentType.kPosition;

			if (m_MarkContentType_Dict.ContainsKey(objectID))
			{
				if (m_MarkContentType_Dict[objectID] != m_MarkContentType_Dict[McObjectId.Null])
				{
					isOverriden = true;
					return m_MarkContentType_Dict[objectID];
				}
			}

			return m_MarkContentType_Dict[McObjectId.Null];
		}

		public void SetMarkContentType(McObjectId objectID, KmObject.KmMarkContentType objMarkContentType)
		{
			if (!objectID.IsNull)
			{
				// kUndef is refused for objects too. Otherwise the value is stored only when it
				// differs from the type-level value returned by GetMarkContentType(out, out).
				if (objMarkContentType == KmMarkContentType.kUndef)
				{
					McContext.DebugOutputMessage("SpecTypeSettings: unsupported KmObject.KmMarkContentType");
					return;
				}

				// Get parent type current value

				KmObject.KmMarkContentType parentMarkContentType = KmObject.KmMarkContentType.kPosition;
				Boolean parentOverriden = false;

				this.GetMarkContentType(out parentMarkContentType, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objMarkContentType != parentMarkContentType)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_MarkContentType_Dict[objectID] = objMarkContentType;
				}
				else
				{
					m_MarkContentType_Dict.Remove(objectID);
				}
			}
		}

		public void ClearOverrideMarkContentType(McObjectId objectID)
		{
			m_MarkContentType_Dict.Remove(objectID);
		}

		// Bolted connection

		public void GetBoltedConnMarkNoteType(out KmBoltedConnectionInstance.MarkNoteType markNoteType, out Boolean isOverridden)
		{
			// Type-level bolted-connection mark note type, with None as the fallback. Unlike
			// SetMarkNoteType, the setters below accept None.
			markNoteType = KmBoltedConnectionInstance.MarkNoteType.None;
			isOverridden = false;

			if (null == m_BoltedConnMarkNoteType_Dict)
			{
				m_BoltedConnMarkNoteType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>();
				m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = KmBoltedConnectionInstance.MarkNoteType.None;
			}

			if (!m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null))
				return;

			markNoteType = m_BoltedConnMarkNoteType_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_BoltedConnMarkNoteType_Dict.Keys)
			{
				if (!objId.IsNull)
				{
					if (m_BoltedConnMarkNoteType_Dict[objId] != markNoteType)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Accepts every value, None included, then drops all object overrides and stores the
		/// type-level value.
		/// </summary>
		public void SetBoltedConnMarkNoteType(KmBoltedConnectionInstance.MarkNoteType markNoteType)
		{
			if (null == m_BoltedConnMarkNoteType_Dict)
			{
				m_BoltedConnMarkNoteType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.MarkNoteType>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_BoltedConnMarkNoteType_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_BoltedConnMarkNoteType_Dict.Count == 1)
			{
				if (!m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_BoltedConnMarkNoteType_Dict.Clear();
			}

			m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = markNoteType;
		}

		/// <summary>
		/// Per-object lookup with the usual differ-or-fallback rule, giving None when the
		/// type-level entry is missing.
		/// </summary>
		public KmBoltedConnectionInstance.MarkNoteType GetBoltedConnMarkNoteType(McObjectId objectID, out Boolean isOverriden)
		{
			isOverriden = false;

			if (null == m_BoltedConnMarkNoteType_Dict)
			{
				m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = KmBoltedConnectionInstance.MarkNoteType.None;
			}

			if (!m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null))
				return KmBoltedConnectionInstance.MarkNoteType.None;

			if (m_BoltedConnMarkNoteType_Dict.ContainsKey(objectID))
			{
				if (m_BoltedConnMarkNoteType_Dict[objectID] != m_BoltedConnMarkNoteType_Dict[McObjectId.Null])
				{
					isOverriden = true;
					return m_BoltedConnMarkNoteType_Dict[objectID];
				}
			}

			return m_BoltedConnMarkNoteType_Dict[McObjectId.Null];
		}

		/// <summary>
		/// Keeps a per-object override only when it differs from the type-level value;
		/// McObjectId.Null is ignored.
		/// </summary>
		public void SetBoltedConnMarkNoteType(McObjectId objectID, KmBoltedConnectionInstance.MarkNoteType objMarkNoteType)
		{
			if (!objectID.IsNull)
			{
				// Get parent type current value

				KmBoltedConnectionInstance.MarkNoteType parentMarkNoteType = KmBoltedConnectionInstance.MarkNoteType.None;
				Boolean parentOverriden = false;

				this.GetBoltedConnMarkNoteType(out parentMarkNoteType, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objMarkNoteType != parentMarkNoteType)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_BoltedConnMarkNoteType_Dict[objectID] = objMarkNoteType;
				}
				else
				{
					m_BoltedConnMarkNoteType_Dict.Remove(objectID);
				}
			}
		}

		public void ClearOverrideBoltedConnMarkNoteType(McObjectId objectID)
		{
			m_BoltedConnMarkNoteType_Dict.Remove(objectID);
		}

		public void GetBoltedConnMarkContentType(out KmBoltedConnectionInstance.MarkNoteFlags markContentType, out Boolean isOverridden)
		{
			// Type-level flags are stored under ObjTypeID rather than McObjectId.Null. A missing
			// entry returns None and false.
			markContentType = KmBoltedConnectionInstance.MarkNoteFlags.None;
			isOverridden = false;

			if (null == m_BoltedConnMarkContentType_Dict)
			{
				m_BoltedConnMarkContentType_Dict = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>();
				m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID] = KmBoltedConnectionInstance.MarkNoteFlags.None;
			}

			if (!m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.ObjTypeID))
				return;

			markContentType = m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID];

			// check overrides
			foreach (var compID in m_BoltedConnMarkContentType_Dict.Keys)
			{
				// IsObjTypeID tells the type-level key apart from component keys, playing the role
				// IsNull plays in the other dictionaries.
				if (!compID.IsObjTypeID())
				{
					if (m_BoltedConnMarkContentType_Dict[compID] != markContentType)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Any key other than ObjTypeID counts as an override and causes the whole dictionary to be
		/// cleared, which removes the component settings of every object at once.
		/// </summary>
		public void SetBoltedConnMarkContentType(KmBoltedConnectionInstance.MarkNoteFlags markContentType)
		{
			if (null == m_BoltedConnMarkContentType_Dict)
			{
				m_BoltedConnMarkContentType_Dict = new Dictionary<BoltedConnectionCompID, KmBoltedConnectionInstance.MarkNoteFlags>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_BoltedConnMarkContentType_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_BoltedConnMarkContentType_Dict.Count == 1)
			{
				if (!m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.ObjTypeID))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_BoltedConnMarkContentType_Dict.Clear();
			}

			m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID] = markContentType;
		}

		/// <summary>
		/// Looks up by component, not by object: the caller passes the BoltedConnectionCompID, as
		/// IsAnyObjectPropertyOverriden does for each key from GetAllKeysForObject. Passing
		/// ObjTypeID returns the type-level flags with isOverriden false.
		/// </summary>
		public KmBoltedConnectionInstance.MarkNoteFlags GetBoltedConnMarkContentType(BoltedConnectionCompID compID, out Boolean isOverriden)
		{
			isOverriden = false;

			if (null == m_BoltedConnMarkContentType_Dict)
			{
				m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID] = KmBoltedConnectionInstance.MarkNoteFlags.None;
			}

			if (!m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.ObjTypeID))
				return KmBoltedConnectionInstance.MarkNoteFlags.None;

			if (m_BoltedConnMarkContentType_Dict.ContainsKey(compID))
			{
				// Flags are compared as whole values, so an override that differs in a single flag
				// counts as overridden and is returned in full.
				if (m_BoltedConnMarkContentType_Dict[compID] != m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID])
				{
					isOverriden = true;
					return m_BoltedConnMarkContentType_Dict[compID];
				}
			}

			return m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID];
		}

		public void SetBoltedConnMarkContentType(BoltedConnectionCompID compID, KmBoltedConnectionInstance.MarkNoteFlags objMarkContentType)
		{
			// The type-level key is ignored here; the single-argument overload sets it. A
			// component's flags are stored only when they differ from the type-level flags.
			if (!compID.IsObjTypeID())
			{
				// Get parent type current value

				KmBoltedConnectionInstance.MarkNoteFlags parentMarkContentType = KmBoltedConnectionInstance.MarkNoteFlags.None;
				Boolean parentOverriden = false;

				this.GetBoltedConnMarkContentType(out parentMarkContentType, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objMarkContentType != parentMarkContentType)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_BoltedConnMarkContentType_Dict[compID] = objMarkContentType;
				}
				else
				{
					m_BoltedConnMarkContentType_Dict.Remove(compID);
				}
			}
		}

		/// <summary>
		/// Removes one component's flags. ClearPropertiesOverride removes every component of an
		/// object.
		/// </summary>
		public void ClearOverrideBoltedConnMarkContentType(BoltedConnectionCompID compID)
		{
			m_BoltedConnMarkContentType_Dict.Remove(compID);
		}

		public void GetBoltedConnPresentType(out KmBoltedConnectionInstance.ViewType2D presentType, out Boolean isOverridden)
		{
			// Type-level bolted-connection 2D view type, falling back to Full.
			presentType = KmBoltedConnectionInstance.ViewType2D.Full;
			isOverridden = false;

			if (null == m_BoltedConnPresentType_Dict)
			{
				m_BoltedConnPresentType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>();
				m_BoltedConnPresentType_Dict[McObjectId.Null] = KmBoltedConnectionInstance.ViewType2D.Full;
			}

			if (!m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null))
				return;

			presentType = m_BoltedConnPresentType_Dict[McObjectId.Null];

			// check overrides
			foreach (McObjectId objId in m_BoltedConnPresentType_Dict.Keys)
			{
				if (!objId.IsNull)
				{
					if (m_BoltedConnPresentType_Dict[objId] != presentType)
					{
						isOverridden = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Accepts every ViewType2D value, then discards overrides and stores the type-level value.
		/// </summary>
		public void SetBoltedConnPresentType(KmBoltedConnectionInstance.ViewType2D presentType)
		{
			if (null == m_BoltedConnPresentType_Dict)
			{
				m_BoltedConnPresentType_Dict = new Dictionary<McObjectId, KmBoltedConnectionInstance.ViewType2D>();
			}

			// clear all overrides if possible
			Boolean hasOverrides = false;

			if (m_BoltedConnPresentType_Dict.Count > 1)
			{
				hasOverrides = true;
			}
			else if (m_BoltedConnPresentType_Dict.Count == 1)
			{
				if (!m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null))
					hasOverrides = true;
			}

			if (hasOverrides)
			{
				m_BoltedConnPresentType_Dict.Clear();
			}

			m_BoltedConnPresentType_Dict[McObjectId.Null] = presentType;
		}

		/// <summary>
		/// Per-object view type, using the same differ-or-fallback rule as the other per-object
		/// getters.
		/// </summary>
		public KmBoltedConnectionInstance.ViewType2D GetBoltedConnPresentType(McObjectId objectID, out Boolean isOverriden)
		{
			isOverriden = false;

			if (null == m_BoltedConnPresentType_Dict)
			{
				m_BoltedConnPresentType_Dict[McObjectId.Null] = KmBoltedConnectionInstance.ViewType2D.Full;
			}

			if (!m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null))
				return KmBoltedConnectionInstance.ViewType2D.Full;

			if (m_BoltedConnPresentType_Dict.ContainsKey(objectID))
			{
				if (m_BoltedConnPresentType_Dict[objectID] != m_BoltedConnPresentType_Dict[McObjectId.Null])
				{
					isOverriden = true;
					return m_BoltedConnPresentType_Dict[objectID];
				}
			}

			return m_BoltedConnPresentType_Dict[McObjectId.Null];
		}

		/// <summary>
		/// Stores the object's view type only when it differs from the type-level value and
		/// otherwise removes its entry; McObjectId.Null is ignored.
		/// </summary>
		public void SetBoltedConnPresentType(McObjectId objectID, KmBoltedConnectionInstance.ViewType2D objPresentType)
		{
			if (!objectID.IsNull)
			{
				// Get parent type current value

				KmBoltedConnectionInstance.ViewType2D parentPresentType = KmBoltedConnectionInstance.ViewType2D.Full;
				Boolean parentOverriden = false;

				this.GetBoltedConnPresentType(out parentPresentType, out parentOverriden);

				// Are we going to override the parent value ?

				Boolean doOverride = false;

				if (objPresentType != parentPresentType)
				{
					doOverride = true;
				}

				// Override or clear property for the objectID

				if (doOverride)
				{
					m_BoltedConnPresentType_Dict[objectID] = objPresentType;
				}
				else
				{
					m_BoltedConnPresentType_Dict.Remove(objectID);
				}
			}
		}

		public void ClearOverrideBoltedConnPresentType(McObjectId objectID)
		{
			m_BoltedConnPresentType_Dict.Remove(objectID);
		}

        #region McStreamSerializable Members

        /// <summary>
        /// Writes the ID and only the type-level values, so per-object overrides are left out of
        /// the stream.
        /// </summary>
        public hresult write(McStream stream)
        {
            return write(stream, false);
        }

        /// <summary>
        /// Writes one version block: the m_Major/m_Minor header, the SpecTypeID, then nine
        /// count-prefixed sections in a fixed order, which read consumes in the same order. The
        /// order is IsIncluded, PresentType, ShowSectionHatch, ShowHoles, MarkNoteType,
        /// MarkContentType, then bolted mark note, mark content and present type. Each entry is an
        /// id followed by its value.
        /// </summary>
        public hresult write(McStream stream, Boolean writeObjectsData)
        {
            // Version
            stream.PutVersion(m_Major, m_Minor);

            // SpecTypeID
            hresult res = m_ID.write(stream);
            // If the ID cannot be written, its failure result is returned at once and no sections
            // follow.
            if (res.IsFailure())
                return res;

            // Full data writes every entry, overrides included, in the dictionary's enumeration
            // order; read does not depend on that order.
            if (writeObjectsData)
            {
                Int32 cnt = 0;

                // Num m_IsIncluded_Dict entries

                cnt = 0;
                if (null != m_IsIncluded_Dict)
                    cnt = m_IsIncluded_Dict.Count;
                // The count comes before the entries so read knows how many id/value pairs follow.
                // Changing a section's entry layout changes the stored format.
                stream.PutInt(cnt);

                // m_IsIncluded_Dict entries

                foreach (McObjectId id in m_IsIncluded_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutBool(m_IsIncluded_Dict[id]);
                }

                // Num m_PresentType_Dict entries

                cnt = 0;
                if (null != m_PresentType_Dict)
                    cnt = m_PresentType_Dict.Count;
                stream.PutInt(cnt);

                // m_PresentType_Dict entries

                foreach (McObjectId id in m_PresentType_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutEnumerable(m_PresentType_Dict[id]);
                }

                // Num m_ShowSectionHatch_Dict entries

                cnt = 0;
                if (null != m_ShowSectionHatch_Dict)
                    cnt = m_ShowSectionHatch_Dict.Count;
                stream.PutInt(cnt);

                // m_ShowSectionHatch_Dict entries

                foreach (McObjectId id in m_ShowSectionHatch_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutBool(m_ShowSectionHatch_Dict[id]);
                }

                // Num m_ShowHoles_Dict entries

                cnt = 0;
                if (null != m_ShowHoles_Dict)
                    cnt = m_ShowHoles_Dict.Count;
                stream.PutInt(cnt);

                // m_ShowHoles_Dict entries

                foreach (McObjectId id in m_ShowHoles_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutBool(m_ShowHoles_Dict[id]);
                }

                // Num m_MarkNoteType_Dict entries

                cnt = 0;
                if (null != m_MarkNoteType_Dict)
                    cnt = m_MarkNoteType_Dict.Count;
                stream.PutInt(cnt);

                foreach (McObjectId id in m_MarkNoteType_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutEnumerable(m_MarkNoteType_Dict[id]);
                }

                // Num m_MarkContentType_Dict entries

                cnt = 0;
                if (null != m_MarkContentType_Dict)
                    cnt = m_MarkContentType_Dict.Count;
                stream.PutInt(cnt);

                // m_MarkContentType_Dict entries

                foreach (McObjectId id in m_MarkContentType_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutEnumerable(m_MarkContentType_Dict[id]);
                }

                // Num m_BoltedConnMarkNoteType_Dict entries
                cnt = 0;
                if (null != m_BoltedConnMarkNoteType_Dict)
                    cnt = m_BoltedConnMarkNoteType_Dict.Count;
                stream.PutInt(cnt);

                // m_BoltedConnMarkNoteType_Dict entries

                foreach (McObjectId id in m_BoltedConnMarkNoteType_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutEnumerable(m_BoltedConnMarkNoteType_Dict[id]);
                }

                // Num m_BoltedConnMarkContentType_Dict entries

                cnt = 0;
                if (null != m_BoltedConnMarkContentType_Dict)
                    cnt = m_BoltedConnMarkContentType_Dict.Count;
                stream.PutInt(cnt);

                // m_BoltedConnMarkContentType_Dict entries

                foreach (var compID in m_BoltedConnMarkContentType_Dict.Keys)
                {
                    // Component keys serialize themselves, and the flags go out as a plain int to
                    // match the GetInt and cast in read. Flag combinations with no named member
                    // therefore still round-trip.
                    compID.write(stream);
                    stream.PutInt((int)m_BoltedConnMarkContentType_Dict[compID]);
                }

                // Num m_BoltedConnPresentType_Dict entries

                cnt = 0;
                if (null != m_BoltedConnPresentType_Dict)
                    cnt = m_BoltedConnPresentType_Dict.Count;
                stream.PutInt(cnt);

                // m_BoltedConnPresentType_Dict entries

                foreach (McObjectId id in m_BoltedConnPresentType_Dict.Keys)
                {
                    stream.PutId(id);
                    stream.PutEnumerable(m_BoltedConnPresentType_Dict[id]);
                }
            }
            else
            {
                // write only the default values

                Int32 cnt = 0;

                // Each section becomes count 1 plus the McObjectId.Null entry when a type-level
                // value exists, and count 0 otherwise. Example: PresentType {Null: kExact, A:
                // other} writes 1, Null, kExact and drops A.
                cnt = (null != m_IsIncluded_Dict && m_IsIncluded_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutBool(m_IsIncluded_Dict[McObjectId.Null]);
                }

                cnt = (null != m_PresentType_Dict && m_PresentType_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable(m_PresentType_Dict[McObjectId.Null]);
                }

                cnt = (null != m_ShowSectionHatch_Dict && m_ShowSectionHatch_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutBool(m_ShowSectionHatch_Dict[McObjectId.Null]);
                }

                cnt = (null != m_ShowHoles_Dict && m_ShowHoles_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutBool(m_ShowHoles_Dict[McObjectId.Null]);
                }

                cnt = (null != m_MarkNoteType_Dict && m_MarkNoteType_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable(m_MarkNoteType_Dict[McObjectId.Null]);
                }

                cnt = (null != m_MarkContentType_Dict && m_MarkContentType_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable(m_MarkContentType_Dict[McObjectId.Null]);
                }

                cnt = (null != m_BoltedConnMarkNoteType_Dict && m_BoltedConnMarkNoteType_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable(m_BoltedConnMarkNoteType_Dict[McObjectId.Null]);
                }

                // Uses ObjTypeID and its own write with the same layout as the full-data branch,
                // so read needs no flag to tell the two apart.
                cnt = (null != m_BoltedConnMarkContentType_Dict && m_BoltedConnMarkContentType_Dict.ContainsKey(BoltedConnectionCompID.ObjTypeID)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    BoltedConnectionCompID.ObjTypeID.write(stream);
                    stream.PutInt((int)m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID]);
                }

                cnt = (null != m_BoltedConnPresentType_Dict && m_BoltedConnPresentType_Dict.ContainsKey(McObjectId.Null)) ? 1 : 0;
                stream.PutInt(cnt);
                if (cnt > 0)
                {
                    stream.PutId(McObjectId.Null);
                    stream.PutEnumerable(m_BoltedConnPresentType_Dict[McObjectId.Null]);
                }
            }

            // Closes the version block opened by PutVersion; read checks it with
            // ReadVersionBlockEnd.
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        /// <summary>
        /// Rebuilds the object from a block produced by write. All dictionaries are cleared first,
        /// so a failure or version mismatch leaves empty settings, possibly with some entries
        /// already read, rather than the previous state.
        /// </summary>
        public hresult read(McStream stream)
        {
            // Reset dictionaries

            m_IsIncluded_Dict.Clear();
            m_PresentType_Dict.Clear();
            m_ShowSectionHatch_Dict.Clear();
            m_ShowHoles_Dict.Clear();
            m_MarkNoteType_Dict.Clear();
            m_MarkContentType_Dict.Clear();

            m_BoltedConnMarkNoteType_Dict.Clear();
            m_BoltedConnMarkContentType_Dict.Clear();
            m_BoltedConnPresentType_Dict.Clear();

            // Version

            Int16 readMajor = new Int16();
            Int16 readMinor = new Int16();

            // If the header cannot be read, the method returns e_Fail. A different major returns
            // m_UnsupportedVersion before anything else is read.
            if (!stream.GetVersion(out readMajor, out readMinor))
                return hresult.e_Fail;

            if (readMajor != m_Major)
                return m_UnsupportedVersion;

            // SpecTypeID

            hresult res = m_ID.read(stream);
            if (res.IsFailure())
                return res;

            // Num m_IsIncluded_Dict entries

            Int32 numisIncluded_Dict = new Int32();
            // Every count and value read is checked, and the first missing item returns e_Fail and
            // stops reading.
            if (!stream.GetInt(out numisIncluded_Dict))
                return hresult.e_Fail;

            // m_IsIncluded_Dict entries

            for (Int32 idx = 0; idx < numisIncluded_Dict; ++idx)
            {
                McObjectId id = new McObjectId();
                if (!stream.GetId(ref id))
                    return hresult.e_Fail;

                Boolean isInclude = false;
                if (!stream.GetBool(out isInclude))
                    return hresult.e_Fail;

                // Duplicate ids are only logged; the indexer assignment below keeps the last value
                // read for that id.
                if (m_IsIncluded_Dict.ContainsKey(id))
                    McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_IsIncluded_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                m_IsIncluded_Dict[id] = isInclude;
            }

            // Num m_PresentType_Dict entries

            Int32 numPresentType_Dict = new Int32();
            if (!stream.GetInt(out numPresentType_Dict))
                return hresult.e_Fail;

            // m_PresentType_Dict entries

            for (Int32 idx = 0; idx < numPresentType_Dict; ++idx)
            {
                McObjectId id = new McObjectId();
                if (!stream.GetId(ref id))
                    return hresult.e_Fail;

                KmObject.KmPresentType pt = new KmObject.KmPresentType();
                if (!stream.GetEnumerable(out pt))
                    return hresult.e_Fail;

                if (m_PresentType_Dict.ContainsKey(id))
                    McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_PresentType_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                m_PresentType_Dict[id] = pt;
            }

            // Num m_ShowSectionHatch_Dict entries

            Int32 numShowSectionHatch_Dict = new Int32();
            if (!stream.GetInt(out numShowSectionHatch_Dict))
                return hresult.e_Fail;

            // m_ShowSectionHatch_Dict entries

            for (Int32 idx = 0; idx < numShowSectionHatch_Dict; ++idx)
            {
                McObjectId id = new McObjectId();
                if (!stream.GetId(ref id))
                    return hresult.e_Fail;

                Boolean showSectionHatch = false;
                if (!stream.GetBool(out showSectionHatch))
                    return hresult.e_Fail;

                if (m_ShowSectionHatch_Dict.ContainsKey(id))
                    McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_ShowSectionHatch_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());
                
                m_ShowSectionHatch_Dict[id] = showSectionHatch;
            }

            // Num m_ShowHoles_Dict entries

            Int32 numShowHoles_Dict = new Int32();
            if (!stream.GetInt(out numShowHoles_Dict))
                return hresult.e_Fail;

            // m_ShowHoles_Dict entries

            for (Int32 idx = 0; idx < numShowHoles_Dict; ++idx)
            {
                McObjectId id = new McObjectId();
                if (!stream.GetId(ref id))
                    return hresult.e_Fail;

                Boolean showHoles = false;
                if (!stream.GetBool(out showHoles))
                    return hresult.e_Fail;

                if (m_ShowHoles_Dict.ContainsKey(id))
                    McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_ShowSectionHatch_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                m_ShowHoles_Dict[id] = showHoles;
            }

            // Mark sections are present only from minor 1. For older data these dictionaries stay
            // empty, and their getters fall back to kNone and kPosition.
            if (readMinor >= 1)
            {
                // Num m_MarkNoteType_Dict entries

                Int32 numMarkNoteType_Dict = new Int32();
                if (!stream.GetInt(out numMarkNoteType_Dict))
                    return hresult.e_Fail;

                // m_MarkNoteType_Dict entries

                for (Int32 idx = 0; idx < numMarkNoteType_Dict; ++idx)
                {
                    McObjectId id = new McObjectId();
                    if (!stream.GetId(ref id))
                        return hresult.e_Fail;

                    KmObject.KmMarkNoteType markNoteType = new KmObject.KmMarkNoteType();
                    if (!stream.GetEnumerable(out markNoteType))
                        return hresult.e_Fail;

                    if (m_MarkNoteType_Dict.ContainsKey(id))
                        McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_MarkNoteType_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                    m_MarkNoteType_Dict[id] = markNoteType;
                }

                // Num m_MarkContentType_Dict entries

                Int32 numMarkContentType_Dict = new Int32();
                if (!stream.GetInt(out numMarkContentType_Dict))
                    return hresult.e_Fail;

                // m_MarkContentType_Dict entries

                for (Int32 idx = 0; idx < numMarkContentType_Dict; ++idx)
                {
                    McObjectId id = new McObjectId();
                    if (!stream.GetId(ref id))
                        return hresult.e_Fail;

                    KmObject.KmMarkContentType markContentType = new KmObject.KmMarkContentType();
                    if (!stream.GetEnumerable(out markContentType))
                        return hresult.e_Fail;

                    if (m_MarkContentType_Dict.ContainsKey(id))
                        McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_MarkContentType_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                    m_MarkContentType_Dict[id] = markContentType;
                }
            }

            // The bolted-connection note and content sections are present only from minor 2; for
            // older data they stay empty.
            if (readMinor >= 2)
            {
                // Num m_BoltedConnMarkNoteType_Dict entries
                {
                    Int32 numBoltedConnMarkNoteType_Dict = 0;
                    if (!stream.GetInt(out numBoltedConnMarkNoteType_Dict))
                        return hresult.e_Fail;

                    // m_BoltedConnMarkNoteType_Dict entries

                    for (Int32 idx = 0; idx < numBoltedConnMarkNoteType_Dict; ++idx)
                    {
                        McObjectId id = new McObjectId();
                        if (!stream.GetId(ref id))
                            return hresult.e_Fail;

                        KmBoltedConnectionInstance.MarkNoteType markNoteType = new KmBoltedConnectionInstance.MarkNoteType();
                        if (!stream.GetEnumerable(out markNoteType))
                            return hresult.e_Fail;

                        if (m_BoltedConnMarkNoteType_Dict.ContainsKey(id))
                            McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_BoltedConnMarkNoteType_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                        m_BoltedConnMarkNoteType_Dict[id] = markNoteType;
                    }
                }


                // Num m_BoltedConnMarkContentType_Dict entries
                {
                    Int32 numBoltedConnMarkContentType_Dict = 0;

                    if (!stream.GetInt(out numBoltedConnMarkContentType_Dict))
                        return hresult.e_Fail;

                    // m_BoltedConnMarkContentType_Dict entries

                    for (Int32 idx = 0; idx < numBoltedConnMarkContentType_Dict; ++idx)
                    {
                        BoltedConnectionCompID compID;
                        {
                            // BoltedConnectionCompID reads its own key, and its failure result is
                            // passed on unchanged.
                            res = BoltedConnectionCompID.ReadFromStream(out compID, stream);

                            if (res.IsFailure())
                                return res;
                        }

                        Int32 markContentType = 0;
                        if (!stream.GetInt(out markContentType))
                            return hresult.e_Fail;

                        if (m_BoltedConnMarkContentType_Dict.ContainsKey(compID))
                            McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_BoltedConnMarkNoteType_Dict already contains key \"").Append(compID.ToString()).Append("\".").ToString());

                        // The int read is cast to the flags type without checking it against named
                        // members.
                        m_BoltedConnMarkContentType_Dict[compID] = (KmBoltedConnectionInstance.MarkNoteFlags)markContentType;
                    }
                }
            }

            // The bolted-connection present type section is present only from minor 3.
            if (readMinor >= 3)
            {
                // Num m_BoltedConnPresentType_Dict entries
                {
                    Int32 numBoltedConnPresentType_Dict = 0;
                    if (!stream.GetInt(out numBoltedConnPresentType_Dict))
                        return hresult.e_Fail;

                    // m_BoltedConnPresentType_Dict entries

                    for (Int32 idx = 0; idx < numBoltedConnPresentType_Dict; ++idx)
                    {
                        McObjectId id = new McObjectId();
                        if (!stream.GetId(ref id))
                            return hresult.e_Fail;

                        KmBoltedConnectionInstance.ViewType2D presentType = new KmBoltedConnectionInstance.ViewType2D();
                        if (!stream.GetEnumerable(out presentType))
                            return hresult.e_Fail;

                        if (m_BoltedConnPresentType_Dict.ContainsKey(id))
                            McContext.DebugOutputMessage(new StringBuilder("McKM.SpecTypeSettings.read() : m_BoltedConnPresentType_Dict already contains key \"").Append(id.ToString()).Append("\".").ToString());

                        m_BoltedConnPresentType_Dict[id] = presentType;
                    }
                }
            }

            // we have to have read everything!
            if (!stream.ReadVersionBlockEnd())
                return hresult.e_Fail;

            return hresult.s_Ok;
        }
        #endregion

        /// <summary>
        /// Reports McStream support unconditionally.
        /// </summary>
        public bool SupportMcStreamSerialization()
        {
            return true;
        }

		/// <summary>
		/// Appends one SpecType element to parentNode with the version, the ID and only the
		/// type-level values as attributes; per-object overrides are not written. Which attributes
		/// appear depends on the same Are...Required predicates that read uses, so both sides agree
		/// for a given TypeRef/SubtypeRef.
		/// </summary>
		public hresult write(XmlDocument xDoc, XmlElement parentNode)
		{
			// <SpecType major="..." minor="..." TypeRef="..." SubtypeRef="..." IsIncluded="...">
			XmlElement eSpecType = xDoc.CreateElement("SpecType");

			XmlAttribute xmlMajor = xDoc.CreateAttribute("major");	//				major="..." 
			XmlText xmlMajorValue = xDoc.CreateTextNode(m_Major.ToString());
			xmlMajor.AppendChild(xmlMajorValue);

			XmlAttribute xmlMinor = xDoc.CreateAttribute("minor");	//				minor="..."
			XmlText xmlMinorValue = xDoc.CreateTextNode(m_Minor.ToString());
			xmlMinor.AppendChild(xmlMinorValue);

			XmlAttribute xmlAttrTypeRef = xDoc.CreateAttribute(m_TypeRefXmlAttr);	//				TypeRef="..."
			XmlText xmlTextTypeRef = xDoc.CreateTextNode(this.ID.TypeRef);
			xmlAttrTypeRef.AppendChild(xmlTextTypeRef);

			XmlAttribute xmlAttrSubtypeRef = xDoc.CreateAttribute(m_SubtypeRefXmlAttr);	//				SubtypeRef="..."
			XmlText xmlTextSubtypeRef = xDoc.CreateTextNode(this.ID.SubtypeRef);
			xmlAttrSubtypeRef.AppendChild(xmlTextSubtypeRef);

			XmlAttribute xmlDefValueIsIncluded = xDoc.CreateAttribute(m_IsIncludedXmlAttr);	//				IsIncluded="..."
			Boolean isIncluded = false;
			// Only the McObjectId.Null entry is looked up, and TryGetValue leaves the Boolean
			// false when that entry is missing.
			this.m_IsIncluded_Dict.TryGetValue(McObjectId.Null, out isIncluded);
			XmlText xmlValueIsIncluded = xDoc.CreateTextNode(isIncluded.ToString());
			xmlDefValueIsIncluded.AppendChild(xmlValueIsIncluded);

			eSpecType.Attributes.Append(xmlMajor);
			eSpecType.Attributes.Append(xmlMinor);
			eSpecType.Attributes.Append(xmlAttrTypeRef);
			eSpecType.Attributes.Append(xmlAttrSubtypeRef);
			eSpecType.Attributes.Append(xmlDefValueIsIncluded);

			// Beams, columns, profile-based objects

			if (SpecTypeSettings.ArePresentTypeRequired(this.m_ID))
			{
				// PresentType="..."
				XmlAttribute xmlDefValuePresentType = xDoc.CreateAttribute(m_PresentTypeXmlAttr);
				KmObject.KmPresentType presentType = KmObject.KmPresentType.kExact;
				this.m_PresentType_Dict.TryGetValue(McObjectId.Null, out presentType);
				// Enum values are written with ToString and read back with Enum.Parse, so renaming
				// an enum member stops earlier XML from reading.
				XmlText xmlValuePresentType = xDoc.CreateTextNode(presentType.ToString());
				xmlDefValuePresentType.AppendChild(xmlValuePresentType);

				eSpecType.Attributes.Append(xmlDefValuePresentType);
			}

			if (SpecTypeSettings.AreSectionHatchRequired(this.m_ID))
			{
				// ShowSectionHatch="..."
				XmlAttribute xmlDefValueShowSectionHatch = xDoc.CreateAttribute(m_ShowSectionHatchXmlAttr);
				Boolean showSectionHatch = false;
				this.m_ShowSectionHatch_Dict.TryGetValue(McObjectId.Null, out showSectionHatch);
				XmlText xmlValueShowSectionHatch = xDoc.CreateTextNode(showSectionHatch.ToString());
				xmlDefValueShowSectionHatch.AppendChild(xmlValueShowSectionHatch);

				eSpecType.Attributes.Append(xmlDefValueShowSectionHatch);
			}

			// Parts of bolted connections

			if (SpecTypeSettings.AreShowHolesRequired(this.m_ID))
			{
				// ShowHoles="..."
				XmlAttribute xmlDefValueShowHoles = xDoc.CreateAttribute(m_ShowHolesXmlAttr);
				Boolean showHoles = false;
				this.m_ShowHoles_Dict.TryGetValue(McObjectId.Null, out showHoles);
				XmlText xmlValueShowHoles = xDoc.CreateTextNode(showHoles.ToString());
				xmlDefValueShowHoles.AppendChild(xmlValueShowHoles);

				eSpecType.Attributes.Append(xmlDefValueShowHoles);
			}

			// Beams, columns, plates

			if (SpecTypeSettings.AreMarkNoteTypeRequired(this.m_ID))
			{
				// MarkNoteType="..."
				XmlAttribute xmlDefValueMarkNoteType = xDoc.CreateAttribute(m_MarkNoteTypeXmlAttr);
				KmObject.KmMarkNoteType markNoteType = KmObject.KmMarkNoteType.kNone;
				this.m_MarkNoteType_Dict.TryGetValue(McObjectId.Null, out markNoteType);
				XmlText xmlValueMarkNoteType = xDoc.CreateTextNode(markNoteType.ToString());
				xmlDefValueMarkNoteType.AppendChild(xmlValueMarkNoteType);

				eSpecType.Attributes.Append(xmlDefValueMarkNoteType);
			}

			if (SpecTypeSettings.AreMarkContentTypeRequired(this.m_ID))
			{
				// MarkContentType="..."
				XmlAttribute xmlDefValueMarkContentType = xDoc.CreateAttribute(m_MarkContentTypeXmlAttr);
				KmObject.KmMarkContentType markContentType = KmObject.KmMarkContentType.kPosition;
				this.m_MarkContentType_Dict.TryGetValue(McObjectId.Null, out markContentType);
				XmlText xmlValueMarkContentType = xDoc.CreateTextNode(markContentType.ToString());
				xmlDefValueMarkContentType.AppendChild(xmlValueMarkContentType);

				eSpecType.Attributes.Append(xmlDefValueMarkContentType);
			}

			// Bolted connection

			if (SpecTypeSettings.AreBoltedConnectionMarkNoteTypeRequired(this.m_ID))
			{
				// MarkNoteType="..."
				XmlAttribute xmlDefValueMarkNoteType = xDoc.CreateAttribute(SpecTypeSettings.AreMarkNoteTypeRequired(this.m_ID) ? m_BoltedConnMarkNoteTypeXmlAttr : m_MarkNoteTypeXmlAttr);
				// The bolted-connection mark note uses the same attribute name as the KmObject
				// mark note, except for a type that has both (a Part with a Plate subtype), which
				// writes it as BoltedConnMarkNoteType.
				KmBoltedConnectionInstance.MarkNoteType markNoteType;
				// No initializer is needed, because TryGetValue assigns the out variable whether
				// or not the key exists.
				this.m_BoltedConnMarkNoteType_Dict.TryGetValue(McObjectId.Null, out markNoteType);
				XmlText xmlValueMarkNoteType = xDoc.CreateTextNode(markNoteType.ToString());
				xmlDefValueMarkNoteType.AppendChild(xmlValueMarkNoteType);

				eSpecType.Attributes.Append(xmlDefValueMarkNoteType);
			}

			if (SpecTypeSettings.AreBoltedConnectionMarkContentTypeRequired(this.m_ID))
			{
				// MarkContentType="..." (BoltedConnMarkContentType="..." for a type that has both)
				XmlAttribute xmlDefValueMarkContentType = xDoc.CreateAttribute(SpecTypeSettings.AreMarkContentTypeRequired(this.m_ID) ? m_BoltedConnMarkContentTypeXmlAttr : m_MarkContentTypeXmlAttr);
				KmBoltedConnectionInstance.MarkNoteFlags markContentType;
				this.m_BoltedConnMarkContentType_Dict.TryGetValue(BoltedConnectionCompID.ObjTypeID, out markContentType);
				// A combination of flags is written as ToString renders it, as comma-separated
				// names or a number, and Enum.Parse accepts either form on reading.
				XmlText xmlValueMarkContentType = xDoc.CreateTextNode(markContentType.ToString());
				xmlDefValueMarkContentType.AppendChild(xmlValueMarkContentType);

				eSpecType.Attributes.Append(xmlDefValueMarkContentType);
			}

			if (SpecTypeSettings.AreBoltedConnectionPresentTypeRequired(this.m_ID))
			{
				// PresentType="..."
				XmlAttribute xmlDefValuePresentType = xDoc.CreateAttribute(m_PresentTypeXmlAttr);
				// For a "Part" type this is the only PresentType attribute written, since
				// ArePresentTypeRequired excludes "Part". The XML reader relies on that to know
				// which dictionary the attribute belongs to.
				KmBoltedConnectionInstance.ViewType2D presentType = KmBoltedConnectionInstance.ViewType2D.Full;
				this.m_BoltedConnPresentType_Dict.TryGetValue(McObjectId.Null, out presentType);
				XmlText xmlValuePresentType = xDoc.CreateTextNode(presentType.ToString());
				xmlDefValuePresentType.AppendChild(xmlValuePresentType);

				eSpecType.Attributes.Append(xmlDefValuePresentType);
			}

			// The element is created by xDoc, and XmlNode.AppendChild rejects a node from another
			// document, so parentNode must belong to xDoc.
			parentNode.AppendChild(eSpecType);

			return hresult.s_Ok;
		}

		/// <summary>
		/// Reads the data from XmlElement
		/// </summary>
		/// <param name="node">Container with the saved data</param>
		/// <returns>Reading result info</returns>
		public hresult read(XmlElement node)
		{
			// Reset dictionaries

			m_IsIncluded_Dict.Clear();
			// As with the stream reader, everything is cleared before validation, so a rejected
			// element leaves empty dictionaries.
			m_PresentType_Dict.Clear();
			m_ShowSectionHatch_Dict.Clear();
			m_ShowHoles_Dict.Clear();
			m_MarkNoteType_Dict.Clear();
			m_MarkContentType_Dict.Clear();

			m_BoltedConnMarkNoteType_Dict.Clear();
			m_BoltedConnMarkContentType_Dict.Clear();
			m_BoltedConnPresentType_Dict.Clear();

			// Version

			// <SpecType major="..." minor="..." TypeRef="..." SubtypeRef="..." IsIncluded="...">
			XmlAttributeCollection attrColl = node.Attributes;
			// A missing major keeps -1, and an unparsable one becomes 0 through TryParse; either
			// way it fails the m_Major check. The minor is parsed but not used below.
			Int32 major = -1;
			Int32 minor = -1;

			XmlNode nodeMajor = attrColl.GetNamedItem("major");
			if (nodeMajor != null)
				Int32.TryParse(nodeMajor.Value, out major);

			XmlNode nodeMinor = attrColl.GetNamedItem("minor");
			if (nodeMinor != null)
				Int32.TryParse(nodeMinor.Value, out minor);

			if (major != m_Major)
				return m_UnsupportedVersion;

			// SpecTypeID

			String typeRef = String.Empty;
			String subtypeRef = String.Empty;

			XmlNode nodeTypeRef = attrColl.GetNamedItem(m_TypeRefXmlAttr);
			if (nodeTypeRef != null)
				typeRef = nodeTypeRef.Value;

			XmlNode nodeSubtypeRef = attrColl.GetNamedItem(m_SubtypeRefXmlAttr);
			if (nodeSubtypeRef != null)
				subtypeRef = nodeSubtypeRef.Value;

			// Both ID parts are required. A missing or empty one returns e_Fail and leaves the
			// previous ID with empty dictionaries.
			if (String.IsNullOrEmpty(typeRef) || String.IsNullOrEmpty(subtypeRef))
				return hresult.e_Fail;

			// The ID is replaced before any setting is parsed, because the Are...Required checks
			// below depend on it.
			SpecTypeID id = new SpecTypeID(typeRef, subtypeRef);
			m_ID = id;

			// m_IsIncluded_Dict entries

			XmlNode nodeIsIncluded = attrColl.GetNamedItem(m_IsIncludedXmlAttr);
			// Each setting is taken only from its attribute; a missing attribute leaves the
			// dictionary without a type-level entry. Boolean.Parse and Enum.Parse throw on text
			// they cannot parse, so malformed values surface as exceptions rather than an hresult.
			if (nodeIsIncluded != null)
				m_IsIncluded_Dict[McObjectId.Null] = Boolean.Parse(nodeIsIncluded.Value);

			// Beams, columns, profile-based objects

			if (SpecTypeSettings.ArePresentTypeRequired(m_ID))
			{
				// m_PresentType_Dict entries

				XmlNode nodePresentType = attrColl.GetNamedItem(m_PresentTypeXmlAttr);
				if (nodePresentType != null)
					m_PresentType_Dict[McObjectId.Null] = (KmObject.KmPresentType)Enum.Parse(typeof(KmObject.KmPresentType), nodePresentType.Value);
			}

			if (SpecTypeSettings.AreSectionHatchRequired(m_ID))
			{
				// m_ShowSectionHatch_Dict entries

				XmlNode nodeShowSectionHatch = attrColl.GetNamedItem(m_ShowSectionHatchXmlAttr);
				if (nodeShowSectionHatch != null)
					m_ShowSectionHatch_Dict[McObjectId.Null] = Boolean.Parse(nodeShowSectionHatch.Value);
			}

			// Parts of bolted connections

			if (SpecTypeSettings.AreShowHolesRequired(m_ID))
			{
				// m_ShowHoles_Dict entries

				XmlNode nodeShowHoles = attrColl.GetNamedItem(m_ShowHolesXmlAttr);
				if (nodeShowHoles != null)
					m_ShowHoles_Dict[McObjectId.Null] = Boolean.Parse(nodeShowHoles.Value);
			}


			// Beams, columns, plates

			if (SpecTypeSettings.AreMarkNoteTypeRequired(m_ID))
			{
				// m_MarkNoteType_Dict entries

				XmlNode nodeMarkNoteType = attrColl.GetNamedItem(m_MarkNoteTypeXmlAttr);
				if (nodeMarkNoteType != null)
					m_MarkNoteType_Dict[McObjectId.Null] = (KmObject.KmMarkNoteType)Enum.Parse(typeof(KmObject.KmMarkNoteType), nodeMarkNoteType.Value);
			}

			if (SpecTypeSettings.AreMarkContentTypeRequired(m_ID))
			{
				// m_MarkContentType_Dict entries

				XmlNode nodeMarkContentType = attrColl.GetNamedItem(m_MarkContentTypeXmlAttr);
				if (nodeMarkContentType != null)
					m_MarkContentType_Dict[McObjectId.Null] = (KmObject.KmMarkContentType)Enum.Parse(typeof(KmObject.KmMarkContentType), nodeMarkContentType.Value);
			}

			// Bolted connection

			if (SpecTypeSettings.AreBoltedConnectionMarkNoteTypeRequired(m_ID))
			{
				// m_BoltedConnMarkNoteType_Dict entries

				XmlNode nodeMarkNoteType = attrColl.GetNamedItem(SpecTypeSettings.AreMarkNoteTypeRequired(m_ID) ? m_BoltedConnMarkNoteTypeXmlAttr : m_MarkNoteTypeXmlAttr);
				// Reads the shared MarkNoteType attribute as a bolted-connection value, or
				// BoltedConnMarkNoteType if the type also satisfies AreMarkNoteTypeRequired.
				if (nodeMarkNoteType != null)
					m_BoltedConnMarkNoteType_Dict[McObjectId.Null] = (KmBoltedConnectionInstance.MarkNoteType)Enum.Parse(typeof(KmBoltedConnectionInstance.MarkNoteType), nodeMarkNoteType.Value);
			}

			if (SpecTypeSettings.AreBoltedConnectionMarkContentTypeRequired(m_ID))
			{
				// m_BoltedConnMarkContentType_Dict entries

				XmlNode nodeMarkContentType = attrColl.GetNamedItem(SpecTypeSettings.AreMarkContentTypeRequired(m_ID) ? m_BoltedConnMarkContentTypeXmlAttr : m_MarkContentTypeXmlAttr);
				// Reads BoltedConnMarkContentType when the type also has KmObject mark content,
				// and the shared MarkContentType attribute otherwise, mirroring the name chosen by
				// write.
				if (nodeMarkContentType != null)
					m_BoltedConnMarkContentType_Dict[BoltedConnectionCompID.ObjTypeID] = (KmBoltedConnectionInstance.MarkNoteFlags)Enum.Parse(typeof(KmBoltedConnectionInstance.MarkNoteFlags), nodeMarkContentType.Value);
			}

			if (SpecTypeSettings.AreBoltedConnectionPresentTypeRequired(m_ID))
			{
				// m_BoltedConnPresentType_Dict entries

				XmlNode nodePresentType = attrColl.GetNamedItem(m_PresentTypeXmlAttr);
				// For a "Part" type the PresentType attribute fills the bolted-connection view
				// type; for other types it was read into m_PresentType_Dict above.
				if (nodePresentType != null)
					m_BoltedConnPresentType_Dict[McObjectId.Null] = (KmBoltedConnectionInstance.ViewType2D)Enum.Parse(typeof(KmBoltedConnectionInstance.ViewType2D), nodePresentType.Value);
			}

			// Only type-level values are restored, so per-object overrides present before the call
			// are gone.
			return hresult.s_Ok;
		}

		/// <summary>
		/// Converts McStream to SpecTypeSettings
		/// </summary>
		/// <param name="stSettings">Conversion result</param>
		/// <param name="stream">Source to be converted from</param>
		/// <returns>Conversion result info</returns>
		public static hresult ReadFromStream(out SpecTypeSettings stSettings, McStream stream)
		{
			// The out value is always a fresh instance, even when the stream is null and
			// e_InvalidArg is returned, or when read fails partway. Callers must check the result
			// before using it.
			stSettings = new SpecTypeSettings();

			// Check for empty stream
			if (null == stream)
			{
				return hresult.e_InvalidArg;
			}

			// Converting
			return stSettings.read(stream);
		}

		/// <summary>
		/// Converts XmlElement to SpecTypeSettings
		/// </summary>
		/// <param name="stSettings">Conversion result</param>
		/// <param name="node">Source to be converted from</param>
		/// <returns>Conversion result info</returns>
		public static hresult ReadFromXml(out SpecTypeSettings stSettings, XmlElement node)
		{
			// The fresh instance is handed out even when read returns a failure, such as an
			// unsupported major or a missing TypeRef.
			stSettings = new SpecTypeSettings();

			// Converting
			return stSettings.read(node);
		}
	}
}
