using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Linq;
using Pelvira.AplicationServices;

namespace CalvoNia
{
    /// <summary>
    /// Библиотека, которую можно загрузить. Категории, свойства которой будут объединены с текствой библиотекой.
    /// </summary>
    public class McXPropLibrary : IDisposable
    {
        #region About Properties Text

        protected const string m_PropertiesXMLFormat = "McXPropItems_XML_Format";

        #endregion

        #region Properties

        /// <summary>
        /// Виртуальный корневой узел с категориями и свойствами
        /// </summary>
        protected McXLibNode m_LibNodeVirtualRoot;

        /// <summary>
        /// Виртуальный корневой узел с категориями и свойствами
        /// </summary>
        public McXLibNode VirtualRoot
        {
            get { return m_LibNodeVirtualRoot; }
        }


        /// <summary>
        /// XML документ, содержащий категории и свойства
        /// </summary>
        protected XmlDocument m_xDoc;

        /// <summary>
        /// XML документ, содержащий категории и свойства
        /// </summary>
        public XmlDocument Doc
        {
            get { return m_xDoc; }
        }


        /// <summary>
        /// XML элемент документа, содержащий категории и свойства
        /// </summary>
        protected XmlNode m_xRoot;
        /// <summary>
        /// XML элементdocument, содержащий категории и свойства
        /// </summary>
        public XmlNode Root
        {
            get { return m_xRoot; }
        }

        /// <summary>
        /// Количество свойст в библиотеке
        /// </summary>
        protected int m_nPropertyCount;
        /// <summary>
        /// Количество свойст в библиотеке
        /// </summary>
        public int PropertyCount
        {
            get { return m_nPropertyCount; }
        }


        /// <summary>
        /// Количество категорий в библиотеке
        /// </summary>
        protected int m_nGroupCount;
        /// <summary>
        /// Количество категорий в библиотеке
        /// </summary>
        public int GroupCount
        {
            get { return m_nGroupCount; }
        }

        /// <summary>
        /// Количество таблиц в библиотеке
        /// </summary>
        protected int m_nTableCount;
        /// <summary>
        /// Количество таблиц в библиотеке
        /// </summary>
        public int TableCount
        {
            get { return m_nTableCount; }
        }



        /// <summary>
        /// Коллекция содержит комбинации "уникальный идетификатор свойства; свойство"
        /// </summary>
        protected Dictionary<long, McXLibNode> m_mapLibNodes = new Dictionary<long, McXLibNode>();

        /// <summary>
        /// Коллекция содержит комбинации "внутреннее имя свойства; уникальный идетификатор свойства"
        /// </summary>
        protected Dictionary<String, long> m_mapSystemName2Tag = new Dictionary<string, long>();

        /// <summary>
        /// Коллекция содержит комбинации "уникальный идетификатор свойства; уникальный идетификатор свойства"
        /// </summary>
        protected Dictionary<String, long> m_mapUniqueId2Tag = new Dictionary<string, long>();

        /// <summary>
        /// Начало минимального значения тега
        /// </summary>
        protected long m_Tag = 1001;

        /// <summary>
        /// Множество всех имен групп (пользовательских)
        /// </summary>
        protected Dictionary<String, int> m_mapGroupDisplayNames = new Dictionary<string, int>();

        /// <summary>
        /// Множество всех имен таблиц (пользовательских)
        /// </summary>
        protected Dictionary<String, int> m_mapTableDisplayNames = new Dictionary<string, int>();


        /// <summary>
        /// Множество всех имен свойств (пользовательских)
        /// </summary>
        protected Dictionary<String, int> m_mapPropDisplayNames = new Dictionary<string, int>();

        /// <summary>
        /// Множество всех имен свойств (внутренних)
        /// </summary>
        protected Dictionary<String, int> m_mapPropSystemNames = new Dictionary<string, int>();


        #endregion

        #region Constructor

        /// <summary>
        /// Конструктор. При вызове устанавливается свойства VirtualRoot
        /// </summary>
        /// <param name="xDoc">XML документ с категориями и свойствами</param>
        /// <param name="xRoot">XML корневой узел в xDoc с категориями и свойствами</param>
        public McXPropLibrary(XmlDocument xDoc, XmlNode xRoot)
        {
            m_xDoc = xDoc;
            m_xRoot = xRoot;
            m_LibNodeVirtualRoot = new McXLibNode();

            if (m_xRoot != null)
            {
                // предварительная библиотека - UserProperties
                m_LibNodeVirtualRoot.xNode = m_xRoot.SelectSingleNode("UserProperties");
            }
        }

