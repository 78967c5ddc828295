/*
 * Builds and holds the model of one IFC file's node tree: one IfcNodeRep per node, the grouping
 * keys for each node's properties, and the node positions for each IFC type value. The main
 * constructor reads each node's properties and visibility through McBimAccess. It gives integer
 * keys to grouping types and grouping values in tables shared through IfcDocRep, and registers
 * each node view in the document's handle, object-id, Guid and global-id maps. Later passes link
 * children, all descendants, parents and erased flags; they must run after every view exists,
 * because children are found by their position in the node list. The copy constructor clones an
 * existing file view into a modal document, reusing node data but rebuilding child links against
 * the new views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Diagnostics;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Geometry;
using Pelvira.BimAccess;

using DalmeDex.IfcWpf.GD;

using DalmeDex.Properties;

namespace DalmeDex.IfcWpf
{
    /// <summary>
    /// Index, FilePath and the node collections are filled once by a constructor. The collection
    /// properties return the live instances, so callers that change them change this file view
    /// directly.
    /// </summary>
    public class IfcFileRep
    {
        /// <summary>
        /// Taken from the document's IfcFileRepCounter before that counter is incremented, or
        /// copied from the source view. In the main constructor this makes it equal to the key
        /// under which the view is stored in IfcFileReps.
        /// </summary>
        private int m_index;

        public int Index
        {
            get { return m_index; }
        }

        private string m_filePath;
        public string FilePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                // Assigns whenever the value differs, including assigning null over a stored path.
                if (m_filePath == null  || m_filePath != value)
                {
                    m_filePath = value;
                }
            }
        }

        private bool m_isFileChanged;
        public bool IsFileChanged
        {
            get
            {
                return m_isFileChanged;
            }
            set
            {
                // The flag is stored first and then copied to the tree item of the first node
                // view. With no node views, or a first view without a tree item, only the stored
                // flag changes.
                m_isFileChanged = value;
                if (IfcNodeReps.Any())
                {
                    TviRep ifcProjectTviRep = IfcNodeReps.First().TviRep;
                    if (ifcProjectTviRep != null)
                    {
                        ifcProjectTviRep.IsFileChanged = IsFileChanged;
                    }
                }
            }
        }

        private string m_virtualCatalogPath = string.Empty;
        public string VirtualCatalogPath
        {
            get
            {
                return m_virtualCatalogPath;
            }
            set
            {
                if (String.IsNullOrWhiteSpace(value))   // При очистке, установка string.Empty вместо null
                {
                    m_virtualCatalogPath = string.Empty;
                    return;
                }

                // Non-blank values are stored as given, so the getter returns either an empty
                // string or the last non-blank value, never null.
                if (m_virtualCatalogPath != value)
                {
                    m_virtualCatalogPath = value;
                }
            }
        }

        private McDbEntity m_ifcProjectMcDbEntity;
        /// <summary>
        /// Компонент IFC Project (сводная информация о проекте)
        /// </summary>
        public McDbEntity IfcProjectMcDbEntity
        {
            get
            {
                return m_ifcProjectMcDbEntity;
            }
            set
            {
                // Uses the stored entity's Equals, so assigning an equal entity keeps the current
                // reference.
                if (m_ifcProjectMcDbEntity == null || !m_ifcProjectMcDbEntity.Equals(value))
                {
                    m_ifcProjectMcDbEntity = value;
                }
            }
        }

        /// <summary>
        /// One view per IFC node, in the order of the node list given to the main constructor. A
        /// view's position here is the index that the nodes' ChildrenIndices point to.
        /// </summary>
        private List<IfcNodeRep> m_ifcNodeReps = new List<IfcNodeRep>();
        public List<IfcNodeRep> IfcNodeReps
        {
            get
            {
                return m_ifcNodeReps;
            }
            set
            {
                // Replaces the list only when its items differ in order or content, so assigning
                // an equal list keeps the old instance.
                if (m_ifcNodeReps == null || !m_ifcNodeReps.SequenceEqual(value))
                {
                    m_ifcNodeReps = value;
                }
            }
        }

        /// <summary>
        /// Maps a value key of the IfcType grouping to the positions in IfcNodeReps of the nodes
        /// whose IfcType property got that key.
        /// </summary>
        private Dictionary<int, HashSet<int>> m_nodeIndicesByType = new Dictionary<int, HashSet<int>>();
        public Dictionary<int, HashSet<int>> NodeIndicesByType
        {
            get
            {
                return m_nodeIndicesByType;
            }
            set
            {
                // SequenceEqual compares key/value pairs in enumeration order, and the HashSet
                // values by reference, so only the same set instances under the same keys count as
                // equal.
                if (m_nodeIndicesByType == null || !m_nodeIndicesByType.SequenceEqual(value))
                {
                    m_nodeIndicesByType = value;
                }
            }
        }

        /// <summary>
        /// Positions in IfcNodeReps of the nodes for which the window's IsNonGroupingIfcNodeRep
        /// returned false, in ascending order.
        /// </summary>
        private List<int> m_groupingNodeIndices = new List<int>();
        public List<int> GroupingNodeIndices
        {
            get
            {
                return m_groupingNodeIndices;
            }
            set
            {
                if (m_groupingNodeIndices == null || !m_groupingNodeIndices.SequenceEqual(value))
                {
                    m_groupingNodeIndices = value;
                }
            }
        }

        /// <summary>
        /// Builds views for every node of one file and registers them in the document's lookup
        /// tables. If any argument is null, it returns at once and leaves the object empty and
        /// unregistered. Any exception is logged and swallowed, the node views made so far are taken
        /// back out of the document's tables, and the progress reporter is stopped in both cases.
        /// </summary>
        public IfcFileRep(McBimAccess access, IfcWpfWindow ifcWindowInstance, IfcDocRep docRep, string ifcFilePath, List<McNetIfcNode> ifcNodes, string virtualCatalogPath = null)
        {
            if (access == null || ifcWindowInstance == null || docRep == null || ifcFilePath == null || ifcNodes == null)
            {
                return;
            }

            McContext.DebugOutputMessage("НАЧАЛОСЬ СОЗДАНИЕ ПРЕДСТАВЛЕНИЯ IFC-ФАЙЛА");
            // Each phase below logs its elapsed time in seconds: milliseconds divided by 1000 and
            // rounded to three places, so 1234 ms logs 1.234.
            Stopwatch stopwatch1 = Stopwatch.StartNew();

            try
            {
                // Started with the node count as its total. The three steps reported per node
                // later (99.5, 0.25 and 0.25) add up to 100.
                TreeViewProgressReporter.Start(string.Format("{0} {1}", Properties.Resources.IDS_IFC_PANEL_UPDATING, ifcFilePath), ifcNodes.Count, docRep.IsModal);                

                // The counter is read here and incremented only after registration near the end of
                // the try block, so Index matches the key this view gets in docRep.IfcFileReps.
                m_index = docRep.IfcFileRepCounter;
                m_filePath = ifcFilePath;
                // Goes through the property setter, so a null or blank catalog path becomes an
                // empty string.
                VirtualCatalogPath = virtualCatalogPath;

                // The project entity is optional: when access returns null, IfcProjectMcDbEntity
                // stays null.
                McEntity ifcProjectEntity = access.GetIfcProjectEntity(docRep.Id, ifcFilePath);
                if (ifcProjectEntity != null)
                {
                    m_ifcProjectMcDbEntity = ifcProjectEntity.DbEntity;
                }

                // New grouping type keys for unknown properties start one above both the largest
                // key in the document and the largest regular grouping type, so they collide with
                // neither. For example, a document maximum of 12 and an enum maximum of 8 give 13,
                // while a document maximum of 5 and an enum maximum of 8 give 9.
                int maxGroupingTypeKeyInDocRep = docRep.GroupingTypes.Keys.Max();
                int regularGroupingTypeMaximum = Enum.GetValues(typeof(GdGlobals.RegularGroupingTypes)).Cast<int>().Max();
                int newPropertyGroupingTypeKey = (maxGroupingTypeKeyInDocRep > regularGroupingTypeMaximum ? maxGroupingTypeKeyInDocRep : regularGroupingTypeMaximum) + 1;
                // The largest index in the regular index table; new IfcType value keys are
                // allocated above it.
                int ifcCommonTypeMaximum = GdGlobals.RegularGroupingTypeIndices.Values.Max();

                // Коллекцию группировок для отдельной модели загружаем копированием из документа
                Dictionary<int, GroupingElement> groupingTypes = new Dictionary<int, GroupingElement>(docRep.GroupingTypes);

                // Создаем обратный словарь типов группировки для быстрого поиска
                Dictionary<string, int> groupingTypesLookup = new Dictionary<string, int>();
                // Reverse map from the lower-case "category.name" string to its grouping type key.
                // When two types share a PropertyName, the first one enumerated wins.
                foreach (var item in groupingTypes)
                {
                    if (item.Value.PropertyName != null && !groupingTypesLookup.ContainsKey(item.Value.PropertyName))
                    {
                        groupingTypesLookup.Add(item.Value.PropertyName, item.Key);
                    }
                }

                // Коллекцию группировок значений для отдельной модели загружаем копированием из документа
                Dictionary<int, Dictionary<string, int>> groupingValuesLookup = new Dictionary<int, Dictionary<string, int>>();
                foreach (var groupValue in docRep.GroupingValues)
                {
                    int groupingKey = groupValue.Key;
                    // For each grouping key, maps value text back to its value key; for a
                    // duplicate text, the first key enumerated is kept.
                    if (!groupingValuesLookup.ContainsKey(groupingKey))
                    {
                        groupingValuesLookup.Add(groupingKey, new Dictionary<string, int>());
                        foreach (KeyValuePair<int, string> value in groupValue.Value)
                        {
                            if (!groupingValuesLookup[groupingKey].ContainsKey(value.Value))
                            {
                                groupingValuesLookup[groupingKey].Add(value.Value, value.Key);
                            }
                        }
                    }
                }

                // Local copy of the global IfcType-name table. Names classified by substring are
                // added to it below, so each new name is classified only once per file.
                Dictionary<string, IfcCommonType> ifcCommonTypesLookup = new Dictionary<string, IfcCommonType>(GdGlobals.IfcCommonTypes);

                McContext.DebugOutputMessage("Началось создание представлений узлов");
                Stopwatch stopwatch2 = Stopwatch.StartNew();

                // Заполняем словарь свойств представлений узлов
                for (int i = 0; i < ifcNodes.Count; i++)
                {
                    // The position i serves as the node's NodeIndex and is the number stored in
                    // NodeIndicesByType and GroupingNodeIndices.
                    McNetIfcNode node = ifcNodes[i];

                    ICollection<McDynamicProperty> nodeProperties = access.GetNodeProperties(docRep.Id, ifcFilePath, node.Id);

                    List<CustomPropertyDescriptor> descriptors = new List<CustomPropertyDescriptor>();
                    // Maps grouping type key to value key for this node, and is handed to the node
                    // view as its property values.
                    Dictionary<int, int> groupingNodeProperties = new Dictionary<int, int>();

                    foreach (McDynamicProperty nodeProperty in nodeProperties)
                    {
                        descriptors.Add(new CustomPropertyDescriptor(nodeProperty));

                        // The lookup key is the category, a dot and the name, all in lower case,
                        // so "Cat" and "Name" give "cat.name". The displayed name built below
                        // keeps the original case.
                        string originalGroupName = nodeProperty.Category + ".";
                        string groupName = originalGroupName.ToLower();
                        string originalPropertyValueName = nodeProperty.Name;
                        string propertyValueName = originalPropertyValueName.ToLower();
                        string groupingTypePropertyName = groupName + propertyValueName;

                        int groupingTypeKey = 0;
                        // A known "category.name" wins. Otherwise the lower-case name alone is
                        // looked up in the regular index table, which leaves 0 when it is absent.
                        if (!groupingTypesLookup.TryGetValue(groupingTypePropertyName, out groupingTypeKey))
                        {
                            GdGlobals.RegularGroupingTypeIndices.TryGetValue(propertyValueName, out groupingTypeKey);
                            // A key that is not a regular grouping type is treated as a property
                            // grouping, and a key of 0 takes the next free number from
                            // newPropertyGroupingTypeKey. The type is then added to the local
                            // types and to the reverse lookup, so later properties with the same
                            // "category.name" reuse it.
                            if (!GdGlobals.RegularGroupingTypesDictionary.ContainsKey(groupingTypeKey))
                            {
                                if (groupingTypeKey == 0)
                                {
                                    groupingTypeKey = newPropertyGroupingTypeKey;
                                    ++newPropertyGroupingTypeKey;
                                }

                                string displayedName = originalGroupName + originalPropertyValueName;
                                if (!groupingTypes.ContainsKey(groupingTypeKey))
                                {
                                    groupingTypes.Add(groupingTypeKey, new GroupingElement(displayedName, groupingTypePropertyName));
                                    if (groupingTypePropertyName != null && !groupingTypesLookup.ContainsKey(groupingTypePropertyName))
                                    {
                                        groupingTypesLookup.Add(groupingTypePropertyName, groupingTypeKey);
                                    }
                                }

                                // The document gets an empty value table for the new type at once,
                                // because this property's value is added to it below.
                                if (!docRep.GroupingValues.ContainsKey(groupingTypeKey))
                                {
                                    docRep.GroupingValues.Add(groupingTypeKey, new DictionaryWithMaxKey());
                                }
                            }
                        }

                        // Covers keys that came straight from the lookups and so skipped the
                        // branch above.
                        if (groupingTypeKey != 0 && !docRep.GroupingValues.ContainsKey(groupingTypeKey))
                        {
                            docRep.GroupingValues.Add(groupingTypeKey, new DictionaryWithMaxKey());
                        }

                        string propertyValue = nodeProperty.GetValue().ToString();
                        DictionaryWithMaxKey groupingValues = docRep.GroupingValues[groupingTypeKey];
                        if (!groupingValuesLookup.ContainsKey(groupingTypeKey))
                        {
                            groupingValuesLookup.Add(groupingTypeKey, new Dictionary<string, int>());
                        }

                        // For IfcType, the lower-case text is first looked up in the regular index
                        // table. Other groupings, and IfcType texts not found there, go through
                        // the case-sensitive value lookup for that key.
                        int valueKey = 0;
                        if (groupingTypeKey == (int) GdGlobals.RegularGroupingTypes.IfcType)
                        {
                            string value = propertyValue.ToLower();
                            GdGlobals.RegularGroupingTypeIndices.TryGetValue(value, out valueKey);
                        }

                        // A new value key is made only when neither lookup gave one. IfcType keys
                        // start above the regular range: with a maximum of 20, an empty table
                        // gives 21, a largest key of 25 gives 26, and a largest key of 10 still
                        // gives 21. Other groupings count from 1: an empty table gives 1 and a
                        // largest key of 4 gives 5.
                        if (valueKey == 0 && !groupingValuesLookup[groupingTypeKey].TryGetValue(propertyValue, out valueKey))
                        {
                            if (groupingTypeKey == (int) GdGlobals.RegularGroupingTypes.IfcType)
                            {
                                valueKey = ifcCommonTypeMaximum + 1;
                                if (groupingValues.Any())
                                {
                                    int maxKey = groupingValues.GetMaxKey();
                                    if (maxKey >= ifcCommonTypeMaximum)
                                    {
                                        valueKey = maxKey + 1;
                                    }
                                }
                            }
                            else
                            {
                                valueKey = 1;
                                if (groupingValues.Count != 0)
                                {
                                    valueKey = groupingValues.GetMaxKey() + 1;
                                }
                            }
                        }

                        if (valueKey != 0 && groupingValues.TryAddOverrided(valueKey, propertyValue))    // Текущее значение свойства еще не встречалось в текущем наборе узлов
                        {
                            // The reverse lookup gains a text only when TryAddOverrided returns
                            // true and the text is not yet there. Later nodes with the same text
                            // then resolve to the same key through the lookup above.
                            if (propertyValue != null && !groupingValuesLookup[groupingTypeKey].ContainsKey(propertyValue))
                            {
                                groupingValuesLookup[groupingTypeKey].Add(propertyValue, valueKey);
                            }
                        }

                        // If a node has several properties mapping to the same grouping type key,
                        // only the first one's value key is kept for that node.
                        if (!groupingNodeProperties.ContainsKey(groupingTypeKey))
                        {
                            groupingNodeProperties.Add(groupingTypeKey, valueKey);    // Перечень индексов значений
                        }

                        // Определяем перечень индексов представлений узлов для конкретных типов объектов IFC
                        if (groupingTypeKey == (int) GdGlobals.RegularGroupingTypes.IfcType)
                        {
                            // Starts as the enum's zero value. That value stays when no rule
                            // matches, and it is then cached and stored like any other result.
                            IfcCommonType ifcCommonType = 0;
                            string value = propertyValue.ToLower();
                            if (!ifcCommonTypesLookup.TryGetValue(value, out ifcCommonType))
                            {                                
                                // The substring rules are tried in this fixed order and the first
                                // hit wins, so a text containing both the Window and the Door
                                // names becomes IfcWindow. The last four types need an exact
                                // match.
                                if (value.Contains(IfcCommonTypeName.Window))
                                {
                                    ifcCommonType = IfcCommonType.IfcWindow;
                                }
                                else if (value.Contains(IfcCommonTypeName.Door))
                                {
                                    ifcCommonType = IfcCommonType.IfcDoor;
                                }
                                else if (value.Contains(IfcCommonTypeName.Column))
                                {
                                    ifcCommonType = IfcCommonType.IfcColumn;
                                }
                                else if (value.Contains(IfcCommonTypeName.Slab))
                                {
                                    ifcCommonType = IfcCommonType.IfcSlab;
                                }
                                else if (value.Contains(IfcCommonTypeName.Wall))
                                {
                                    ifcCommonType = IfcCommonType.IfcWall;
                                }
                                else if (value.Contains(IfcCommonTypeName.Stair))
                                {
                                    ifcCommonType = IfcCommonType.IfcStair;
                                }
                                else if (value.Contains(IfcCommonTypeName.Space))
                                {
                                    ifcCommonType = IfcCommonType.IfcSpace;
                                }
                                else if (value.Contains(IfcCommonTypeName.Roof))
                                {
                                    ifcCommonType = IfcCommonType.IfcRoof;
                                }
                                else if (value == IfcCommonTypeName.IfcStorey)
                                {
                                    ifcCommonType = IfcCommonType.IfcStorey;
                                }
                                else if (value == IfcCommonTypeName.IfcBuilding)
                                {
                                    ifcCommonType = IfcCommonType.IfcBuilding;
                                }
                                else if (value == IfcCommonTypeName.IfcSite)
                                {
                                    ifcCommonType = IfcCommonType.IfcSite;
                                }
                                else if (value == IfcCommonTypeName.IfcProject)
                                {
                                    ifcCommonType = IfcCommonType.IfcProject;
                                }

                                if (!ifcCommonTypesLookup.ContainsKey(value))
                                {
                                    ifcCommonTypesLookup.Add(value, ifcCommonType);
                                }
                            }

                            // The first common type recorded for a value key is kept for the whole
                            // document.
                            if (!docRep.GroupingValuesIfcCommonTypes.ContainsKey(valueKey))
                            {
                                docRep.GroupingValuesIfcCommonTypes.Add(valueKey, ifcCommonType);
                            }

                            // Node position i is added under the IfcType value key; the set
                            // ignores a repeated i.
                            if (m_nodeIndicesByType.ContainsKey(valueKey))
                            {
                                m_nodeIndicesByType[valueKey].Add(i);
                            }
                            else if (!m_nodeIndicesByType.ContainsKey(valueKey))
                            {
                                m_nodeIndicesByType.Add(valueKey, new HashSet<int>() { i });
                            }
                        }
                    }

                    // Starts false and is overwritten through ref by GetNodeVisibility.
                    bool visibility = false;
                    access.GetNodeVisibility(docRep.Id, ifcFilePath, node.Id, ref visibility);
                    // The fifth argument is the current counter, the same number stored in
                    // m_index.
                    IfcNodeRep ifcNodeRep = new IfcNodeRep(docRep, node, i, groupingNodeProperties, docRep.IfcFileRepCounter, visibility, new CustomTypeDescriptor(descriptors));
                    m_ifcNodeReps.Add(ifcNodeRep);

                    // Добавляем представление узла в коллекцию представлений прибавлением
                    long handle = ifcNodeRep.Node.Handle;
                    // Nodes with handle 0 are left out of the handle, object-id and Guid maps and
                    // out of the hidden handles. They can still be registered by global id below.
                    if (handle != 0)
                    {
                        // Each map keeps its first entry. When two views share a handle, object id
                        // or Guid, the earlier view stays reachable and the later one is not
                        // registered under that key.
                        if (!docRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                        {
                            docRep.HandlesWithIfcNodeReps.Add(handle, ifcNodeRep);
                        }

                        McObjectId dbId = McObjectId.FromHandle(handle);
                        if (!dbId.IsNull)
                        {
                            if (!docRep.McObjectIdWithIfcNodeReps.ContainsKey(dbId))
                            {
                                docRep.McObjectIdWithIfcNodeReps.Add(dbId, ifcNodeRep);
                            }
                        }

                        if (!visibility)
                        {
                            // Hidden nodes are recorded by handle in the document's hidden
                            // handles.
                            docRep.HiddenObjectHandles.Add(handle);
                        }

                        Guid guid = ifcNodeRep.Node.Id;
                        if (!docRep.GuidsWithIfcNodeReps.ContainsKey(guid))
                        {
                            docRep.GuidsWithIfcNodeReps.Add(guid, ifcNodeRep);
                        }
                    }

                    // The global id comes from the window and is registered regardless of the
                    // handle; null or empty ids are skipped.
                    string globalId = ifcWindowInstance.GetIfcNodeRepGlobalId(ifcNodeRep);

                    if (!string.IsNullOrEmpty(globalId))
                    {
                        if (!docRep.GlobalIdsWithIfcNodeReps.ContainsKey(globalId))
                        {
                            docRep.GlobalIdsWithIfcNodeReps.Add(globalId, ifcNodeRep);
                        }
                    }

                    if (!ifcWindowInstance.IsNonGroupingIfcNodeRep(ifcNodeRep))
                    {
                        m_groupingNodeIndices.Add(i);
                    }

                    TreeViewProgressReporter.DoStep(99.5);
                }

                stopwatch2.Stop();
                McContext.DebugOutputMessage(string.Format("Завершилось создание представлений узлов. Затраченное время: {0} сек.", Math.Round(stopwatch2.Elapsed.TotalMilliseconds / 1000, 3)));

                // Заполняем наборы дочерних представлений узлов
                McContext.DebugOutputMessage("Началось наполнение наборов дочерних представлений узлов");
                Stopwatch stopwatch3 = Stopwatch.StartNew();

                // This pass runs only after every node view exists, because children are taken by
                // position from m_ifcNodeReps. Child indices outside the list are skipped.
                foreach (IfcNodeRep ifcNodeRep in m_ifcNodeReps)
                {
                    foreach (int childIndice in ifcNodeRep.Node.ChildrenIndices)
                    {
                        if (childIndice >= 0 && childIndice < m_ifcNodeReps.Count)
                        {
                            ifcNodeRep.Childs.Add(m_ifcNodeReps[childIndice]);
                        }
                    }
                    // AllChilds holds every descendant in depth-first order, built recursively by
                    // GetAllNodeRepChilds.
                    ifcNodeRep.AllChilds = GetAllNodeRepChilds(ifcNodeRep);

                    // Необходимо определить состояние чекбокса для исключения из группировок и модели
                    // неиспользуемых в текущем документе представлений узлов (т.е. при открытии документа 
                    // из TDP-файла), поскольку при открытии TDP-файлов метод UpdateIfcNodeReps(false)
                    // вызывается напрямую, минуя основную процедуру установки значений чекбоксов IsChecked
                    ifcWindowInstance.DetermineCheckBoxState(ifcNodeRep);

                    TreeViewProgressReporter.DoStep(0.25);
                }

                stopwatch3.Stop();
                McContext.DebugOutputMessage(string.Format("Завершилось наполнение наборов дочерних представлений узлов. Затраченное время: {0} сек.", Math.Round(stopwatch3.Elapsed.TotalMilliseconds / 1000, 3)));

                // Спиоск типов группировки должен оставаться в "правильном" порядке!!!
                McContext.DebugOutputMessage("Началась сортировка словаря типов группировки по наименованию свойства");
                Stopwatch stopwatch4 = Stopwatch.StartNew();

                // The document list is rebuilt from the local copy taken at the start plus the
                // types added above. Regular types come first, in the order of
                // RegularGroupingTypesDictionary, and each regular key is removed from the local
                // copy so it is not added twice.
                docRep.GroupingTypes.Clear();
                foreach (var item in GdGlobals.RegularGroupingTypesDictionary)
                {
                    if (!docRep.GroupingTypes.ContainsKey(item.Key))
                    {
                        docRep.GroupingTypes.Add(item.Key, item.Value);
                    }
                    groupingTypes.Remove(item.Key);
                }

                // The remaining property groupings follow, ordered by ShowingName.
                groupingTypes = groupingTypes.OrderBy(x => x.Value.ShowingName).ToDictionary(x => x.Key, x => x.Value);
                foreach (var item in groupingTypes)
                {
                    if (!docRep.GroupingTypes.ContainsKey(item.Key))
                    {
                        docRep.GroupingTypes.Add(item.Key, item.Value);
                    }
                }

                stopwatch4.Stop();
                McContext.DebugOutputMessage(string.Format("Завершилась сортировка словаря типов группировки по наименованию свойства. Затраченное время: {0} сек.", Math.Round(stopwatch4.Elapsed.TotalMilliseconds / 1000, 3)));

                McContext.DebugOutputMessage("Началась сортировка словаря значений по значению");
                Stopwatch stopwatch5 = Stopwatch.StartNew();

                foreach (var key in docRep.GroupingValues.Keys)
                {
                    docRep.GroupingValues[key].OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                }

                stopwatch5.Stop();
                McContext.DebugOutputMessage(string.Format("Завершилась сортировка словаря значений по значению. Затраченное время: {0} сек.", Math.Round(stopwatch5.Elapsed.TotalMilliseconds / 1000, 3)));

                McContext.DebugOutputMessage("Началось наполнение списков индексов родителей и определение статусов удаления представлений узлов");
                Stopwatch stopwatch6 = Stopwatch.StartNew();

                // Parent links are set in a separate pass so that every child view already exists.
                // A node listed as a child of several parents ends up with the index of the last
                // one.
                for (int i = 0; i < m_ifcNodeReps.Count; i++)
                {
                    foreach (int childIndex in m_ifcNodeReps[i].Node.ChildrenIndices)
                    {
                        m_ifcNodeReps[childIndex].ParentIndex = i;
                    }

                    // Erased is true when the node's handle is among the document's erased
                    // handles.
                    m_ifcNodeReps[i].Erased = docRep.ErasedObjectHandles.Contains(m_ifcNodeReps[i].Node.Handle);

                    TreeViewProgressReporter.DoStep(0.25);
                }

                stopwatch6.Stop();
                McContext.DebugOutputMessage(string.Format("Завершилась сортировка словаря значений по значению. Затраченное время: {0} сек.", Math.Round(stopwatch6.Elapsed.TotalMilliseconds / 1000, 3)));

                // The view is stored under the counter read at the start unless that key is
                // already taken. The counter advances in either case.
                if (!docRep.IfcFileReps.ContainsKey(docRep.IfcFileRepCounter))
                {
                    docRep.IfcFileReps.Add(docRep.IfcFileRepCounter, this);
                }

                docRep.IfcFileRepCounter++;

                // Flags the modal copy for update unless this path is one of the document's plan
                // paths.
                docRep.IsNeedUpdateModalDocRep = !docRep.IfcPlansPaths.Contains(ifcFilePath);
            }
            catch (Exception exception)
            {
                McContext.DebugOutputMessage(exception);
                // The node views of a build that failed are taken back out of the document's
                // tables, so that no handle, object id or id leads to a view that is not registered.
                HashSet<IfcNodeRep> failedNodeReps = new HashSet<IfcNodeRep>(m_ifcNodeReps);
                // Only entries whose value is one of this build's views are removed, so a key that
                // still points to another file's view stays. Handles removed here are also removed
                // from the hidden handles.
                foreach (var item in docRep.HandlesWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                {
                    docRep.HandlesWithIfcNodeReps.Remove(item.Key);
                    docRep.HiddenObjectHandles.Remove(item.Key);
                }
                foreach (var item in docRep.McObjectIdWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                    docRep.McObjectIdWithIfcNodeReps.Remove(item.Key);
                foreach (var item in docRep.GuidsWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                    docRep.GuidsWithIfcNodeReps.Remove(item.Key);
                foreach (var item in docRep.GlobalIdsWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                    docRep.GlobalIdsWithIfcNodeReps.Remove(item.Key);
            }

            TreeViewProgressReporter.Stop();            

            stopwatch1.Stop();
            McContext.DebugOutputMessage(string.Format("ЗАВЕРШИЛОСЬ СОЗДАНИЕ ПРЕДСТАВЛЕНИЯ IFC-ФАЙЛА. Затраченное время: {0} сек.", Math.Round(stopwatch1.Elapsed.TotalMilliseconds / 1000, 3)));
        }

        /// <summary>
        /// Copies another file view into a modal document. Node objects, descriptors and the view's
        /// Index are reused, while the views, their property dictionaries, the index lists and the
        /// type index are new objects tied to ifcDocRep. Returns at once, leaving an empty object,
        /// when the document is not modal or an argument is null.
        /// </summary>
        public IfcFileRep(IfcDocRep ifcDocRep, IfcFileRep ifcFileRep)
        {
            if (ifcDocRep == null || !ifcDocRep.IsModal || ifcFileRep == null)
            {
                return;
            }

            m_filePath = ifcFileRep.FilePath;
            m_groupingNodeIndices = new List<int>(ifcFileRep.GroupingNodeIndices);
            m_ifcNodeReps = new List<IfcNodeRep>();

            foreach (IfcNodeRep originalIfcNodeRep in ifcFileRep.IfcNodeReps)
            {
                // Every copy starts hidden and unchecked, keeps the source's node index and parent
                // index, and takes the source's Index as its file number.
                IfcNodeRep ifcNodeRep = new IfcNodeRep(
                    ifcDocRep,
                    originalIfcNodeRep.Node,
                    originalIfcNodeRep.NodeIndex,
                    new Dictionary<int, int>(originalIfcNodeRep.PropertiesValues),
                    ifcFileRep.Index, false, originalIfcNodeRep.CustomTypeDescriptor)
                    {
                        ParentIndex = originalIfcNodeRep.ParentIndex,
                        Visibility = false,
                        CheckBoxState = false
                    };

                // A node with handle 0 whose IfcType value key is not in NonGroupingTypes is
                // marked erased without checking the erased handles. All other nodes, including
                // those without an IfcType key, follow ErasedObjectHandles.
                bool erasedDefaultTypes = false;
                if (ifcNodeRep.PropertiesValues.ContainsKey((int)GdGlobals.RegularGroupingTypes.IfcType))
                {
                    int typeKey = ifcNodeRep.PropertiesValues[(int)GdGlobals.RegularGroupingTypes.IfcType];
                    if (ifcNodeRep.Node.Handle == 0 && !GdGlobals.NonGroupingTypes.ContainsKey(typeKey))
                    {
                        ifcNodeRep.Erased = true;
                        erasedDefaultTypes = true;
                    }
                }

                if (!erasedDefaultTypes)
                {
                    ifcNodeRep.Erased = ifcDocRep.ErasedObjectHandles.Contains(ifcNodeRep.Node.Handle);
                }

                // Добавляем представление узла в коллекцию представлений прибавлением
                long handle = ifcNodeRep.Node.Handle;
                // Registers in the handle, object-id and Guid maps as the main constructor does,
                // with the first entry winning. Hidden handles and global ids are not touched
                // here.
                if (handle != 0)
                {
                    if (!ifcDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                    {
                        ifcDocRep.HandlesWithIfcNodeReps.Add(handle, ifcNodeRep);
                    }

                    McObjectId dbId = McObjectId.FromHandle(handle);
                    if (!dbId.IsNull)
                    {
                        if (!ifcDocRep.McObjectIdWithIfcNodeReps.ContainsKey(dbId))
                        {
                            ifcDocRep.McObjectIdWithIfcNodeReps.Add(dbId, ifcNodeRep);
                        }
                    }

                    Guid guid = ifcNodeRep.Node.Id;
                    if (!ifcDocRep.GuidsWithIfcNodeReps.ContainsKey(guid))
                    {
                        ifcDocRep.GuidsWithIfcNodeReps.Add(guid, ifcNodeRep);
                    }
                }

                m_ifcNodeReps.Add(ifcNodeRep);
            }

            // Child links are rebuilt after all copies exist. The new list is indexed by
            // NodeIndex, so each source view's NodeIndex must equal its position in the source
            // list, as the copies are added in that same order.
            foreach (IfcNodeRep originalIfcNodeRep in ifcFileRep.IfcNodeReps)
            {
                int index = originalIfcNodeRep.NodeIndex;
                foreach (IfcNodeRep childRep in originalIfcNodeRep.Childs)
                {
                    m_ifcNodeReps[index].Childs.Add(m_ifcNodeReps[childRep.NodeIndex]);
                }

                // AllChilds is mapped from the source's list rather than recomputed, so its
                // depth-first order is kept.
                foreach (IfcNodeRep allChildRep in originalIfcNodeRep.AllChilds)
                {
                    m_ifcNodeReps[index].AllChilds.Add(m_ifcNodeReps[allChildRep.NodeIndex]);
                }
            }

            m_index = ifcFileRep.Index;

            // Each set is copied, so a change to one file view's type index does not reach the
            // other.
            m_nodeIndicesByType = new Dictionary<int, HashSet<int>>();
            foreach (var item in ifcFileRep.NodeIndicesByType)
            {
                if (!m_nodeIndicesByType.ContainsKey(item.Key))
                {
                    m_nodeIndicesByType.Add(item.Key, new HashSet<int>(item.Value));
                }
            }

            m_virtualCatalogPath = ifcFileRep.VirtualCatalogPath;
        }

        /// <summary>
        /// Walks depth-first, taking children in ChildrenIndices order. For a node with children 1
        /// and 4, where 1 has child 2, the result is 1, 2, 4. Indices outside m_ifcNodeReps and
        /// null entries are skipped, so the list must be fully built before this is called.
        /// </summary>
        private List<IfcNodeRep> GetAllNodeRepChilds(IfcNodeRep nodeRep)
        {
            List<IfcNodeRep> allChilds = new List<IfcNodeRep>();

            if (nodeRep.Node.ChildrenIndices.Count != 0)
            {
                foreach (int index in nodeRep.Node.ChildrenIndices)
                {
                    if (index >= 0 && index < m_ifcNodeReps.Count)
                    {
                        IfcNodeRep childNodeRep = m_ifcNodeReps[index];
                        if (childNodeRep != null)
                        {
                            allChilds.Add(childNodeRep);
                            allChilds.AddRange(GetAllNodeRepChilds(childNodeRep));
                        }
                    }
                }
            }

            return allChilds;
        }
    }
}
