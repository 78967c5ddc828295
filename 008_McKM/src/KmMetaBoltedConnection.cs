/*
 * Presents a bolted-connection template node as an object that a property grid can edit. The node
 * holds general bill-of-materials fields, one bolt, and a variable number of nuts and washers.
 * Each component value is a flat node property named prefix plus index, such as "Mass_Nut_1", with
 * an optional twin key ending in "_overrided" for a user override. The nested Component classes
 * build these keys and read or write them through the parent's accessors. Each grid property they
 * create calls back into their getters and setters. Edits set a dirty flag, and
 * UpdateBoltedConnections then copies a fixed list of keys into every bound bolted connection.
 * UpdateByTemplate copies in the other direction and rebuilds the nut and washer lists from the
 * stored counts.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

namespace McKM
{
    /// <summary>
    /// Every member works through m_McPrjNode. When the constructor rejects the node, the field
    /// stays null and most getters fall back to empty strings, zero, false or empty lists instead
    /// of throwing.
    /// </summary>
    public class KmMetaBoltedConnection : IMcDynamicProperties, IKmGenericMetaObj, IGenericMetaObj
    {
        /// <summary>
        /// Appended to a base key to form its override key, so "Mass_Nut_1" becomes
        /// "Mass_Nut_1_overrided". IsPropertyOverriden, the GetOverrided helpers and the
        /// SetOverrided helpers all depend on this suffix.
        /// </summary>
        public const string OVERRIDED_POSTFIX = "_overrided";
        /// <summary>
        /// Components reach this field through their PrjNode property. Delete sets it to null,
        /// after which the object behaves as if it had no node.
        /// </summary>
        protected McPrjNode m_McPrjNode = null;
        /// <summary>
        /// Created once in the constructor with index 0 and never replaced. The nut and washer
        /// lists, by contrast, are rebuilt whenever the stored counts are read again.
        /// </summary>
        private Connector m_bolt;

        /// <summary>
        /// Element type key used for every project lookup of sub types, prefixes and sorted names.
        /// Components pass their parent's value, so bolt, nut and washer sub types are all resolved
        /// under the same element.
        /// </summary>
        public string BaseTypeID { get { return "Part"; } }

        /// <summary>
        /// The bolt component. Its keys always end in "_0", because the constructor passes index 0
        /// and the Size getter and GetProperty append the literal 0 themselves.
        /// </summary>
        public class Connector : Component
        {
            public Connector(KmMetaBoltedConnection parent, int idx) : base(parent, idx)
            {
            }

            /// <summary>
            /// The base class concatenates each prefix returned here with the index, so
            /// "Standard_Bolt_" plus 0 gives the stored key "Standard_Bolt_0".
            /// </summary>
            public override string GetNameOfStandardProperty() { return "Standard_Bolt_"; }
            public override string GetNameOfDenominationProperty() { return "Name_Bolt_"; }
            public override string GetNameOfMassProperty() { return "Mass_Bolt_"; }
            public override string GetNameOfSubTypeIdProperty() { return "SubType_Bolt_"; }
            public override string GetNameOfPartPositionProperty() { return "PartPos_Bolt_"; }

            /// <summary>
            /// Reads only the base key, with default 0. It has no override layer, and the grid
            /// property built for it gets a null setter.
            /// </summary>
            public double Size { get { return m__parent.GetDoubleProperty("Size_Bolt_" + 0); } }

            /// <summary>
            /// Turns a short name into a grid property in the bolt category. Standard, Name and
            /// Mass are built from the override getters and setters and carry a reset action. Size,
            /// PartPos and SubType have no override layer. Any other name returns null.
            /// </summary>
            public override McDynamicProperty GetProperty(string name)
            {
                switch (name)
                {
                    case "Standard":
                        RfStringProperty ps = new RfStringProperty("Standard_Bolt_" + 0, Resources.Strings.Standard, Resources.Strings.Bolt, GetOverridedStandard, SetOverridedStandard);
                        // The reset action writes null to the override key. The second argument is
                        // evaluated now, so the property object records whether an override
                        // existed when it was built, not when it is later displayed.
                        ps.SetPropertyOverridable(() => { SetOverridedStandard(null); }, IsStandardOverriden());
                        return ps;
                    case "Name":
                        RfStringProperty pn = new RfStringProperty("Name_Bolt_" + 0, Resources.Strings.Denomination, Resources.Strings.Bolt, GetOverridedDenomination, SetOverridedDenomination);
                        pn.SetPropertyOverridable(() => { SetOverridedDenomination(null); }, IsDenominationOverriden());
                        return pn;
                    case "Size":
                        return new RfDoubleProperty("Size_Bolt_" + 0, Resources.Strings.TurnKeySize, Resources.Strings.Bolt, () => Size, null);
                    case "Mass":
                        RfDoubleProperty pm = new RfDoubleProperty("Mass_Bolt_" + 0, Resources.Strings.Mass, Resources.Strings.Bolt, GetOverridedMass, SetOverridedMass);
                        // The reset passes -1, a value SetOverridedDoubleProerty checks with
                        // Util.FLE against 0. On that branch it stores null under the override key
                        // instead of the number.
                        pm.SetPropertyOverridable(() => { SetOverridedMass(-1); }, IsMassOverriden());
                        return pm;
                    case "PartPos":
                        return new RfStringProperty("PartPos_Bolt_" + 0, Resources.Strings.Position, Resources.Strings.Bolt, () => PartPosition, SetPartPosition);
                    case "SubType":
                        // The choices are the sorted localized names from
                        // GetAllSpecificationTypes. Choosing one calls SetObjectType, which maps
                        // the name back to an id and, through SetSubTypeId, also rewrites the
                        // component's part position.
                        return new RfExclusiveCollectionProperty<string>("SubType_Bolt_" + 0, Resources.Strings.ElementType, Resources.Strings.Bolt, m__parent.GetAllSpecificationTypes(), GetObjectTypeName, SetObjectType);
                    default:
                        return null;
                }
            }

            public override ICollection<McDynamicProperty> GetProperties()
            {
                // Each name is resolved through GetProperty, so every call creates fresh property
                // objects that reflect the override state at that moment. These rows follow the
                // four general rows in the parent's GetProperties.
                return new List<McDynamicProperty>() { GetProperty("Standard"), GetProperty("Name"), GetProperty("Size"), GetProperty("Mass"), GetProperty("PartPos"), GetProperty("SubType") };
            }
        }

        /// <summary>
        /// One entry of m_nutsList. Its zero-based index is both its list position and the numeric
        /// suffix of its keys, so nut 1 reads "Size_Nut_1".
        /// </summary>
        public class Nut : Component
        {
            public Nut(KmMetaBoltedConnection parent, int idx) : base(parent, idx)
            {
            }

            public override string GetNameOfStandardProperty() { return "Standard_Nut_"; }
            public override string GetNameOfDenominationProperty() { return "Name_Nut_"; }
            public override string GetNameOfMassProperty() { return "Mass_Nut_"; }
            public override string GetNameOfSubTypeIdProperty() { return "SubType_Nut_"; }
            public override string GetNameOfPartPositionProperty() { return "PartPos_Nut_"; }

            /// <summary>
            /// Size, Height and the two counts read base keys with default 0 and have no override
            /// layer. GetProperty gives their grid properties null setters, so the grid cannot edit
            /// them directly.
            /// </summary>
            public double Size { get { return m__parent.GetDoubleProperty("Size_Nut_" + m__idx); } }
            public double Height { get { return m__parent.GetDoubleProperty("Height_Nut_" + m__idx); } }
            public int LowerCount { get { return m__parent.GetIntProperty("LowerCount_Nut_" + m__idx); } }
            public int UpperCount { get { return m__parent.GetIntProperty("UpperCount_Nut_" + m__idx); } }

            public override McDynamicProperty GetProperty(string name)
            {
                // The displayed row is one-based while keys stay zero-based. Nut index 0 appears
                // in a category made of the nut label, a space and "1", yet it reads
                // "Standard_Nut_0".
                int row = m__idx + 1;
                string componentType = Resources.Strings.Nut + " " + row;
                switch (name)
                {
                    case "Standard":
                        RfStringProperty ps = new RfStringProperty("Standard_Nut_" + m__idx, Resources.Strings.Standard, componentType, GetOverridedStandard, SetOverridedStandard);
                        ps.SetPropertyOverridable(() => { SetOverridedStandard(null); }, IsStandardOverriden());
                        return ps;
                    case "Name":
                        RfStringProperty pn = new RfStringProperty("Name_Nut_" + m__idx, Resources.Strings.Denomination, componentType, GetOverridedDenomination, SetOverridedDenomination);
                        pn.SetPropertyOverridable(() => { SetOverridedDenomination(null); }, IsDenominationOverriden());
                        return pn;
                    case "Size":
                        return new RfDoubleProperty("Size_Nut_" + m__idx, Resources.Strings.TurnKeySize, componentType, () => Size, null);
                    case "Height":
                        return new RfDoubleProperty("Height_Nut_" + m__idx, Resources.Strings.SchematicProfile_Height, componentType, () => Height, null);
                    case "Mass":
                        RfDoubleProperty pm = new RfDoubleProperty("Mass_Nut_" + m__idx, Resources.Strings.Mass, componentType, GetOverridedMass, SetOverridedMass);
                        pm.SetPropertyOverridable(() => { SetOverridedMass(-1); }, IsMassOverriden());
                        return pm;
                    case "LowerCount":
                        return new RfIntProperty("LowerCount_Nut_" + m__idx, Resources.Strings.NumberOfNutsBelow, componentType, () => LowerCount, null);
                    case "UpperCount":
                        return new RfIntProperty("UpperCount_Nut_" + m__idx, Resources.Strings.NumberOfNutsOnTop, componentType, () => UpperCount, null);
                    case "PartPos":
                        return new RfStringProperty("PartPos_Nut_" + m__idx, Resources.Strings.Position, componentType, () => PartPosition, SetPartPosition);
                    case "SubType":
                        return new RfExclusiveCollectionProperty<string>("SubType_Nut_" + m__idx, Resources.Strings.ElementType, componentType, m__parent.GetAllSpecificationTypes(), GetObjectTypeName, SetObjectType);
                    default:
                        return null;
                }
            }

            override public ICollection<McDynamicProperty> GetProperties()
            {
                // A row shows up in the grid only if its name is listed here, even when
                // GetProperty has a case for it.
                return new List<McDynamicProperty>() { GetProperty("Standard"), GetProperty("Name"), GetProperty("Size"), GetProperty("Height"), GetProperty("LowerCount"), GetProperty("Mass"), GetProperty("PartPos"), GetProperty("SubType") };
            }
        }

        /// <summary>
        /// One entry of m_washersList, indexed from zero in the same way as Nut.
        /// </summary>
        public class Washer : Component
        {
            public Washer(KmMetaBoltedConnection parent, int idx) : base(parent, idx)
            {
            }

            public override string GetNameOfStandardProperty() { return "Standard_Washer_"; }
            public override string GetNameOfDenominationProperty() { return "Name_Washer_"; }
            public override string GetNameOfMassProperty() { return "Mass_Washer_"; }
            public override string GetNameOfSubTypeIdProperty() { return "SubType_Washer_"; }
            public override string GetNameOfPartPositionProperty() { return "PartPos_Washer_"; }

            public double Height { get { return m__parent.GetDoubleProperty("Height_Washer_" + m__idx); } }
            public double OuterDiam { get { return m__parent.GetDoubleProperty("OuterDiam_Washer_" + m__idx); } }
            public int UpperCount { get { return m__parent.GetIntProperty("UpperCount_Washer_" + m__idx); } }
            public int LowerCount { get { return m__parent.GetIntProperty("LowerCount_Washer_" + m__idx); } }

            public override McDynamicProperty GetProperty(string name)
            {
                int row = m__idx + 1;
                // The category is a fixed literal followed by the one-based row, so washer index 2
                // is shown with row 3.
                string componentType =  "Шайба " + row;
                switch (name)
                {
                    case "Standard":
                        RfStringProperty ps = new RfStringProperty("Standard_Washer_" + m__idx, Resources.Strings.Standard, componentType, GetOverridedStandard, SetOverridedStandard);
                        ps.SetPropertyOverridable(() => { SetOverridedStandard(null); }, IsStandardOverriden());
                        return ps;
                    case "Name":
                        RfStringProperty pn = new RfStringProperty("Name_Washer_" + m__idx, Resources.Strings.Denomination, componentType, GetOverridedDenomination, SetOverridedDenomination);
                        pn.SetPropertyOverridable(() => { SetOverridedDenomination(null); }, IsDenominationOverriden());
                        return pn;
                    case "Height":
                        return new RfDoubleProperty("Height_Washer_" + m__idx, Resources.Strings.SchematicProfile_Height, componentType, () => Height, null);
                    case "Mass":
                        RfDoubleProperty pm = new RfDoubleProperty("Mass_Washer_" + m__idx, Resources.Strings.Mass, componentType, GetOverridedMass, SetOverridedMass);
                        pm.SetPropertyOverridable(() => { SetOverridedMass(-1); }, IsMassOverriden());
                        return pm;
                    case "OuterDiam":
                        return new RfDoubleProperty("OuterDiam_Washer_" + m__idx, Resources.Strings.ExternalDiameter, componentType, () => OuterDiam, null);
                    case "UpperCount":
                        return new RfIntProperty("UpperCount_Washer_" + m__idx, Resources.Strings.NumberOfWashersAtTheBoltHead, componentType, () => UpperCount, null);
                    case "LowerCount":
                        return new RfIntProperty("LowerCount_Washer_" + m__idx, Resources.Strings.NumberOfWashersBeforeNut, componentType, () => LowerCount, null);
                    case "PartPos":
                        return new RfStringProperty("PartPos_Washer_" + m__idx, Resources.Strings.Position, componentType, () => PartPosition, SetPartPosition);
                    case "SubType":
                        return new RfExclusiveCollectionProperty<string>("SubType_Washer_" + m__idx, Resources.Strings.ElementType, componentType, m__parent.GetAllSpecificationTypes(), GetObjectTypeName, SetObjectType);
                    default:
                        return null;
                }
            }
            public override ICollection<McDynamicProperty> GetProperties()
            {
                // Each name becomes a separate GetProperty call, so a name listed twice yields two
                // property objects.
                return new List<McDynamicProperty>() { GetProperty("Standard"), GetProperty("Name"), GetProperty("Height"), GetProperty("Mass"), GetProperty("OuterDiam"), GetProperty("UpperCount"), GetProperty("LowerCount"), GetProperty("Mass"), GetProperty("PartPos"), GetProperty("SubType") };
            }
        }
        /// <summary>
        /// Shared behaviour of bolt, nut and washer. A subclass supplies only the five key prefixes
        /// and its own GetProperty and GetProperties. Every key is formed as prefix plus m__idx.
        /// The parent's private accessors are reachable here because this class is nested inside
        /// the parent.
        /// </summary>
        public abstract class Component
        {
            /// <summary>
            /// The owning meta object. Every read and write goes to the parent's node, so
            /// components hold no data of their own.
            /// </summary>
            protected readonly KmMetaBoltedConnection m__parent;
            /// <summary>
            /// Zero-based index appended to every key. It is fixed at construction and is not
            /// updated if the parent's lists are rebuilt.
            /// </summary>
            protected readonly int m__idx;
            public abstract string GetNameOfStandardProperty();
            public abstract string GetNameOfMassProperty();
            public abstract string GetNameOfDenominationProperty();
            public abstract string GetNameOfSubTypeIdProperty();
            public abstract string GetNameOfPartPositionProperty();

            /// <summary>
            /// Raw base value, which ignores any override. Use GetOverridedStandard for the value
            /// the grid shows.
            /// </summary>
            public virtual string Standard 
            { 
                get
                {
                    return m__parent.GetStringProperty(GetNameOfStandardProperty() + m__idx); 
                }
            }

            public virtual string Denomination
            {
                get
                {
                    return m__parent.GetStringProperty(GetNameOfDenominationProperty() + m__idx); 
                }
            }

            /// <summary>
            /// Raw base mass with default 0. CalculateMass uses GetOverridedMass instead, so that
            /// an override wins.
            /// </summary>
            public virtual double Mass
            {
                get
                {
                    return m__parent.GetDoubleProperty(GetNameOfMassProperty() + m__idx);
                }
            }

            /// <summary>
            /// Stays empty until SetSubTypeId writes it. InitializeComponentsDefaults fills empty
            /// values with "Bolt", "Nut" or "Washer".
            /// </summary>
            public string SubTypeID
            {
                get
                {
                    return m__parent.GetStringProperty(GetNameOfSubTypeIdProperty() + m__idx);
                }
            }
            public virtual string PartPosition
            {
                get
                {
                    return m__parent.GetStringProperty(GetNameOfPartPositionProperty() + m__idx);
                }
            }
            /// <summary>
            /// Null when the parent rejected or deleted its node. SetSubTypeId and SetPartPosition
            /// check this before writing.
            /// </summary>
            public McPrjNode PrjNode
            {
                get
                {
                    return m__parent.m_McPrjNode;
                }
            }
            /// <summary>
            /// Resolved from the parent's node on each access. This is null without a node, and
            /// every lookup that needs the project then returns false or an empty result.
            /// </summary>
            public KmProject Project
            {
                get
                {
                    return m__parent.Project;
                }
            }

            public Component(KmMetaBoltedConnection parent, int idx)
            {
                m__parent = parent;
                m__idx = idx;
            }
           
            /// <summary>
            /// The base versions return null. Each concrete component overrides both.
            /// </summary>
            public virtual McDynamicProperty GetProperty(string name) { return null; }
            public virtual ICollection<McDynamicProperty> GetProperties() { return null; }

            /// <summary>
            /// Returns the localized sub type name. If the lookup fails, it returns the stored id
            /// in angle brackets: an id of "Nut" unknown to the project, or no project at all,
            /// gives "&lt;Nut&gt;".
            /// </summary>
            public string GetObjectTypeName()
            {
                RfElementType.RfTypeData subType;
                if (!TryGetSubType(out subType))
                {
                    return string.Format("<{0}>", SubTypeID);
                }
                return subType.m_sLocalName;
            }

            /// <summary>
            /// Looks up the parent's element type together with this component's own SubTypeID.
            /// With no project it returns false and sets subType to null.
            /// </summary>
            public bool TryGetSubType(out RfElementType.RfTypeData subType)
            {
                KmProject proj = Project;
                if (proj == null)
                {
                    subType = null;
                    return false;
                }
                return proj.TryGetSubTypeForRfObject(m__parent.BaseTypeID, SubTypeID, out subType);
            }

            /// <summary>
            /// Returns the override key's value when it is non-empty, otherwise the base key's
            /// value. An empty string therefore never counts as an override.
            /// </summary>
            public virtual string GetOverridedStandard()
            {
                return m__parent.GetOverridedStringProperty(GetNameOfStandardProperty() + m__idx); 
            }
            public virtual bool IsStandardOverriden()
            {
                return m__parent.IsPropertyOverriden(GetNameOfStandardProperty() + m__idx);
            }
            /// <summary>
            /// Stores the value under the override key. The reset lambdas pass null, so
            /// GetOverridedStandard falls back to the base value afterwards.
            /// </summary>
            public virtual bool SetOverridedStandard(string value)
            {
                return m__parent.SetOverridedStringProerty(GetNameOfStandardProperty() + m__idx, value);
            }
            /// <summary>
            /// Returns the override when Util.FGE accepts it against 0, otherwise the base mass
            /// with default 0. A missing override key is read with default -1.
            /// </summary>
            public virtual  double GetOverridedMass()
            {
                return m__parent.GetOverridedDoubleProperty(GetNameOfMassProperty() + m__idx); 
            }
            public virtual bool IsMassOverriden()
            {
                return m__parent.IsPropertyOverriden(GetNameOfMassProperty() + m__idx);
            }
            /// <summary>
            /// Delegates to SetOverridedDoubleProerty, which stores null instead of the number when
            /// Util.FLE(value, 0) holds.
            /// </summary>
            public virtual bool SetOverridedMass(double value)
            {
                return m__parent.SetOverridedDoubleProerty(GetNameOfMassProperty() + m__idx, value);
            }
            public virtual string GetOverridedDenomination()
            {
                return m__parent.GetOverridedStringProperty(GetNameOfDenominationProperty() + m__idx);
            }
            public virtual bool IsDenominationOverriden()
            {
                return m__parent.IsPropertyOverriden(GetNameOfDenominationProperty() + m__idx);
            }
            public virtual bool SetOverridedDenomination(string value)
            {
                return m__parent.SetOverridedStringProerty(GetNameOfDenominationProperty() + m__idx, value);
            }
            /// <summary>
            /// Receives a localized name from the grid. It resolves the project, then RfTypesData,
            /// then the element for BaseTypeID, then the sub type by name. If any step yields
            /// nothing, it returns false and writes nothing. Only the final id is stored, through
            /// SetSubTypeId.
            /// </summary>
            public bool SetObjectType(string value)
            {
                KmProject proj = Project;
                if (proj == null)
                {
                    return false;
                }
                RfSpecificationTypes rfSpecTypes = proj.RfTypesData;
                if (rfSpecTypes == null)
                {
                    return false;
                }
                RfElementType rfElements = rfSpecTypes.GetElementType(m__parent.BaseTypeID);
                if (rfElements == null)
                {
                    return false;
                }
                RfElementType.RfTypeData subType;
                if (!rfElements.GetSubTypeByName(value, out subType))
                {
                    return false;
                }
                return SetSubTypeId(subType.ID);
            }
            /// <summary>
            /// Refuses a missing node, a null or empty id, and an unchanged id, returning false so
            /// the caller sees that nothing changed. When a project exists, the component's part
            /// position is overwritten first with the new sub type's prefix followed by 1: a prefix
            /// "K" gives "K1". Without a project only the sub type id is written.
            /// </summary>
            public bool SetSubTypeId(string value)
            {
                if (PrjNode == null || value == null || value.Length == 0)
                {
                    return false;
                }
                if (value == SubTypeID)
                {
                    return false;
                }
                int newNumber = 1; 
                KmProject proj = Project;
                if (proj != null)
                {
                    string prefix = proj.GetPrefixForRfObject(m__parent.BaseTypeID, value);
                    string key = GetNameOfPartPositionProperty() + m__idx;
                    PrjNode.ObjectProperties[key] = prefix + newNumber;
                }
                string stringKey = GetNameOfSubTypeIdProperty() + m__idx;
                PrjNode.ObjectProperties[stringKey] = value;
                return true;
            }
            /// <summary>
            /// Refuses empty input, an unchanged value, a missing project, a prefix the project
            /// rejects for the current SubTypeID, and a position whose number
            /// sGetNumberFromPosString returns as negative. Only this component's key is written,
            /// and positions of other components are not compared.
            /// </summary>
            public bool SetPartPosition(string value)
            {
                if (PrjNode == null || value == null || value.Length == 0)
                {
                    return false;
                }
                if (value == PartPosition)
                {
                    return false;
                }
                KmProject proj = Project;
                if (proj == null)
                {
                    return false;
                }
                string subType = SubTypeID;
                if (!proj.IsCorrectPrefixForRfObject(value, m__parent.BaseTypeID, subType))
                {
                    return false;
                }
                int posNumber = KmMetaObject.sGetNumberFromPosString(value);
                if (posNumber < 0)
                {
                    return false;
                }
                string key = GetNameOfPartPositionProperty() + m__idx;
                PrjNode.ObjectProperties[key] = value;
                return true;
            }
        }

        /// <summary>
        /// Always returns the same Connector created in the constructor.
        /// </summary>
        public Connector BoltData { get { return m_bolt; } }
        /// <summary>
        /// ToArray copies the list into a new array on every call. The Nut objects inside are
        /// shared, but a later rebuild of the list does not change an array already taken.
        /// </summary>
        public Nut[] NutsArr { get { return m_nutsList.ToArray(); } }
        public Washer[] WashersArr { get { return m_washersList.ToArray(); } }


        #region IKmGenericMetaObj
        /// <summary>
        /// Guid.Empty when there is no node.
        /// </summary>
        public System.Guid NodeID
        {
            get
            {
                return m_McPrjNode == null ? System.Guid.Empty : (System.Guid)m_McPrjNode.ID;
            }
        }
        public McObjectId ID
        {
            get
            {
                return m_McPrjNode == null ? McObjectId.Null : m_McPrjNode.ID;
            }
        }
        /// <summary>
        /// The same group name that GetBoundBoltedConnections opens on the node.
        /// </summary>
        public string BoundObjGroupName
        {
            get
            {
                return "BoundBoltedConnections";
            }
        }
        /// <summary>
        /// The sub type id stored under "objType", or "" without a node. SetObjectType writes it,
        /// and prefix, localized-name and sibling lookups key on it.
        /// </summary>
        public string ObjectTypeID
        {
            get
            {
                string ret = "";
                if (m_McPrjNode != null)
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("objType", "");
                return ret;
            }
        }
        /// <summary>
        /// The prefix of the object's own sub type. It is "" when there is no project or when the
        /// type is unknown.
        /// </summary>
        public string PartPositionPrefix
        {
            get
            {
                if (Project != null)
                    return GetPrefixByObjectTypeID(ObjectTypeID);
                return "";
            }
        }
        /// <summary>
        /// Reads "_pos" with default 0. Nothing in this class writes it.
        /// </summary>
        public int AsmPosition
        {
            get
            {
                int ret = 0;
                if (m_McPrjNode != null)
                    ret = (int)PrjNode.ObjectProperties.GetValueEx("_pos", 0);
                return ret;
            }
        }
        /// <summary>
        /// The stored position plus the suffix from KmMetaObject.GetSuffix. The grid shows this
        /// value, while numbering and prefix checks use the unsuffixed PartPositionWS.
        /// </summary>
        public string PartPosition
        {
            get
            {
                return PartPositionWS + KmMetaObject.GetSuffix(this);
            }
        }

        /// <summary>
        /// The raw "prtpos" value without suffix. SetObjectType, SetPartPosition and
        /// UpdatePartPosPrefix write this key.
        /// </summary>
        public string PartPositionWS
        {
            get
            {
                string ret = "";
                if (m_McPrjNode != null)
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("prtpos", "");
                return ret;
            }
        }
        /// <summary>
        /// The number parsed from the raw position. SetObjectType and SetPartPosition compare these
        /// numbers across the connections of one type in the host group.
        /// </summary>
        public int PartPositionNumber
        {
            get
            {
                return KmMetaObject.GetNumberFromPosString(PartPositionWS, this);
            }
        }
        /// <summary>
        /// The setter does nothing without a node, so a later read still returns false.
        /// </summary>
        public bool DeletionProhibited
        {
            get
            {
                bool ret = false;
                if (m_McPrjNode != null)
                    ret = (bool)PrjNode.ObjectProperties.GetValueEx("blockDel", false);
                return ret;
            }
            set
            {
                if (m_McPrjNode == null)
                    return;
                PrjNode.ObjectProperties["blockDel"] = value;
            }
        }
        /// <summary>
        /// Wraps the node's grandparent in a new KmGroup on every access. A missing node or any
        /// exception, for example from a missing parent, yields null.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return null;
                    return new KmGroup(m_McPrjNode.Parent.Parent);
                }
                catch
                {

                }
                return null;
            }
        }
        /// <summary>
        /// The localized name of the object's own type. Without a match it returns the stored
        /// objType in angle brackets.
        /// </summary>
        public string LocalizedObjTypeName
        {
            get
            {
                RfElementType.RfTypeData typeData;
                if (!TryGetSubType(out typeData))
                    return string.Format("<{0}>", ObjectTypeID);
                return typeData.m_sLocalName;
            }
        }

        /// <summary>
        /// Resolved from the node on every access and never cached. With a null node the result is
        /// passed straight to KmProject.ProjectFromNode.
        /// </summary>
        public KmProject Project
        {
            get
            {
                return KmProject.ProjectFromNode(m_McPrjNode);
            }
        }

        public Pelvira.Projects.McPrjNode PrjNode { get { return m_McPrjNode; } }

        /// <summary>
        /// The raw "rfDenomin" value. SetDenomination never stores an empty string, because it
        /// substitutes its default first.
        /// </summary>
        public string Denomination
        {
            get
            {
                string ret = "";
                if (m_McPrjNode != null)
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("rfDenomin", "");
                return ret;
            }
        }
        public string Designation
        {
            get
            {
                string ret = "";
                if (m_McPrjNode != null)
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("rfDesignation", "");
                return ret;
            }
        }
        /// <summary>
        /// This value and PackThickness are read-only here. Both are in the sync list, so they are
        /// copied into the bound connections.
        /// </summary>
        public double HoleDiameter
        {
            get
            {
                double ret = 0;
                if (m_McPrjNode != null)
                    ret = PrjNode.ObjectProperties.GetDoubleValue("bcHoleDiameter", 0);
                return ret;
            }
        }
        public double PackThickness
        {
            get
            {
                double ret = 0;
                if (m_McPrjNode != null)
                    ret = PrjNode.ObjectProperties.GetDoubleValue("bcPackThickness", 0);
                return ret;
            }
        }

        /// <summary>
        /// Filled only by InitializeNutAndWasherArrays, from the stored counts. A count change on
        /// the node is not reflected until that method runs again.
        /// </summary>
        private List<KmMetaBoltedConnection.Nut> m_nutsList = new List<KmMetaBoltedConnection.Nut>();
        private List<KmMetaBoltedConnection.Washer> m_washersList = new List<KmMetaBoltedConnection.Washer>();

        /// <summary>
        /// A node is kept only if it belongs to a project and is named "metaboltedconnection";
        /// otherwise the object is built with no node. The components are created after m_McPrjNode
        /// is assigned because InitializeNutAndWasherArrays reads the counts through PrjNode.
        /// Called any earlier, it would see null and create no nuts or washers.
        /// </summary>
        public KmMetaBoltedConnection(McPrjNode prjNode)
        {
            if (prjNode != null)
            {
                KmProject prj = KmProject.ProjectFromNode(prjNode);
                if (prj == null)
                    prjNode = null;
            }

            if (prjNode != null && prjNode.Name != "metaboltedconnection")
                prjNode = null;
            m_McPrjNode = prjNode;

            m_bolt = new Connector(this, 0);
            InitializeNutAndWasherArrays();
        }
        /// <summary>
        /// Looks up the connection's own type stored in objType.
        /// </summary>
        public bool TryGetSubType(out RfElementType.RfTypeData subType)
        {
            return TryGetSubType(out subType, ObjectTypeID);
        }
        public bool TryGetSubType(out RfElementType.RfTypeData subType, string strTypeId)
        {
            KmProject proj = Project;
            if (proj == null)
            {
                subType = null;
                return false;
            }
            return proj.TryGetSubTypeForRfObject(BaseTypeID, strTypeId, out subType);
        }
        /// <summary>
        /// Maps a localized type name to its sub type id. It returns "" when there is no project,
        /// no element for BaseTypeID, or no sub type with that name.
        /// </summary>
        public string GetSubTypeIDByLocalisedObjNameType(string strLocalisedType)
        {
            KmProject proj = Project;
            if (proj == null)
            {
                return "";
            }
            RfElementType rfElement = proj.GetRfElement(BaseTypeID);
            RfElementType.RfTypeData subType;
            if (rfElement != null && rfElement.GetSubTypeByName(strLocalisedType, out subType))
            {
                return subType.ID;
            }
            return "";
        }

        /// <summary>
        /// Returns "" for an unknown id or when there is no project.
        /// </summary>
        public string GetPrefixByObjectTypeID(string strSubTypeID)
        {
            RfElementType.RfTypeData subType;
            if (!TryGetSubType(out subType, strSubTypeID))
                return "";
            return subType.Prefix;
        }

        /// <summary>
        /// Checks that the text before the first digit of a position equals the prefix of the given
        /// sub type. For "AB12", the first digit is at index 2, so "AB" is compared. A string with
        /// no digit, a missing project or a null position returns false.
        /// </summary>
        public bool HasObjectTypeByTypeIdAndPrefix(string strPostition, string subTypeId)
        {
            KmProject proj = Project;
            if (proj == null)
                return false;
            if (strPostition == null)
                return false;

            for (int i = 0; i < strPostition.Length; i++)
            {
                if (!char.IsDigit(strPostition[i]))
                    continue;
                // The loop returns at the first digit, so only the leading prefix is examined.
                // Characters after that digit are never checked here.
                string prefix = strPostition.Substring(0, i);
                RfElementType rfElement = proj.GetRfElement(BaseTypeID);
                if (rfElement == null)
                {
                    return false;
                }
                RfElementType.RfTypeData subType;
                if (!rfElement.GetSubTypeByID(subTypeId, out subType))
                {
                    return false;
                }
                return subType.Prefix == prefix;

            }
            return false;
        }
        /// <summary>
        /// Wraps each node of the bound group as a KmBoltedConnection. With bSingle set, it stops
        /// after the first node. Any exception is swallowed, and the connections collected up to
        /// that point are returned.
        /// </summary>
        public List<KmBoltedConnection> GetBoundBoltedConnections(bool bSingle)
        {
            List<KmBoltedConnection> boltedConnections = new List<KmBoltedConnection>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McNodeGroup group = PrjNode.GetGroup("BoundBoltedConnections");
                    if (group != null)
                    {
                        foreach (McBasePrjNode obj in group.Items)
                        {
                            KmBoltedConnection boltedConnection = new KmBoltedConnection(obj.Cast<McPrjNode>());
                            boltedConnections.Add(boltedConnection);
                            if (bSingle)
                                break;
                        }
                    }
                }

            }
            catch
            {

            }
            return boltedConnections;
        }
        /// <summary>
        /// Sums the effective masses of the bolt, every nut and every washer, then multiplies by
        /// GetCount(true). With a bolt of 0.1, one nut of 0.02, one washer of 0.01 and a count of
        /// 12, the result is 0.13 × 12 = 1.56.
        /// </summary>
        public double CalculateMass()
        {
            int instCount = GetCount(true);
            double mass = BoltData.GetOverridedMass();
            foreach (Nut nut in NutsArr)
                mass += nut.GetOverridedMass();
            foreach (Washer washer in WashersArr)
                mass += washer.GetOverridedMass();

            return mass * instCount;
        }
        /// <summary>
        /// A factory that creates a new wrapper for another node. The same node validation applies
        /// as in the constructor.
        /// </summary>
        public IKmGenericMetaObj CreateNewKmMetaObject(McPrjNode prjNode)
        {
            return new KmMetaBoltedConnection(prjNode);
        }
        /// <summary>
        /// Deletes the bound connections first, while the node still exists, because
        /// GetBoundBoltedConnections reads their group from PrjNode. It then erases the node and
        /// clears the field. Any exception returns false, even after a partial deletion.
        /// </summary>
        public bool Delete()
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;

                McPrjNode prjNode = PrjNode;

                List<KmBoltedConnection> boltedConnList = GetBoundBoltedConnections(false);
                foreach (KmBoltedConnection boltedConn in boltedConnList)
                {
                    boltedConn.Delete();
                }
                prjNode.Erase(false);
                m_McPrjNode = null;
                return true;
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Exposes GetInstances through the generic instance interface.
        /// </summary>
        public List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs)
        {
            List<IKmGenericObjInst> insts = new List<IKmGenericObjInst>();
            insts.AddRange(GetInstances(bOpenDocs));
            return insts;
        }
        /// <summary>
        /// Writes -1, which IsCountOverriden reads as no override, so GetCount goes back to
        /// computing the count.
        /// </summary>
        public void ClearCountOverriding()
        {
            if (m_McPrjNode == null)
                return;
            if (IsCountOverriden)
            {
                m_McPrjNode.ObjectProperties["prtcount"] = -1;
            }
        }

        /// <summary>
        /// A stored "prtcount" of 0 or more counts as an override. A missing key reads as -1 and
        /// therefore as not overridden.
        /// </summary>
        public bool IsCountOverriden
        {
            get
            {
                if (m_McPrjNode == null)
                    return false;
                int prtcount = (int)m_McPrjNode.ObjectProperties.GetValueEx("prtcount", -1);
                return prtcount < 0 ? false : true;
            }
        }
        /// <summary>
        /// Collects the instances of every bound connection. On an exception it returns whatever it
        /// gathered before the failure.
        /// </summary>
        public List<KmBoltedConnectionInstance> GetInstances(bool bOpenDocs = false)
        {
            List<KmBoltedConnectionInstance> insts = new List<KmBoltedConnectionInstance>();
            try
            {
                List<KmBoltedConnection> boltedConnList = GetBoundBoltedConnections(false);
                foreach (KmBoltedConnection boltedConn in boltedConnList)
                {
                    List<KmBoltedConnectionInstance> instList = boltedConn.GetInstances(bOpenDocs);
                    insts.AddRange(instList);
                }
            }
            catch
            {
            }
            return insts;
        }
        /// <summary>
        /// Joins the position with a colon and the denomination, separated by a space.
        /// </summary>
        public string GetInfoName()
        {
            List<string> list = new List<string>();
            list.Add(PartPosition + ": ");
            list.Add(Denomination);
            return KmUtil.BuildString(list, " ");
        }
        public List<string> GetPropsToSyncForMetaObj()
        {
            return _getPropsToSyncForMetaBoltedConnection(this);
        }
        /// <summary>
        /// The bolt count per insertion, with default 0. GetCount multiplies it by the number of
        /// insertions.
        /// </summary>
        public int GetBoltsCount()
        {
            if (PrjNode == null)
                return 0;
            return PrjNode.ObjectProperties.GetIntValue("BoltsCount", 0);
        }

        public int GetCount()
        {
            return GetCount(true);
        }
        /// <summary>
        /// An override returns the stored "prtcount" as it is. Otherwise the result is insertions
        /// times BoltsCount: with 3 bound connections included in the specification and a
        /// BoltsCount of 4, it returns 12. Any exception gives 0.
        /// </summary>
        public int GetCount(bool bIncludeInSpecOnly)
        {
            int ret = 0;
            try
            {
                if (m_McPrjNode != null)
                {
                    if (IsCountOverriden)
                    {
                        ret = (int)m_McPrjNode.ObjectProperties.GetValueEx("prtcount", 0);
                    }
                    else
                    {
                        ret = GetInsertionsCount(bIncludeInSpecOnly);
                        ret = GetBoltsCount() * ret;
                    }
                }
            }
            catch
            {
                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// With bIncludeInSpecOnly set, it counts only connections whose GetIncludeInSpec is true;
        /// otherwise it counts all bound connections.
        /// </summary>
        public int GetInsertionsCount(bool bIncludeInSpecOnly)
        {
            int ret = 0;
            List<KmBoltedConnection> conList = GetBoundBoltedConnections(false);
            if (conList != null)
            {
                if (bIncludeInSpecOnly)
                {
                    foreach (KmBoltedConnection kmCon in conList)
                    {
                        if (kmCon.GetIncludeInSpec())
                            ret++;
                    }
                }
                else
                {
                    ret = conList.Count;
                }
            }
            return ret;
        }
        /// <summary>
        /// The stored counts size the nut and washer lists and the sync key list. Both read 0
        /// without a node.
        /// </summary>
        public int GetWashersArrCount()
        {
            if (PrjNode == null)
                return 0;
            return PrjNode.ObjectProperties.GetIntValue("WashersArrCount", 0);
        }
        public int GetNutsArrCount()
        {
            if (PrjNode == null)
                return 0;
            return PrjNode.ObjectProperties.GetIntValue("NutsArrCount", 0);
        }
        /// <summary>
        /// Stores an explicit count, and 0 is a valid override. A negative value or a missing node
        /// is refused with false, so the -1 sentinel can only be written by ClearCountOverriding.
        /// </summary>
        public bool SetCount(int n)
        {
            if (m_McPrjNode != null && n >= 0)
            {
                m_McPrjNode.ObjectProperties["prtcount"] = n;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Takes a localized type name. It refuses a missing node, an empty name and a name the
        /// project does not know. An unchanged name returns true with no renumbering. Otherwise it
        /// stores the new id and, when a host group and project exist, gives the connection a free
        /// position under the new type's prefix before updating the instances.
        /// </summary>
        public bool SetObjectType(string strNewType)
        {
            if (m_McPrjNode == null || string.IsNullOrEmpty(strNewType))
                return false;
            if (!Project.HasObjectTypeByLocalizedName(strNewType))
                return false;
            if (LocalizedObjTypeName == strNewType)
                return true;
            string strNewAbbrType = GetSubTypeIDByLocalisedObjNameType(strNewType);
            PrjNode.ObjectProperties["objType"] = strNewAbbrType;
            KmGroup host = HostGroup;
            KmProject proj = Project;
            if (host != null && proj != null)
            {
                List<int> positions = new List<int>();
                // Gathers the connections of the new type in the same host group and removes this
                // one, so that its own old number does not block itself.
                List<IKmGenericMetaObj> objects = host.GetContainingKmMetaObjects("metaboltedconnections", "metaboltedconnection", strNewAbbrType);
                objects.Remove(this);
                foreach (IKmGenericMetaObj item in objects)
                {
                    positions.Add(item.PartPositionNumber);
                }
                // The new position is the new type's prefix followed by whatever number
                // KmUtil.FindMinFreePosNumber returns for the numbers the other connections
                // already use.
                int newPosNumber = KmUtil.FindMinFreePosNumber(positions);
                string newPos = GetPrefixByObjectTypeID(strNewAbbrType) + newPosNumber;
                m_McPrjNode.ObjectProperties["prtpos"] = newPos;
            }
            // Runs the TryModify pass on the instances, or a full propagation when the dirty flag
            // is set.
            TryModifyAllObjs();
            return true;
        }

        /// <summary>
        /// Lists the displayed positions of all connections of this type in the host group. After
        /// sorting, "A10", "A2" and "A1" come out as "A1", "A2", "A10".
        /// </summary>
        public List<string> GetGroupSubTypePositions()
        {
            List<string> schemes = new List<string>();
            foreach (KmMetaBoltedConnection metaScheme in HostGroup.GetContainingMetaBoltedConnections(ObjectTypeID))
            {
                schemes.Add(metaScheme.PartPosition);
            }
            // Сначала сортируем по длине строк, затем по лексикографическому порядку в рамках одной длины.
            schemes = schemes.OrderBy<string, int>(e => e.Length).ThenBy(e => e).ToList<string>();
            return schemes;
        }
        /// <summary>
        /// Accepts a new position only if its prefix matches the current type and its number is not
        /// already used by a connection of the same type in the host group. Only "prtpos" is
        /// written, and the instances are not updated here.
        /// </summary>
        public bool SetPartPosition(string strNewPos)
        {
            if (m_McPrjNode == null || strNewPos == null || strNewPos.Length == 0)
                return false;
            if (Project == null)
                return false;
            if (!HasObjectTypeByTypeIdAndPrefix(strNewPos, ObjectTypeID))
            {
                return false;
            }
            int newNumber = KmMetaObject.GetNumberFromPosString(strNewPos, this);
            KmGroup host = HostGroup;
            if (host != null)
            {
                // This list is not filtered, so it includes this connection, and a new position
                // whose number equals this connection's current number is refused as well.
                List<IKmGenericMetaObj> objects = host.GetContainingKmMetaObjects("metaboltedconnections", "metaboltedconnection", ObjectTypeID);
                foreach (IKmGenericMetaObj item in objects)
                {
                    if (item.PartPositionNumber == newNumber)
                        return false;
                }
            }
            PrjNode.ObjectProperties["prtpos"] = strNewPos;
            return true;
        }
        /// <summary>
        /// An empty value is replaced by a fixed default literal before the comparison. An
        /// unchanged value returns false. The dirty flag is set before the write check, so it stays
        /// set even when KmProject.CanWriteToProj prevents the write.
        /// </summary>
        public bool SetDenomination(string newValue)
        {
            if (m_McPrjNode == null || newValue == null)
                return false;
            if (newValue == string.Empty)
                newValue = "Деталь крепления";
            if (newValue == Denomination)
                return false;
            m_bNeedUpdateObjects = true;
            if (KmProject.CanWriteToProj)
                PrjNode.ObjectProperties["rfDenomin"] = newValue;
            return true;
        }
        /// <summary>
        /// Sets the dirty flag and writes "rfDesignation", so the next UpdateBoltedConnections
        /// propagates the change to the bound connections.
        /// </summary>
        public bool SetDesignation(string newValue)
        {
            if (m_McPrjNode == null || newValue == null)
                return false;
            if (Designation == newValue)
                return false;
            m_bNeedUpdateObjects = true;
            PrjNode.ObjectProperties["rfDesignation"] = newValue;
            return false;
        }

        /// <summary>
        /// Calls UpdateBoltedConnections with TryModify and without immediate object updates.
        /// </summary>
        public void TryModifyAllObjs()
        {
            UpdateBoltedConnections(KmGenericObjects.TypeObjUpdate.TryModify, false);
        }
        #endregion
        /// <summary>
        /// Set by SetDenomination, SetDesignation and _SetModified, and cleared by
        /// UpdateBoltedConnections when it propagates. It decides whether an update only refreshes
        /// instances or copies properties into the bound connections.
        /// </summary>
        bool m_bNeedUpdateObjects = false;
        /// <summary>
        /// Static, so one flag serves every instance. UpdateByTemplate raises it only around its
        /// own Regenerate call and resets it on both exit paths.
        /// </summary>
        public static bool IsUpdateByTemplate = false;

        /// <summary>
        /// When nothing is dirty, a Regenerate sends Rebuild to every instance, a TryModify calls
        /// TryModify on each instance, and any other type does nothing; all three return true. When
        /// dirty, it clears the flag, copies the sync keys into every bound connection and returns
        /// false. The copy swallows exceptions.
        /// </summary>
        public bool UpdateBoltedConnections(KmGenericObjects.TypeObjUpdate typeUpd, bool bUpdateObjectsImmediatelly)
        {
            if (!m_bNeedUpdateObjects)
            {
                if (typeUpd == KmGenericObjects.TypeObjUpdate.Regenerate)
                {
                    List<KmBoltedConnectionInstance> insts = GetInstances(false);
                    foreach (KmBoltedConnectionInstance inst in insts)
                    {
                        inst.OnEvent(Pelvira.DatabaseServices.McEntity.Events.Rebuild, null);
                    }
                }
                else if (typeUpd == KmGenericObjects.TypeObjUpdate.TryModify)
                {
                    List<KmBoltedConnectionInstance> insts = GetInstances(false);
                    foreach (KmBoltedConnectionInstance inst in insts)
                    {
                        inst.TryModify();
                    }
                }
                return true;
            }
            m_bNeedUpdateObjects = false;
            try
            {
                List<KmBoltedConnection> boltedConnList = GetBoundBoltedConnections(false);
                foreach (KmBoltedConnection boltedConn in boltedConnList)
                {
                    // Objects are updated immediately for a Regenerate or when the caller asks for
                    // it; otherwise they only get their sync counter bumped.
                    _UpdateBoltedConnection(boltedConn, typeUpd == KmGenericObjects.TypeObjUpdate.Regenerate | bUpdateObjectsImmediatelly); 
                }
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Copies the sync keys from this node into the bound connection's node. If that copy
        /// reports more than zero changed keys, it visits every object under every insertion. Each
        /// object is either updated from its node at once, or marked by incrementing a counter. A
        /// missing node or connection, or an exception, returns false.
        /// </summary>
        private bool _UpdateBoltedConnection(KmBoltedConnection kmb, bool bUpdateObjectImmediately)
        {
            try
            {
                if (m_McPrjNode == null || null == kmb || kmb.PrjNode == null)
                    return false;
                if (KmProjAdapter.CopyProps_Specific(PrjNode, kmb.PrjNode, _getPropsToSyncForMetaBoltedConnection(PrjNode)) > 0)
                {
                    List<McInsertionNode> instancesArr = kmb.GetInsertions();
                    if (instancesArr == null)
                        return false;
                    foreach (McInsertionNode inst in instancesArr)
                    {
                        List<McObjNode> objectsArr = inst.GetObjects();
                        if (objectsArr != null)
                        {
                            foreach (McObjNode objNode in objectsArr)
                            {
                                if (bUpdateObjectImmediately)
                                {
                                    McDbEntity mde = objNode.GetObject(false);
                                    if (mde != null)
                                    {
                                        // A non-matching entity gives null here, and that null is
                                        // passed on to UpdateBoltedConnectionInstFromNode.
                                        KmBoltedConnectionInstance bconn = mde.Entity as KmBoltedConnectionInstance;
                                        KmProjAdapter.UpdateBoltedConnectionInstFromNode(objNode, bconn);
                                    }
                                }
                                else
                                {
                                    // A deferred update increments "_boltedConSyncProp" on the
                                    // object node, from 0 to 1 on the first change, so the next
                                    // change can be detected from the node alone.
                                    int prev = (int)objNode.ObjectProperties.GetValueEx("_boltedConSyncProp", 0);
                                    objNode.ObjectProperties["_boltedConSyncProp"] = prev + 1;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Accepts only a KmBoltedConnectionInstance and returns false for any other instance type.
        /// </summary>
        public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
        {
            if (objInst is KmBoltedConnectionInstance)
            {
                KmBoltedConnectionInstance conn = objInst as KmBoltedConnectionInstance;
                return UpdateByTemplate(conn, bUpdateAllReferences);
            }

            return false;
        }
        /// <summary>
        /// Pulls data from an instance back into this template. It flushes the entity, refreshes
        /// the instance's object node, and copies the sync keys from that node's grandparent into
        /// this node. When anything changed, it marks this template and the bound connections as
        /// modified and can regenerate all references. It always finishes by restoring a default
        /// denomination and rebuilding the component lists.
        /// </summary>
        public bool UpdateByTemplate(KmBoltedConnectionInstance objInst, bool bUpdateAllReferences)
        {
            try
            {
                if (m_McPrjNode == null || objInst == null)
                    return false;
            
                McObjNode objNode = objInst.DbEntity.ProjectNode;
                if (objNode == null)
                    return false;
                // The properties of this grandparent node are the source of the copy below. An
                // exception while resolving it is caught, and the method then returns false.
                McPrjNode parentNode = objNode.Parent.Parent;

                // Pending entity changes are flushed first, so that UpdateNode reads the current
                // state.
                if (objInst.DbEntity.IsModified)
                {
                    objInst.DbEntity.Update();
                }

                bool updateFromUserAction = false;
                // Bit 4 of UpdateStatusInQueue decides the updateFromUserAction flag passed to
                // UpdateNode.
                if ((objInst.DbEntity.UpdateStatusInQueue & 4u) != 0)
                {
                    updateFromUserAction = true;
                }

                if (!objNode.UpdateNode(objInst.DbEntity, updateFromUserAction))
                    return false;

                // The key list is sized from the instance's own nut and washer arrays, so the
                // counts it carries decide how many indexed keys are copied.
                if (KmProjAdapter.CopyProps_Specific(parentNode, PrjNode, _getPropsToSyncForMetaBoltedConnection(objInst)) > 0)
                {
                    _SetModified();
                    if (bUpdateAllReferences)
                    {
                        IsUpdateByTemplate = true;
                        UpdateBoltedConnections(KmGenericObjects.TypeObjUpdate.Regenerate, false);
                    }
                }

                // SetDenomination with an empty string stores the default literal.
                if (string.IsNullOrEmpty(Denomination))
                    SetDenomination(string.Empty);

                // The copy may have changed the stored nut and washer counts, so the lists are
                // rebuilt first. InitializeComponentsDefaults runs after that, so newly created
                // components also get a sub type.
                InitializeNutAndWasherArrays();
                InitializeComponentsDefaults();
                IsUpdateByTemplate = false;
                return true;
            }
            catch
            {
            }
            IsUpdateByTemplate = false;
            return false;
        }
        /// <summary>
        /// Gives each component without a sub type a default id. Through SetSubTypeId this also
        /// resets its part position to that type's prefix followed by 1. It needs the node; without
        /// one, SetSubTypeId refuses and nothing changes.
        /// </summary>
        private void InitializeComponentsDefaults()
        {
            if (string.IsNullOrEmpty(m_bolt.SubTypeID))
                m_bolt.SetSubTypeId("Bolt");

            foreach (var nut in m_nutsList)
                if (string.IsNullOrEmpty(nut.SubTypeID))
                    nut.SetSubTypeId("Nut");
            
            foreach (var washer in m_washersList)
                if (string.IsNullOrEmpty(washer.SubTypeID))
                    washer.SetSubTypeId("Washer");
        }
        /// <summary>
        /// Clears both lists and recreates one component for each index below the stored counts.
        /// With a NutsArrCount of 2, it creates nuts 0 and 1. Component objects taken earlier keep
        /// their old index.
        /// </summary>
        private void InitializeNutAndWasherArrays()
        {
            int nutsCount = GetNutsArrCount();
            int washersCount = GetWashersArrCount();
            m_nutsList.Clear();
            m_washersList.Clear();
            for (int i = 0; i < nutsCount; ++i)
                m_nutsList.Add(new Nut(this, i));
            for (int i = 0; i < washersCount; ++i)
                m_washersList.Add(new Washer(this, i));
        }
        /// <summary>
        /// Sets the dirty flag, then unlinks this node and each bound connection's node from the
        /// host group's transferred-id map. The map is written back only when an entry was removed.
        /// </summary>
        private void _SetModified()
        {
            m_bNeedUpdateObjects = true;
            McObjectId id = PrjNode.ID;
            
            KmGroup host = HostGroup;
            if (host != null)
            {
                List<McObjectId> bondedIds = new List<McObjectId>();
                bondedIds.Add(id);
                List<KmBoltedConnection> bonded = GetBoundBoltedConnections(false);
                foreach (KmBoltedConnection nd in bonded)
                    bondedIds.Add(nd.PrjNode.ID);
                bool hasModified = false;
                Dictionary<McObjectId, McObjectId> transfInfo = host.GetTransferredIdsInfo();
                foreach (McObjectId itid in bondedIds)
                {
                    foreach (var kvp in transfInfo)
                    {
                        // Entries are matched by value, that is by the id something was
                        // transferred to, and the entry is removed by its key.
                        if (kvp.Value == itid)
                        {
                            transfInfo.Remove(kvp.Key);
                            hasModified = true;
                            // Removing an entry invalidates the enumeration in progress over the
                            // dictionary, so the inner loop stops immediately. Only the first
                            // matching entry per id is removed.
                            break;
                        }
                    }
                }
                if (hasModified)
                    host.SetTransferredIdsInfo(transfInfo);
            }
        }
        /// <summary>
        /// A non-KmBoltedConnection becomes null through the cast, which _UpdateBoltedConnection
        /// refuses with false.
        /// </summary>
        public bool UpdateObjects(IKmGenericObj obj)
        {
            return _UpdateBoltedConnection(obj as KmBoltedConnection, true);
        }

        /// <summary>
        /// Compares the prefix of the stored position with the prefix of the current type. When
        /// they differ, it rewrites the position as the type's prefix followed by the existing
        /// number, then updates the instances. A stored "AB7" whose type now has prefix "CD"
        /// becomes "CD" plus the number parsed from "AB7".
        /// </summary>
        public void UpdatePartPosPrefix()
        {
            string positionPrefix = KmMetaObject.sGetPrefixByPartPos(PartPositionWS);
            string prefix = PartPositionPrefix;
            if (prefix != positionPrefix)
            {
                PrjNode.ObjectProperties["prtpos"] = prefix + PartPositionNumber;
                TryModifyAllObjs();
            }
        }

        /// <summary>
        /// Always exclusive. Without a node the list is empty; otherwise it holds the four general
        /// rows, then the bolt rows, then each nut's rows, then each washer's rows, in index order.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            List<McDynamicProperty> props = new List<McDynamicProperty>();
            if (m_McPrjNode == null)
                return props;
            props.Add(GetProperty("rfDenomin"));
            props.Add(GetProperty("rfDesignation"));
            props.Add(GetProperty("prtcount"));
            props.Add(GetProperty("prtpos"));

            props.AddRange(m_bolt.GetProperties());

            for (int i = 0; i < m_nutsList.Count; ++i)
                props.AddRange(m_nutsList[i].GetProperties());

            for (int i = 0; i < m_washersList.Count; ++i)
                props.AddRange(m_washersList[i].GetProperties());

            return props;
        }
        /// <summary>
        /// Answers the four general keys directly. Any other name is routed to a component by
        /// parsing the key. Without a node it always returns null.
        /// </summary>
        public McDynamicProperty GetProperty(string name)
        {
            if (m_McPrjNode == null)
                return null;

            switch(name)
            {
                case "rfDenomin":
                    return new RfStringProperty("rfDenomin", Resources.Strings.Denomination, Resources.Strings.BOM, () => Denomination, SetDenomination);
                case "rfDesignation":
                    return new RfStringProperty("rfDesignation", Resources.Strings.Designation, Resources.Strings.BOM, () => Designation, SetDesignation);
                case "prtcount":
                    return new RfIntProperty("prtcount", Resources.Strings.ObjPropCount, Resources.Strings.BOM, GetCount, SetCount);
                case "prtpos":
                    return new RfStringProperty("prtpos", Resources.Strings.Mark, Resources.Strings.BOM, () => PartPosition, SetPartPosition);
            }

            // For "Mass_Nut_1", the tokens are "Mass", "Nut" and "1", so nut 1 is asked for its
            // "Mass" property. Fewer than three tokens or a non-numeric third token returns null.
            var tokens = name.Split('_');//example: "Mass_Nut_1"
            if (tokens.Length < 3)
                return null;

            int index;
            if (!int.TryParse(tokens[2], out index))
                return null;

            switch (tokens[1])
            {
                // The parsed index is not used for the bolt, so "Mass_Bolt_5" resolves like
                // "Mass_Bolt_0".
                case "Bolt":
                    return m_bolt.GetProperty(tokens[0]);
                case "Nut":
                    return GetNutProperty(tokens[0], index);
                case "Washer":
                    return GetWasherProperty(tokens[0], index);
            }
            return null;
        }

        /// <summary>
        /// An index outside the current list returns null instead of throwing. The same applies to
        /// washers below.
        /// </summary>
        public McDynamicProperty GetNutProperty(string name, int index)
        {
            if (index < 0)
                return null;
            if (index >= m_nutsList.Count)
                return null;
            return m_nutsList[index].GetProperty(name);
        }

        public McDynamicProperty GetWasherProperty(string name, int index)
        {
            if (index < 0)
                return null;
            if (index >= m_washersList.Count)
                return null;
            return m_washersList[index].GetProperty(name);
        }

        /// <summary>
        /// A null meta object falls back to 4 nuts and 4 washers; otherwise the counts stored on
        /// its node are used.
        /// </summary>
        public static List<string> _getPropsToSyncForMetaBoltedConnection(KmMetaBoltedConnection kmb)
        {
            if (kmb != null)
                return _getPropsToSyncForMetaBoltedConnection(kmb.PrjNode);
            return _getPropsToSyncForMetaBoltedConnection(4, 4);
        }

        /// <summary>
        /// A null node falls back to counts of 4 and 4, while a present node with a missing key
        /// gives 0 for that count.
        /// </summary>
        public static List<string> _getPropsToSyncForMetaBoltedConnection(McPrjNode prjNode)
        {
            int nutCount = 4;
            int washerCount = 4;
            if (prjNode != null)
            {
                nutCount = prjNode.ObjectProperties.GetIntValue("NutsArrCount", 0);
                washerCount = prjNode.ObjectProperties.GetIntValue("WashersArrCount", 0);
            }
            return _getPropsToSyncForMetaBoltedConnection(nutCount, washerCount);
        }

        /// <summary>
        /// Counts come from the lengths of the instance's nut and washer arrays, and a null
        /// instance gives 4 and 4.
        /// </summary>
        public static List<string> _getPropsToSyncForMetaBoltedConnection(KmBoltedConnectionInstance inst)
        {
            int nutCount = 4;
            int washerCount = 4;

            if (inst != null)
            {
                nutCount = inst.BoltedConnection.NutsArr.Length;
                washerCount = inst.BoltedConnection.WashersArr.Length;
            }
            return _getPropsToSyncForMetaBoltedConnection(nutCount, washerCount);
        }

        /// <summary>
        /// Shared by every instance and every overload. The cache holds one list together with the
        /// counts that list was built for.
        /// </summary>
        static List<string> s_propNamesToSync;
        static int s_iNutCountToSync, s_iWasherCountToSync;
        /// <summary>
        /// The list is built on the first call and cached in a static field, and it is rebuilt
        /// when a later call passes other counts. For nut and washer counts of 4 and 4
        /// it holds 4 general names, 4 bolt names, 7 names per nut (28), 7 per washer (28) and 10
        /// layout and count names, which is 74 in all.
        /// </summary>
        private static List<string> _getPropsToSyncForMetaBoltedConnection(int iNutCount, int iWasherCount)
        {
            // The cached list object itself is returned, so every caller with the same counts
            // shares it, and a change made by one caller would be seen by all.
            if (s_propNamesToSync != null && s_iNutCountToSync == iNutCount && s_iWasherCountToSync == iWasherCount)
                return s_propNamesToSync;
            s_iNutCountToSync = iNutCount;
            s_iWasherCountToSync = iWasherCount;
            s_propNamesToSync = new List<string>();
            {
                s_propNamesToSync.Add("rfDenomin");
                s_propNamesToSync.Add("rfDesignation");
                s_propNamesToSync.Add("bcHoleDiameter");
                s_propNamesToSync.Add("bcPackThickness");
                s_propNamesToSync.Add("Standard_Bolt_" + 0);
                s_propNamesToSync.Add("Name_Bolt_" + 0);
                s_propNamesToSync.Add("Mass_Bolt_" + 0);
                s_propNamesToSync.Add("Size_Bolt_" + 0);
                for (int i = 0; i < iNutCount; ++i)
                {
                    s_propNamesToSync.Add("Standard_Nut_" + i);
                    s_propNamesToSync.Add("Name_Nut_" + i);
                    s_propNamesToSync.Add("Size_Nut_" + i);
                    s_propNamesToSync.Add("Mass_Nut_" + i);
                    s_propNamesToSync.Add("Height_Nut_" + i);
                    s_propNamesToSync.Add("LowerCount_Nut_" + i);
                    s_propNamesToSync.Add("UpperCount_Nut_" + i);
                }
                for (int i = 0; i < iWasherCount; ++i)
                {
                    s_propNamesToSync.Add("Standard_Washer_" + i);
                    s_propNamesToSync.Add("Name_Washer_" + i);
                    s_propNamesToSync.Add("Height_Washer_" + i);
                    s_propNamesToSync.Add("Mass_Washer_" + i);
                    s_propNamesToSync.Add("OuterDiam_Washer_" + i);
                    s_propNamesToSync.Add("UpperCount_Washer_" + i);
                    s_propNamesToSync.Add("LowerCount_Washer_" + i);
                }

                s_propNamesToSync.Add("rfGeomToSync");
                s_propNamesToSync.Add("NutsArrCount");
                s_propNamesToSync.Add("WashersArrCount");
                s_propNamesToSync.Add("BoltsCount");
                s_propNamesToSync.Add("Count1");
                s_propNamesToSync.Add("Count2");
                s_propNamesToSync.Add("Step1");
                s_propNamesToSync.Add("Step2");
                s_propNamesToSync.Add("Radius");
                s_propNamesToSync.Add("Angle");
            }
            return s_propNamesToSync;
        }
        /// <summary>
        /// Treats a key as overridden when its "_overrided" twin reads as a non-empty string. A
        /// null or empty name is never overridden.
        /// </summary>
        public bool IsPropertyOverriden(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            name += OVERRIDED_POSTFIX;
            if (string.IsNullOrEmpty(GetStringProperty(name)))
                return false;
            return true;
        }
        /// <summary>
        /// The sorted localized sub type names for the grid's type choice. The array is empty
        /// without a project or without an element for BaseTypeID.
        /// </summary>
        public string[] GetAllSpecificationTypes()
        {
            KmProject proj = Project;
            if (proj == null)
                return new string[0];
            RfElementType rfElement = proj.GetRfElement(BaseTypeID);
            if (rfElement == null)
                return new string[0];
            return rfElement.GetSortedNames(false);
        }
        /// <summary>
        /// Returns the value of the "_overrided" twin when it is non-empty, otherwise the value of
        /// the base key. A null or empty name gives "".
        /// </summary>
        private string GetOverridedStringProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "";

            string overridedPropName = name + OVERRIDED_POSTFIX;
            string value = GetStringProperty(overridedPropName);
            if (!string.IsNullOrEmpty(value))
                return value;
            return GetStringProperty(name);
        }
        /// <summary>
        /// The override is read with default -1 and returned only when Util.FGE accepts it against
        /// 0. Otherwise the base key is read with default 0.
        /// </summary>
        private double GetOverridedDoubleProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            string overridedPropName = name + OVERRIDED_POSTFIX;
            double value = PrjNode.ObjectProperties.GetDoubleValue(overridedPropName, -1);
            if (Util.FGE(value, 0))
                return value;
            return PrjNode.ObjectProperties.GetDoubleValue(name, 0);
        }

        /// <summary>
        /// Writes under the "_overrided" twin and returns true whenever the node exists, including
        /// when the value is null.
        /// </summary>
        public bool SetOverridedStringProerty(string name, string value)
        {
            if (PrjNode == null)
                return false;
            name += OVERRIDED_POSTFIX;
            PrjNode.ObjectProperties[name] = value;
            return true;
        }
        /// <summary>
        /// When Util.FLE(value, 0) holds, it stores null so the override is dropped; otherwise it
        /// stores the number. It returns true whenever the node exists.
        /// </summary>
        public bool SetOverridedDoubleProerty(string name, double value)
        {
            if (PrjNode == null)
                return false;
            name += OVERRIDED_POSTFIX;
            if (Util.FLE(value, 0))
                PrjNode.ObjectProperties[name] = null;
            else
                PrjNode.ObjectProperties[name] = value;
            return true;
        }

        /// <summary>
        /// Converts whatever is stored to a string with ToString. Any exception, or a missing node,
        /// yields "".
        /// </summary>
        private string GetStringProperty(string name)
        {
            try
            {
                if (PrjNode != null)
                    return PrjNode.ObjectProperties.GetValueEx(name, "").ToString();
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Returns 0 without a node and 0 for a missing key.
        /// </summary>
        private int GetIntProperty(string name)
        {
            if (PrjNode == null)
                return 0;
            return PrjNode.ObjectProperties.GetIntValue(name, 0);
        }

        /// <summary>
        /// Returns 0 without a node and 0 for a missing key, so a missing value and a stored zero
        /// look the same to the components.
        /// </summary>
        private double GetDoubleProperty(string name)
        {
            if (PrjNode == null)
                return 0;
            return PrjNode.ObjectProperties.GetDoubleValue(name, 0);
        }
    }
}