        #endregion


        #region Destructor

        /// <summary>
        /// Деструктор
        /// </summary>
        public void Dispose()
        {
            if (m_xRoot != null)
                m_xRoot = null;
            if (m_xDoc != null)
                m_xDoc = null;
            if (m_LibNodeVirtualRoot != null)
                m_LibNodeVirtualRoot.SubNodes.Clear();


            m_mapSystemName2Tag.Clear();
            m_mapLibNodes.Clear();
            m_mapUniqueId2Tag.Clear();
            m_mapGroupDisplayNames.Clear();
            m_mapTableDisplayNames.Clear();
            m_mapPropDisplayNames.Clear();
            m_mapPropSystemNames.Clear();

        }

        #endregion

        #region Access

        /// <summary>
        /// Возвращает список категорий библиотеки
        /// </summary>
        /// <returns></returns>
        public XmlNodeList GetRootGroupList()
        {
            if (m_xRoot == null)
                return null;

            XmlNodeList groups = null;
            XmlNode xUserProps = m_xRoot.SelectSingleNode("UserProperties");
            if (xUserProps != null)
                groups = xUserProps.SelectNodes("group");
            // An empty user list is treated like a missing one so that the system groups are used
            // as a fallback.
            if (groups != null && groups.Count == 0)
                groups = null;

            if (groups == null)
            {
                XmlNode xSysProps = m_xRoot.SelectSingleNode("SystemProperties");
                if (xSysProps != null)
                    groups = xSysProps.SelectNodes("group");
            }

            return groups;
        }

        /// <summary>
        /// Возвращает неповторяющийся код тега
        /// </summary>
        /// <returns>Неповторяющийся код тега</returns>
        public long GetFreeTag()
        {
            // Post-increment: the first call returns 1001, the next 1002. Tags are unique only
            // within one library instance.
            return m_Tag++;
        }

        /// <summary>
        /// Возвращает неповторяющееся имя группы
        /// </summary>
        /// <returns>Неповторяющееся имя группы</returns>
        public String GetFreeGroupDisplayName(String optionalName)
        {
            // An empty optionalName falls back to a resource prefix. The counter starts at 1, so
            // with prefix "Cat" and "Cat1" taken the result is "Cat2". Only exact matches in the
            // reference-counted map block a name.
            String fmtName = optionalName != String.Empty ? optionalName : Properties.Resources.IDS_CATEGORY;
            int i = 0;
            String name = String.Empty;
            do
            {
                name = fmtName + (++i).ToString(McContext.GetCulture());
            } while (m_mapGroupDisplayNames.Keys.Contains(name));

            return name;
        }

        /// <summary>
        /// Возвращает неповторяющееся имя таблицы
        /// </summary>
        /// <returns>Неповторяющееся имя таблицы</returns>
        public String GetFreeTableDisplayName(String optionalName)
        {
            String fmtName = optionalName != String.Empty ? optionalName : Properties.Resources.IDS_TABLE;
            int i = 0;
            String name = String.Empty;
            do
            {
                name = fmtName + (++i).ToString(McContext.GetCulture());
            } while (m_mapTableDisplayNames.Keys.Contains(name));

            return name;
        }

        /// <summary>
        /// Возвращает неповторяющееся имя пользовательского свойства
        /// </summary>
        /// <returns>Неповторяющееся имя пользовательского свойства</returns>
        public String GetFreePropertyDisplayName(String optionalName)
        {
            String fmtName = optionalName != String.Empty ? optionalName : Properties.Resources.IDS_SHORT_USER_NAME;
            int i = 0;
            String name = String.Empty;
            do
            {
                name = fmtName + (++i).ToString(McContext.GetCulture());
            } while (m_mapPropDisplayNames.Keys.Contains(name));

            return name;
        }

        /// <summary>
        /// Возвращает неповторяющееся внутреннее имя пользовательского свойства
        /// </summary>
        /// <returns>Неповторяющееся внутреннее имя пользовательского свойства</returns>
        public String GetFreePropertySystemName(String optionalName)
        {
            String fmtName = optionalName != String.Empty ? optionalName : Properties.Resources.IDS_SHORT_SYSTEM_NAME;
            int i = 0;
            String name = String.Empty;
            do
            {
                name = fmtName + (++i).ToString(McContext.GetCulture());
            } while (m_mapPropSystemNames.Keys.Contains(name));

            return name;
        }

