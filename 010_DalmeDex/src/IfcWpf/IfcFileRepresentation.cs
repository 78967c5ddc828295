/*
 * Builds the in-memory view of one IFC file attached to a document representation. The main
 * constructor reads each node's properties through McBimAccess, turns property names into grouping
 * type indices and property values into grouping value indices, and wraps each node in an
 * IfcNodeRepresentation. While doing so it writes into tables shared on the parent
 * IfcDocumentRepresentation: grouping types and values, class common types, and lookups by handle,
 * Guid and global id. It then links children, parents and erased flags, reorders the document's
 * grouping types and registers the view under the document's file counter. The second constructor
 * makes a lighter copy of an existing view for a modal document.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Pelvira;
using Exception = System.Exception;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.BimAccess;
using DalmeDex.IfcWpf;
using DalmeDex.IfcWpf.GD;
using static DalmeDex.IfcWpf.GD.GdGlobals;
using McDbEntity = Pelvira.DatabaseServices.McDbEntity;

namespace DalmeDex.IfcWpf
{
    /// <summary>
    /// Класс представления IFC-файла, прикрепленного первым или последующим к IFC-документу.
    /// </summary>
    /// <remarks> 
    /// Не бывает равных объектов представлений IFC-файлов. Результатом создания и перезагрузки
    /// родительского IFC-документа, либо перезагрузки самого IFC-файла является новый объект
    /// представления, который всегда чуть-чуть отличается от предыдущего раза во всём.
    /// Начиная с версии 1.0.0.0 представления и IFC-файлов, и IFC-документов не сериализуются.
    /// </remarks>
    public class IfcFileRepresentation
	{

        /// <summary>
        /// Set only by the constructors, from the document's IfcFileRepCounter or from the copied
        /// view, since the property has no setter.
        /// </summary>
        private int m_index;
        /// <summary>
        ///  Свойство, хранящее индекс IFC-файла в собственном родительском IFC-документе.
        /// </summary>
        public int Index
        {
            get
            {
                return m_index;
            }
        }

        private string m_filePath;

        /// <summary>
        ///  Свойство, хранящее путь к физическому файлу прикреплённого целиком IFC-файла, либо к физическому файлу
        ///  и название каталогов, если прикреплялся IFC-файл по частям.
        /// </summary>
        public string FilePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                // The comparison only decides whether to write; in effect every value, null
                // included, ends up stored.
                if (m_filePath == null || m_filePath != value)
                {
                    m_filePath = value;
                }
            }
        }

        /// <summary>
        /// Starts empty and is never null while it is written through the setter, which turns null
        /// or whitespace into an empty string.
        /// </summary>
        private string m_virtualCatalogPath = string.Empty;

        /// <summary>
        ///  Свойство, хранящее в случае прикрепления IFC-файла по частям название выбранного 
        ///  именованого каталога проекта.
        /// </summary>
        public string VirtualCatalogPath
        {
            get
            {
                return m_virtualCatalogPath;
            }
            set
            {
                // Null, empty and whitespace-only paths all collapse to string.Empty, so callers
                // can test for an empty string instead of null.
                if (String.IsNullOrWhiteSpace(value))
                {
                    m_virtualCatalogPath = string.Empty;
                    return;
                }
                if (m_virtualCatalogPath != value)
                {
                    m_virtualCatalogPath = value;
                }
            }
        }

        private bool m_isFileChanged;
        /// <summary>
        /// Свойство, хранящее булево значение, которое говорит о том, был ли IFC-файл изменён после загрузки,
        /// т.е., был ли изменён файл, чьё имя искалось в атрибутах узлов представлений IFC-файла.
        /// </summary>
        public bool IsFileChanged
        {
            get
            {
                return m_isFileChanged;
            }
            set
            {
                // The field is written first, so the lambda below reads the new value through
                // IsFileChanged when it runs.
                m_isFileChanged = value;
                // Only the first node view carries the overlay, which is normally the project
                // root. With no node views, for example after an early return in the constructor,
                // only the flag changes.
                if (IfcNodeReps.Any())
                {
                    var overlayImage = IfcNodeReps.First().OverlayImage;
                    // Dispatcher.Invoke runs the change on the image's UI thread and blocks until
                    // it is done, so the setter can be called from a worker thread. The image is
                    // shown when the file changed and hidden, not collapsed, otherwise.
                    overlayImage?.Dispatcher?.Invoke(() => {
                        overlayImage.Visibility = IsFileChanged
                        ? Visibility.Visible
                        : Visibility.Hidden;
                    });
                }
            }
        }
        
        /// <summary>
        /// Filled only by the main constructor, and stays null when GetIfcProjectEntity returns no
        /// project entity.
        /// </summary>
        private McDbEntity m_ifcProjectMcDbEntity;

        /// <summary>
        /// Свойство, хранящее ссылку на объект класса <see cref="Multicad.DatabaseServices.McDbEntity"/>, полученную 
        /// из атрибутов первого узла представления IFC-файла (объект класса IfcProject).
        /// </summary>
        public McDbEntity IfcProjectMcDbEntity
        {
            get
            {
                return m_ifcProjectMcDbEntity;
            }
            set
            {
                if (m_ifcProjectMcDbEntity == null || !m_ifcProjectMcDbEntity.Equals(value))
                {
                    m_ifcProjectMcDbEntity = value;
                }
            }
        }
        
        /// <summary>
        /// Initialised empty so that the IsFileChanged setter and GetAllNodeRepChilds work even
        /// when a constructor returns early. Position in this list equals the node's index i in the
        /// source node list.
        /// </summary>
        private List<IfcNodeRepresentation> m_ifcNodeReps = new List<IfcNodeRepresentation>();

        /// <summary>
        /// Свойство, хранящее ссылки на объекты всех корневых и дочерних узлов, прикрепленного IFC-файла.
        /// </summary>
        public List<IfcNodeRepresentation> IfcNodeReps
        {
            get
            {
                return m_ifcNodeReps;
            }
            set
            {
                // An element-by-element equal list keeps the current instance, so a caller holding
                // the old reference still sees the same list.
                if (m_ifcNodeReps == null || !m_ifcNodeReps.SequenceEqual(value))
                {
                    m_ifcNodeReps = value;
                }
            }
        }

        /// <summary>
        /// Keys are grouping value indices of the Class grouping, and each set holds the positions
        /// of the nodes in IfcNodeReps that carry that class value.
        /// </summary>
        private Dictionary<int, HashSet<int>> m_nodeIndicesByType = new Dictionary<int, HashSet<int>>();

        /// <summary>
        /// Свойство, хранящее хэш-наборы индексов узлов, сгруппированных по классу, которым присвоена дополнительная
        /// статическая ссылка в методе <see cref="DalmeDex.IfcWpf.IfcFileRepresentation.IfcFileRepresentation(Multicad.BimAccess.McBimAccess, IfcWpfWindow, IfcDocumentRepresentation, string, List{McNetIfcNode}, string)"/> для дальнейшего анализа 
        /// всех существующих типов в контексте прикрепленного IFC-файла.
        /// </summary>
        public Dictionary<int, HashSet<int>> NodeIndicesByType
        {
            get
            {
                return m_nodeIndicesByType;
            }
            set
            {
                // SequenceEqual compares key/value pairs in enumeration order, and the HashSet
                // values by reference, so a new dictionary with fresh sets always replaces the old
                // one.
                if (m_nodeIndicesByType == null || !m_nodeIndicesByType.SequenceEqual(value))
                {
                    m_nodeIndicesByType = value;
                }
            }
        }
        
        /// <summary>
        /// Positions in IfcNodeReps of the nodes for which the window's IsNonGroupingIfcNodeRep
        /// returned false, kept in ascending order as the build loop adds them.
        /// </summary>
        private List<int> m_groupingNodeIndices = new List<int>();

        /// <summary>
        /// Свойство, хранящее индексы узлов, которые годны группируемы.
        /// </summary>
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
        /// Конструктор представления IFC-файла, прикрепленного первым или последующим к IFC-документу.
        /// </summary>
        /// <param name="access">параметр Multicad.BimAccess.McBimAccess</param>
        /// <param name="ifcWindowInstance">ссылка на объект главного окна панели IFC-документа</param>
        /// <param name="docRep">ссылка на представление родительского IFC-документа</param>
        /// <param name="ifcFilePath">путь к прикрепленному IFC-файлу</param>
        /// <param name="ifcNodes">параметр List&lt;McNetIfcNode&gt;</param>
        /// <param name="virtualCatalogPath">параметр </param>
        public IfcFileRepresentation(McBimAccess access, IfcWpfWindow ifcWindowInstance, IfcDocumentRepresentation docRep, string ifcFilePath, List<McNetIfcNode> ifcNodes, string virtualCatalogPath = null) {
            // Any null argument leaves a bare object: index 0, empty lists, no entry in the
            // document's tables, and the document's counter unchanged.
            if (access == null || ifcWindowInstance == null || docRep == null || ifcFilePath == null || ifcNodes == null) {
                return;
            }
            Pelvira.AplicationServices.McContext.DebugOutputMessage("НАЧАЛОСЬ СОЗДАНИЕ ПРЕДСТАВЛЕНИЯ IFC-ФАЙЛА");
            var stopwatch = Stopwatch.StartNew();
            TreeViewProgressReporter treeViewProgressReporter = null;
            // Any exception in the build is written to the debug output and swallowed; the view is
            // left partly filled and unregistered, and the counter unchanged.
            try {
                // The node count sizes the progress bar. The steps below weigh each node at 99.5
                // while it is created and 0.25 in each of the two later passes, 100 per node in
                // all.
                treeViewProgressReporter = new TreeViewProgressReporter($"{DalmeDex.Properties.Resources.IDS_IFC_PANEL_UPDATING} {ifcFilePath}", ifcNodes.Count, docRep.IsModal);
            
            // The counter is read here and only incremented at the end of a successful build. The
            // same value is the index of every node view and the key under which this view is
            // stored in IfcFileReps.
            m_index = docRep.IfcFileRepCounter;
            m_filePath = ifcFilePath;
            // Goes through the setter so that a null or blank catalog path is stored as an empty
            // string.
            VirtualCatalogPath = virtualCatalogPath;

            McEntity ifcProjectEntity = access.GetIfcProjectEntity(docRep.Id, ifcFilePath);
            if (ifcProjectEntity != null) {
                m_ifcProjectMcDbEntity = ifcProjectEntity.DbEntity;
            }
            #region 1 фаза - заполнение словаря всех типов группировки и словаря всех групп, в которых лежат словари значений
            // Highest numeric value of the RegularGroupingTypes enum. New grouping types must be
            // numbered above it.
            int maxRegularGroupingType = Enum.GetValues(typeof(RegularGroupingTypes)).Cast<int>().Max();
            // First free grouping type index, above both the enum and the keys already in the
            // document. For example, an enum maximum of 5 and document keys up to 12 give 13.
            int maxGroupingTypeIndex = (docRep.GroupingTypes.Keys.Max() > maxRegularGroupingType ? docRep.GroupingTypes.Keys.Max() : maxRegularGroupingType) + 1;
            // Class value indices above this maximum of the predefined indices are free for class
            // names that have no predefined index.
            int maxGroupingValueIndex =
                RegularGroupingTypeIndices.Values.Max();
            // Working copy of the document's grouping types. New groupings are added here, and the
            // copy is later written back into docRep.GroupingTypes in a new order.
            Dictionary<int, GroupingElement> groupingElements =
                new Dictionary<int, GroupingElement>(docRep.GroupingTypes);
            Dictionary<string, int> propertyNamesIndices = new Dictionary<string, int>();
            // Reverse lookup from property name to grouping type index. When two types share a
            // property name, the first one enumerated wins, and types with no property name are
            // skipped.
            foreach (var groupingTypesKeyValuePair in groupingElements)
            {
                if (groupingTypesKeyValuePair.Value.PropertyName != null && !propertyNamesIndices.ContainsKey(groupingTypesKeyValuePair.Value.PropertyName))
                {
                    propertyNamesIndices.Add(groupingTypesKeyValuePair.Value.PropertyName,
                        groupingTypesKeyValuePair.Key);
                }
            }
            
            Dictionary<int, Dictionary<string, int>> groupingValuesWithPropertyNames =
                new Dictionary<int, Dictionary<string, int>>();
            // Reverse lookup, per grouping, from value text to value index, built from the
            // document's existing values so that values seen in earlier files keep their indices.
            // For a repeated text, the first index enumerated wins.
            foreach (var groupingsKeyValuePair in docRep.GroupingValues)
            {
                int groupingIndex = groupingsKeyValuePair.Key;
                if (!groupingValuesWithPropertyNames.ContainsKey(groupingIndex))
                {
                    groupingValuesWithPropertyNames.Add(groupingIndex, new Dictionary<string, int>());
                    foreach (var groupingValue in groupingsKeyValuePair.Value)
                    {
                        if (!groupingValuesWithPropertyNames[groupingIndex].ContainsKey(groupingValue.Value))
                        {
                            groupingValuesWithPropertyNames[groupingIndex].Add(groupingValue.Value, groupingValue.Key);
                        }
                    }
                }
            }

            // Local copy of the global name-to-type table. Class names resolved below are cached
            // here without changing the global table.
            Dictionary<string, IfcCommonType> localIfcCommonTypes = new Dictionary<string, IfcCommonType>(IfcCommonTypes);
            #endregion
            #region 2 фаза - заполнение словарей первоисточников
            Pelvira.AplicationServices.McContext.DebugOutputMessage("Началось создание представлений узлов");
            var stopwatch1 = Stopwatch.StartNew();
            for (int i = 0; i < ifcNodes.Count; i++) {
                McNetIfcNode ifcNode = ifcNodes[i];
                // One round trip to the BIM access per node. This is where most of the per-node
                // time of the first pass goes.
                ICollection<McDynamicProperty> listProperties =
                    access.GetNodeProperties(docRep.Id, ifcFilePath, ifcNode.Id);
                // Словарь значений, присвоенных переменным (группировкам) для анализируемого свойства анализируемого узла
                Dictionary<int, int> propertiesValues = new Dictionary<int, int>();
                foreach (McDynamicProperty dynProp in listProperties)
                {
                    // The lookup key is the lowercase "category.name". Category "IfcElement" and
                    // name "Material" give "ifcelement.material", while the showing name of a new
                    // grouping keeps the original case.
                    string propCategory = $"{dynProp.Category}.";
                    string iPropertyCategory = propCategory.ToLower();
                    string propName = dynProp.Name;
                    string iPropertyName = propName.ToLower();
                    string concatPropertyName = iPropertyCategory + iPropertyName;
                    // Попытка получить порядковый номер группы по ключу из полного имени свойства (напр., 'IFCELEMENT.MATERIAL');
                    // если не получилось, то попытаться получить порядковый номер группы по ключу из имени свойства (напр., 'MATERIAL'),
                    // если не получилось и в том и в другом случае -- завести новую группу
                    int groupingIndex = 0;
                    if (!propertyNamesIndices.TryGetValue(concatPropertyName, out groupingIndex))
                    {
                        // RegularGroupingTypeIndices is keyed by lowercase names. Here it matches
                        // a bare property name; further down it matches a class name.
                        if (!RegularGroupingTypeIndices.TryGetValue(iPropertyName, out groupingIndex))
                        {
                            // Each unmatched property takes the next free index, which is then
                            // advanced. The key is also added to propertyNamesIndices, so the same
                            // property on later nodes joins this grouping instead of making
                            // another.
                            groupingIndex = maxGroupingTypeIndex;
                            string groupingName = propCategory + propName;
                            if (!groupingElements.ContainsKey(groupingIndex))
                            {
                                groupingElements.Add(groupingIndex, new GroupingElement(groupingName, concatPropertyName));
                                if (concatPropertyName != null && !propertyNamesIndices.ContainsKey(concatPropertyName))
                                {
                                    propertyNamesIndices.Add(concatPropertyName, groupingIndex);
                                }
                            }
                            if (!docRep.GroupingValues.ContainsKey(groupingIndex))
                            {
                                docRep.GroupingValues.Add(groupingIndex, new DictionaryWithMaxKey());
                            }
                            maxGroupingTypeIndex++;
                        }
                    }

                    // A grouping found by name may not have a value table in the document yet. It
                    // gets an empty one before the table is read on the next lines.
                    if (groupingIndex != 0 && !docRep.GroupingValues.ContainsKey(groupingIndex))
                    {
                        docRep.GroupingValues.Add(groupingIndex, new DictionaryWithMaxKey());
                    }
                    // Every property value is grouped by its ToString text, and this text is
                    // matched case-sensitively against existing values below.
                    string groupingValueName = dynProp.GetValue().ToString();
                    DictionaryWithMaxKey currentGrouping = docRep.GroupingValues[groupingIndex];
                    if (!groupingValuesWithPropertyNames.ContainsKey(groupingIndex))
                    {
                        groupingValuesWithPropertyNames.Add(groupingIndex, new Dictionary<string, int>());
                    }

                    int groupingValueIndex = 0;
                    // For the Class grouping, a class name with a predefined index uses that index
                    // directly, so classes keep the same value index across files and documents.
                    if (groupingIndex == (int)RegularGroupingTypes.Class)
                    {
                        string groupingValueNameLowercase = groupingValueName.ToLower();
                        RegularGroupingTypeIndices.
                            TryGetValue(groupingValueNameLowercase, out groupingValueIndex);
                    }
                    
                    // Otherwise an existing value with the same exact text reuses its index, and
                    // only an unseen text gets a new one.
                    if (groupingValueIndex == 0 && !groupingValuesWithPropertyNames[groupingIndex].TryGetValue(groupingValueName, out groupingValueIndex))
                    {
                        if (groupingIndex == (int)RegularGroupingTypes.Class)
                        {
                            // New class values are numbered above the predefined range. With a
                            // predefined maximum of 40, a table whose highest key is 12 gives 41,
                            // and one whose highest key is 45 gives 46.
                            groupingValueIndex = maxGroupingValueIndex + 1;
                            if (currentGrouping.Any())
                            {
                                int currentMaxKey = currentGrouping.GetMaxKey();
                                if (currentMaxKey >= maxGroupingValueIndex)
                                {
                                    groupingValueIndex = currentGrouping.GetMaxKey() + 1;
                                }
                            }
                        }
                        else
                        {
                            // Other groupings number their values from 1. An empty table gives 1,
                            // and keys {1, 2, 3} give 4.
                            groupingValueIndex = 1;
                            if (currentGrouping.Count != 0)
                            {
                                groupingValueIndex = currentGrouping.GetMaxKey() + 1;
                            }
                        }
                    }
                    
                    // The text is recorded in the reverse lookup only when TryAddOverrided on the
                    // document's table returns true and the text is not already present there.
                    if (groupingValueIndex != 0 && currentGrouping.TryAddOverrided(groupingValueIndex, groupingValueName) && groupingValueName != null && !groupingValuesWithPropertyNames[groupingIndex].ContainsKey(groupingValueName)) {
                        groupingValuesWithPropertyNames[groupingIndex].Add(groupingValueName, groupingValueIndex);
                    }
                    // A node keeps one value per grouping. If two of its properties map to the
                    // same grouping, the first one read wins.
                    if (!propertiesValues.ContainsKey(groupingIndex)) {
                        propertiesValues.Add(groupingIndex, groupingValueIndex);
                    }
                    
                    #region Создание словаря типов классов, которые нужны для быстрого определения состояния чекбокса последующих растягиваний групп
                    
                    if (groupingIndex == (int)RegularGroupingTypes.Class)
                    {
                        // Stays 0 when no rule below matches, and that 0 is still cached and
                        // stored for the value index.
                        IfcCommonType nodeType = ((IfcCommonType)0);
                        string groupingValueNameLowercase = groupingValueName.ToLower();
                        // Resolved names are cached, so the chain of tests runs once per distinct
                        // class name in this file.
                        if (!localIfcCommonTypes.TryGetValue(groupingValueNameLowercase, out nodeType))
                        {
                            // The substring tests run in a fixed order, so a name that matches
                            // both the Window and Door names becomes IfcWindow. Storey, building,
                            // site and project need an exact match.
                            if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Window))
                            {
                                nodeType = IfcCommonType.IfcWindow;
                            }
                            else
                            {
                                if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Door))
                                {
                                    nodeType = IfcCommonType.IfcDoor;
                                }
                                else
                                {
                                    if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Column))
                                    {
                                        nodeType = IfcCommonType.IfcColumn;
                                    }
                                    else
                                    {
                                        if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Slab))
                                        {
                                            nodeType = IfcCommonType.IfcSlab;
                                        }
                                        else
                                        {
                                            if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Wall))
                                            {
                                                nodeType = IfcCommonType.IfcWallStandardCase;
                                            }
                                            else
                                            {
                                                if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Stair))
                                                {
                                                    nodeType = IfcCommonType.IfcStair;
                                                }
                                                else
                                                {
                                                    if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Space))
                                                    {
                                                        nodeType = IfcCommonType.IfcSpace;
                                                    }
                                                    else
                                                    {
                                                        if (groupingValueNameLowercase.Contains(IfcCommonTypeName.Roof))
                                                        {
                                                            nodeType = IfcCommonType.IfcRoof;
                                                        }
                                                        else if (groupingValueNameLowercase == IfcCommonTypeName.IfcStorey)
                                                        {
                                                            nodeType = IfcCommonType.IfcBuildingStorey;
                                                        }
                                                        else if (groupingValueNameLowercase == IfcCommonTypeName.IfcBuilding)
                                                        {
                                                            nodeType = IfcCommonType.IfcBuilding;
                                                        }
                                                        else if (groupingValueNameLowercase == IfcCommonTypeName.IfcSite)
                                                        {
                                                            nodeType = IfcCommonType.IfcSite;
                                                        }
                                                        else if (groupingValueNameLowercase == IfcCommonTypeName.IfcProject)
                                                        {
                                                            nodeType = IfcCommonType.IfcProject;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (!localIfcCommonTypes.ContainsKey(groupingValueNameLowercase))
                            {
                                localIfcCommonTypes.Add(groupingValueNameLowercase, nodeType);
                            }
                        }
                        // The document maps each class value index to one common type. The first
                        // type stored for an index is kept.
                        if (!docRep.GroupingValuesIfcCommonTypes.ContainsKey(groupingValueIndex))
                        {
                            docRep.GroupingValuesIfcCommonTypes.Add(
                                groupingValueIndex, nodeType);
                        }

                        // Records node position i under its class value index. The HashSet ignores
                        // a repeat of the same node.
                        if (NodeIndicesByType.ContainsKey(groupingValueIndex))
                        {
                            NodeIndicesByType[groupingValueIndex].Add(i);
                        }
                        else if (!NodeIndicesByType.ContainsKey(groupingValueIndex))
                        {
                            NodeIndicesByType.Add(groupingValueIndex, new HashSet<int> { i });
                        }
                    }
                    #endregion
                }
                #region Получение видимости анализируемого узла
                bool isVisible = false;
                // Starts false and takes whatever GetNodeVisibility writes back through the ref
                // argument.
                access.GetNodeVisibility(docRep.Id, ifcFilePath, ifcNode.Id, ref isVisible);
                #endregion
                // Создание узла представления узла IFC-файла
                IfcNodeRepresentation ifcNodeRep =
                    new IfcNodeRepresentation(ifcNode, i, propertiesValues, docRep.IfcFileRepCounter, isVisible);
                // Добавление его в список представлений узлов
                m_ifcNodeReps.Add(ifcNodeRep);
                // Наполнение словаря пар <Handle, IfcNoderepresentation>
                long handle = ifcNodeRep.Node.Handle;
                // Nodes with handle 0 are not registered by handle or by Guid, and are not listed
                // as hidden objects.
                if (handle != 0)
                {
                    // The first view registered for a handle or Guid stays. A node already
                    // registered by an earlier file keeps pointing to that file's view.
                    if (!docRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                    {
                        docRep.HandlesWithIfcNodeReps.Add(handle, ifcNodeRep);
                    }

                    if (!isVisible)
                    {
                        docRep.HiddenObjectHandles.Add(handle);
                    }
                    // Наполнение словаря пар <GuidIId, IfcNoderepresentation>
                    Guid guid = ifcNodeRep.Node.Id;
                    if (!docRep.GuidsWithIfcNodeReps.ContainsKey(guid))
                    {
                        docRep.GuidsWithIfcNodeReps.Add(guid, ifcNodeRep);
                    }
                }
                string globalId = ifcWindowInstance.GetIfcNodeRepGlobalId(ifcNodeRep);
                // Global ids are registered whatever the handle, and empty ids are skipped. As
                // above, the first view registered for an id stays.
                if (!string.IsNullOrEmpty(globalId) && !docRep.GlobalIdsWithIfcNodeReps.ContainsKey(globalId))
                {
                    docRep.GlobalIdsWithIfcNodeReps.Add(globalId, ifcNodeRep);
                }
                
                if (!ifcWindowInstance.IsNonGroupingIfcNodeRep(ifcNodeRep))
                {
                    m_groupingNodeIndices.Add(i);
                }

                if (treeViewProgressReporter != null)
                {
                    treeViewProgressReporter.DoStep(99.5);
                }
            }

            stopwatch1.Stop();
            Pelvira.AplicationServices.McContext.DebugOutputMessage($"Завершилось создание представлений узлов. Затраченное время: {Math.Round(stopwatch1.Elapsed.TotalMilliseconds / 1000, 3)} сек.");
            Pelvira.AplicationServices.McContext.DebugOutputMessage("Началось наполнение наборов дочерних представлений узлов");
            var stopwatch2 = Stopwatch.StartNew();
            // ChildrenIndices are positions in this file's node list. Indices outside the list are
            // ignored, so a broken reference drops a child instead of throwing.
            foreach (IfcNodeRepresentation ifcNodeRep in m_ifcNodeReps) {
                foreach (int childIndex in ifcNodeRep.Node.ChildrenIndices) {
                    if (childIndex >= 0 && childIndex < m_ifcNodeReps.Count) {
                        ifcNodeRep.Childs.Add(m_ifcNodeReps[childIndex]);
                    }
                }
                // Descendants are collected from ChildrenIndices, not from Childs, so the result
                // does not depend on how far this loop has filled Childs.
                ifcNodeRep.AllChilds = GetAllNodeRepChilds(ifcNodeRep);
                ifcNodeRep.CheckBoxState = ifcWindowInstance.DetermineCheckBoxStateByNodeChilds(ifcNodeRep, ifcNodeRep.AllChilds);
                if (treeViewProgressReporter != null)
                {
                    treeViewProgressReporter.DoStep(0.25);
                }
            }
            stopwatch2.Stop();
            Pelvira.AplicationServices.McContext.DebugOutputMessage($"Завершилось наполнение наборов дочерних представлений узлов. Затраченное время: {Math.Round(stopwatch2.Elapsed.TotalMilliseconds / 1000, 3)} сек.");
            Pelvira.AplicationServices.McContext.DebugOutputMessage("Началась сортировка словаря типов группировки по наименованию свойства");
            var stopwatch3 = Stopwatch.StartNew();
            // Rebuilds the document's grouping types in insertion order: the regular types first,
            // in the order of RegularGroupingTypesDictionary, then all others sorted by
            // ShowingName. Every old entry survives, because the working copy was taken before
            // Clear.
            docRep.GroupingTypes.Clear();
            foreach (var keyValuePair in RegularGroupingTypesDictionary)
            {
                if (!docRep.GroupingTypes.ContainsKey(keyValuePair.Key))
                {
                    docRep.GroupingTypes.Add(keyValuePair.Key, keyValuePair.Value);
                }
                // Removing the regular keys from the working copy keeps them out of the sorted
                // tail, so they are not placed a second time.
                groupingElements.Remove(keyValuePair.Key);
            }
            groupingElements = groupingElements.OrderBy(x => x.Value.ShowingName).ToDictionary(x => x.Key, x => x.Value);
            foreach (var keyValuePair in groupingElements)
            {
                if (!docRep.GroupingTypes.ContainsKey(keyValuePair.Key))
                {
                    docRep.GroupingTypes.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            stopwatch3.Stop();
            Pelvira.AplicationServices.McContext.DebugOutputMessage($"Завершилась сортировка словаря типов группировки по наименованию свойства. Затраченное время: {Math.Round(stopwatch3.Elapsed.TotalMilliseconds / 1000, 3)} сек.");
            Pelvira.AplicationServices.McContext.DebugOutputMessage("Началась сортировка словаря значений по значению");
            var stopwatch4 = Stopwatch.StartNew();
            foreach (int groupingIndex in docRep.GroupingValues.Keys)
            {
                Dictionary<int, string> groupingValues = docRep.GroupingValues[groupingIndex];
                groupingValues = groupingValues.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
            }
            stopwatch4.Stop();
            Pelvira.AplicationServices.McContext.DebugOutputMessage($"Завершилась сортировка словаря значений по значению. Затраченное время: {Math.Round(stopwatch4.Elapsed.TotalMilliseconds / 1000, 3)} сек.");
            Pelvira.AplicationServices.McContext.DebugOutputMessage("Началось наполнение списков индексов родителей и определение статусов удаления представлений узлов");
            var stopwatch5 = Stopwatch.StartNew();
            // Наполнение списков индексов родителей и определение статусов удаления представлений узлов
            for (int i = 0; i < m_ifcNodeReps.Count; i++)
            {
                IfcNodeRepresentation ifcNodeRep = m_ifcNodeReps[i];
                // Parent indices come from each parent's child list. A node listed under several
                // parents ends up with the last one in list order, and a node under no parent
                // keeps its default.
                foreach (int childIndex in m_ifcNodeReps[i].Node.ChildrenIndices)
                {
                    if (childIndex >= 0 && childIndex < m_ifcNodeReps.Count)
                    {
                        m_ifcNodeReps[childIndex].ParentIndex = i;
                    }
                }
                // A node is marked erased when its handle appears in the document's
                // ErasedObjectHandles.
                m_ifcNodeReps[i].Erased = docRep.ErasedObjectHandles.Contains(m_ifcNodeReps[i].Node.Handle);
                if (treeViewProgressReporter != null)
                {
                    treeViewProgressReporter.DoStep(0.25);
                }
            }
            stopwatch5.Stop();
            Pelvira.AplicationServices.McContext.DebugOutputMessage($"Завершилось наполнение списков индексов родителей и определение статусов удаления представлений узлов. Затраченное время: {Math.Round(stopwatch5.Elapsed.TotalMilliseconds / 1000, 3)} сек.");
            // Only a build that gets this far is stored. If the counter key is already taken, this
            // view is not stored, but the counter still advances.
            if (!docRep.IfcFileReps.ContainsKey(docRep.IfcFileRepCounter))
            {
                docRep.IfcFileReps.Add(docRep.IfcFileRepCounter, this);
            }
            docRep.IfcFileRepCounter++;
            // Flags the document so that its modal copy is rebuilt and picks up this new file.
            docRep.IsNeedUpdateModalDocRep = true;
            #endregion
            }
            
            catch (Exception exception)
            {
                Pelvira.AplicationServices.McContext.DebugOutputMessage(exception);
                // The node views of a build that failed are taken back out of the document's
                // tables, so that no handle or id leads to a view that is not registered.
                HashSet<IfcNodeRepresentation> failedNodeReps = new HashSet<IfcNodeRepresentation>(m_ifcNodeReps);
                // ToList takes a snapshot first, because entries cannot be removed from a
                // dictionary while it is being enumerated. Hidden handles are dropped together
                // with their handle entries.
                foreach (var item in docRep.HandlesWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                {
                    docRep.HandlesWithIfcNodeReps.Remove(item.Key);
                    docRep.HiddenObjectHandles.Remove(item.Key);
                }
                foreach (var item in docRep.GuidsWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                    docRep.GuidsWithIfcNodeReps.Remove(item.Key);
                // Grouping types, grouping values and class common types that were added before
                // the failure stay in the document.
                foreach (var item in docRep.GlobalIdsWithIfcNodeReps.Where(x => failedNodeReps.Contains(x.Value)).ToList())
                    docRep.GlobalIdsWithIfcNodeReps.Remove(item.Key);
            }

            // Reached after both success and failure. The reporter is null only when its own
            // constructor threw.
            if (treeViewProgressReporter != null)
            {
                treeViewProgressReporter.Stop();
            }

            stopwatch.Stop();
            Pelvira.AplicationServices.McContext.DebugOutputMessage($"ЗАВЕРШИЛОСЬ СОЗДАНИЕ ПРЕДСТАВЛЕНИЯ IFC-ФАЙЛА. Затраченное время: {Math.Round(stopwatch.Elapsed.TotalMilliseconds / 1000, 3)} сек.");
        }
        
        /// <summary>
        /// Конструктор представления IFC-файла по указанному первому.
        /// В этом конструкторе из первого представления IFC-файла извлекается меньше
        /// информации, чтобы не тратить время.
        /// </summary>
        /// <param name="ifcDocRep">параметр</param>
        /// <param name="ifcFileRep">параметр</param>
        public IfcFileRepresentation(IfcDocumentRepresentation ifcDocRep, IfcFileRepresentation ifcFileRep)
        {
            // Copies only for a modal document. Otherwise the object keeps its defaults and is not
            // filled.
            if (ifcDocRep == null || !ifcDocRep.IsModal) return;
            m_filePath = ifcFileRep.FilePath;
            m_groupingNodeIndices = new List<int>(ifcFileRep.GroupingNodeIndices);
            m_ifcNodeReps = new List<IfcNodeRepresentation>();
            foreach (var ifcNodeRep in ifcFileRep.IfcNodeReps)
            {
                // Each copy shares the source's Node object but gets its own property-values
                // dictionary, and starts hidden and unchecked.
                IfcNodeRepresentation newIfcNodeRep = new IfcNodeRepresentation(ifcNodeRep.Node, ifcNodeRep.NodeIndex,
                    new Dictionary<int, int>(ifcNodeRep.PropertiesValues), ifcFileRep.Index, false)
                {
                    ParentIndex = ifcNodeRep.ParentIndex, 
                    Visibility = false,
                    CheckBoxState = false
                };
                bool erased = false;
                var groupingIndex = (int)RegularGroupingTypes.Class;
                // A Class-grouped node with handle 0 and a class value that is not in
                // NonGroupingTypes is marked erased. Every other node takes its erased flag from
                // the document's ErasedObjectHandles.
                if (newIfcNodeRep.PropertiesValues.ContainsKey(groupingIndex))
                {
                    var groupingValueIndex = newIfcNodeRep.PropertiesValues[groupingIndex];
                    if (newIfcNodeRep.Node.Handle == 0 && !NonGroupingTypes.ContainsKey(groupingValueIndex))
                    {
                        newIfcNodeRep.Erased = true;
                        erased = true;
                    }
                }
                if (!erased)
                {
                    newIfcNodeRep.Erased = ifcDocRep.ErasedObjectHandles.Contains(newIfcNodeRep.Node.Handle);
                }
                long handle = newIfcNodeRep.Node.Handle;
                // Registration into the document's lookups follows the same rules as in the main
                // constructor: handle 0 is skipped, and the first view registered for a key stays.
                // Global ids and hidden handles are not registered here.
                if (handle != 0)
                {
                    if (!ifcDocRep.HandlesWithIfcNodeReps.ContainsKey(handle))
                    {
                        ifcDocRep.HandlesWithIfcNodeReps.Add(handle, newIfcNodeRep);
                    }
                    Guid guid = newIfcNodeRep.Node.Id;
                    if (!ifcDocRep.GuidsWithIfcNodeReps.ContainsKey(guid))
                    {
                        ifcDocRep.GuidsWithIfcNodeReps.Add(guid, newIfcNodeRep);
                    }
                }
                m_ifcNodeReps.Add(newIfcNodeRep);
            }
            // Child links are rebuilt by NodeIndex. This needs each source node's NodeIndex to
            // equal its position in the list, which holds for views built by the main constructor.
            foreach (IfcNodeRepresentation ifcNodeRep in ifcFileRep.IfcNodeReps)
            {
                int parentIndex = ifcNodeRep.NodeIndex;
                foreach (var child in ifcNodeRep.Childs)
                {
                    m_ifcNodeReps[parentIndex].Childs.Add(m_ifcNodeReps[child.NodeIndex]);
                }
                foreach (var allChild in ifcNodeRep.AllChilds)
                {
                    m_ifcNodeReps[parentIndex].AllChilds.Add(m_ifcNodeReps[allChild.NodeIndex]);
                }
            }
            
            // The project entity and the IsFileChanged flag are not copied. This constructor
            // neither adds the new view to IfcFileReps nor changes the document's counter.
            m_index = ifcFileRep.Index;
            m_nodeIndicesByType = new Dictionary<int, HashSet<int>>();
            foreach (var keyValuePair in ifcFileRep.NodeIndicesByType)
            {
                if (!m_nodeIndicesByType.ContainsKey(keyValuePair.Key))
                {
                    // Each set is copied, so later changes to one view's type index sets do not
                    // reach the other view.
                    m_nodeIndicesByType.Add(keyValuePair.Key, new HashSet<int>(keyValuePair.Value));
                }
            }
            m_virtualCatalogPath = ifcFileRep.VirtualCatalogPath;
        }

        /// <summary>
        /// Depth-first, pre-order collection: each child comes right before its own descendants.
        /// Children [1, 2] of a node, with node 1 having child 3, give [1, 3, 2]. A node reachable
        /// through two parents appears once for each path.
        /// </summary>
        private List<IfcNodeRepresentation> GetAllNodeRepChilds(IfcNodeRepresentation nodeRep) {
            var resultList = new List<IfcNodeRepresentation>();
            if (nodeRep.Node.ChildrenIndices.Count != 0)
            {
                foreach (var childIndex in nodeRep.Node.ChildrenIndices)
                {
                    // Indices outside the node list are skipped, the same rule the linking passes
                    // in the constructor follow.
                    if (childIndex >= 0 && childIndex < m_ifcNodeReps.Count)
                    {
                        IfcNodeRepresentation childRep = m_ifcNodeReps[childIndex];
                        if (childRep != null)
                        {
                            resultList.Add(childRep);
                            resultList.AddRange(GetAllNodeRepChilds(childRep));
                        }
                    }
                }
            }
            return resultList;
        }
    }
}
