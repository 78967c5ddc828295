/*
 * Lets the user pick items from an XML catalogue, or from existing project nodes, narrow them with
 * filters, and return the picks as project nodes. One XML document (m_XmlFull) defines each
 * "technics" entry: its toolbar button, images, filter schema and optional value properties. A
 * second document (m_XmlCache, read through SearchArea) holds the folders, elements and subitems
 * that are listed. The host is expected to call InitXML, SetContentXML, InitControl and Init
 * before the control loads, because Load builds the toolbar from m_XmlFull and fills the lists
 * only when a callback is set. After that, toolbar clicks, property grid edits and value check
 * boxes all re-run FillList, which rebuilds listView1 from the current filter strings;
 * FillOptionalList and UpdateOptionalList keep listView2 in step.
 */
using Pelvira.Projects;
using Pelvira.ComponentModel;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Renlelia.Properties;
using System.Xml;
using Pelvira;
namespace Renlelia
{
    public partial class DBFilterCtl : UserControl , INetDbCtl
    {                
        /// <summary>
        /// Shown in the description in place of a subitem property whose value is null.
        /// </summary>
        static string sProcherk = "-";
        /// <summary>
        /// Node type used both to detect a single-node insertion in InitControl and as the type of
        /// the nodes created by GetSelectedAsPNodes.
        /// </summary>
        private string saNodeType = "DBTechnics";
        /// <summary>
        /// Attached to every listView1 row as its Tag. A root row has Parent null, and a subitem
        /// row points to its root row, which is how isTreeRootItem tells them apart. xTag is either
        /// an XmlElement from the content document or a McPrjNode from the project.
        /// </summary>
        private class ItemInfo
        {          
            /// <summary>
            /// Null for root rows; for subitem rows, the root row they were inserted under.
            /// </summary>
            public ListViewItem Parent = null;
            /// <summary>
            /// On a root row, the image index used for its subitem rows when they are inserted on
            /// expand.
            /// </summary>
            public int ImageIndex;
            public int GroupIndex;
            /// <summary>
            /// Subitems of a root row. They are deduplicated by name through SubItem.Equals, so two
            /// subitems with the same name produce only one row.
            /// </summary>
            public HashSet<SubItem> SubItems = null;

            public object xTag = null;
            public System.Xml.XmlElement xElement
            {
                get
                { 
                    return xTag as System.Xml.XmlElement;
                }
            }

            /// <summary>
            /// Attribute written into the content XML element, so the expanded state survives a
            /// refill of the list from the same document.
            /// </summary>
            private string saExpand = "expand";
            /// <summary>
            /// Reads and writes "expand" on the XML element: "1" means expanded and anything else
            /// means collapsed. When xTag is a project node, xElement is null, so the getter
            /// returns false and the setter does nothing.
            /// </summary>
            public bool ExpandState
            {
                get 
                {
                    int nExpand = 0;
                    System.Xml.XmlElement _xTag = xElement;
                    if (_xTag != null && _xTag.HasAttribute(saExpand))
                        nExpand = Convert.ToInt16(_xTag.Attributes[saExpand].Value);
                    if (nExpand == 1)
                        return true;
                    return false;
                }
                set
                {
                    System.Xml.XmlElement _xTag = xElement;
                    if (_xTag != null)
                    {
                        if (value == true)
                            _xTag.SetAttribute(saExpand, "1"); 
                        else
                            _xTag.SetAttribute(saExpand, "0"); 
                    } 
                }
            }
        }
        /// <summary>
        /// Collected values of one optional filter property. MainItem is true when the property was
        /// found on an element and false when it was found on a subitem.
        /// </summary>
        private class OptionalValueInfo
        {
            public bool MainItem = false;
            public List<string> list = new List<string>();
        }       
        /// <summary>
        /// Object shown in the property grid. UpdateFilterState points it at either the
        /// project-node filter source or the database filter source.
        /// </summary>
        McPropertiesUnion m_FilterProperties = new McPropertiesUnion();
        private McPrjNode m_PrjNode = null;
        /// <summary>
        /// Content document listing folders, elements and subitems; it is exposed through
        /// SearchArea.
        /// </summary>
        private XmlDocument m_XmlCache = null;
        /// <summary>
        /// Maps each optional filter property name of the current technics entry to its display
        /// alias. It is rebuilt in UpdateAllData, and only props whose names appear here are
        /// collected into m_OptionalValues.
        /// </summary>
        Dictionary<string, String> m_AdditionalNames = new Dictionary<string, String>();
        List<string> m_SubDbItems = new List<string>();
        /// <summary>
        /// Filled by CollectOptionValues during a first fill, then turned into groups and items of
        /// listView2 by FillOptionalList.
        /// </summary>
        Dictionary<string, OptionalValueInfo> m_OptionalValues = new Dictionary<string, OptionalValueInfo>();
        private XmlDocument m_XmlFull = new System.Xml.XmlDocument();
        /// <summary>
        /// Weak reference to the host callback, so the control does not keep the host alive.
        /// CallBack() returns null until Init is called.
        /// </summary>
        private WeakReference wrCallBak = new WeakReference(null, false);
        /// <summary>
        /// Read from the technics entry in FillListFromProject and copied into each node built by
        /// setItemInfo2PrjNode.
        /// </summary>
        string m_SideLetter = null;
        McPropertySource m_PrjFilterPropertySource = null;
        McPropertySource m_DbFilterPropertySource = null;
        /// <summary>
        /// Set when InitControl receives a "preset" node. FillListFromCache then pre-selects the
        /// subitem row whose name equals the preset's subitem property value.
        /// </summary>
        McPropertySource m_PresetNode = null;
        /// <summary>
        /// Toolbar button whose tag is 1000. It is created once and is visible only in project
        /// mode.
        /// </summary>
        ToolStripButton m_toolButtonCustom = null;
        /// <summary>
        /// Set during a fill when the current technics entry defines a subitem property. It turns
        /// listView1's check boxes on, and they act as expand/collapse toggles for root rows.
        /// </summary>
        private bool m_ObjectsHaveSubitems = false;
        /// <summary>
        /// Re-entrancy guard. While it is true, the check handlers ignore check changes that the
        /// code itself causes by adding, inserting or unchecking items.
        /// </summary>
        private bool m_MainListViewUpdating = false;
        /// <summary>
        /// XPath fragments built in listView2_ItemChecked and spliced into FillListFromCache's
        /// queries. The first holds element-level conditions from main properties. The second holds
        /// subitem conditions applied at element level, and the third holds the same conditions
        /// applied to subitems themselves. m_ExQuery holds the "exquery" attribute of the last
        /// group that was read.
        /// </summary>
        string m_AdditionalElementFilter = string.Empty,
               m_AdditionalFilter = string.Empty,
               m_AdditionalFilter4SubItems = string.Empty,
               m_ExQuery = string.Empty;
        
        /// <summary>
        /// Index of the selected technics entry. It is matched against the "index" attribute in
        /// every query and against the tags of the toolbar buttons.
        /// </summary>
        private int m_CurrentTechIndex = 0;
        private bool m_AllTechnics = true;
        /// <summary>
        /// True when the toolbar gets the buttons that switch between the database and the project.
        /// </summary>
        private bool m_ShowSearchArea = false;
        private bool m_SearchInProject = false;
        private bool m_IsTechInsertion = false;
        private bool m_SingleSelection = false;
       