        /// <summary>
        /// Добавляет узел в библиотеку
        /// </summary>
        /// <param name="libNode">Добавляемый узел</param>
        /// <returns>Добавляет узел в библиотеку и возвращает true, если узел добавлен успешно</returns>
        public bool AddLibraryNode(McXLibNode libNode)
        {
            // Null node or missing XML node is rejected before any map is touched, so a failed add
            // leaves every counter unchanged.
            if (libNode == null || libNode.xNode == null)
                return false;

            // Узел в библиотеку не был добавлен
            if (m_mapLibNodes.Keys.Contains(libNode.tag))
                return false;
            // Внутреннее системное имя отсутствует в библиотеке
            if (m_mapSystemName2Tag.Keys.Contains(libNode.SystemName))
                return false;

            // Both maps are filled before the kind-specific counters, so a node that reaches this
            // point is always counted once.
            m_mapLibNodes.Add(libNode.tag, libNode);
            m_mapSystemName2Tag.Add(libNode.SystemName, libNode.tag);

            // The node kind is taken from the XML element name, not from which Init method built
            // the node; an element other than group, table or prop is indexed but counted nowhere.
            String nodeName = libNode.xNode.Name;
            if ("group" == nodeName)
            {
                m_nGroupCount++;

                int nValues = 0;
                // Display names are reference-counted rather than stored as a set, so two groups
                // sharing a name need two removals before the name becomes free again.
                if (m_mapGroupDisplayNames.TryGetValue(libNode.DisplayName, out nValues))
                    m_mapGroupDisplayNames[libNode.DisplayName] = ++nValues;
                else
                    m_mapGroupDisplayNames.Add(libNode.DisplayName, 1);
            }
            else if ("table" == nodeName)
            {
                m_nTableCount++;

                int nValues = 0;
                if (m_mapTableDisplayNames.TryGetValue(libNode.DisplayName, out nValues))
                    m_mapTableDisplayNames[libNode.DisplayName] = ++nValues;
                else
                    m_mapTableDisplayNames.Add(libNode.DisplayName, 1);
            }
            else if ("prop" == nodeName) 
            {
                m_nPropertyCount++;

                Int32 nValues = 0;
                if (m_mapPropDisplayNames.TryGetValue(libNode.DisplayName, out nValues))
                    m_mapPropDisplayNames[libNode.DisplayName] = ++nValues;
                else
                    m_mapPropDisplayNames.Add(libNode.DisplayName, 1);

                // The system-name counter for properties is kept separately from
                // m_mapSystemName2Tag so GetFreePropertySystemName sees only property names.
                if (m_mapPropSystemNames.TryGetValue(libNode.SystemName, out nValues))
                    m_mapPropSystemNames[libNode.SystemName] = ++nValues;
                else
                    m_mapPropSystemNames.Add(libNode.SystemName, 1);
            }

            //добавление информации о существующих свойствах в карту тегов для
            //уникального идентификатора существующего свойства
            String uniqueId = XTool.GetAttributeValue(libNode.xNode, "UniqueId");
            // A repeated UniqueId maps to the most recently added node.
            if (uniqueId != String.Empty)
                m_mapUniqueId2Tag[uniqueId] = libNode.tag;

            return true;
        }

