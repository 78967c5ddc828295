/*
 * Keeps a per-project setup that sorts element subtypes into named, ordered sections for a
 * specification. The outer class maps section ids to Section objects and type ids to TypeReference
 * objects. Each TypeReference maps subtype ids to SubtypeReference entries, and each entry carries
 * its own order, checked flag and section id. A subtype's section is found by going from its
 * parent type to the TypeReference, then to the SubtypeReference, then to the section id, with a
 * default section as fallback. ReadFromNode finishes by calling SetupTypes, which links owners,
 * picks the default section and renumbers orders; WriteToNode stores everything under an
 * "rf_specification" node, where removed sections are erased.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Projects;
using System.Xml.Linq;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace McKM
{
  public class RfElsSpecSetup
  {
    /// <summary>
    /// Name of the node holding the setup, used both when reading XML and when reading or writing
    /// the project node tree.
    /// </summary>
    public const string SPEC_SETUP_NODE = "elements_spec_setup";
    public const string TYPES_REFS_NODE = "types_refs";

    /// <summary>
    /// Sections keyed by SecID. Removed sections stay here with their Removed flag set, so
    /// WriteToNode can still find and erase their nodes.
    /// </summary>
    Dictionary<string, Section> m_sectionsMap = new Dictionary<string, Section>();

    /// <summary>
    /// Type references keyed by the element type id (TypeRef); GetSubtypeReference looks them up
    /// with the parent type's TypeData.ID.
    /// </summary>
    Dictionary<string, TypeReference> m_refsMap = new Dictionary<string, TypeReference>();

    public TypeReference[] TypesRefsArr => m_refsMap.Values.ToArray();

    /// <summary>
    /// Skips null entries but still includes sections flagged as Removed.
    /// </summary>
    public Section[] SectionsArr => (m_sectionsMap.Values.Where(el => el != null)).ToArray();

    /// <summary>
    /// Returns a new sorted copy on each call, ordered by Order through Section.CompareTo; for
    /// example orders 3, 1, 2 come back as 1, 2, 3.
    /// </summary>
    public List<Section> SortedSections
    {
      get
      {
        List<Section> list = new(SectionsArr);
        list.Sort();

        return list;
      }
    }

    /// <summary>
    /// Set only by SetupTypes: the lowest-ordered builtin section in the map, or the shared static
    /// Section.DefaultSection when there is none.
    /// </summary>
    public Section DefaultElsSection { get; private set; }

    /// <summary>
    /// Two-step lookup: the parent type's TypeData.ID selects the TypeReference, then the subtype's
    /// own ID selects the entry inside it. Returns null when any link is missing.
    /// </summary>
    public SubtypeReference GetSubtypeReference(RfElementType.RfTypeData subType)
    {
      if (subType == null)
        return null;

      var parentType = subType.Parent;
      if (parentType == null || parentType.TypeData == null)
        return null;

      m_refsMap.TryGetValue(parentType.TypeData.ID, out var subRef);
      if (subRef == null)
        return null;

      return subRef.GetSubtypeReference(subType.ID);
    }

    /// <summary>
    /// Falls back to DefaultElsSection both when the subtype has no reference and when its section
    /// id is not in the map.
    /// </summary>
    public Section GetSection(RfElementType.RfTypeData subType)
    {
      var subRef = GetSubtypeReference(subType);
      if (subRef == null)
        return DefaultElsSection;

      return GetSectionOrDefault(subRef.SectionRef);
    }

    public Section GetSectionOrDefault(string id)
    {
      var result = GetSection(id);

      return result ?? DefaultElsSection;
    }

    public Section GetSection(string id)
    {
      if (!m_sectionsMap.TryGetValue(id, out var section))
        return null;

      return section;
    }

    public TypeReference GetTypeReference(string id)
    {
      if (!m_refsMap.TryGetValue(id, out var typeRef))
        return null;

      return typeRef;
    }

    /// <summary>
    /// Scans every subtype reference of every type reference, so the cost grows with the total
    /// number of references. Matching goes through GetSectionOrDefault, so references whose section
    /// id is not in the map count toward the default section when that is the section passed in. A
    /// null section yields an empty list.
    /// </summary>
    public List<SubtypeReference> GetSubTypesRefsForSection(Section section)
    {
      List<SubtypeReference> result = new List<SubtypeReference>();
      if (section == null)
        return result;

      foreach (var typeRef in m_refsMap.Values)
      {
        foreach (var subRef in typeRef.SubtypesRefs)
        {
          var subSection = GetSectionOrDefault(subRef.SectionRef);
          if (subSection == null || subSection.SecID != section.SecID)
            continue;

          result.Add(subRef);
        }
      }

      return result;
    }

    /// <summary>
    /// Creates a section under a fresh 32-hex-digit GUID id. The id must be set before the owner,
    /// because SetId refuses any change once the section has an owner. The new section is not
    /// builtin, so it can later be removed.
    /// </summary>
    public Section InsertElsSection(string sName, int iOrder)
    {
      string sNewSectionId = Guid.NewGuid().ToString("N");

      // On an id clash nothing is added and null is returned.
      if (m_sectionsMap.ContainsKey(sNewSectionId))
        return null;

      Section newSection = new Section
      {
        m_sName = sName
      };

      newSection.SetId(sNewSectionId);
      newSection.SetOwner(this);
      // SetOrder shifts colliding sections and needs the owner, so it comes after SetOwner; the
      // new section is not yet in the map here, so it is not among the sections that get shifted.
      newSection.SetOrder(iOrder);

      m_sectionsMap[newSection.SecID] = newSection;

      return newSection;
    }

    /// <summary>
    /// Only flags the section through Delete; the entry stays in the map and its project node is
    /// erased on the next WriteToNode. Builtin or unknown sections return false.
    /// </summary>
    public bool RemoveElsSection(string id)
    {
      var section = GetSection(id);
      if (section == null || section.IsBuiltin)
        return false;

      return section.Delete();
    }

    public static RfElsSpecSetup ReadFromProject(KmProject proj)
    {
      if (proj == null || !proj.IsValid)
        return null;

      return ReadFromNode(proj.PrjNode);
    }

    /// <summary>
    /// Any missing level (setup node, "categories", "types_refs") gives null. Owners are set here
    /// directly, but SetupTypes is not called, so DefaultElsSection stays null and orders are not
    /// renumbered until it runs.
    /// </summary>
    internal static RfElsSpecSetup ReadFromXML(XElement rfSpecRoot)
    {
      if (rfSpecRoot == null)
        return null;

      var specSetup = rfSpecRoot.GetProjectNode(SPEC_SETUP_NODE);
      if (specSetup == null)
        return null;

      var cats = specSetup.GetProjectNode("categories");
      if (cats == null)
        return null;

      var typesRefsRoot = specSetup.GetProjectNode(TYPES_REFS_NODE);
      if (typesRefsRoot == null)
        return null;

      RfElsSpecSetup result = new RfElsSpecSetup();
      foreach (var catElt in cats.Elements("node"))
      {
        var section = Section.FromProjNode(catElt);
        section.SetOwner(result);
        // Indexer assignment: a later section with the same id replaces an earlier one.
        result.m_sectionsMap[section.SecID] = section;
      }

      foreach (var subtypeRefElt in typesRefsRoot.Elements("node"))
      {
        var subtypeRef = TypeReference.FromProjNode(subtypeRefElt);
        subtypeRef.SetOwner(result);
        result.m_refsMap[subtypeRef.TypeRef] = subtypeRef;
      }

      return result;
    }

    public static RfElsSpecSetup ReadFromNode(McPrjNode node)
    {
      var rfSpecNode = node.GetChildNode("rf_specification");
      if (rfSpecNode == null)
        return null;

      var specSetupNode = rfSpecNode.GetChildNode(SPEC_SETUP_NODE);
      if (specSetupNode == null)
        return null;

      RfElsSpecSetup result = new RfElsSpecSetup();
      foreach (var section in Section.GetSectionsFromNode(specSetupNode))
      {
        // Section.FromNode defaults a missing "secId" to an empty string, so such sections are
        // dropped here.
        if (string.IsNullOrEmpty(section.SecID))
          continue;

        result.m_sectionsMap[section.SecID] = section;
      }

      foreach (var typeRef in TypeReference.GetReferencesFromNode(specSetupNode))
      {
        // TypeReference.FromNode takes the id from the node Name.
        if (string.IsNullOrEmpty(typeRef.TypeRef))
          continue;

        result.m_refsMap[typeRef.TypeRef] = typeRef;
      }

      // Runs after both maps are filled, because fixing subtype orders needs the sections, type
      // references and owners in place.
      result?.SetupTypes();

      return result;
    }

    /// <summary>
    /// Owners are set first since Section.GetSubtypesRefs returns nothing without an owner, and the
    /// default section is chosen before subtype orders are fixed because unresolved section ids
    /// resolve to it. SetOwner keeps an existing owner, so a second call leaves owners unchanged.
    /// </summary>
    internal void SetupTypes()
    {
      foreach (var section in m_sectionsMap)
        section.Value.SetOwner(this);

      foreach (var subtypeRef in m_refsMap)
        subtypeRef.Value.SetOwner(this);

      // Chosen by the orders as loaded; FixSectionsOrder below renumbers without changing relative
      // order, so the choice is still the lowest builtin afterwards.
      DefaultElsSection = m_sectionsMap.Values
        .Where(sec => sec.IsBuiltin)
        .OrderBy(sec => sec.Order)
        .FirstOrDefault();

      if (DefaultElsSection == null)
        DefaultElsSection = Section.DefaultSection;

      foreach (var section in m_sectionsMap.Values)
        section.FixSubtypesOrder();

      FixSectionsOrder();
    }

    /// <summary>
    /// Renumbers all sections, removed ones included, to 1..n in their current order, bypassing
    /// SetOrder's shifting. For example orders -1, 5, 5, 9 become 1, 2, 3, 4, with the two 5s kept
    /// in map enumeration order.
    /// </summary>
    public void FixSectionsOrder()
    {
      var sorted = m_sectionsMap.Values.OrderBy(x => x.Order).ToArray();
      int cur = 1;
      foreach (var section in sorted)
      {
        section.SetOrder_internal(cur);
        ++cur;
      }
    }

    /// <summary>
    /// Syncs subtype references with the current element types: references whose subtype is present
    /// are marked checked, and missing subtypes get new references. Types without a TypeReference
    /// are skipped. References for subtypes no longer present keep their flag, which starts false
    /// for references parsed by FromString, so they are not written on save.
    /// </summary>
    internal void SetupSubtypesRefs(ICollection<RfElementType> typesList)
    {
      if (typesList == null)
        return;

      foreach (var type in typesList)
      {
        if (type == null || type.TypeData == null)
          continue;

        m_refsMap.TryGetValue(type.TypeData.ID, out var typeRef);

        if (typeRef != null)
        {
          foreach (var subtype in type.SubtypesArr)
          {
            if (subtype == null)
              continue;

            var subtypeRef = typeRef.GetSubtypeReference(subtype.ID);
            if (subtypeRef != null)
              subtypeRef.SetIsChecked(true);
            else
              typeRef.AddSubtypeReference(subtype);
          }
        }
      }

      // New references get the highest order within their own type plus one, which can equal an
      // order held by another type in the same section; renumbering each section restores 1..n.
      foreach (var section in m_sectionsMap.Values)
        section.FixSubtypesOrder();
    }

    public void WriteToProject(KmProject proj)
    {
      if (proj == null || !proj.IsValid)
        return;

      WriteToNode(proj.PrjNode);
    }

    public void WriteToNode(McPrjNode node)
    {
      // Nothing is written when both maps are empty.
      if (m_sectionsMap.Count == 0 && m_refsMap.Count == 0)
        return;

      var rfSpecNode = node.GetOrCreateChild("rf_specification");
      rfSpecNode.Name = "rf_specification";

      var specSetupNode = rfSpecNode.GetOrCreateChild(SPEC_SETUP_NODE);
      specSetupNode.Name = SPEC_SETUP_NODE;

      var typesRefsRootNode = specSetupNode.GetOrCreateChild(TYPES_REFS_NODE);
      typesRefsRootNode.Name = TYPES_REFS_NODE;
      // Each type reference goes to a "typeRef" node named after its type id, the node type
      // GetReferencesFromNode selects when reading.
      foreach (var typeRef in m_refsMap.Values)
        typeRef.AddToProject(typesRefsRootNode, "typeRef");

      var cats = specSetupNode.GetOrCreateChild("categories");
      cats.Name = "categories";
      foreach (var section in m_sectionsMap.Values)
      {
        // A removed section's node is erased instead of rewritten. Found by SecID matched against
        // the node's "secId" property.
        if (section.Removed)
        {
          var sectionNode = section.FindSectionNode(cats);
          sectionNode?.Erase(false);
        }
        else
          section.AddSectionToProject(cats);
      }
    }

    /// <summary>
    /// Groups the subtype references of one element type, keyed by subtype id, and holds the type's
    /// section id that new subtype references inherit.
    /// </summary>
    public class TypeReference
    {
      public const string TYPES_REFS_NODE = "types_refs";
      public const string REF_NODE = "typeRef";

      public SubtypeReference[] SubtypesRefs => m_subtypesRefsMap.Values.ToArray();

      Dictionary<string, SubtypeReference> m_subtypesRefsMap = new Dictionary<string, SubtypeReference>();

      string m_sTypeRef;
      string m_sSectionRef;
      int m_iOrder;

      RfElsSpecSetup m_owner;

      public int Order => m_iOrder;
      public string SectionRef => m_sSectionRef;
      public string TypeRef => m_sTypeRef;
      public RfElsSpecSetup Owner => m_owner;

      /// <summary>
      /// Resolves the stored type id against the given type catalog; null when the catalog or the
      /// type is missing.
      /// </summary>
      public RfElementType.RfTypeData GetTypeData(RfSpecificationTypes specTypes)
      {
        if (specTypes == null)
          return null;

        var status = specTypes.GetElementType(m_sTypeRef);
        if (status == null)
          return null;

        return status.TypeData;
      }

      public SubtypeReference GetSubtypeReference(string sId)
      {
        if (!m_subtypesRefsMap.TryGetValue(sId, out var value))
          return null;

        return value;
      }

      /// <summary>
      /// The list is sorted by the old orders before this order changes; once a reference with the
      /// target order is met, it and every later one are bumped by one. For example A1, B2, C3, D4
      /// with D set to 2 gives A1, D2, B3, C4. Without an owner nothing changes.
      /// </summary>
      public void SetOrder(int value)
      {
        if (m_owner == null)
          return;

        var typesRefs = m_owner.TypesRefsArr.OrderBy(r => r.Order).ToArray();
        m_iOrder = value;
        bool doFix = false;
        foreach (var typeRef in typesRefs)
        {
          if (typeRef == this)
            continue;

          if (typeRef.m_iOrder == value)
            doFix = true;

          if (doFix)
            typeRef.m_iOrder++;
        }
      }

      /// <summary>
      /// Only the first owner is kept; later calls return false.
      /// </summary>
      internal bool SetOwner(RfElsSpecSetup owner)
      {
        if (m_owner != null)
          return false;

        m_owner = owner;

        return true;
      }

      public bool ContainsSubtypeReference(string sId)
      {
        return m_subtypesRefsMap.ContainsKey(sId);
      }

      /// <summary>
      /// Returns false for a null or already present subtype. The new reference takes the highest
      /// existing order plus one, so orders 1 and 3 give 4 and an empty map gives 1; it inherits
      /// this type's section id and starts checked, so it will be saved.
      /// </summary>
      public bool AddSubtypeReference(RfElementType.RfTypeData subType)
      {
        if (subType == null)
          return false;

        if (ContainsSubtypeReference(subType.ID))
          return false;

        var newOrder = m_subtypesRefsMap.Count > 0 ? m_subtypesRefsMap.Values.Max(st => st.Order) : 0;

        SubtypeReference newRef = new SubtypeReference();

        newRef.SetOrder_internal(newOrder + 1);
        newRef.SetParent(this);
        newRef.SetSubtypeRef(subType.ID);
        newRef.SetSectionRef(m_sSectionRef);
        newRef.SetIsChecked(true);

        m_subtypesRefsMap.Add(newRef.SubtypeRef, newRef);
        return true;
      }

      /// <summary>
      /// Collects "typeRef" nodes under the "types_refs" child; a node that throws while being read
      /// is logged and skipped, so the remaining nodes are still read.
      /// </summary>
      public static List<TypeReference> GetReferencesFromNode(McPrjNode specSetupNode)
      {
        List<TypeReference> result = new List<TypeReference>();
        if (specSetupNode == null)
          return result;

        var refsNode = specSetupNode.GetChildNode(TYPES_REFS_NODE);
        if (refsNode == null)
          return result;

        List<McPrjNode> nodes = refsNode.SelectNodes("[node-type = \"" + REF_NODE + "\"]", false);
        if (nodes == null)
          return result;

        foreach (var node in nodes)
        {
          try
          {
            var typeRef = FromNode(node);
            result.Add(typeRef);
          }
          catch (Exception ex)
          {
            KmUtil.DbgErrMsg(ex.ToString());
          }
        }

        return result;
      }

      /// <summary>
      /// The node Name holds the type id; missing properties default to an empty section id and
      /// order -1. Each subtype entry is parsed with SubtypeReference.FromString; a parse failure
      /// or a duplicate subtype id throws inside the loop and that entry is logged and skipped, so
      /// the first entry with a given id wins.
      /// </summary>
      public static TypeReference FromNode(McPrjNode node)
      {
        TypeReference result = new TypeReference();

        if (node == null)
          return result;

        result.m_sTypeRef = node.Name;
        result.m_sSectionRef = (string)node.CustomProperties.GetValueEx("sectionRef", "");
        result.m_iOrder = node.CustomProperties.GetIntValue("order", -1);

        foreach (string sId in (ICollection<string>)node.CustomProperties.GetValueEx("subtypeRefs", new string[0]))
        {
          try
          {
            var subtypeRef = SubtypeReference.FromString(sId);
            subtypeRef.SetParent(result);
            result.m_subtypesRefsMap.Add(subtypeRef.SubtypeRef, subtypeRef);
          }
          catch (Exception ex)
          {
            KmUtil.DbgErrMsg(ex.ToString());
          }
        }

        return result;
      }

      /// <summary>
      /// Reuses the child node whose type and Name match this type id, otherwise creates one, then
      /// overwrites its properties.
      /// </summary>
      internal McPrjNode AddToProject(McPrjNode rootNode, string sNodeType)
      {
        var node = rootNode.SelectSingleNode("[node-type = \"" + sNodeType + "\"] and [Name = \"" + m_sTypeRef + "\"]", false);

        if (node == null)
        {
          node = rootNode.Create(sNodeType);
          node.Name = m_sTypeRef;
        }

        WriteToProject(node);

        return node;
      }

      /// <summary>
      /// Only checked subtype references are saved, as "order;subtype;section" strings, and the new
      /// list replaces the previous "subtypeRefs" value as a whole.
      /// </summary>
      private void WriteToProject(McPrjNode node)
      {
        if (node == null)
          return;

        node.Name = m_sTypeRef;
        node.CustomProperties["sectionRef"] = m_sSectionRef;
        node.CustomProperties["order"] = m_iOrder;
        List<string> ids = new List<string>();
        foreach (var value in m_subtypesRefsMap.Values)
        {
          if (value.IsChecked)
            ids.Add(value.ToProjectString());
        }
        node.CustomProperties["subtypeRefs"] = ids;
      }

      /// <summary>
      /// Unlike FromNode, missing values default to the strings "Invalid" and "null", empty entries
      /// are skipped, and a duplicate subtype id replaces the earlier entry.
      /// </summary>
      public static TypeReference FromProjNode(XElement elt)
      {
        TypeReference result = new TypeReference();

        if (elt == null)
          return result;

        result.m_sTypeRef = elt.GetStringAttr("Name", "Invalid");
        result.m_iOrder = elt.GetProjectIntProperty("order", -1);
        result.m_sSectionRef = elt.GetProjectStringProperty("sectionRef", "null");

        foreach (string eltSubRefsStr in elt.GetProjectStringArray("subtypeRefs"))
        {
          var subtypeRef = SubtypeReference.FromString(eltSubRefsStr);
          if (subtypeRef == null)
            continue;

          subtypeRef.SetParent(result);
          result.m_subtypesRefsMap[subtypeRef.SubtypeRef] = subtypeRef;
        }

        return result;
      }
    }

    /// <summary>
    /// One subtype's place in a section: its order, subtype id, section id, and whether it is
    /// checked, which decides whether it is saved.
    /// </summary>
    public class SubtypeReference
    {
      string m_sSubtypeRef;
      int m_iOrder;
      string m_sSectionRef;
      bool m_bIsChecked;

      TypeReference m_parent;

      public TypeReference Parent => m_parent;
      public string SubtypeRef => m_sSubtypeRef;
      public int Order => m_iOrder;
      public bool IsChecked => m_bIsChecked;
      public string SectionRef => m_sSectionRef;

      /// <summary>
      /// Looks the parent type up in the catalog, then the subtype by id; null if the parent, the
      /// type or the subtype is missing.
      /// </summary>
      public RfElementType.RfTypeData GetSubtypeData(RfSpecificationTypes specTypes)
      {
        if (specTypes == null)
          return null;

        if (m_parent == null)
          return null;

        var typeData = specTypes.GetElementType(m_parent.TypeRef);
        if (typeData == null)
          return null;

        if (!typeData.GetSubTypeByID(m_sSubtypeRef, out var subType))
          return null;

        return subType;
      }

      /// <summary>
      /// Resolves through the parent's owner, so it returns null for a reference not yet attached
      /// to a type inside a setup.
      /// </summary>
      public Section GetSection()
      {
        if (m_parent == null)
          return null;

        var owner = m_parent.Owner;
        if (owner == null)
          return null;

        return owner.GetSectionOrDefault(m_sSectionRef);
      }

      internal bool SetIsChecked(bool value)
      {
        if (m_bIsChecked == value)
          return false;

        m_bIsChecked = value;
        return true;
      }

      internal bool SetOrder_internal(int value)
      {
        if (value == m_iOrder)
          return false;

        m_iOrder = value;
        return true;
      }

      /// <summary>
      /// Places this reference at the given order within its resolved section, pushes colliding
      /// ones down in a chain, then renumbers the section to 1..n. For example A1, B2, C3 with C
      /// set to 1: A becomes 2, then B becomes 3, and renumbering keeps C1, A2, B3. Returns false
      /// when no section resolves.
      /// </summary>
      public bool SetOrder(int value)
      {
        var section = GetSection();
        if (section == null)
          return false;

        var subtypes = section.GetSubtypesRefs().OrderBy(x => x.Order).ToArray();

        m_iOrder = value;

        int cur = value;
        foreach (var st in subtypes)
        {
          if (st == this)
            continue;

          if (st.m_iOrder == cur)
          {
            st.m_iOrder++;
            cur = st.m_iOrder;
          }
        }

        section.FixSubtypesOrder();

        return true;
      }

      /// <summary>
      /// The subtype id can be set only once; an existing non-empty value is kept.
      /// </summary>
      internal bool SetSubtypeRef(string value)
      {
        if (!string.IsNullOrEmpty(m_sSubtypeRef))
          return false;

        m_sSubtypeRef = value;
        return true;
      }

      /// <summary>
      /// Ignores null and unchanged values; returns true only when the stored id changes.
      /// </summary>
      internal bool SetSectionRef(string value)
      {
        if (value == null)
          return false;

        if (value == m_sSectionRef)
          return false;

        m_sSectionRef = value;
        return true;
      }

      public bool SetSectionRef(Section sect)
      {
        if (sect == null)
          return false;

        return SetSectionRef(sect.SecID);
      }

      internal bool SetParent(TypeReference typeRef)
      {
        if (typeRef == null)
          return false;

        if (m_parent != null)
          return false;

        m_parent = typeRef;
        return true;
      }

      /// <summary>
      /// Parses the form written by ToProjectString; for example "3;abc;s1" gives order 3, subtype
      /// "abc", section "s1". Missing trailing parts leave those fields null, and a non-numeric
      /// first part makes int.Parse throw.
      /// </summary>
      public static SubtypeReference FromString(string str)
      {
        if (string.IsNullOrEmpty(str))
          return null;

        var splitted = str.Split(';');
        if (splitted.Length == 0)
          return null;

        SubtypeReference subtypeRef = new SubtypeReference();
        subtypeRef.m_iOrder = int.Parse(splitted[0]);

        if (splitted.Length > 1)
          subtypeRef.m_sSubtypeRef = splitted[1];

        if (splitted.Length > 2)
          subtypeRef.m_sSectionRef = splitted[2];

        return subtypeRef;
      }

      public string ToProjectString()
      {
        return string.Format("{0};{1};{2}", m_iOrder, m_sSubtypeRef, m_sSectionRef);
      }
    }

    /// <summary>
    /// A named, ordered category; sorting compares Order only.
    /// </summary>
    public class Section : IComparable, IComparable<Section>
    {
      public const string SPEC_CATS_NODE = "categories";
      public const string SECTION_NODE = "section";

      public string m_sName;

      bool m_bIsBuiltin;
      int m_iOrder;

      RfElsSpecSetup m_owner;

      bool m_bIsRemoved;

      string m_sSecID;

      /// <summary>
      /// Shared fallback used when a setup has no builtin section: builtin, order -1, no id and no
      /// owner.
      /// </summary>
      public static Section DefaultSection { get; private set; }

      public bool IsBuiltin => m_bIsBuiltin;
      public bool Removed => m_bIsRemoved;
      public string SecID => m_sSecID;
      public int Order => m_iOrder;

      static Section()
      {
        DefaultSection = new Section()
        {
          m_bIsBuiltin = true,
          m_iOrder = -1,
          m_sName = "Детали"
        };
      }

      /// <summary>
      /// Sets the order without shifting other sections; used when renumbering.
      /// </summary>
      internal bool SetOrder_internal(int value)
      {
        if (value == m_iOrder)
          return false;

        m_iOrder = value;
        return true;
      }

      /// <summary>
      /// Sorts siblings by their current order, then sets this order and bumps each sibling that
      /// lands on the running value, so the chain stops at the first gap. For example A1, B2, C5
      /// with C set to 2 gives A1, C2, B3. Sections are not renumbered afterwards, so gaps can
      /// remain.
      /// </summary>
      public void SetOrder(int value)
      {
        if (m_owner == null)
          return;

        var sects = m_owner.SectionsArr.OrderBy(s => s.m_iOrder).ToArray();

        m_iOrder = value;

        int cur = value;
        foreach (var sect in sects)
        {
          if (sect == this)
            continue;

          if (sect.m_iOrder == cur)
          {
            sect.m_iOrder++;
            cur = sect.m_iOrder;
          }
        }
      }

      /// <summary>
      /// Returns false for an unchanged id or once an owner is set.
      /// </summary>
      internal bool SetId(string sId)
      {
        if (sId == m_sSecID)
          return false;

        if (m_owner != null)
          return false;

        m_sSecID = sId;
        return true;
      }

      public List<SubtypeReference> GetSubtypesRefs()
      {
        if (m_owner == null)
          return new List<SubtypeReference>();

        return m_owner.GetSubTypesRefsForSection(this);
      }

      /// <summary>
      /// Renumbers this section's subtype references to 1..n by current order; a section without an
      /// owner has none to renumber.
      /// </summary>
      public void FixSubtypesOrder()
      {
        var subRecs = GetSubtypesRefs().OrderBy(x => x.Order).ToArray();
        int cur = 1;
        foreach (var rec in subRecs)
        {
          rec.SetOrder_internal(cur);
          ++cur;
        }
      }

      internal bool SetOwner(RfElsSpecSetup owner)
      {
        if (m_owner != null)
          return false;

        m_owner = owner;
        return true;
      }

      /// <summary>
      /// Only flags the section; builtin sections and ones already flagged return false.
      /// </summary>
      public bool Delete()
      {
        if (m_bIsBuiltin)
          return false;

        if (m_bIsRemoved)
          return false;

        m_bIsRemoved = true;

        return true;
      }

      /// <summary>
      /// Reads every "section" node under "categories"; a node that throws is logged and skipped.
      /// </summary>
      public static List<Section> GetSectionsFromNode(McPrjNode specSetupNode)
      {
        List<Section> result = new List<Section>();
        if (specSetupNode == null)
          return result;

        var categoriesNode = specSetupNode.GetChildNode(SPEC_CATS_NODE);
        if (categoriesNode == null)
          return result;

        List<McPrjNode> catNodes = categoriesNode.SelectNodes("[node-type = \"" + SECTION_NODE + "\"]", false);
        if (catNodes == null)
          return result;

        foreach (var catNode in catNodes)
        {
          try
          {
            var newCat = Section.FromNode(catNode);
            result.Add(newCat);
          }
          catch (Exception ex)
          {
            KmUtil.DbgErrMsg(ex.ToString());
          }
        }

        return result;
      }

      /// <summary>
      /// Updates the node matched by secId or creates a new one; removed sections write nothing and
      /// return null.
      /// </summary>
      internal McPrjNode AddSectionToProject(McPrjNode rootNode)
      {
        if (Removed)
          return null;

        var node = FindSectionNode(rootNode);

        if (node == null)
          node = rootNode.Create(SECTION_NODE);

        WriteToProject(node);

        return node;
      }

      private void WriteToProject(McPrjNode node)
      {
        if (node == null)
          return;

        node.Name = m_sName;
        node.CustomProperties["secId"] = m_sSecID;
        node.CustomProperties["order"] = m_iOrder;
        node.CustomProperties["isBuiltin"] = m_bIsBuiltin;
      }

      public McPrjNode FindSectionNode(McPrjNode rootNode)
      {
        // Lookup matches the "secId" property against SecID. WriteToProject stores m_sName as
        // the Name and the id under "secId".
        return rootNode.SelectSingleNode("[node-type = \"" + SECTION_NODE + "\"] and [secId = \"" + m_sSecID + "\"]", false);
      }

      /// <summary>
      /// Missing properties default to an empty id, order -1 and not builtin.
      /// </summary>
      public static Section FromNode(McPrjNode node)
      {
        Section result = new Section();

        if (node == null)
          return result;

        result.m_sName = node.Name;
        result.m_sSecID = (string)node.CustomProperties.GetValueEx("secId", "");
        result.m_iOrder = node.CustomProperties.GetIntValue("order", -1);
        result.m_bIsBuiltin = (bool)node.CustomProperties.GetValueEx("isBuiltin", false);

        return result;
      }

      /// <summary>
      /// XML counterpart of FromNode; a missing name or id defaults to "Invalid" rather than empty.
      /// </summary>
      public static Section FromProjNode(XElement elt)
      {
        Section result = new Section();

        if (elt == null)
          return result;

        result.m_sName = elt.GetStringAttr("Name", "Invalid");
        result.m_sSecID = elt.GetProjectStringProperty("secId", "Invalid");
        result.m_iOrder = elt.GetProjectIntProperty("order", -1);
        result.m_bIsBuiltin = elt.GetProjectBoolProperty("isBuiltin", false);

        return result;
      }

      public int CompareTo(object obj)
      {
        var other = obj as Section;

        return CompareTo(other);
      }

      /// <summary>
      /// Returning -1 for null places this section ahead of a null comparand.
      /// </summary>
      public int CompareTo(Section other)
      {
        if (other == null)
          return -1;

        return Order.CompareTo(other.Order);
      }
    }
  }
}