        /// <summary>
        /// Enables and shows the progress bar with the given value; Stop hides it again.
        /// </summary>
        public void SetProgressValue(int val)
        {
            toolStripProgressBar1.Enabled = true;
            toolStripProgressBar1.Visible = true;
            toolStripProgressBar1.Value = val;
        }
        public void Stop()
        {                
            toolStripProgressBar1.Visible = false;
            toolStripProgressBar1.Enabled = false;
        }
        /// <summary>
        /// Hosts this control in a DBFilterForm shown modally, through the editor service when one
        /// is given and otherwise under owner. RemoveControl runs while the form still exists,
        /// before the using block disposes it.
        /// </summary>
        public DialogResult ShowCtlAsDialog(IWin32Window owner, string title, System.Windows.Forms.Design.IWindowsFormsEditorService edSvc)
        {            
            using (DBFilterForm frm = new DBFilterForm(this))
            {
                frm.Text = title;                              
                if (edSvc != null)
                {
                    DialogResult res = edSvc.ShowDialog(frm);
                    frm.RemoveControl();
                    return res;
                }
                else
                {
                    DialogResult res = frm.ShowDialog(owner);
                    frm.RemoveControl();
                    return res;
                }
            }
        }

        public void CreateCtl()
        {

        }
        /// <summary>
        /// Only the name column is created here; UpdateListControlColumns adds or removes the
        /// second column as the mode changes.
        /// </summary>
        public DBFilterCtl()
        {                       
            m_CurrentTechIndex = 0;

            SetStyle(ControlStyles.ContainerControl, true);

            InitializeComponent();

            // Создание колонок.
            listView1.Columns.Add(Resources.ColumnName, 200);     
            listView1.UseCompatibleStateImageBehavior = false;

            // Two images from the shared list become state images 0 and 1. With check boxes on,
            // these indexes show as unchecked and checked, which here means collapsed and
            // expanded.
            m_StateList.Images.Add(McContext.CommonImageList.Images[171]);
            m_StateList.Images.Add(McContext.CommonImageList.Images[172]);
            listView1.SmallImageList = McContext.CommonImageList;
            listView1.StateImageList = m_StateList;
            toolStrip1.ImageList = McContext.CommonImageList;
        } 
        public int GetCurrentTechIndex()
        {
            return m_CurrentTechIndex;
        }
        public IntPtr GetHandle()
        {
            return this.Handle;
        }
        public void Init(McNetDBElementFilterCtrl pCallBack)
        {
            wrCallBak.Target = pCallBack;
        }
        public McNetDBElementFilterCtrl CallBack()
        {
            return (McNetDBElementFilterCtrl)wrCallBak.Target;
        }

        /// <summary>
        /// Событие вызывается после полной инициализации окна.
        /// </summary>
        private void DBFilterCtl_Load(object sender, EventArgs e)
        {
            // Управление доступностью переключателя БД / объекты проекта.
            if (m_IsTechInsertion)
                tableLayoutPanel1.RowStyles[0].Height = 0.0f;

            // Создание кнопок "Объекты в базе данных"/"Объекты проекта"
            if (m_ShowSearchArea)
            {
                // The tag -1 marks the database button and -2 the project button;
                // toolStripButton_Click and UpdateToolBarState rely on these values.
                ToolStripButton tsb = new ToolStripButton();
                tsb.ImageIndex = 433; 
                tsb.ToolTipText = Resources.FromDataBase;
                tsb.Click += toolStripButton_Click;
                tsb.Tag = -1;
                toolStrip1.Items.Add(tsb);

                tsb = new ToolStripButton();
                tsb.ImageIndex = 476;
                tsb.ToolTipText = Resources.FromProject;
                tsb.Click += toolStripButton_Click;
                tsb.Tag = -2;
                toolStrip1.Items.Add(tsb);

                // Добавляем разделитель.
                toolStrip1.Items.Add(new ToolStripSeparator());
            }

            // Создание панели выбора типа краны.
            if (m_AllTechnics)
            {
                // Создание кнопок.
                if (m_XmlFull != null)
                {
                    // Adds one button per technics entry not marked internal="yes". Each button's
                    // tag holds the entry's "index", so a click selects that index.
                    foreach (XmlNode node in m_XmlFull.SelectNodes("//technics[not(@internal) or @internal!=\"yes\"]"))
                    {
                        ToolStripButton tsb = new ToolStripButton();
                        tsb.ImageIndex = Convert.ToInt32(node.Attributes["image"].Value);
                        tsb.ToolTipText = node.Attributes["name"].Value;
                        tsb.Click += toolStripButton_Click;
                        tsb.Tag = Convert.ToInt32(node.Attributes["index"].Value);
                        if (m_CurrentTechIndex == (int)tsb.Tag)
                            tsb.Checked = true;
                        toolStrip1.Items.Add(tsb);
                    }
                }
            }

            // Создание кнопки "Пользовательсые параметры"
            if (m_ShowSearchArea && m_toolButtonCustom == null)
            {
                // The entry with index 1000 gets its own button, which UpdateToolBarState shows
                // only in project mode.
                XmlElement node = (XmlElement)(m_XmlFull.SelectSingleNode("//technics[@index=1000]"));
                if (node != null)
                {
                    m_toolButtonCustom = new ToolStripButton();
                    m_toolButtonCustom.ImageIndex = Util.ToInt32Ex(node.GetAttribute("image"), 0);
                    m_toolButtonCustom.ToolTipText = node.GetAttribute("name");
                    m_toolButtonCustom.Click += toolStripButton_Click;
                    m_toolButtonCustom.Tag = 1000;
                    toolStrip1.Items.Add(m_toolButtonCustom);
                }
            }
            listView1.MultiSelect = !m_SingleSelection;

            // When no buttons were added, the grip is hidden; the progress bar and label are still
            // added after it.
            if (toolStrip1.Items.Count == 0)
            {
                toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            }
            // Создание информационных панелей.
            toolStrip1.Items.Add(toolStripProgressBar1);
            toolStrip1.Items.Add(toolStripLabel1);

            if (wrCallBak == null) return;

            // Without a callback the control stays empty: the grid is not bound and no data is
            // filled.
            if (CallBack() == null) return;

            // Передаем индекс выбранной технологии. 
            CallBack().SetTechIndex(m_CurrentTechIndex);

            // Связываем PropertyGrid с данными.
            propertyGrid1.SelectedObject = m_FilterProperties;

            // The filter source is bound first, so that UpdateAllData and the grid refresh work on
            // the current filter.
            UpdateFilterState();
            UpdateToolBarState();

            UpdateAllData();
        }
        XmlDocument SearchArea
        { 
            get
            {
                return m_XmlCache;
            }
        }
        public bool SetFilterProperties(McXmlPropertySrc src)
        {           
            m_DbFilterPropertySource = src;
            UpdateFilterState();
            return true;
        }
        /// <summary>
        /// Loads the text into the current m_XmlFull document and then runs the same reset as the
        /// XmlDocument overload.
        /// </summary>
        public bool InitXML(string xml)
        {                      
            m_XmlFull.LoadXml(xml);
            return InitXML(m_XmlFull);
        }
        public bool InitXML(XmlDocument doc)
        {
            // Replaces the definition document and clears the alias map, which UpdateAllData
            // rebuilds for the current technics entry.
            m_XmlFull = doc;
            m_AdditionalNames.Clear();
            return true;
        }
        public bool SetContentXML(XmlDocument xml)
        {
            m_XmlCache = xml;
            return true;
        }
        public bool SetContentXML(string str)
        {
            return true;
        }       
        /// <summary>
        /// Sets the mode from the node. A null node means database browsing with no mode buttons. A
        /// "DBTechnics" node means editing that one node in project mode with single selection; its
        /// stored filter and description are shown. A "preset" node means database mode, with the
        /// preset kept only for pre-selection. Any other node shows the database/project buttons.
        /// GetFilterNode reads m_XmlFull, so InitXML must run first.
        /// </summary>
        public void InitControl(McPrjNode node, bool AllTechnics, int TechIndex, bool SingleSelection)
        {
            m_PrjNode = node;
            m_AllTechnics = AllTechnics;
            m_CurrentTechIndex = TechIndex;
            m_ShowSearchArea = false;
            m_SingleSelection = SingleSelection;

            if (m_PrjNode != null)
            { 
                m_ShowSearchArea = true;
                if (m_PrjNode.NodeType == saNodeType)
                {                   
                    m_IsTechInsertion = true;
                    m_SearchInProject = true;
                    m_SingleSelection = true;
                    m_ShowSearchArea = false;
                    m_PrjFilterPropertySource = GetFilterNode(m_PrjNode);
                    textBoxDesc.Text = getDesriptionText(m_PrjNode, m_PrjNode.GetChildNode("subitem"));
                }
                else
                    if (m_PrjNode.NodeType == "preset")
                    {
                        m_PresetNode = m_PrjNode;
                        m_PrjNode = null;
                        m_ShowSearchArea = false;
                        m_IsTechInsertion = false;
                        m_SearchInProject = false;
                    }
            }
            UpdateListControlColumns();
            UpdateFilterState();
        }