        /// <summary>
        /// Удаляет узел из библиотеки
        /// </summary>
        /// <param name="libNode">Удаляемый узел</param>
        /// <returns>Удаляет узел из библиотеки и возвращает true, если узел удален успешно</returns>
        public bool RemoveLibraryNode(McXLibNode libNode)
        {
            if (libNode == null)
                return false;

            // Remove on a missing key returns false without throwing, so removing a node that was
            // never added still returns true and still decrements the counts below.
            m_mapLibNodes.Remove(libNode.tag);
            m_mapSystemName2Tag.Remove(libNode.SystemName);
            if (libNode.xNode != null)
            {
                String uniqueId = XTool.GetAttributeValue(libNode.xNode, "UniqueId");
                long uniqueTag;
                if (uniqueId != String.Empty && m_mapUniqueId2Tag.TryGetValue(uniqueId, out uniqueTag) && uniqueTag == libNode.tag)
                    m_mapUniqueId2Tag.Remove(uniqueId);
            }

            // Tables are recognised by the element name; otherwise kind is decided by value
            // being null, since InitGroupNode and InitTableNode both leave value null.
            if (libNode.xNode != null && libNode.xNode.Name == "table")
            {
                m_nTableCount--;

                int nValues = 0;
                if (m_mapTableDisplayNames.TryGetValue(libNode.DisplayName, out nValues))
                {
                    if (--nValues > 0)
                        m_mapTableDisplayNames[libNode.DisplayName] = nValues;
                    else
                        m_mapTableDisplayNames.Remove(libNode.DisplayName);
                }
            }
            else if (libNode.value == null)
            {
                m_nGroupCount--;

                int nValues = 0;
                if (m_mapGroupDisplayNames.TryGetValue(libNode.DisplayName, out nValues))
                {
                    // Counter goes down by one per removal; the key is dropped at zero so the
                    // Free*DisplayName loops can hand the name out again.
                    if (--nValues > 0)
                        m_mapGroupDisplayNames[libNode.DisplayName] = nValues;
                    else
                        m_mapGroupDisplayNames.Remove(libNode.DisplayName);
                }
            }
            else
            {
                m_nPropertyCount--;

                int nValues = 0;
                if (m_mapPropDisplayNames.TryGetValue(libNode.DisplayName, out nValues))
                {
                    if (--nValues > 0)
                        m_mapPropDisplayNames[libNode.DisplayName] = nValues;
                    else
                        m_mapPropDisplayNames.Remove(libNode.DisplayName);
                }

                if (m_mapPropSystemNames.TryGetValue(libNode.SystemName, out nValues))
                {
                    if (--nValues > 0)
                        m_mapPropSystemNames[libNode.SystemName] = nValues;
                    else
                        m_mapPropSystemNames.Remove(libNode.SystemName);
                }
            }

            return true;
        }

        /// <summary>
        /// Возвращает узел библиотеки по уникальному коду узла 
        /// </summary>
        /// <param name="Tag">Уникальный код узла</param>
        /// <returns>Возвращает узел библиотеки, или null, если узел по указанному коду не найден; 
        /// если tag = 0, то возвращает фиктивный корневой узел
        /// </returns>
        public McXLibNode GetLibraryNode(long Tag)
        {
            McXLibNode libNode = null;
            if (m_mapLibNodes.TryGetValue(Tag, out libNode))
                return libNode;
            // Tag 0 is never handed out by GetFreeTag, which starts at 1001, so a lookup for 0
            // falls through the map and yields the virtual root.
            if (Tag == 0)
                return m_LibNodeVirtualRoot;

            return null;
        }

        /// <summary>
        /// Возвращает тег свойства по внутреннему имени свойства
        /// </summary>
        /// <param name="name">Внутреннее имя свойства</param>
        /// <returns>
        /// Возвращает тег свойства; если свойство по указанному имени не обнаружено
        /// то возвращает -1
        /// </returns>
        public long GetPropertyTag4SystemName(String name)
        {
            long Tag = -1;
            // Dictionary.TryGetValue throws on a null key, so a null name raises rather than
            // returning -1.
            if (m_mapSystemName2Tag.TryGetValue(name, out Tag))
                return Tag;

            return -1;
        }

        /// <summary>
        /// Возвращает тег свойства по уникальному идентификатору существующего свойства
        /// </summary>
        /// <param name="name">уникальный идентификатор существующего свойства</param>
        /// <returns>
        /// Возвращает тег свойства; если свойство по указанному идентификатору не обнаружено
        /// то возвращает -1
        /// </returns>
        public long GetPropertyTag4UniqueId(String sId)
        {
            long Tag = -1;
            // Same as above: a null sId throws instead of returning -1.
            if (m_mapUniqueId2Tag.TryGetValue(sId, out Tag))
                return Tag;

            return -1;
        }


