/*
 * Keeps the type catalogue of a specification: each RfElementType holds one type's data and a
 * dictionary of its subtypes keyed by ID, and each type or subtype is an RfTypeData. Lists are
 * read either from an XML project file or from a project node tree. They are written back to the
 * node tree under rf_specification/typeinfo as one type node with its subtype nodes below it.
 * Subtypes are created, copied, re-keyed and removed through the element, and RfTypeData.SetId and
 * ChangeSystemID edit the parent's dictionary directly so the key follows the new ID. Removed
 * subtypes that came from nodes are remembered by node ID, and those nodes are erased on the next
 * write. Built-in subtypes act as templates: one per system ID supplies the base ID and names for
 * new subtypes.
 */
using Pelvira;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace McKM
{
    /// <summary>
    /// Groups one element type with its subtypes. The two static loaders fill instances by setting
    /// the private fields directly rather than through setters.
    /// </summary>
    public class RfElementType
    {
        /// <summary>
        /// Node and property names used in the project tree: typeinfo holds type nodes, each type
        /// node holds subtype nodes, and defsubtype is stored on the type node.
        /// </summary>
        public const string TYPEINFO_NODE = "typeinfo";
        public const string TYPE_NODE = "type";
        public const string DEFSUBTYPE_ATTR = "defsubtype";
        public const string SUBTYPE_NODE = "subtype";

        #region private fields
        /// <summary>
        /// The type's own data, written as the type node that parents all subtype nodes.
        /// </summary>
        private RfTypeData m_typeData;
        /// <summary>
        /// Subtypes keyed by ID. RfTypeData.SetId and ChangeSystemID remove and re-add keys here,
        /// so after those calls the key matches the item's ID.
        /// </summary>
        private Dictionary<string, RfTypeData> m_subtypesMap = new Dictionary<string, RfTypeData>();
        /// <summary>
        /// Empty means no explicit default; DefaultSubtype then falls back to the type's own ID.
        /// </summary>
        private string m_sDefSubtype = "";

        /// <summary>
        /// Read only by the node-tree loader from the uniquePrefix property; the XML loader leaves
        /// it false. When it is set, SetPrefix refuses empty prefixes and prefixes already used in
        /// this element.
        /// </summary>
        private bool m_bUniquePrefix;
        #endregion
        //----------------------------------------------------------------------
        #region public fields
        public RfTypeData[] SubtypesArr => m_subtypesMap.Values.ToArray();
        //-----------------------------------------------------------------------
        public RfTypeData TypeData => m_typeData;
        //-----------------------------------------------------------------------
        public string DefaultSubtype
        {
            get
            {
                // Example: a type "Bolt" with no defsubtype stored reports "Bolt" as its default
                // subtype.
                if (string.IsNullOrEmpty(m_sDefSubtype)) return m_typeData.ID;
                return m_sDefSubtype;
            }
        }
        public bool UniquePrefix => m_bUniquePrefix;
        #endregion
        //-----------------------------------------------------------------------
        #region public methods
        public bool GetSubTypeByID(string sID, out RfTypeData subType)
        {
            // Exact key lookup with the dictionary's default, case-sensitive string comparison.
            return m_subtypesMap.TryGetValue(sID, out subType);
        }
        //-----------------------------------------------------------------------
        public RfTypeData[] GetBuildInSystemSybtypes()
        {
            // Picks one representative built-in subtype per system ID. Only items flagged
            // isBuiltin on load take part, because only the two loaders set that flag; copies and
            // new subtypes never qualify.
            var buildInSysTypes = m_subtypesMap.Values
                .Where(st => st.IsBuiltin)
                .ToArray();

            // Keyed by system ID, so the result comes out in ascending system ID order.
            var bySystemId = new SortedDictionary<int, RfTypeData>();
            foreach (var t in buildInSysTypes)
            {
                RfTypeData item;
                if (bySystemId.TryGetValue(t.SystemId, out item))
                {
                    // Among built-ins sharing a system ID the shortest ID wins, and on equal
                    // length the first one enumerated stays. Example: "Bolt" and "Bolt1" with
                    // system ID 5 give "Bolt".
                    if (t.ID.Length < item.ID.Length)
                        bySystemId[t.SystemId] = t;
                }
                else
                    bySystemId[t.SystemId] = t;
            }

            return bySystemId.Values.ToArray();
        }
        //-----------------------------------------------------------------------
        public RfTypeData AddSubtypeFromBuiltin(string sBuiltinId)
        {
            // Only a representative ID is accepted; a built-in that lost to a shorter ID with the
            // same system ID yields null.
            var bildInS = GetBuildInSystemSybtypes();
            bool bHasThisId = bildInS.Any(st => st.ID == sBuiltinId);
            if (!bHasThisId)
                return null;

            RfTypeData baseType;
            if (!m_subtypesMap.TryGetValue(sBuiltinId, out baseType))
                return null;
            
            // Because the base ID is already a key, the new ID gets a numeric suffix, e.g. "Bolt"
            // gives "Bolt1" if that is free. The base's own local name starts with itself, so it
            // counts in AddNewSubtype's name tally and the new name is suffixed as well.
            RfTypeData resSubtype = AddNewSubtype(sBuiltinId, baseType.m_sLocalName, baseType.m_sPluralName);
            if (resSubtype != null)
            {
                // The new subtype shares the base's system ID, which ties it to that built-in in
                // later lookups such as IsStandardName and ChangeSystemID.
                resSubtype.SystemId = baseType.SystemId;

                // The image is copied only for the type whose ID is "Grid"; any other new subtype
                // keeps the default image -1.
                if (this.m_typeData.ID == "Grid")
                {
                    resSubtype.m_iImg = baseType.m_iImg;
                }
            }
            // Null when the ID is not a representative or when AddNewSubtype could not create the
            // item.
            return resSubtype;
        }
        //-----------------------------------------------------------------------
        public bool TryAddSubtypeCopy(RfTypeData data)
        {
            // An ID already present makes the copy fail without changing anything.
            if (m_subtypesMap.ContainsKey(data.ID))
                return false;

            RfTypeData newT = new RfTypeData();
            // The parent must be set before SetId, which needs it to check and update this
            // element's map.
            if (!newT.SetParentElement(this))
                return false;

            // SetId trims the ID and already inserts the new item into the map; the assignment at
            // the end stores it again under the same key.
            newT.SetId(data.ID);
            // The owner is set before SetPrefix so that the prefix change is recorded in the
            // owner's changed-prefix table.
            newT.SetOwner(m_typeData.Owner);
            newT.SystemId = data.SystemId;
            newT.m_sLocalName = data.m_sLocalName;
            newT.m_sPluralName = data.m_sPluralName;
            // SetPrefix does not apply a null prefix, and under the unique-prefix rule it does not
            // apply an empty prefix or one already used by another subtype of this element.
            newT.SetPrefix(data.Prefix);
            newT.SetColor(data.GetColor());
            // IsBuiltin and NodeId are not copied, so the copy is an ordinary, removable subtype
            // that is written to a node matched by its ID or to a newly created node.
            newT.m_annotation = data.m_annotation;
            newT.m_bIsHidden = data.m_bIsHidden;
            newT.m_denomination = data.m_denomination;
            newT.m_designation = data.m_designation;
            newT.m_denominationFormat = data.m_denominationFormat;
            newT.m_iImg = data.m_iImg;
            newT.m_iOrder = data.m_iOrder;
            newT.m_iSpecOrder = data.m_iSpecOrder;
            newT.m_sComment = data.m_sComment;

            m_subtypesMap[newT.ID] = newT;
            return true;
        }
        //-----------------------------------------------------------------------
        public RfTypeData AddNewSubtype()
        {
            // Uses the template ID "NewSubType" with the localized default name and no plural
            // name.
            return AddNewSubtype("NewSubType", Resources.Strings.NewSubType, "");
        }
        //-----------------------------------------------------------------------
        public RfTypeData AddNewSubtype(string sIdTemplate, string sNameTemplate, string sPluralTemplate)
        {
            string sNewId;
            int iIdx;
            // Example: with "NewSubType" and "NewSubType1" taken, the ID becomes "NewSubType2".
            // This fails only when the template and all 999 suffixed forms are taken.
            if (!GetFreeIdForSubtype(sIdTemplate, out sNewId, out iIdx))
                return null;
            
            RfTypeData newT = new RfTypeData();
            if (!newT.SetParentElement(this))
                return null;

            // SetId inserts newT into the map. It returns false, and this method returns null, if
            // the trimmed ID is empty or already a key.
            if (!newT.SetId(sNewId))
                return null;
            // The owner comes from the type's data; without type data the subtype has no owner and
            // its prefix changes are not tracked.
            if (m_typeData != null)
                newT.SetOwner(m_typeData.Owner);
            
            // newT is already in the map, but its local name is still null, so it is not counted.
            // Example: if "New subtype" and "New subtype1" exist, the count is 2 and the new name
            // is "New subtype2". Any name that starts with the template counts.
            int iQuantity = m_subtypesMap.Values.Where(v => v.m_sLocalName != null).Count(v => v.m_sLocalName.StartsWith(sNameTemplate));
            if (iQuantity > 0)
                sNameTemplate += iQuantity.ToString();
            newT.m_sLocalName = sNameTemplate;
            // The plural gets the same count appended even when the count is zero, e.g. "Bolts"
            // with no matching names gives "Bolts0". An empty plural template leaves the plural
            // name null.
            if (!string.IsNullOrEmpty(sPluralTemplate))
                newT.m_sPluralName = sPluralTemplate + iQuantity.ToString();

            m_subtypesMap[newT.ID] = newT;
            return newT;
        }
        //-----------------------------------------------------------------------
        public bool GetFreeIdForSubtype(string sIdTemplate, out string sNewId, out int iIdx)
        {
            // Tries the bare template first, then template1 up to template999. iIdx is the suffix
            // of the last candidate built, or -1 when the bare template is free. Example: "Bolt"
            // taken and "Bolt1" free gives "Bolt1" and 1.
            sNewId = sIdTemplate;
            iIdx = -1;
            for (int i = 1; i < 1000; ++i)
            {
                if (!m_subtypesMap.ContainsKey(sNewId))
                    break;
                sNewId = sIdTemplate + i.ToString();
                iIdx = i;
            }
            // After the loop the last candidate, template999, may still be taken; that is the only
            // case that returns false.
            if (m_subtypesMap.ContainsKey(sNewId))
                return false;

            return true;
        }
        //-----------------------------------------------------------------------
        List<McObjectId> m_removedIDs;
        /// <summary>
        /// Removes a subtype that is not built-in. If the subtype came from a project node, its
        /// node ID is queued in m_removedIDs so the next WriteToProjectNode erases that node; a
        /// subtype with no node is only dropped from the map.
        /// </summary>
        public bool RemoveSubType(string sId)
        {
            if (sId == null)
                return false;

            RfTypeData soughtData;
            if (!m_subtypesMap.TryGetValue(sId, out soughtData))
                return false;

            // Built-in subtypes can never be removed here; GetBuildInSystemSybtypes draws base IDs
            // and names from them.
            if (soughtData.IsBuiltin)
                return false;

            if (!m_subtypesMap.Remove(sId))
                return false;

            if (!soughtData.NodeId.IsNull)
            {
                if (m_removedIDs == null)
                    m_removedIDs = new List<McObjectId>();
                m_removedIDs.Add(soughtData.NodeId);
            }
            return true;
        }
        //-----------------------------------------------------------------------
        public bool GetSubTypeByName(string sName, out RfTypeData subType)
        {
            subType = null;
            // Returns the first match in dictionary order, checking the local and then the plural
            // name of each item, so one subtype's plural name can match before a later subtype's
            // local name.
            foreach (var type in m_subtypesMap.Values)
            {
                if (type.m_sLocalName == sName)
                {
                    subType = type;
                    return true;
                }
                if (type.m_sPluralName == sName)
                {
                    subType = type;
                    return true;
                }
            }

            return false;
        }
        //-----------------------------------------------------------------------
        public bool GetSubTypeByPrefix(string sPrefix, out RfTypeData subType)
        {
            // Returns the first subtype whose prefix is exactly equal. An empty string matches a
            // subtype loaded without a prefix, because both loaders default a missing prefix to
            // "".
            subType = null;
            foreach (var type in m_subtypesMap.Values)
            {
                if (type.Prefix == sPrefix)
                {
                    subType = type;
                    return true;
                }
            }
            return false;
        }
        //-----------------------------------------------------------------------
        public string[] GetSortedNames(bool bPlural = false)
        {
            // Sorts with the default string comparer; null names come first and duplicates are
            // kept.
            if (bPlural)
            {
                return m_subtypesMap.Values
               .Select(elt => elt.m_sPluralName)
               .OrderBy(elt => elt)
               .ToArray();
            }
            return m_subtypesMap.Values
                .Select(elt => elt.m_sLocalName)
                .OrderBy(elt => elt)
                .ToArray();
        }
        //-----------------------------------------------------------------------
        /// <summary>
        /// Временный метод для сопоставления НовыхТипов и Старых типов.
        /// </summary>
        public static string CheckTypeIdAlias(string sTypeId)
        {
            // Maps the two listed IDs to "Part" and returns any other ID, null included,
            // unchanged.
            switch (sTypeId)
            {
                case "StdJointParts":
                case "Rivet":
                    return "Part";
            }
            return sTypeId;
        }

        //-----------------------------------------------------------------------
        public static List<RfElementType> GetElementTypesFromProjectXML(XElement rfSpecRoot)
        {
            // Returns an empty list, not null, when the root or its typeinfo node is missing.
            var ret = new List<RfElementType>();
            if (rfSpecRoot == null)
                return ret;

            XElement typeInfoNode = rfSpecRoot.GetProjectNode(TYPEINFO_NODE);
            if (typeInfoNode == null)
                return ret;

            int iOrder = 0;
            // Every "node" child is taken as a type with no node-type check, and its own "node"
            // children are taken as subtypes.
            foreach (var t in typeInfoNode.Elements("node"))
            {
                RfElementType elType = new RfElementType();

                var data = RfTypeData.FromProjNode(t);
                // One counter runs across types and their subtypes in document order. Example:
                // type A gets 0, its two subtypes get 1 and 2, and the next type gets 3.
                data.m_iOrder = iOrder++;
                elType.m_typeData = data;
                // uniquePrefix is not read here, so types from XML keep UniquePrefix false. Their
                // items also get no NodeId and no owner.
                elType.m_sDefSubtype = t.GetProjectStringProperty(DEFSUBTYPE_ATTR, "");
               
                foreach (var st in t.Elements("node"))
                {
                    var stData = RfTypeData.FromProjNode(st);
                    stData.m_iOrder = iOrder++;
                    // Items are keyed directly by their loaded ID without SetId, so a repeated ID
                    // replaces the earlier subtype and the later one wins.
                    elType.m_subtypesMap[stData.ID] = stData;
                    // The parent is set after insertion. SetParentElement succeeds only once, and
                    // each item here is new.
                    stData.SetParentElement(elType);
                }

                ret.Add(elType);
            }
            return ret;
        }

        //-----------------------------------------------------------------------
        public static List<RfElementType> GetElementTypesFromProject(KmProject proj)
        {
            // Like the XML loader, this returns an empty list for a null or invalid project or
            // when a needed node is missing.
            var ret = new List<RfElementType>();

            if (proj == null || !proj.IsValid)
                return ret;

            McPrjNode rfSpecRoot = proj.PrjNode.GetChildNode("rf_specification");
            if (rfSpecRoot == null)
                return ret;


            McPrjNode typeInfoNode = rfSpecRoot.GetChildNode(TYPEINFO_NODE);
            if (typeInfoNode == null)
                return ret;

            // Only children whose node-type is "type" are read; subtypes are further filtered by
            // node-type "subtype".
            var typeinfoNodes = typeInfoNode.SelectNodes("[node-type = \"type\"]");
            if (typeinfoNodes == null)
                return ret;

            int iOrder = 0;
            foreach (McPrjNode t in typeinfoNodes)
            {
                // A failure on one type is logged and the loop moves on. elType is added to the
                // list before its subtypes are read, so a failing subtype does not drop its type.
                try
                {
                    RfElementType elType = new RfElementType();

                    var data = RfTypeData.FromNode(t);
                    data.m_iOrder = iOrder++;
                    elType.m_typeData = data;
                    // The casts assume the stored value types; a mismatch throws before the add
                    // below, and the catch then skips this type.
                    elType.m_sDefSubtype = (string)(t.CustomProperties.GetValueEx(DEFSUBTYPE_ATTR, "") );
                    elType.m_bUniquePrefix = (bool)(t.CustomProperties.GetValueEx("uniquePrefix", false));
                    ret.Add(elType);
            
                    var subtypeNodes = t.SelectNodes("[node-type = \"subtype\"]");
                    if (subtypeNodes == null)
                        continue;
                    foreach (McPrjNode st in subtypeNodes)
                    {
                        try
                        {
                            var stData = RfTypeData.FromNode(st);
                            // A subtype with a negative image has no image of its own and takes
                            // the type's image.
                            if(stData.m_iImg < 0)
                                stData.m_iImg = data.m_iImg;
                            // The counter continues from the type's number, as in the XML loader.
                            stData.m_iOrder = iOrder++;
                            elType.m_subtypesMap[stData.ID] = stData;
                            stData.SetParentElement(elType);
                        }
                        catch (Exception ex)
                        {
                            KmUtil.DbgErrMsg(ex.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    KmUtil.DbgErrMsg(ex.ToString());
                }
            }
            return ret;
        }

        //-----------------------------------------------------------------------
        public void WriteToProject(McProject proj)
        {
            // Creates or reuses rf_specification and typeinfo under the project, and sets their
            // Name on every call, including for nodes that already exist.
            var rfSpecRoot = proj.GetOrCreateChild("rf_specification");
            rfSpecRoot.Name = "rf_specification";
            var typeinfoNode = rfSpecRoot.GetOrCreateChild(TYPEINFO_NODE);
            typeinfoNode.Name = TYPEINFO_NODE;
            WriteToProjectNode(typeinfoNode);
        }
        /// <summary>
        /// Same steps as the overload above, starting from a given project node instead of a
        /// project.
        /// </summary>
        public void WriteToProject(McPrjNode projNode)
        {
            var rfSpecRoot = projNode.GetOrCreateChild("rf_specification");
            rfSpecRoot.Name = "rf_specification";
            var typeinfoNode = rfSpecRoot.GetOrCreateChild(TYPEINFO_NODE);
            typeinfoNode.Name = TYPEINFO_NODE;
            WriteToProjectNode(typeinfoNode);
        }
        /// <summary>
        /// Erases pending removals, writes this type node under typeinfo, and then writes each
        /// subtype under the type node, creating nodes only where none is found.
        /// </summary>
        private void WriteToProjectNode(McPrjNode typeinfoNode)
        {
            // Removed nodes are looked up through the project by GUID. A node that is already gone
            // is skipped. The list is not cleared after erasing. They are erased first, so a new
            // subtype that took a removed one's ID does not reuse its node.
            if(m_removedIDs!=null)
            foreach (var id in m_removedIDs)
            {
                var node = typeinfoNode.Project.GetNode(id.ToGuid());
                if(node != null)
                    node.Erase();
            }

            // The type node is found or created first because the subtypes are written as its
            // children.
            var typeNode = AddTypeToProject(typeinfoNode, TYPE_NODE, m_typeData);
            // Written after the type's own properties. DefaultSubtype falls back to the type ID,
            // so the stored value is empty only when that ID is.
            typeNode.CustomProperties[DEFSUBTYPE_ATTR] = DefaultSubtype;

            // Follows dictionary order, not m_iOrder; m_iOrder itself is not written.
            foreach (var elType in m_subtypesMap.Values)
                AddTypeToProject(typeNode, SUBTYPE_NODE, elType);
        }
        //-----------------------------------------------------------------------
        public static void WriteToProject(ICollection<RfElementType> typesColl, KmProject proj)
        {
            // A null or empty collection, or a null or invalid project, writes nothing and creates
            // no nodes.
            if (typesColl == null || typesColl.Count == 0)
                return;

            if (proj == null || !proj.IsValid)
                return;

            var rfSpecRoot = proj.PrjNode.GetOrCreateChild("rf_specification");
            rfSpecRoot.Name = "rf_specification";
            
            var typeinfoNode = rfSpecRoot.GetOrCreateChild(TYPEINFO_NODE);
            typeinfoNode.Name = TYPEINFO_NODE;

            // Every type is written under the same typeinfo node, and each type erases its own
            // pending removals first.
            foreach (var type in typesColl)
                type.WriteToProjectNode(typeinfoNode);
        }

        //-----------------------------------------------------------------------
        static private McPrjNode AddTypeToProject(McPrjNode rootNode, string sNodeType, RfTypeData data)
        {
            // A node found through NodeId is used wherever it sits in the project, even outside
            // rootNode.
            McPrjNode typeNode = null;
            // Only an item loaded from a project node has a NodeId. Any other item is matched by
            // its node type and ID below.
            if (!data.NodeId.IsNull)
                typeNode = rootNode.Project.GetNode(data.NodeId.ToGuid()) as McPrjNode;

            // Without a node found through its NodeId, an existing child with the same node type
            // and ID is reused.
            if (typeNode == null)
                typeNode = rootNode.SelectSingleNode("[node-type = \"" + sNodeType + "\"] and [id = \"" + data.ID + "\"]");
            // A new node is named after the ID. An existing node keeps its Name here, while the id
            // property is updated by data.WriteToProject.
            if (typeNode == null)
            {
                typeNode = rootNode.Create(sNodeType);
                typeNode.Name = data.ID;
            }
            // Writes all properties, overwriting earlier values on a reused node.
            data.WriteToProject(typeNode);
            return typeNode;
        }
        //-----------------------------------------------------------------------
        public RfTypeData GetBySystemID(int systemID)
        {
            // Returns the first subtype in dictionary order with this system ID, built-in or not,
            // or null when there is none.
            return m_subtypesMap.Values.FirstOrDefault(v => v.SystemId == systemID);
        }
        //-----------------------------------------------------------------------
        public static IDictionary<RfDesignationType, string> GetLocalizedDesignationTypes()
        {
            // OrderedDictionary keeps the listed order, so display lists show the entries in this
            // order.
            return new OrderedDictionary<RfDesignationType, string>()
            {
                { RfDesignationType.None, Resources.Strings.None },
                { RfDesignationType.Standard, Resources.Strings.Standard },
            };
        }
        //-----------------------------------------------------------------------
        public static IDictionary<RfDenominationFlags, string> GetLocalizedDenominationTypes()
        {
            // Combined flag values have their own entries with joined localized names, and only
            // the listed combinations are offered; Mark, for example, appears only alone.
            return new OrderedDictionary<RfDenominationFlags, string>()
            {
                { RfDenominationFlags.Type | RfDenominationFlags.Size | RfDenominationFlags.Length,
                $"{Resources.Strings.Type}, {Resources.Strings.DimensionType}, {Resources.Strings.Length}"},
                { RfDenominationFlags.Type | RfDenominationFlags.Size,
                $"{Resources.Strings.Type}, {Resources.Strings.DimensionType}"},
                { RfDenominationFlags.Type | RfDenominationFlags.Length,
                $"{Resources.Strings.Type}, {Resources.Strings.Length}"},
                { RfDenominationFlags.Size | RfDenominationFlags.Length,
                $"{Resources.Strings.DimensionType}, {Resources.Strings.Length}"},

                { RfDenominationFlags.Type, Resources.Strings.Type },
                { RfDenominationFlags.Size, Resources.Strings.DimensionType },
                { RfDenominationFlags.Mark, Resources.Strings.Mark },
                { RfDenominationFlags.FractionSize, Resources.Strings.FractionSize },
                { RfDenominationFlags.Length|RfDenominationFlags.FractionSize,
                $"{Resources.Strings.FractionSize}, {Resources.Strings.Length}"},
            };
        }
        //-----------------------------------------------------------------------
        public static IDictionary<RfAnnotationType, string> GetLocalizedAnnotationTypes()
        {
            return new OrderedDictionary<RfAnnotationType, string>()
            {
                { RfAnnotationType.None, Resources.Strings.None },
                { RfAnnotationType.Length, Resources.Strings.Length },
                { RfAnnotationType.Material, Resources.Strings.Material },
                { RfAnnotationType.Mass, Resources.Strings.Mass },
            };
        }
        //-----------------------------------------------------------------------
        #endregion

        public class RfTypeData : IComparable, IComparable<RfTypeData>
        {
            #region internal and private fields
            /// <summary>
            /// Set at most once through SetOwner; receives the changed-prefix records from
            /// SaveChangedPrefixID.
            /// </summary>
            RfSpecificationTypes m_owner;
            private string m_sId;
            private string m_sPrefix;
            private string m_sSuffix;
            private int m_iSystemId;
            private bool m_bIsBuiltin;

            /// <summary>
            /// Null for items not made by FromNode. A non-null value lets AddTypeToProject and
            /// RemoveSubType reach the exact project node.
            /// </summary>
            private McObjectId m_nodeId = McObjectId.Null;
            /// <summary>
            /// Set once by SetParentElement. SetId, SetPrefix, IsStandardName and ChangeSystemID
            /// refuse to work or report failure while it is null.
            /// </summary>
            private RfElementType m_parentElement;
            #endregion

            #region public fields
            public bool m_bIsHidden;
            public string m_sLocalName;
            public string m_sPluralName;
            /// <summary>
            /// -1 means no image of its own; the node-tree loader then gives a subtype its type's
            /// image.
            /// </summary>
            public int m_iImg = -1;
            /// <summary>
            /// Colour kept as an HTML string; GetColor falls back to white when the string does not
            /// parse.
            /// </summary>
            private string m_sColor = "";
            public RfDenominationFlags m_denomination = RfDenominationFlags.Type;
            public string m_denominationFormat = "";
            public RfDesignationType m_designation;
            public RfAnnotationType m_annotation;
            public string m_sComment;
            /// <summary>
            /// Load position from the loaders' running counter; it is not written back to the
            /// project.
            /// </summary>
            public int m_iOrder;
            /// <summary>
            /// Read from and written to the spec_order property, and -1 when that property is
            /// missing.
            /// </summary>
            public int m_iSpecOrder;

            #endregion
            public RfTypeData()
            {
            }
            #region properties
            public string ID => m_sId;
            public RfElementType Parent => m_parentElement;
            public string Prefix => m_sPrefix;
            public string Suffix => m_sSuffix;
            public bool IsBuiltin => m_bIsBuiltin;
            public McObjectId NodeId => m_nodeId;
            #endregion

            #region internal methods
            internal bool SetOwner(RfSpecificationTypes owner)
            {
                // A second call keeps the first owner and returns false.
                if (m_owner != null)
                    return false;
                m_owner = owner;
                
                return true;
            }
            #endregion
            #region public properties
            public int SystemId { get => m_iSystemId; set => m_iSystemId = value; }

            public RfSpecificationTypes Owner => m_owner;

            /// <summary>
            /// Changes the ID and re-keys the item in the parent's map. Example: on an item
            /// "Bolt2", the value " Bolt3 " is trimmed to "Bolt3", the "Bolt2" key is removed and
            /// "Bolt3" is added.
            /// </summary>
            public bool SetId(string value)
            {
                // Built-in IDs are fixed because new subtypes take their IDs from them.
                if (m_bIsBuiltin)
                    return false;

                if (value != null)
                    value = value.Trim();

                if (string.IsNullOrEmpty(value) || m_sId == value)
                    return false;

                // Needs a parent and a free key; on failure both the map and the ID are left
                // unchanged.
                if (m_parentElement == null || m_parentElement.m_subtypesMap.ContainsKey(value))
                    return false;

                // A first ID has no old key to remove, as with items made in AddNewSubtype.
                if (!string.IsNullOrEmpty(m_sId))
                    m_parentElement.m_subtypesMap.Remove(m_sId);
                m_parentElement.m_subtypesMap[value] = this;

                m_sId = value;
                return true;
            }

            /// <summary>
            /// Tells whether a name is the built-in base name for this item's current system ID
            /// followed by an integer. With base "Bolt", the name "Bolt3" gives s_Ok, while a bare
            /// "Bolt" or "Boltx" gives s_False because the remainder must parse as an int.
            /// e_Unexpected means there is no parent or no built-in for the system ID.
            /// </summary>
            private hresult IsStandardName(bool bPlural)
            {
                if(m_parentElement == null)
                    return hresult.e_Unexpected;
                var bildInS = m_parentElement.GetBuildInSystemSybtypes();
                var baseType = bildInS.FirstOrDefault(st => st.SystemId == m_iSystemId);
                if (baseType == null)
                    return hresult.e_Unexpected;
                if (bPlural)
                {
                    int n;
                    if (m_sPluralName != null && m_sPluralName.StartsWith(baseType.m_sPluralName) && int.TryParse(m_sPluralName.Remove(0, baseType.m_sPluralName.Length), out n))
                        return hresult.s_Ok;
                }
                else
                {
                    int n;
                    if (m_sLocalName.StartsWith(baseType.m_sLocalName) && int.TryParse(m_sLocalName.Remove(0, baseType.m_sLocalName.Length), out n))
                        return hresult.s_Ok;
                }
                return hresult.s_False;
            }

            /// <summary>
            /// Moves the item to another built-in family: it takes a new ID from the family's base
            /// ID, renames only names that still follow the old family's pattern, and then sets the
            /// new system ID. Returns false when the system ID is unchanged, there is no parent, no
            /// built-in has the new ID, or no free ID is left.
            /// </summary>
            public bool ChangeSystemID(int iNewSysId)
            {
                if (iNewSysId == m_iSystemId)
                    return false;

                if (m_parentElement == null)
                    return false;

                var buildIn = m_parentElement.GetBuildInSystemSybtypes();
                var sysRootType = buildIn.FirstOrDefault(st => st.SystemId == iNewSysId);
                if (sysRootType == null)
                    return false;

                string sNewId;
                int iIdx;
                // Example: with base "Nut" and the IDs "Nut" and "Nut1" taken, the item becomes
                // "Nut2".
                if (!m_parentElement.GetFreeIdForSubtype(sysRootType.ID, out sNewId, out iIdx))
                    return false;

                // Re-keys the map directly rather than through SetId; the old key is dropped
                // before the new one is added.
                m_parentElement.m_subtypesMap.Remove(m_sId);
                m_sId = sNewId;
                m_parentElement.m_subtypesMap[m_sId] = this;

                // Counts names that start with the new base name, this item's own name included if
                // it already does; the count becomes the name suffix, e.g. the names "Nut" and
                // "Nut1" give "Nut2".
                int iQuantity = m_parentElement.m_subtypesMap.Values.Where(v => v.m_sLocalName != null).Count(v => v.m_sLocalName.StartsWith(sysRootType.m_sLocalName));
                int iQuantity2 = m_parentElement.m_subtypesMap.Values.Where(v => v.m_sPluralName != null).Count(v => v.m_sPluralName.StartsWith(sysRootType.m_sPluralName));

                string sLocalName = sysRootType.m_sLocalName;
                string sPluralName = sysRootType.m_sPluralName;

                if (iQuantity > 0)
                    sLocalName += iQuantity.ToString();
                if (iQuantity2 > 0)
                    sPluralName += iQuantity2.ToString();

                // Checked before m_iSystemId changes, so the current names are tested against the
                // old family's base; a name that does not follow that pattern is kept.
                bool isLocal = (IsStandardName(false) == hresult.s_Ok);
                bool isPlural = (IsStandardName(true) == hresult.s_Ok);

                if (isLocal)
                    m_sLocalName = sLocalName;
                if (isPlural)
                    m_sPluralName = sPluralName;

                // Set last because IsStandardName reads it above.
                m_iSystemId = iNewSysId;
                return true;
            }

            /// <summary>
            /// Attaches the item once; a null element or an already set parent is refused, so an
            /// item cannot move to another element.
            /// </summary>
            internal bool SetParentElement(RfElementType elt)
            {
                if (elt == null)
                    return false;
                if (m_parentElement != null)
                    return false;

                m_parentElement = elt;
                return true;
            }
            
            /// <summary>
            /// A null or unchanged prefix is refused. A whitespace-only value trims to empty, which
            /// clears the prefix unless the parent requires unique prefixes.
            /// </summary>
            public bool SetPrefix(string value)
            {
                if (value != null)
                    value = value.Trim();
                
                if (value == null || m_sPrefix == value)
                    return false;

                if (m_parentElement == null)
                    return false;
                // The duplicate check includes this item, but its own prefix differs from the new
                // value by this point, so the item never blocks itself.
                if (m_parentElement.UniquePrefix == true)
                {
                    // нельзя удалить префикс, если тип имеет Уникальность префиксов
                    if (value == string.Empty)
                        return false;
                    // нельзя задать такой префикс, что уже есть в этом модуле
                    if (m_parentElement.m_subtypesMap.Values.Any(st => st.m_sPrefix == value))
                        return false;

                }

                m_sPrefix = value;
                // Records the change in the owner, but only for items that have both an owner and
                // a parent.
                SaveChangedPrefixID();
                return true;
            }

            /// <summary>
            /// Keeps, per type ID, the set of subtype IDs whose prefix changed. The set is created
            /// on first use, and a repeated ID is stored once.
            /// </summary>
            private void SaveChangedPrefixID()
            {
                if (m_owner != null && m_parentElement != null)
                {
                    string sTypeId = m_parentElement.TypeData.ID;
                    HashSet<string> changedSubtypeIDs;
                    if (!m_owner.ObjsTypeIdsOfChangedPrefix.TryGetValue(sTypeId, out changedSubtypeIDs))
                    {
                        changedSubtypeIDs = new HashSet<string>();
                        m_owner.ObjsTypeIdsOfChangedPrefix[sTypeId] = changedSubtypeIDs;
                    }
                    changedSubtypeIDs.Add(this.ID);
                }
            }
            
            /// <summary>
            /// Unlike SetPrefix, this needs no parent and records nothing; only null or an
            /// unchanged value is refused.
            /// </summary>
            public bool SetSuffix(string value)
            {
                if (value != null)
                    value = value.Trim();
                
                if (value == null || m_sSuffix == value)
                    return false;

                m_sSuffix = value;


                return true;
            }

            /// <summary>
            /// Parses the stored HTML colour. On failure it logs a warning with the subtype ID and
            /// returns white, leaving the stored string as it was.
            /// </summary>
            public System.Drawing.Color GetColor()
            {
                try
                {
                    return System.Drawing.ColorTranslator.FromHtml(m_sColor);
                }
                catch (Exception ex)
                {
                    KmUtil.DbgWarnMsg(string.Format("{0}; for Subtype {1}", ex.ToString(), m_sId));
                }

                return System.Drawing.Color.White;
            }
            public bool SetColor(System.Drawing.Color value)
            {
                // FromArgb(ToArgb) turns a named colour into a plain ARGB one, so Name gives the
                // hex value instead of a colour name.
                string hex = "#" + System.Drawing.Color.FromArgb(value.ToArgb()).Name;
                // The same string means no change, and false is returned.
                if (hex == m_sColor)
                    return false;

                m_sColor = hex;

                return true;
            }

            #endregion

            #region public static methods

            /// <summary>
            /// Reads one XML project node; a null element gives a default item. Missing values
            /// default to ID "-1", system ID -1, image -1, white and spec order -1. NodeId stays
            /// null, and the caller sets the parent.
            /// </summary>
            public static RfTypeData FromProjNode(XElement elt)
            {
                RfTypeData data = new RfTypeData();
                if (elt == null)
                    return data;

                data.m_sId = elt.GetProjectStringProperty("id", "-1");
                data.m_sPrefix = elt.GetProjectStringProperty("prefix", "");
                data.m_sSuffix = elt.GetProjectStringProperty("suffix", "");

                data.m_sLocalName = elt.GetProjectStringProperty("local", "");
                data.m_sPluralName = elt.GetProjectStringProperty("plural", "");
                data.m_iImg = elt.GetProjectIntProperty("img", -1);
                data.m_designation = (RfDesignationType)elt.GetProjectIntProperty("designation", (int)RfDesignationType.None);
                data.m_denomination = (RfDenominationFlags)elt.GetProjectIntProperty("denomination", (int)RfDenominationFlags.Type);
                data.m_annotation = (RfAnnotationType)elt.GetProjectIntProperty("noteType", (int)RfAnnotationType.None);
                data.m_denominationFormat = elt.GetProjectStringProperty("denominationFormat", "");
                data.m_sComment = elt.GetProjectStringProperty("comment", "");

                data.m_iSystemId = elt.GetProjectIntProperty("sysId", -1);
                data.m_bIsBuiltin = elt.GetProjectBoolProperty("isBuiltin", false);
                data.m_bIsHidden = elt.GetProjectBoolProperty("isHidden", false);

                data.m_sColor = elt.GetProjectStringProperty("color", "#FFFFFF");
                data.m_iSpecOrder = elt.GetProjectIntProperty("spec_order", -1);
                return data;
            }

            /// <summary>
            /// Does the same as FromProjNode for a project node tree and also records the node ID,
            /// so later writes and removals find this node again.
            /// </summary>
            public static RfTypeData FromNode(McPrjNode node)
            {
                RfTypeData data = new RfTypeData();
                if (node == null)
                    return data;

                data.m_nodeId = node.ID;
                data.m_sId = (string)(node.CustomProperties.GetValueEx("id", "-1"));
                data.m_sPrefix = (string)(node.CustomProperties.GetValueEx("prefix", ""));
                data.m_sSuffix = (string)(node.CustomProperties.GetValueEx("suffix", ""));

                data.m_sLocalName = (string)(node.CustomProperties.GetValueEx("local", ""));
                data.m_sPluralName = (string)(node.CustomProperties.GetValueEx("plural", ""));
                data.m_iImg = node.CustomProperties.GetIntValue("img", -1);
                data.m_designation = (RfDesignationType)(node.CustomProperties.GetIntValue("designation", (int)RfDesignationType.None));
                data.m_denomination = (RfDenominationFlags)(node.CustomProperties.GetIntValue("denomination", (int)RfDenominationFlags.Type));
                data.m_annotation = (RfAnnotationType)(node.CustomProperties.GetIntValue("noteType", (int)RfAnnotationType.None));
                data.m_denominationFormat = (string)(node.CustomProperties.GetValueEx("denominationFormat", ""));
                data.m_sComment = (string)(node.CustomProperties.GetValueEx("comment", ""));
                 
                data.m_bIsBuiltin = (bool)(node.CustomProperties.GetValueEx("isBuiltin", false));
                data.m_bIsHidden = (bool)(node.CustomProperties.GetValueEx("isHidden", false));
                data.m_iSystemId = node.CustomProperties.GetIntValue("sysId", -1);

                data.m_sColor = (string)(node.CustomProperties.GetValueEx("color", "#FFFFFF"));
                data.m_iSpecOrder = (int)(node.CustomProperties.GetValueEx("spec_order", -1));
                return data;
            }

            /// <summary>
            /// Writes every stored field to the node's custom properties; m_iOrder, the owner and
            /// the parent are not written. An empty comment is stored as null.
            /// </summary>
            public void WriteToProject(McBasePrjNode node)
            {
                if (node == null)
                    return;

                node.CustomProperties["id"] = m_sId;
                node.CustomProperties["prefix"] = m_sPrefix;
                node.CustomProperties["suffix"] = m_sSuffix;

                node.CustomProperties["local"] = m_sLocalName;
                node.CustomProperties["plural"] = m_sPluralName;

                node.CustomProperties["img"] = m_iImg;
                node.CustomProperties["designation"] = (int)m_designation;
                node.CustomProperties["denomination"] = (int)m_denomination;
                node.CustomProperties["noteType"] = (int)m_annotation;
                node.CustomProperties["denominationFormat"] = m_denominationFormat;
                node.CustomProperties["comment"] = string.IsNullOrEmpty(m_sComment) ? null : m_sComment;

                node.CustomProperties["sysId"] = m_iSystemId;
                node.CustomProperties["isBuiltin"] = m_bIsBuiltin;
                node.CustomProperties["isHidden"] = m_bIsHidden;
                
                node.CustomProperties["color"] = m_sColor;
                node.CustomProperties["spec_order"] = m_iSpecOrder;
            }
            #endregion

            #region public methods
            public int CompareTo(RfTypeData other)
            {
                if (other == null)
                    return -1;
                
                RfElsSpecSetup.Section sec = null;
                RfElsSpecSetup.Section otherSec = null;
                if (sec == null || otherSec == null)
                    return 0;
                
                if (sec.Order == otherSec.Order)
                    return m_iSpecOrder.CompareTo(other.m_iSpecOrder);
                else
                    return sec.Order.CompareTo(otherSec.Order);
            }
            public int CompareTo(object obj)
            {
                var data = obj as RfTypeData;
                return CompareTo(data);
            }
            #endregion
        }
    }
}