        /// <summary>
        /// Order matters here. Aliases must be known before FillList(true) collects optional
        /// values, and FillOptionalList can only list the values that the fill collected. Every
        /// filter fragment is reset, so any checks made in listView2 before this call no longer
        /// narrow the list.
        /// </summary>
        public bool UpdateAllData()
        {
            m_AdditionalNames.Clear();
            // Reads every prop under the current entry's sub_filter_props. A prop without an alias
            // uses its name as the alias; props with an empty name are ignored.
            String strQuery = String.Format("//technics[@index={0}]/sub_filter_props//prop", m_CurrentTechIndex);
            foreach (XmlElement node in m_XmlFull.SelectNodes(strQuery))
            {
                string name = node.GetAttribute("name");
                if (!String.IsNullOrEmpty(name))
                {
                    string alias = node.GetAttribute("alias");
                    if (String.IsNullOrEmpty(alias))
                        alias = name;

                    m_AdditionalNames[name] = alias;
                }
            }
            m_OptionalValues.Clear();   // flush all

            m_AdditionalElementFilter = m_AdditionalFilter = m_AdditionalFilter4SubItems = String.Empty;
            FillList(true);
            FillOptionalList();
            m_FilterProperties.UpdatePropSrc();
            propertyGrid1.Refresh();

            return true;
        }
        