        /// <summary>
        /// Проставляет значения UniqueId всем существующим свойствам из библиотеки библиотеки.
        /// </summary>
        /// <returns>
        /// Возвращает количество вновь созданных атрибутов UniqueId.
        /// </returns>
        public int InitializeUniqueId()
        {
            int nUniqueId = 0;
            // Ids are numbered 1, 2, 3... in dictionary enumeration order and overwrite any
            // UniqueId already present; for three nodes they get "1", "2", "3".
            foreach (KeyValuePair<long, McXLibNode> pair in m_mapLibNodes)
                XTool.AddCreateAttribute(pair.Value.xNode, "UniqueId", (++nUniqueId).ToString(McContext.GetCulture()));
            
            // The return value is the number of nodes, which equals the number of attributes
            // written by the loop.
            return m_mapLibNodes.Count;
        }

        /// <summary>
        /// Убирает значения UniqueId всем свойствам из библиотеки.
        /// </summary>
        /// <returns>
        /// Возвращает количество обрабатываемых атрибутов UniqueId.
        /// </returns>
        public int RemoveUniqueId()
        {
            // RemoveNamedItem on an absent attribute returns null without throwing, so nodes
            // lacking UniqueId are skipped harmlessly; m_mapUniqueId2Tag is not cleared here.
            foreach (KeyValuePair<long, McXLibNode> pair in m_mapLibNodes)
                pair.Value.xNode.Attributes.RemoveNamedItem("UniqueId");

            return m_mapLibNodes.Count;
        }

        #endregion


        #region Buffer-Handle

        /// <summary>
        /// Переводит текст в список узлов библиотеки
        /// </summary>
        /// <param name="sFmtText">буфер, содержащий XML-документ свойств</param>
        /// <returns>
        /// Возвращает список узлов свойств, 
        /// или null в случае ошибки
        /// </returns>
        public static McXLibNode Text2LibNodes(String sFmtText)
        {
            if (sFmtText == null)
                return null;

            McXLibNode LibNodeDummy = new McXLibNode();
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // External entities and DTD references are not resolved while loading dropped
                // text.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(sFmtText);
                // The root element name must equal m_PropertiesXMLFormat, the same name
                // LibNodes2Text writes; otherwise xRoot is null.
                XmlNode xRoot = xDoc.SelectSingleNode(m_PropertiesXMLFormat);
                McXPropLibrary lib = new McXPropLibrary(xDoc, xRoot);
                // Dummy node is attached to a temporary library only for loading; the returned
                // dummy outlives lib.Dispose.
                lib.VirtualRoot.SubNodes.Add(LibNodeDummy);
                XTool.LoadProperyGroup(xRoot, LibNodeDummy, lib);
                for (int i = 0; i < LibNodeDummy.SubNodes.Count; i++)
                {
                    McXLibNode node = LibNodeDummy.SubNodes[i];
                    // Tags from the temporary library are replaced with the tag of the same system
                    // name in the main library, or -1 if that library has no such name.
                    node.tag = CalvoNia.Main.XLibrary.GetPropertyTag4SystemName(node.SystemName);
                }
                lib.Dispose();
            }
            catch (Exception ex)
            {
                // Any parse or load error is logged and reported as null, so callers cannot tell a
                // bad buffer from a null input.
                McContext.DebugOutputMessage(ex);
                return null;
            }

            return LibNodeDummy;
        }


        /// <summary>
        /// Переводит список узлов библиотеки в XML-документ, возвращаемый в буфер
        /// </summary>
        /// <returns>
        /// Возвращает стороку XML-кода свойств по переданному списку и кол-во переведенных записей, 
        /// или string = null в случае ошибки 
        /// </returns>
        public static int LibNodes2Text(List<McXLibNode> listLibNodes, ref String strXml)
        {
            if(listLibNodes == null)
                return 0;
			// For a null or empty list strXml is left as it was and 0 is returned.
			if(listLibNodes.Count == 0)
				return 0;

            String sHeader = m_PropertiesXMLFormat;
            int nHandle = 0;

            StringBuilder sbAllXmlProps = new StringBuilder();
            sbAllXmlProps.AppendFormat(McContext.GetCulture(),"<{0}>", sHeader);

            for (int i = 0; i < listLibNodes.Count; i++)
            {
                McXLibNode LibNode = listLibNodes[i];
                if (LibNode != null)
                {
                    if (LibNode.xNode != null)
                    {
                        //ставим свойствам группы, если надо
                        if (XTool.GetAttribute(LibNode.xNode, "group") == null)
                        {
                            String sGroup = XTool.GetAttributeValue(LibNode.xNode.ParentNode, "name");
                            //иногда value у свойств группы не null
                            if (sGroup == String.Empty && LibNode.xNode.ParentNode.ParentNode != null)
                                sGroup = XTool.GetAttributeValue(LibNode.xNode.ParentNode.ParentNode, "name");
                            XTool.AddCreateAttribute(LibNode.xNode, "group", sGroup);
                        }

                        //ставим свойствам таблиц и возвращаем их в библиотеку 
                        if (LibNode.xNode.Name == "table")
                        {
                            String tableSysName = XTool.GetAttributeValue(LibNode.xNode, "sysName");
                            String sSyncIndex = XTool.GetAttributeValue(LibNode.xNode, "syncIndex");

                            // Children of a dragged table get the table system name and syncIndex
                            // so each item can be matched to its table after drop.
                            foreach (XmlNode subNode in LibNode.xNode.ChildNodes)
                            {
                                XTool.AddCreateAttribute(
                                    subNode, "table", tableSysName);
                                XTool.AddCreateAttribute(
                                    subNode, "syncIndex", sSyncIndex);
                            }
                        }
                        else if (LibNode.xNode.ParentNode.Name == "table")
                        {
                            String tableSysName = XTool.GetAttributeValue(LibNode.xNode.ParentNode, "sysName");
                            XTool.AddCreateAttribute(
                                LibNode.xNode, "table", tableSysName);
                            String sSyncIndex = XTool.GetAttributeValue(LibNode.xNode.ParentNode, "syncIndex");
                            XTool.AddCreateAttribute(
                                LibNode.xNode, "syncIndex", sSyncIndex);
                        }

                        //добавили в буфер XML*Handle код выделенного св-ва  с категорией свойств
                        sbAllXmlProps.Append(LibNode.xNode.OuterXml);


                        //возвращаем атрибуты обратно из Handle в Library
                        {
                            XmlAttribute xLibrary;

                            xLibrary = XTool.GetAttribute(LibNode.xNode, "group");

                            // A group attribute is removed even when it existed before
                            // serialisation, so after this call library nodes never carry one.
                            if (xLibrary != null)
                                LibNode.xNode.Attributes.Remove(xLibrary);

                            if (LibNode.xNode.Name == "table")
                            {
                                foreach (XmlNode childNode in LibNode.xNode.ChildNodes)
                                {
                                    xLibrary = XTool.GetAttribute(childNode, "table");

                                    if (xLibrary != null)
                                        childNode.Attributes.Remove(xLibrary);
                                    XmlAttribute tableSync = XTool.GetAttribute(childNode, "syncIndex");

                                    if (tableSync != null)
                                        childNode.Attributes.Remove(tableSync);
                                }

                            }
                            else if (LibNode.xNode.ParentNode.Name == "table")
                            {
                                xLibrary = XTool.GetAttribute(LibNode.xNode, "table");

                                if (xLibrary != null)
                                    LibNode.xNode.Attributes.Remove(xLibrary);
                                XmlAttribute xSyncIndex = XTool.GetAttribute(LibNode.xNode, "syncIndex");

                                if (xSyncIndex != null)
                                    LibNode.xNode.Attributes.Remove(xSyncIndex);
                            }

                            // Counts only nodes that were serialised; null entries and nodes
                            // without xNode are skipped and not counted.
                            nHandle++; //увеличиваем кол-во возвращаемых свойств
                        }
                    }
                }
            }

            sbAllXmlProps.Append(String.Format(McContext.GetCulture(), "</{0}>", sHeader));
            strXml = sbAllXmlProps.ToString();

            return nHandle;
        }

        /// <summary>
        /// Разбирает информацию в буфере обмена на предмет XML документа
        /// параметров сразу всех свойств
        /// </summary>
        /// <returns>Возвращает строку параметров xml свойств</returns>
        public static String ReadDragData(DragEventArgs e)
        {
            if (e == null || e.Data == null)
                return null;

            String[] Get_Format = e.Data.GetFormats();
            for (int i = 0; i < Get_Format.Length; i++)
            {
                Object objBuffer = e.Data.GetData(Get_Format[i]);
                if (objBuffer is String)
                {
                    String sBufferText = objBuffer as String;

                    //если текст XMLHandle с различными значенями
                    if (sBufferText.Contains(m_PropertiesXMLFormat))
                        return sBufferText;
                }
            }

            return null;
        }

        #endregion
    }


}