        /// <summary>
        /// Returns the "image" of the technics entry. The result is 0 when the entry or the
        /// attribute is missing or cannot be parsed.
        /// </summary>
        private int GetItemImage(int TechIndex)
        {
            string strQuery64 = String.Format("//technics[@index={0}]", TechIndex);
            XmlNode iop_new = m_XmlFull.SelectSingleNode(strQuery64);

            int img = 0;
            try
            {
                img = Convert.ToInt32(iop_new.Attributes["image"].Value);
            }
            catch (Exception )
            {               
            }

            return img;
        }
        /// <summary>
        /// Returns the entry's "SideLetter" attribute, or an empty string when the entry or the
        /// attribute is missing.
        /// </summary>
        private string GetSideLetter(int TechIndex)
        {
            string strQuery64 = String.Format("//technics[@index={0}]", TechIndex);
            XmlNode iop_new = m_XmlFull.SelectSingleNode(strQuery64);
            try
            {
                return iop_new.Attributes["SideLetter"].Value;
            }
            catch (Exception )
            {
            }
            return string.Empty;
        }
        /// <summary>
        /// Looks up the subitem property defined for a group and returns its name and image through
        /// the ref parameters. When no such prop exists, it returns false and leaves both
        /// untouched. When the prop exists but an attribute is missing or not numeric, it returns
        /// false and Image may already be -1.
        /// </summary>
        private bool GetSubItemImage(ref string name, ref int Image, int TechIndex, int GroupIndex)
        {
            string strQuery64 = String.Format("//technics[@index={0}]/group[@index={1}]/output/db_sbuitems/prop", TechIndex, GroupIndex);
            XmlNode iop_new = m_XmlFull.SelectSingleNode(strQuery64);
            if (iop_new == null)
                return false;
            Image = -1;
            try
            {
                name = iop_new.Attributes["name"].Value;
                Image = Convert.ToInt32(iop_new.Attributes["image"].Value);
            }
            catch (Exception )
            {                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the direct prop children of an element or subitem. A prop whose name equals
        /// subItemName becomes the returned SubItem, using the prop's text as its name; if several
        /// match, the last one wins. Other props that are known optional properties are appended to
        /// m_OptionalValues when FillOptionalValues is true. The first call that sees a property
        /// fixes its MainItem flag: a null subItemName means the property is an element (main)
        /// property.
        /// </summary>
        private SubItem   CollectOptionValues(XmlElement element, string subItemName, bool FillOptionalValues)
        {
            SubItem itemResult = null;
            foreach (XmlElement prop in element.SelectNodes("prop"))
            {
                string nameProperty = prop.GetAttribute("name");
                if(!String.IsNullOrEmpty(subItemName) && subItemName == nameProperty)
                {
                    itemResult = new SubItem();
                    itemResult.name = prop.InnerText;
                    itemResult.xElement = element;
                }
                else 
                if (m_AdditionalNames.ContainsKey(nameProperty))
                {
                    if (FillOptionalValues)
                    {
                        if (!m_OptionalValues.ContainsKey(nameProperty))
                        {
                            m_OptionalValues.Add(nameProperty, new OptionalValueInfo());
                            m_OptionalValues[nameProperty].MainItem = String.IsNullOrEmpty(subItemName);
                        }
                        m_OptionalValues[nameProperty].list.Add(prop.InnerText);
                    }
                }
            }
            return itemResult;
        }

        /// <summary>
        /// Builds grouped rows from the content document for the current technics entry. Each
        /// folder that has at least one element passing the filters becomes a ListView group. Each
        /// passing element becomes a root row, and its subitems get rows only when the element is
        /// marked expanded. It returns the row to pre-select, which is set only for a preset match,
        /// and it updates the label with the shown and total element counts.
        /// </summary>
        private ListViewItem FillListFromCache(bool bFirst)
        {
            ListViewItem selectedItem = null;

            if (SearchArea == null)
                return selectedItem;            

            // The path starts at "root", so the content document's top element must be named root
            // for anything to be listed.
            string strQuery = String.Format("root/technics[@index={0}]/group", m_CurrentTechIndex);
            XmlNodeList iop_new_list = SearchArea.SelectNodes(strQuery);
            // Изображение на специализацию
            int ItemImageIndex = GetItemImage(m_CurrentTechIndex);
            int allElemCount = 0, selElemCount = 0;
            foreach (XmlNode group in iop_new_list)
            {
                int GroupIndex = Convert.ToInt32(group.Attributes["index"].Value);
                string subItemName = string.Empty;
                int nSubItemImageIndex = -1;
                // One group that defines a subitem property is enough to switch the whole list
                // into check-box (expand/collapse) mode.
                if (GetSubItemImage(ref subItemName, ref nSubItemImageIndex, m_CurrentTechIndex, GroupIndex))
                    m_ObjectsHaveSubitems = true;
                m_ExQuery = group.Attributes["exquery"].Value;

                // Всего элементов.
                strQuery = String.Format(".//element");
                XmlNodeList unitElementsAll = group.SelectNodes(strQuery);
                allElemCount += unitElementsAll.Count;

                // Example: with m_AdditionalElementFilter = ` and prop[@name="A" and
                // (text()="x")]` and no subitem filter, this selects `.//folder[element[@chk=1 and
                // prop[@name="A" and (text()="x")]]]`.
                strQuery = String.Format(".//folder[element[@chk=1{0}{1}]]", m_AdditionalElementFilter, m_AdditionalFilter);
                XmlNodeList foldersList = group.SelectNodes(strQuery);

                // Чтение списка папок в алфовитном порядке.
                List<string> subfolders = new List<string>();
                foreach (XmlNode folder in foldersList)
                {
                    string nameLevel1 = folder.Attributes["Name"].Value;
                    subfolders.Add(nameLevel1);
                    // Groups are created in alphabetical order first, so the group order does not
                    // follow document order.
                    subfolders.Sort();
                }

                // Создание групп
                foreach (string nameLevel1 in subfolders)
                {
                    listView1.Groups.Add(nameLevel1, nameLevel1);
                }

                // Заполнение групп.
                foreach (XmlNode nodeLevel1 in foldersList)
                {
                    string nameLevel1 = nodeLevel1.Attributes["Name"].Value;
                    if (listView1.Groups[nameLevel1] == null)
                    {
                        listView1.Groups.Add(nameLevel1, nameLevel1);
                    }

                    // With an exquery, an element is kept only if at least one of its subitems
                    // satisfies it.
                    if (!string.IsNullOrEmpty(m_ExQuery))
                        strQuery = String.Format("element[@chk=1 {0} and subitem[{1}]{2}]", m_AdditionalElementFilter, m_ExQuery, m_AdditionalFilter);
                    else
                        strQuery = String.Format("element[@chk=1{0}{1}]", m_AdditionalElementFilter, m_AdditionalFilter);

                    foreach (XmlElement unit in nodeLevel1.SelectNodes(strQuery))
                    {
                        String nameDB = unit.Attributes["Name"].Value;
                        string gost_p = unit.GetAttribute("gost_p");
                        string nImage = unit.GetAttribute("image");
                        //Изображение на марку.
                        int nImgIndex = ItemImageIndex;
                        // An element's own "image" attribute overrides the image of the technics
                        // entry.
                        if (!string.IsNullOrEmpty(nImage))
                        {
                            nImgIndex = Convert.ToInt32(nImage);
                        }
                        selElemCount++;
                        ListViewItem item = listView1.Items.Add(nameDB, nImgIndex);   

                        item.Group = listView1.Groups[nameLevel1];
                        item.Name = nameDB;
                        ItemInfo iinfo = new ItemInfo();
                        iinfo.xTag = unit;
                        iinfo.GroupIndex = GroupIndex;
                        item.Tag = iinfo;
                        if (iinfo.ExpandState)
                            item.StateImageIndex = 1;
                        else
                            item.StateImageIndex = 0;
                        // Values of element-level props are collected as main values, but only on
                        // a first fill (bFirst).
                        CollectOptionValues(unit, null, bFirst);
                        List<SubItem> list = new List<SubItem>();
                        // Subitems are gathered only when both the group's exquery and its subitem
                        // property name are present. Subitems that lack the named prop are
                        // skipped.
                        if (m_ExQuery.Length > 0 && !string.IsNullOrEmpty(subItemName))
                        {
                            strQuery = String.Format("subitem[{0}{1}]", m_ExQuery, m_AdditionalFilter4SubItems);
                            foreach (XmlElement subUnit in unit.SelectNodes(strQuery))
                            {
                                SubItem Ret = CollectOptionValues(subUnit, subItemName, bFirst);
                                if (Ret != null)
                                    list.Add(Ret); 
                            }

                        }
                        HashSet<SubItem>  subItems = new HashSet<SubItem>(list);
                        // The subitem image is stored on the root so that listView1_ItemCheck can
                        // insert subitem rows later without looking up the group again.
                        iinfo.ImageIndex = nSubItemImageIndex;
                        iinfo.SubItems = subItems;
                        if (iinfo.ExpandState)
                            foreach (SubItem subName in subItems)
                            {
                                ListViewItem itemSubItem = listView1.Items.Add(subName.name, nSubItemImageIndex);
                                itemSubItem.Group = item.Group;
                                // Subitem rows share their root's Name. ListViewItemComparer uses
                                // that to keep them directly below the root, and collapsing uses
                                // it to find and remove them.
                                itemSubItem.Name = item.Name;
                                itemSubItem.StateImageIndex = -1;

                                if (m_PresetNode != null)
                                {
                                    object val = m_PresetNode.ObjectProperties[subItemName];
                                    if (val != null && subName.name == val.ToString())
                                    {
                                        selectedItem = itemSubItem;
                                    }
                                }

                                ItemInfo info = new ItemInfo();
                                info.xTag = subName.xElement;
                                info.Parent = item;
                                itemSubItem.Tag = info;
                            }
                    }
                }

            }
            // The label shows how many elements passed the filters against how many exist in the
            // groups.
            toolStripLabel1.Text = String.Format(Resources.DBFiltred_String, selElemCount, allElemCount);
            
            return selectedItem;
        }
        /// <summary>
        /// Adds one expanded root row for a project node, with its SideNumber (from the
        /// DBTechPrjData child) in the second column, plus one row per distinct subitem name. The
        /// subitem names are read from the property named by group 0's subitem definition. It
        /// returns the last row added, which is the last subitem or the root when there are none.
        /// Any exception stops the work for this node silently; rows already added stay in the
        /// list.
        /// </summary>
        private ListViewItem FillPrjNode(McPrjNode node)
        {
            ListViewItem selectedItem = null;

            try
            {
                node.ObjectProperties.GetNames();
                int nImgIndex = (int)(node.ObjectProperties["image"]);
                //Вычитываем свойства элемента
                String nameElement = node.Name;
                McPrjNode ttPrjData = node.GetChildNode("DBTechPrjData");                
                String numerCard = String.Empty;
                if (ttPrjData != null)
                    numerCard = (String)(ttPrjData.ObjectProperties["SideNumber"]) ?? String.Empty;
                ListViewItem item = listView1.Items.Add(nameElement, nImgIndex);
                item.SubItems.Add(numerCard);
                item.Name = nameElement;

                List<McPrjNode> subitems = node.SelectNodes("[node-type=\"subitem\"]", false);
                ItemInfo iinfo = new ItemInfo();
                iinfo.xTag = node;                    
                iinfo.GroupIndex = 0;
                item.Tag = iinfo;
                selectedItem = item;
                // State image 1 shows the root as checked, that is expanded, because its subitem
                // rows are added right away.
                item.StateImageIndex = 1;
                if (subitems.Count > 0)
                {
                    List<SubItem> list = new List<SubItem>();
                    int nSubItemImageIndex = -1; string subItemName = string.Empty;
                    if (GetSubItemImage(ref subItemName, ref nSubItemImageIndex, m_CurrentTechIndex, 0))
                    { 
                        m_ObjectsHaveSubitems = true; 
                        iinfo.ImageIndex = nSubItemImageIndex;

                        // Обработка подэлемнтов
                        foreach (McPrjNode nodeSub in subitems)
                        {
                            SubItem subName = new SubItem();
                            subName.name = Util.ObjectToString(nodeSub.ObjectProperties[subItemName]);
                            subName.xElement = nodeSub;
                            list.Add(subName);
                        }
                        HashSet<SubItem> subItems = new HashSet<SubItem>(list);
                        iinfo.SubItems = subItems;
                        foreach (SubItem subName in subItems)
                        {
                            ListViewItem itemSubItem = listView1.Items.Add(subName.name, nSubItemImageIndex);
                            selectedItem = itemSubItem;
                            itemSubItem.Group = item.Group;
                            itemSubItem.Name = item.Name;
                            itemSubItem.StateImageIndex = -1;

                            ItemInfo info = new ItemInfo();
                            info.xTag = subName.xElement;
                            info.Parent = item;
                            itemSubItem.Tag = info;
                        }
                    }
                }
            }
            catch (Exception )
            {                
            }

            return selectedItem;
        }
        /// <summary>
        /// In insertion mode only the edited node is listed. Otherwise it lists every "DBTechnics"
        /// node in the whole project whose index matches the current entry, and returns null so
        /// that FillList falls back to the top row.
        /// </summary>
        private ListViewItem FillListFromProject(bool bFirst)
        {
            if (m_PrjNode == null)
                return null;

            m_SideLetter = GetSideLetter(m_CurrentTechIndex);
            if (m_IsTechInsertion)
            {  
                toolStripLabel1.Text = string.Empty;
                return FillPrjNode(m_PrjNode); 
            }
                
            // Всего элементов.
            string sQyesry = string.Format("[node-type=\"DBTechnics\"] and [index={0}]", m_CurrentTechIndex);
            List<McPrjNode> nodes = m_PrjNode.Project.SelectNodes(sQyesry, true);
            foreach (McPrjNode node in nodes)
            {
                FillPrjNode(node);
            }            

            toolStripLabel1.Text = string.Format(Resources.Selected_N_Elements, nodes.Count);     
            return null;
        }
        /// <summary>
        /// Clears and refills listView1 from the project or from the content document, depending on
        /// the mode, with the guard set so the check handlers ignore the changes. The sorter is
        /// removed during the fill and attached afterwards, so sorting is applied once. Selection
        /// then goes to the row the fill returned. Failing that, it goes to the top row, or, when
        /// there are subitems and the top row is a root, to the second item of that row's group.
        /// </summary>
        public bool FillList(bool bFirst)
        {
            toolStripLabel1.Text = string.Empty;
            
            m_MainListViewUpdating = true;
            listView1.BeginUpdate();
            
            listView1.Items.Clear();
            listView1.Groups.Clear();
            listView1.ListViewItemSorter = null;
            // Check boxes start on. They are turned off after the fill when no subitem property
            // was found.
            listView1.CheckBoxes = true;

            m_ObjectsHaveSubitems = false;
            ListViewItem selectedItem = null;
            if (m_SearchInProject)
                selectedItem = FillListFromProject(bFirst);
            else
                selectedItem = FillListFromCache(bFirst);
            
            if (listView1.CheckBoxes != m_ObjectsHaveSubitems) 
                listView1.CheckBoxes = m_ObjectsHaveSubitems;
            listView1.ListViewItemSorter = new ListViewItemComparer();            
            listView1.EndUpdate();

            if (bFirst) listView1.Select();

            if (listView1.Items.Count > 0)
            {
                if (selectedItem != null)
                {
                    selectedItem.Selected = true;
                    selectedItem.Focused = true;                    
                    listView1.EnsureVisible(selectedItem.Index);                    
                }
                else
                {
                    ListViewItem item = listView1.TopItem;
                    if(item != null)
                    {
                        // When rows have subitems, only subitem rows are meaningful picks, so a
                        // root row at the top is skipped in favour of the next item in its group.
                        if (m_ObjectsHaveSubitems && isTreeRootItem(item))
                        {                            
                            if (item.Group != null && item.Group.Items.Count > 1)
                            {
                                item.Group.Items[1].Selected = true;
                                item.Group.Items[1].Focused = true;
                            }
                        }
                        else
                        {
                            item.Selected = true;
                            item.Focused = true;
                        }
                    }
                }
            }

            m_MainListViewUpdating = false;

            return true;
        }      
             
        /// <summary>
        /// Shows one group per optional property, titled with its alias. Each group's Tag and each
        /// item's Tag carry the MainItem flag, and each item's Name is the property name, which the
        /// filter builders use as the XPath prop name. Duplicate values are collapsed. The panel is
        /// collapsed when no optional values exist.
        /// </summary>
        public bool FillOptionalList()
        {
            m_MainListViewUpdating = true;
            listView2.BeginUpdate();

            listView2.Items.Clear();
            listView2.Groups.Clear();   
            // Формирование списка орагнов управления кранов.
            foreach (string key in m_OptionalValues.Keys)
            {                
                if (listView2.Groups[key] == null)
                {
                    listView2.Groups.Add(key, m_AdditionalNames[key]);  // Название группы       
                    listView2.Groups[key].Tag = m_OptionalValues[key].MainItem;    // Флаг того что данный параметр относится к основному типу 
                }
                m_OptionalValues[key].list.Sort(Util.CompareStrDigit);
                foreach (string optionItem in new HashSet<string>(m_OptionalValues[key].list))
                {
                    ListViewItem item = listView2.Items.Add(optionItem);
                    item.Group = listView2.Groups[key];
                    item.Name = key;   // Ключ дополнительного фильтра
                    item.Tag = m_OptionalValues[key].MainItem;
                }
            }
 
            if (m_OptionalValues.Count == 0)
            {
                splitContainer2.Panel1Collapsed = true;
            }
            else
            {
                splitContainer2.Panel1Collapsed = false;
                listView2.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            }

            listView2.EndUpdate();
            m_MainListViewUpdating = false;
            return true;
        }
        /// <summary>
        /// Grid edits apply only in database mode, where the grid is enabled. The host is asked to
        /// recalculate, and the lists are then rebuilt.
        /// </summary>
        void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (m_SearchInProject)
                return;
            CallBack().Recalculate();
            UpdateAllData();
        }
        
        /// <summary>
        /// Binds the grid to the stored filter of the selected project node in project mode
        /// (read-only there), or to the database filter otherwise. SelectedObject is cleared before
        /// it is reassigned so the grid re-reads the union's properties. Categories are shown only
        /// when there are at least two.
        /// </summary>
        void UpdateFilterState()
        {
            // Привязка и обновление данных фильтра.
            if (m_SearchInProject)
                m_FilterProperties.SetSource(m_PrjFilterPropertySource);
            else
                m_FilterProperties.SetSource(m_DbFilterPropertySource);

            if (m_SearchInProject)
                propertyGrid1.Enabled = false;
            else
                propertyGrid1.Enabled = true;

            propertyGrid1.SelectedObject = null;
            propertyGrid1.SelectedObject = m_FilterProperties;
            if (m_FilterProperties.CategoryCount <= 1)
                propertyGrid1.PropertySort = PropertySort.NoSort;
            else
                propertyGrid1.PropertySort = PropertySort.Categorized;

            propertyGrid1.Refresh();            
        }
        /// <summary>
        /// Project mode needs a second column for the side number filled by FillPrjNode; database
        /// mode removes it.
        /// </summary>
        private void UpdateListControlColumns()
        {            
            if (m_SearchInProject)
            {
                if(listView1.Columns.Count == 1)
                    listView1.Columns.Add(Resources.BoardNumber, 200);
            }
            else
            {
                if(listView1.Columns.Count == 2)
                    listView1.Columns.RemoveAt(1);                   
            }
        }
        /// <summary>
        /// Every ToolStripButton on the strip has an int tag, so the casts hold. A technics button
        /// is checked when its tag equals the current index. Of the two mode buttons, -1 is checked
        /// in database mode and the other in project mode.
        /// </summary>
        void UpdateToolBarState()
        {
            // Устанавливаем состояние кнопок.
            foreach (Object item in toolStrip1.Items)
            {
                ToolStripButton tsb = item as ToolStripButton;
                if (tsb != null)
                {
                    if ((int)tsb.Tag >= 0)
                    {
                        if (m_CurrentTechIndex == (int)tsb.Tag)
                            tsb.Checked = true;
                        else
                            tsb.Checked = false;
                    }
                    else
                    {
                        if ((int)tsb.Tag == -1)
                            tsb.Checked = !m_SearchInProject;
                        else
                            tsb.Checked = m_SearchInProject;
                    }
                }
            }

            if (m_toolButtonCustom != null)
                m_toolButtonCustom.Visible = m_SearchInProject;
        }
        /// <summary>
        /// A technics button changes the index, drops the project filter source and tells the host.
        /// A mode button switches between database and project. Index 1000 exists only for project
        /// mode, so leaving project mode while on it falls back to index 0. The lists are rebuilt
        /// before the filter is rebound.
        /// </summary>
        private void toolStripButton_Click(object sender, EventArgs e)
        {
            ToolStripButton tsb = (ToolStripButton)sender;
            int nTag = (int)tsb.Tag;

            if (nTag >= 0)
            {
                // Запоминаем выбранную технологию.
                m_CurrentTechIndex = (int)tsb.Tag;
                m_PrjFilterPropertySource = null;
                textBoxDesc.Text = string.Empty;


                CallBack().SetTechIndex(m_CurrentTechIndex);
            }
            else
            {
                if (nTag == -1)
                    m_SearchInProject = false;
                else
                    m_SearchInProject = true;

                UpdateListControlColumns();                
                textBoxDesc.Text = string.Empty;                
                // В случае если переключаемся не на объекты проекта и текущий индекс является "Пользовательские параметры"
                // Устанавливаем текущим индекс "Подготовительно-завершающие работы".
                if (!m_SearchInProject && m_CurrentTechIndex == 1000)                
                    m_CurrentTechIndex = 0;
            }

            // Устанавливаем состояние кнопок.
            UpdateToolBarState();
            UpdateAllData();
            UpdateFilterState();
            
               
        }
        /// <summary>
        /// A row is a root when its ItemInfo has no Parent. Every row in listView1 carries an
        /// ItemInfo tag, so the cast holds.
        /// </summary>
        private static bool isTreeRootItem(ListViewItem item)
        {
            if (((ItemInfo)item.Tag).Parent == null)
                return true;
            else                
                return false;
        }

        /// <summary>
        /// For root rows the check box acts as an expand toggle. Checking inserts one row per
        /// subitem directly after the root and marks the XML element expanded. Unchecking marks it
        /// collapsed and removes every non-root row sharing the root's Name. Subitem rows are
        /// forced to Indeterminate so they never become checked.
        /// </summary>
        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_MainListViewUpdating)
                return;

            ListViewItem thisitem = listView1.Items[e.Index];
            if (!isTreeRootItem(thisitem))
            {
                m_MainListViewUpdating = true;
                e.NewValue = CheckState.Indeterminate;
                thisitem.StateImageIndex = -1;
                m_MainListViewUpdating = false;
                return; // Это подитем
            }

            m_MainListViewUpdating = true;

            if (e.NewValue == CheckState.Checked)
            {
                ItemInfo info = (ItemInfo)thisitem.Tag;
                int indx = 0;

                // Надо отметить
                foreach (SubItem subName in info.SubItems)
                {
                    ListViewItem item = new ListViewItem(subName.name, info.ImageIndex);
                    item.Group = thisitem.Group;
                    item.Name = thisitem.Name;
                    ItemInfo iinfo = new ItemInfo();
                    iinfo.xTag = subName.xElement;
                    iinfo.Parent = thisitem;
                    item.Tag = iinfo;
                    // Inserting at the root's index plus 1, 2, … keeps the new rows in subitem-set
                    // order right below the root.
                    listView1.Items.Insert(e.Index + 1 + indx, item).StateImageIndex = -1;
                    indx++;
                }
                info.ExpandState = true;
            }
            else
            {                
                ((ItemInfo)thisitem.Tag).ExpandState = false;
                for (int ind = 0; ind < listView1.Items.Count; ind++)
                {
                    if (!isTreeRootItem(listView1.Items[ind]) && listView1.Items[ind].Name == thisitem.Name)
                    {
                        listView1.Items.RemoveAt(ind);
                        // Stepping the index back after RemoveAt keeps the row that moved into
                        // this slot from being skipped.
                        ind--;
                    }
                }
            }

            m_MainListViewUpdating = false;
        }
        /// <summary>
        /// Greys out values in listView2 that would no longer match any element, given the values
        /// checked in the other groups. A group whose getSubFilter result is empty, because nothing
        /// is checked elsewhere, keeps all its values black. The parameter is not read; each group
        /// is compared only against the others.
        /// </summary>
        public bool UpdateOptionalList(string name2Ignore)
        {            
            m_MainListViewUpdating = true;
            listView2.BeginUpdate();

            foreach (ListViewGroup group in listView2.Groups)
            {
                string filter = getSubFilter(group.Name);

                HashSet<string> values = new HashSet<string>();
                if (filter.Length != 0)
                {
                    XmlNodeList nlist = SearchArea.SelectNodes(filter);
                    foreach (XmlNode element in nlist)                    
                        values.Add(element.InnerText);
                    
                }
                
                foreach (ListViewItem item in group.Items)
                {
                    Color clrItem = Color.Gray;
                    if (filter.Length == 0 || values.Contains(item.Text))
                    {
                        clrItem = Color.Black;
                    }
                    
                    item.ForeColor = clrItem;
                }
            }
            listView2.EndUpdate();
            m_MainListViewUpdating = false;
            return true;
        }
        /// <summary>
        /// Quotes a string for use as an XPath literal. Example: a"b contains a double quote but no
        /// apostrophe, so it becomes 'a"b'. A value containing both is split into concat() pieces:
        /// He said "it's" becomes concat("He said ",'"',"it's",'"',"").
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                value = string.Empty;
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            if (!value.Contains("'"))
                return "'" + value + "'";
            return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
        }
        private string getSubFilter(string sKeyName)
        {
            string res = String.Empty;
            string nonMainCond = string.Empty;
            string mainCond = string.Empty;
    
            // Формирование фильтра в xpath - формате.
            Dictionary<string, QueryStringUnit> QueryStrings = new Dictionary<string, QueryStringUnit>();           

            foreach (ListViewItem item in listView2.CheckedItems)
            {
                if (sKeyName == item.Name)  // Пропускаем то свойство, на котором заканчивается фильтр                
                    continue;

                if (!QueryStrings.ContainsKey(item.Name))
                {
                    // The opening "(" and "[" are left open so that later values can append " or
                    // text()=…"; the closing ")]" is added when the units are joined.
                    string val = string.Format("prop[@name=\"{0}\" and (text()={1}", item.Name, XPathLiteral(item.Text));
                    QueryStrings.Add(item.Name, new QueryStringUnit(val, item.Tag));
                }
                else
                {
                    string val = string.Format(" or text()={0}", XPathLiteral(item.Text));
                    QueryStrings[item.Name].str += val;
                }
            }

            foreach(KeyValuePair<string, QueryStringUnit> pair in QueryStrings)
            {
                if (pair.Value.IsMainItem)
                {
                    mainCond += " and ";
                    mainCond += pair.Value.str;
                    mainCond += ")]";
                }
                else
                {
                    nonMainCond += " and ";
                    nonMainCond += pair.Value.str;
                    nonMainCond += ")]";
                }
            }
            if (!string.IsNullOrEmpty(mainCond) || !string.IsNullOrEmpty(nonMainCond))
            {
                string subCond = (string.IsNullOrEmpty(m_ExQuery) ? "true()" : m_ExQuery) + nonMainCond;
                // The group's Tag decides where the values are read: directly on elements for a
                // main property, or on matching subitems otherwise.
                if ((bool)listView2.Groups[sKeyName].Tag)
                    res = string.Format(".//element[@chk=1{0}{1}]/prop[@name=\"{2}\"]", mainCond, (m_ExQuery.Length > 0 || nonMainCond.Length > 0) ? " and subitem[" + subCond + "]" : string.Empty, sKeyName);
                else
                    res = string.Format(".//element[@chk=1{0}]/subitem[{1}]/prop[@name=\"{2}\"]", mainCond, subCond, sKeyName);
            }

            return res;
        }
        /// <summary>
        /// Rebuilds the three filter fragments from all checked values and refills listView1
        /// without collecting optional values again. When the property is marked single="yes", the
        /// other checked values in the same group are unchecked first, under the guard, so only the
        /// new value counts. Main properties add conditions on the element. Non-main ones add a
        /// "subitem/prop" condition on the element and the same prop condition for choosing which
        /// subitems are listed.
        /// </summary>
        private void listView2_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (m_MainListViewUpdating)
                return;

            m_AdditionalElementFilter = string.Empty;
            m_AdditionalFilter = string.Empty;
            m_AdditionalFilter4SubItems = string.Empty;

            // Поиск соответствующего свойства и определяем - является ли оно эксклюзивным,
            // если так то отменить выделение всех предыдущих элементов.
            string strQuery = String.Format("//technics[@index={0}]/sub_filter_props//prop[@name=\"{1}\"]", m_CurrentTechIndex, e.Item.Name);
            XmlElement AddProperty = (XmlElement)(m_XmlFull.SelectSingleNode(strQuery));
            if (AddProperty != null)
            {
                m_MainListViewUpdating = true;                
                if (AddProperty.GetAttribute("single") == "yes")
                {
                    foreach (ListViewItem item in listView2.CheckedItems)
                    {
                        if (e.Item == item)
                        {
                            item.Selected = true;
                            item.Focused = true;
                        }
                        else if (e.Item.Group == item.Group)
                        {
                            item.Checked = false;
                            item.Selected = false;
                            item.Focused = false;
                        }
                    }
                }
                m_MainListViewUpdating = false;
            }
            
            // Формирование фильтра в xpath - формате.
            Dictionary<string, QueryStringUnit> QueryStrings = new Dictionary<string, QueryStringUnit>();
            foreach(ListViewItem item in listView2.CheckedItems)
            {
                if (!QueryStrings.ContainsKey(item.Name))
                {
                    string val = string.Format("prop[@name=\"{0}\" and (text()={1}", item.Name, XPathLiteral(item.Text));
                    QueryStrings.Add(item.Name, new QueryStringUnit(val, item.Tag));
                }
                else
                {
                    string val = string.Format(" or text()={0}", XPathLiteral(item.Text));
                    QueryStrings[item.Name].str += val;
                }
            }
            foreach(KeyValuePair<string, QueryStringUnit> pair in QueryStrings)            
            {
                if (pair.Value.IsMainItem)
                {
                    m_AdditionalElementFilter += " and ";
                    m_AdditionalElementFilter += pair.Value.str;
                    m_AdditionalElementFilter += ")]";
                }
                else
                {
                    m_AdditionalFilter += " and subitem/";
                    m_AdditionalFilter += pair.Value.str;
                    m_AdditionalFilter += ")]";

                    m_AdditionalFilter4SubItems += " and ";
                    m_AdditionalFilter4SubItems += pair.Value.str;
                    m_AdditionalFilter4SubItems += ")]";
                }
            }
            FillList(false); 
            UpdateOptionalList(e.Item.Name);
        }

        /// <summary>
        /// Формирует список выбранных элементов.
        /// </summary>
        /// <returns>Список узлов.</returns>
        public List<McPrjNode> GetSelectedAsPNodes()
        {
            List<McPrjNode> list = new List<McPrjNode>();
            if (m_SearchInProject)
            {
                foreach (ListViewItem elem in listView1.SelectedItems)
                {

                    if (m_ObjectsHaveSubitems && isTreeRootItem(elem))
                        continue;
                    ItemInfo iinfo = elem.Tag as ItemInfo;
                    if (iinfo.Parent != null)
                        iinfo = iinfo.Parent.Tag as ItemInfo;
                    McPrjNode node = iinfo.xTag as McPrjNode; 
                    if (node != null)
                        list.Add(node);
                }
            }
            else
            {
                McPrjNode parent = McProjectManager.GetTempNode("temp");                
                foreach (ListViewItem elem in listView1.SelectedItems)
                {
                    if (m_ObjectsHaveSubitems && isTreeRootItem(elem))
                        continue;
                    McPrjNode node = parent.Create(saNodeType);
                    node.ObjectProperties["index"] = m_CurrentTechIndex;
                    if(setItemInfo2PrjNode(node, elem))
                        list.Add(node);
                }
            }

            if (list.Count > 0)
                return list;

            return null;
        }

        /// <summary>
        /// Формирует список всех элементов.
        /// </summary>        
        /// <returns>Список узлов.</returns>
        public List<McPrjNode> GetAllAsPNodes(bool bUpdatePreviously)
        {
            return null;
        }

        /// <summary>
        /// Dragging puts the selection on the clipboard through the project manager, using the Copy
        /// effect.
        /// </summary>
        private void listView1_ItemDrag(object sender, ItemDragEventArgs e)
        {            
            List<McPrjNode> list = GetSelectedAsPNodes();
            if (list != null)
                McProjectManager.SetNodesToClipboard(list, DragDropEffects.Copy);
        }
        /// <summary>
        /// Copies a listed XML element into a new project node: its image, Name, Comment, MCSUID,
        /// index, group index, side letter and all XML properties. A picked subitem is added as a
        /// "subitem" child. The current filter values go into a "filter" child, which GetFilterNode
        /// reads back later. For a subitem row, the image is taken from its root row.
        /// </summary>
        private bool setItemInfo2PrjNode(McPrjNode node, ListViewItem item)
        {
            ItemInfo iinfo = item.Tag as ItemInfo;
            if (iinfo == null)
                return false;                      

            ItemInfo parentItem = null;            
            if (iinfo.Parent != null)
            {
                node.ObjectProperties["image"] = iinfo.Parent.ImageIndex;
                parentItem = iinfo.Parent.Tag as ItemInfo;
            }
            else
            {
                node.ObjectProperties["image"] = item.ImageIndex;
                parentItem = iinfo;
                iinfo = null;                       
            }

            node.ObjectProperties["Name"] = parentItem.xElement.GetAttribute("Name");
            node.ObjectProperties["Comment"] = parentItem.xElement.GetAttribute("Comment");
            node.ObjectProperties["MCSUID"] = parentItem.xElement.GetAttribute("MCSUID");

            node.ObjectProperties["index"] = m_CurrentTechIndex;
            node.ObjectProperties["groupindex"] = parentItem.GroupIndex;
            node.ObjectProperties["SideLetter"] = m_SideLetter;

            McXmlPropertySrc src = new McXmlPropertySrc();
            src.init(parentItem.xElement);
            foreach (string name in src.ObjectProperties.GetNames())
            {
                node.ObjectProperties[name] = src.ObjectProperties[name];
            }
            if (iinfo != null)
            {
                McPrjNode subNode = node.Create("subitem");
                src.init(iinfo.xElement);
                foreach (string name in src.ObjectProperties.GetNames())
                {
                    subNode.ObjectProperties[name] = src.ObjectProperties[name];
                }
            }
            McPrjNode filNode = node.Create("filter");
            foreach (string key in m_FilterProperties.m_propSrc.GetNames())
            {
                filNode.ObjectProperties[key] = m_FilterProperties.m_propSrc[key];
            }
            return true;
        }
        private void listView1_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
        }
        
        /// <summary>
        /// A subitem row's state image is reset so it shows no check box; root rows need nothing
        /// here because ItemCheck handles them.
        /// </summary>
        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (m_MainListViewUpdating)
                return;
            if (!isTreeRootItem(e.Item))
            {
                m_MainListViewUpdating = true;
                e.Item.StateImageIndex = -1;                
                m_MainListViewUpdating = false;
                return; // Это подитем
            }            
        }

        /// <summary>
        /// A double-click on a subitem row resets its state image so the row stays without a check
        /// box.
        /// </summary>
        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {   
            listView1.BeginUpdate();
            ListViewHitTestInfo info = listView1.HitTest(e.Location);
            if (info.Item != null && !isTreeRootItem(info.Item))
            {
                m_MainListViewUpdating = true;
                info.Item.StateImageIndex = -1;
                m_MainListViewUpdating = false;
            }
            listView1.EndUpdate();
        }              
        /// <summary>
        /// Builds a property source from the current entry's filter_props schema, then fills each
        /// property with the value stored in the node's "filter" child. It returns null when the
        /// node has no filter child.
        /// </summary>
        McPropertySource GetFilterNode(McPrjNode node)
        {
            if (node == null)
                return null;
            // Выбираем необходимый элемент из узла.
            McPrjNode filterNode = node.GetChildNode("filter");
            if (filterNode == null)
                return null;
            // Создаем соовествующий объект.
            String strQuery = String.Format("//technics[@index={0}]/filter_props", m_CurrentTechIndex);
            XmlNode src = m_XmlFull.SelectSingleNode(strQuery);
            McXmlPropertySrc source = new McXmlPropertySrc();
            source.init(src);
            foreach (string key in source.ObjectProperties.GetNames())
            {
                source.ObjectProperties[key] = filterNode.ObjectProperties[key];
            }
            return source;
        }

        /// <summary>
        /// Equality and hash use only name, so a HashSet keeps the first subitem of each name.
        /// xElement is never compared.
        /// </summary>
        private class SubItem
        {
            public string name;
            public object xElement;
            
            public override bool Equals(object obj)
            {
                SubItem item = obj as SubItem;
                if (item == null) return false;
                return item.name == name;
            }
            public override int GetHashCode()
            {
                return name.GetHashCode();
            }             
        }
        /// <summary>
        /// Keeps each root row directly above its subitem rows, which share its Name. Roots come
        /// before subitems, and subitems are ordered by text with Util.CompareStrDigit. Rows with
        /// different Names are ordered by group header first (when both rows have a group) and then
        /// by Name.
        /// </summary>
        private class ListViewItemComparer : IComparer
        {
            public int Compare(object x, object y)
            {
            
                ListViewItem itemX = (ListViewItem)x;
                ListViewItem itemY = (ListViewItem)y;

                if (itemX.Name == itemY.Name)
                {
                    if (isTreeRootItem(itemX) && !isTreeRootItem(itemY)) 
                        return -1;
                    if (!isTreeRootItem(itemX) && isTreeRootItem(itemY)) 
                        return 1;
                    if (!isTreeRootItem(itemX) && !isTreeRootItem(itemY))
                        return Util.CompareStrDigit(itemX.Text, itemY.Text);
                    else
                        if (isTreeRootItem(itemX) && isTreeRootItem(itemY))
                            return Util.CompareStrDigit(itemX.Text, itemY.Text);
                    return 0;
                }

                if (itemX.Group != null && itemY.Group != null && itemX.Group.Header != itemY.Group.Header)
                {
                    int res = Util.CompareStrDigit(itemX.Group.Header, itemY.Group.Header);
                    if (res != 0)
                        return res;
                }
                    
                return Util.CompareStrDigit(itemX.Name, itemY.Name);
            }
        }

        private void DBFilterCtl_ParentChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Works out the selection count reported to the host. When rows have subitems, only
        /// subitem rows count, so one selected root gives 0. nameWork is always the root row's
        /// text. In project mode, outside insertion, the selected node's stored filter and
        /// description are shown. In database mode the description comes from the element's XML
        /// properties and, for a subitem, those of the subitem.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            string nameWork = String.Empty;
            string strCraneType = string.Empty;
            ItemInfo xElement = null;
            ItemInfo xSubElement = null;
            int nSelCount = listView1.SelectedItems.Count;
            if (listView1.SelectedItems.Count == 1)
            {
                xElement = listView1.SelectedItems[0].Tag as ItemInfo;
                if (xElement == null) 
                    return;
                nameWork = listView1.SelectedItems[0].Text;
                if (xElement.Parent != null)
                {
                    nameWork = xElement.Parent.Text;
                    xSubElement = xElement;
                    xElement = xElement.Parent.Tag as ItemInfo;
                }
                if (m_ObjectsHaveSubitems && xSubElement == null)
                    nSelCount = 0;
            }
            else
            if (m_ObjectsHaveSubitems)
            {
                nSelCount = 0;
                foreach (ListViewItem item in listView1.SelectedItems)
                {
                    if (!isTreeRootItem(item))
                        nSelCount++;
                }
            }

            if (m_SearchInProject)
            {
                // Предустановленный кран.
                if (!m_IsTechInsertion)
                {
                    if (xElement != null)
                    {
                        // Получаем название текущего крана.
                        McPrjNode srcNode = xElement.xTag as McPrjNode;
                        if (srcNode != null)
                        {
                            Object obj = srcNode.ObjectProperties["strCraneType"];
                            if (obj != null)
                                strCraneType = Util.ObjectToString(obj);
                            m_PrjFilterPropertySource = GetFilterNode(srcNode);

                            McPrjNode subNode = null;
                            if (xSubElement != null)
                                subNode = (McPrjNode)xSubElement.xTag;
                            else
                                subNode = srcNode.GetChildNode("subitem");

                            textBoxDesc.Text = getDesriptionText(srcNode, subNode);
                        }
                        else
                        {
                            m_PrjFilterPropertySource = null; textBoxDesc.Text = string.Empty;
                        }
                    }
                    else
                    {
                        m_PrjFilterPropertySource = null; textBoxDesc.Text = string.Empty;
                    }
                    UpdateFilterState();
                }
            }
            else if (xElement != null)
            {
                McXmlPropertySrc src2 = new McXmlPropertySrc();
                src2.init(xElement.xElement);
                Object obj = src2.ObjectProperties["strCraneType"];
                if (obj != null)
                    strCraneType = Util.ObjectToString(obj);

                McXmlPropertySrc src3 = null;
                if (xSubElement != null)
                {
                    src3 = new McXmlPropertySrc();
                    src3.init(xSubElement.xElement);
                }
                textBoxDesc.Text = getDesriptionText(src2, src3);
            }
            else
            {
                textBoxDesc.Text = string.Empty;
            }
            CallBack().CallBack(nSelCount, nameWork, strCraneType);
        }

        /// <summary>
        /// Takes "fulldescription" and cuts out the template between include_subitem and
        /// end_include_subitem. The offsets 15 and 19 are the lengths of those two markers. With a
        /// subitem source, every property name in the template is replaced by its value and the
        /// result is put back in place; without one, the block is simply dropped. Example: "A
        /// include_subitemW=wend_include_subitem B" with W=5 gives "A 5=w B".
        /// </summary>
        private string getDesriptionText(McPropertySource srcItem, McPropertySource srcSubItem)
        {
            string textDescr = string.Empty;
            textDescr = (string)(srcItem.ObjectProperties["fulldescription"]) ?? string.Empty;
            int indexStart = textDescr.IndexOf("include_subitem");
            if (indexStart >= 0)
            {
                int indexStop = textDescr.IndexOf("end_include_subitem", indexStart);
                String textSubItem = textDescr.Substring(indexStart + 15, indexStop - indexStart - 15);
                textDescr = textDescr.Remove(indexStart, indexStop - indexStart + 19);
                if (srcSubItem != null)
                {
                    foreach (string name in srcSubItem.ObjectProperties.GetNames())
                    {
                        Object obj = srcSubItem.ObjectProperties[name] ?? sProcherk;
                        textSubItem = textSubItem.Replace(name, Util.ObjectToString(obj));
                    }
                    textDescr = textDescr.Insert(indexStart, textSubItem);                    
                }
            }

            textDescr = textDescr.Replace("\n", "\r\n");
            return textDescr;
             
        }

        /// <summary>
        /// Opens the clicked link from the read-only description with the system's default handler.
        /// </summary>
        private void textBoxDesc_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Process.Start(e.LinkText);
        }        
        
        /// <summary>
        /// One property's XPath condition being assembled, together with whether it applies to
        /// elements (main) or to subitems. The object constructor receives a ListViewItem Tag,
        /// which holds a bool.
        /// </summary>
        private class QueryStringUnit
        {
            public string str;
            public bool IsMainItem;
            public QueryStringUnit(string _str, object type) { str = _str; IsMainItem = (bool)type; }
            public QueryStringUnit(string _str, bool type) { str = _str; IsMainItem = type; }
        }

    }
}
