using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira;

namespace CalvoNia
{
	/// <summary>
	/// Основной класс работы с базой данных
	/// Это внутренний класс, его не нужно использовать напрямую. 
	/// </summary>
	public class McDbManager
	{
		/// <summary/>
		protected TreeView m_treeView;

		/// <summary/>
		public string ObjectNodeSymbol => "E"; 
		
		/// <summary/>
		public string CategoryNodeSymbol => "C"; 
		
		/// <summary/>
		public string SubObjectNodeSymbol => "S"; 
		
		/// <summary/>
		public string FolderNodeSymbol => "F"; 

		/// <summary>
		/// Список объектов, загруженных из коннекции.
		/// </summary>
		public List<McEntity> TemplateObjects => m_listTemplateObjects;

		/// <summary>
		/// Коннекция БД
		/// </summary>
		public Connection Connection => m_Connection;
        
        /// <summary/>
		protected Connection m_Connection = new Connection();
        
		/// <summary/>
       protected List<int> m_listDbDataTypes = new List<int>(); //< все типы данных БД, используемые в классе
       
       /// <summary/>
       protected List<McEntity>					m_listTemplateObjects = new List<McEntity>();//< Объекты таблиц
       
       /// <summary/>
       protected Dictionary <long, McEntity>	m_mapUId2Object  = new Dictionary <long, McEntity>();//< map мапинг между UIDами элементов и объектами
       
       /// <summary/>
       protected Dictionary<long, Element>		m_mapUId2Element  = new Dictionary<long, Element>();//< map мапинг между UIDами и элементами
       
       /// <summary/>
       protected Dictionary<long, DateTime> m_mapUId2CreateTime = new Dictionary<long, DateTime>();//< map мапинг между UIDами элементов и временем создания объекта
       
       /// <summary/>
       protected Dictionary <long, TreeNode>	m_mapUId2Node  = new Dictionary <long, TreeNode>();//< map мапинг между UIDами и нодами деревьев	
       
       /// <summary>
		/// Инициализация дерева и типов данных
		/// Вызывается до загрузки дерева.
		/// </summary>
		/// <param name="treeViewTemplate">Дерево, в котором будут располагаться темпляты</param>
		/// <param name="listDbDataTypes">Список типов данных, имеющих отношение к данному классу</param>
		public bool Init(TreeView treeViewTemplate, ICollection<int> listDbDataTypes)
       {
            //Входные данные должны быть не пустыми.
            if(treeViewTemplate == null || listDbDataTypes == null)
                return false;
            // Reading Handle creates the window handle if the control has none yet. A zero handle
            // or an empty type list makes Init fail before anything is changed.
            if (treeViewTemplate.Handle.ToInt64() == 0 || listDbDataTypes.Count == 0)
                return false;

            //Инициализирует хендлы и строит дерево
            m_treeView = treeViewTemplate;
            // Only the tree and the type list are reset here. The UID maps keep their entries
            // until Uninit.
            m_treeView.Nodes.Clear();      
              
            m_listDbDataTypes.Clear();
            m_listDbDataTypes.AddRange(listDbDataTypes);

			TreeNode node;
            //Заполняем первый уровень дерева корневыми узлами для каждого типа данных
            foreach (int i in m_listDbDataTypes)
			{
                node = new TreeNode();

                // Only types 820, 821 and 822 get a root node. Any other type stays in
                // m_listDbDataTypes without a category, so GetParentNode returns null for it and
                // LoadElement adds no node.
                if (i == 820)
                    node.Text = Properties.Resources.IDS_CONNECTORS;
                else if (i == 821)
                    node.Text = Properties.Resources.IDS_TRACES;
                else if (i == 822)
                    node.Text = Properties.Resources.IDS_EQUIPMENT;
                else 
                    continue;
				
                node.Tag = i; 
                node.SelectedImageIndex = node.ImageIndex = McDynPropObject2.GetObjectImageIndex(i);
                // Category nodes are named "C" plus the type, for example type 821 becomes "C821".
                // GetParentNode finds them by this name.
                node.Name = CategoryNodeSymbol + i.ToString(McContext.GetCulture());
                m_treeView.Nodes.Add(node);
            }

            return true;
        }
        
        /// <summary>
        /// Деинициализация дерева.
        /// </summary>
        public void Uninit()
        {
            // Calling this without a successful Init does nothing.
            if (m_treeView == null)
                return;
            
            m_listDbDataTypes.Clear();

            m_treeView.Nodes.Clear();
            m_treeView = null;

            m_mapUId2Object.Clear();
            m_mapUId2Element.Clear();
            m_mapUId2CreateTime.Clear();
            m_mapUId2Node.Clear();

            m_listTemplateObjects.Clear();
        }

        /// <summary>
        /// Проверка корректности открытого дерева
        /// </summary>
        public bool IsValid()
        {
            if (m_treeView == null || m_Connection == null || m_listDbDataTypes.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Добавление каталога в дерево
        /// </summary>
        /// <param name="NodeParent">Родительский каталог 
        /// Если передать null, то каталог будет добавлен в корень дерева</param>
        public TreeNode AddFolderNode(Folder folder, TreeNode NodeParent)
        {
            String NodeName = CategoryNodeSymbol + folder.ID.ToString(McContext.GetCulture());
            TreeNode nodeFolder = null;

            TreeNode[] arrNodes = m_treeView.Nodes.Find(NodeName, true);
            if (arrNodes != null && 0 < arrNodes.Length)
                nodeFolder = arrNodes[0];

            if (nodeFolder == null)
            {
                nodeFolder = new TreeNode();
                nodeFolder.Text = folder.Name;
                nodeFolder.Tag = folder.ID;
                nodeFolder.Name = NodeName;

                if (NodeParent == null)
                    m_treeView.Nodes.Add(nodeFolder);
                else
                    NodeParent.Nodes.Add(nodeFolder);
            }

            return nodeFolder;
        }

        /// <summary>
        /// Нарождение шаблонного объекта из элемента БД
        /// Это виртуальный метод он должен быть перегружен на объектах хранимых в классе
        /// </summary>
        /// <param name="e">Элемент БД</param>
        /// <returns>Созданный шаблонный объект</returns>
        public virtual McEntity CreateObject4Element(Element e)
        {
            // The base class returns null, so every element is skipped in LoadElement. Derived
            // managers supply the objects.
            return null;
        }

		/// <summary>
		/// Получение родительского узла
		/// </summary>
		/// <param name="DbType">Тип БД</param>
		/// <returns>Узел типа TreeViewItemCollection, которому соответствует данный тип</returns>
		public virtual TreeNodeCollection GetParentNode(int DbType)
		{
			if (!IsValid())
				return null;

			String strParentName = CategoryNodeSymbol + DbType.ToString(McContext.GetCulture());
            TreeNode[] arrNodes = m_treeView.Nodes.Find(strParentName, true);
            if (arrNodes != null && 0 < arrNodes.Length)
                return arrNodes[0].Nodes;

            return null;
        }

        /// <summary>
        /// Загрузка объекта из элемента БД 
        /// </summary>
        /// <param name="elem">Элемент БД</param>
        /// <param name="DbTypeForce">Если задан, то он перекрывает тип БД у элемента и создается объект данного типа.
        /// Дополнительная фильтрация элемента</param>
        /// <param name="listFolders">список каталогов, в которые попадает данный объект на пути от корня до родительского каталога</param>
        /// <returns>Объект</returns>
        public McEntity LoadElement(Element elem, int DbTypeForce, List<String> listFolders)
        {
            if (!IsValid())
                return null;

            if (elem == null)
                return null;
         
            //---Создаем объект----
            McEntity entity = null;

            // The entity is created only once per element ID. A repeated call reuses it but still
            // adds a new tree node, and m_mapUId2Node then points to the latest node.
            if (!m_mapUId2Object.TryGetValue(elem.ID, out entity))
            { 
                //Создаем объект
                entity = CreateObject4Element(elem);
                if (entity == null)
                    return null;

                //Всегда нужно делать UpdateObjectId перед добавлением в базу
                entity.DbEntity.Update();

                McObjectManager.Add2Container(entity);

                //Запоминаем uid и указатель на модель, для удаления
                m_mapUId2Object.Add(elem.ID, entity);
                m_mapUId2Element.Add(elem.ID, elem);
                
                //Запоминаем время создания
                if (entity is McDynPropObject2)
                    m_mapUId2CreateTime.Add(elem.ID, (entity as McDynPropObject2).LastModifyTime);
                else
                    m_mapUId2CreateTime.Add(elem.ID, DateTime.Now);

				//Добавляем в список
                m_listTemplateObjects.Add(entity);                
            }

            //---Создаем Node для элемента, каталогов---
            int nDbType = elem.DataType;
            // A positive DbTypeForce replaces the element's own type. The base LoadFromDatabase
            // passes -1, which keeps elem.DataType.
            if (0 < DbTypeForce)
                nDbType = DbTypeForce;

            TreeNodeCollection treeColNodes = GetParentNode(nDbType);
            if (treeColNodes == null)
                return null;

            //Доходим до уровня необходимого каталога, добавляем или вытаскиваем каталоги из имеющихся узлов
            if (listFolders != null)
            {
                // Index 0 is the root folder, which is shown by the category node itself, so the
                // walk starts at 1. For example, ["Root","A","B"] yields node "FA" under the
                // category and "FB" under "FA".
                for (int i = 1; i < listFolders.Count; i++)
                {
                    String fStr = listFolders[i];
                    TreeNode[] arrNodes = treeColNodes.Find(FolderNodeSymbol + fStr, false);
                    if (arrNodes != null && 0 < arrNodes.Length)
                    {
                        treeColNodes = arrNodes[0].Nodes;
                    }
                    else
                    {
                        TreeNode nodeFolder = new TreeNode();
                        nodeFolder.Text = fStr;
                        nodeFolder.Name = FolderNodeSymbol + fStr;
                        nodeFolder.ImageIndex = nodeFolder.SelectedImageIndex = 207;
                        nodeFolder.Tag = 0L;

                        int nInsertedIndex = -1;
                        // The new folder goes before the first node whose Tag is not 0L. Folders
                        // carry 0L, so folders stay ahead of element nodes.
                        for (int j = 0; j < treeColNodes.Count; j++)
                        {
                            if (0L != (long)treeColNodes[j].Tag)
                            {
                                nInsertedIndex = j;
                                break;
                            }
                        }
                        if (nInsertedIndex > -1)
                            treeColNodes.Insert(nInsertedIndex, nodeFolder);
                        else
                            treeColNodes.Add(nodeFolder);

                        treeColNodes = nodeFolder.Nodes;
                    }
                }
            }

            //Создаем Node для элемента
            TreeNode nodeElement = new TreeNode();
            nodeElement.Text = elem.Name;
            nodeElement.Tag = elem.ID;
            nodeElement.Name = ObjectNodeSymbol + elem.ID.ToString(McContext.GetCulture());
            // When the type was forced, including when the force value equals the element's own
            // type, icon 173 is used instead of the type icon.
            if (nDbType != DbTypeForce)
                nodeElement.SelectedImageIndex = nodeElement.ImageIndex = McDynPropObject2.GetObjectImageIndex(nDbType);
            else
                nodeElement.SelectedImageIndex = nodeElement.ImageIndex = 173;

            //Создаем node для статических подобъекта
            if (entity.DbEntity.ChildrenIds.Count > 0)
            {
                // Sub-object nodes are named "S" plus the position, and Tag holds the position in
                // ChildrenIds. Children that are not McDynPropObject2 are skipped, but they still
                // count toward the position.
                for (int i = 0; i < entity.DbEntity.ChildrenIds.Count; i++)
                {
                    McObjectId idChild = entity.DbEntity.ChildrenIds[i];
                    McDynPropObject2 childObject = idChild.GetObject() as McDynPropObject2;
                    if (childObject != null)
                    {
                        int nChildDBType = childObject.GetDefaultClassFilter();
                        TreeNode nodeChild = new TreeNode();
                        nodeChild.Text = Util.ObjectToString(childObject.GetProperty("Name").GetValue());
                        nodeChild.Tag = i;
                        nodeChild.Name = SubObjectNodeSymbol + i.ToString(McContext.GetCulture());
                        nodeChild.SelectedImageIndex = nodeChild.ImageIndex = McDynPropObject2.GetObjectImageIndex(nChildDBType);

                        nodeElement.Nodes.Add(nodeChild);
                    }
                }
            }

            treeColNodes.Add(nodeElement);

            //Добавление в map 
            m_mapUId2Node[elem.ID] = nodeElement;

            return entity;
        }

        /// <summary>
        /// Загружает весь Tree из базы. 
        /// Загружается все дерево только из базы в переменной коннекции.
        /// Грузит только то что пришло из БД uid-ы при этом запоминаются
        /// Предполагается что контрол очищен, его mapы, корневые каталоги созданы.
        /// После этой функции нужно загрузить Elements.
        /// При этом базовые объекты всегда сразу загружаются в объектный контейнер корня чертежа.
        /// </summary>
        /// <returns>Список загруженных объектов</returns>        
        public virtual List<McEntity> LoadFromDatabase()
        {
            if (!IsValid())
                return null;

			m_listTemplateObjects.Clear();
        
            //---Загрузка объектов---
            foreach (int a in m_listDbDataTypes)
            {
                ElementFilter element_filter = new ElementFilter();
                element_filter.DataType = a;
                String strFolder = McDynPropObject2.GetDbFolder4Template(a);
                Folder folder = this.m_Connection.GetRoot(strFolder);
                if (folder != null && folder.IsValid())
                {
                    element_filter.IncludeSubfolders = true;//Как понял надо данные грузить рекурсивно

                    //выбраем доступные объекты в данном каталоге
                    ICollection<Element> clTempls = folder.GetElements(element_filter);

                    //Загрузка списка объектов
                    List<String> listFolders = new List<String>(); //массив узлов фильтра
                    foreach (Element elem in clTempls)
                    {
                        //Получаем полный список каталогов с текущему объекту.
                        listFolders.Clear();
                        listFolders.Add(folder.Name);
                        // The walk goes from the element's folder up through ParentID until it
                        // reaches the root ID. Each name is inserted at index 1, so the list ends
                        // up ordered from the root down. For example, root 1, A(5, parent 1), B(9,
                        // parent 5) and an element in 9 give [Root, A, B].
                        int nParent = folder.ID; //это ID выбранного выше каталога, вычитка начинается с него.
                        int nCurrent = elem.FolderID;
                        while (nCurrent != nParent)
                        {
                            Folder folderCurr = this.m_Connection.GetFolder(nCurrent);
                            listFolders.Insert(1, folderCurr.Name); //1-й индекс после того как уже добавили 
                            nCurrent = folderCurr.ParentID; //двигаемся вдоль пути дерева.                    
                        }

                        // -1 keeps each element's own data type for placing it in the tree.
                        LoadElement(elem, -1, listFolders);
                    }//for each element
                }//if (folder != null && folder.IsValid())
            }//for each type

            return m_listTemplateObjects;
        }


        /// <summary>
        /// Удалить элемент из библиотеки, мапов и объектного контейнера.
        /// </summary>
        /// <param name="uidTemplate">UId шаблонного объекта</param>
        /// <returns></returns>
        public bool EraseTemplate(long uidTemplate)
        {
            //Удаляем обьект Отдельно узлы и диаграммы не удаляются как самостоятельные
            McEntity entity = null;
            // The element must be known, editable and checked out. Any failure returns false
            // before the element, the maps or the container are touched.
            if (!m_mapUId2Object.TryGetValue(uidTemplate, out entity))
                return false;

            //Удаляем сам элемент из коннекции
            Element elem = null;
            if (!m_mapUId2Element.TryGetValue(uidTemplate, out elem) || elem == null)
                return false;

            if (!elem.IsEditable())
                return false;

            if (!elem.CheckOut())
                return false;

			// Delete marks the element and Update writes the change to the connection. Only after
			// that is the object removed from the maps and the container.
			elem.Delete();
            elem.Update();
            elem = null;

            //Удаляем из мапов
            m_mapUId2Object.Remove(uidTemplate);
            m_mapUId2Element.Remove(uidTemplate);
            m_mapUId2Node.Remove(uidTemplate);
            
            //Удаляем cписка моделей
            m_listTemplateObjects.Remove(entity);
            
            McObjectManager.RemoveFromContainer(entity.ID);
            
            return true;
        }

        /// <summary>
        /// Получение TreeVeiw по uid-у модели
        /// </summary>
        /// <param name="uidTemplate"> UId модели </param>
        /// <returns> Узел TreeVeiw </returns>
        public TreeNode GetTemplateNode(long uidTemplate)
        {
            if (!IsValid())
                return null;
           
            TreeNode nodr = null;
            if (!m_mapUId2Node.TryGetValue(uidTemplate, out nodr))
                return null;

            return nodr;
        }

        /// <summary>
        /// Получение элемента библиотеки из узла TreeView.
        /// </summary>
        /// <param name="Node">Узел TreeView </param>
        public Element GetNodeElement(TreeNode Node)
        {
            if (!IsValid())
                return null;

            if (Node == null)
                return null;
         
            // Element and folder nodes carry long tags, and folders carry 0L, so a folder node
            // queries ID 0. Category and sub-object nodes carry int tags and yield null.
            if (Node.Tag is long)
                return m_Connection.GetElement((long)Node.Tag);
  
            return null;
        }

        /// <summary>
        /// Получение элемента библиотеки по uid-у шаблонного объекта.
        /// </summary>
        /// <param name="uidTemplate"> UId созданного объекта </param>
        public Element GetTemplateElement(long uidTemplate)
        {
            if (!IsValid())
                return null;
           
            Element elem = null;
            if (!m_mapUId2Element.TryGetValue(uidTemplate, out elem))
                return null;

            return elem;
        }

        /// <summary>
        /// Получение объекта по uid-у созданного объекта
        /// </summary>
        /// <param name="uidTemplate"> UId объекта созданного объекта </param>
        /// <returns> объект </returns>
        public McEntity GetTemplateObject(long uidTemplate)
        {
            if (!IsValid())
                return null;
            
            McEntity entity = null;
            if (!m_mapUId2Object.TryGetValue(uidTemplate, out entity))
                return null;

            return entity;
        }

        /// <summary>
        /// Время создания объекта
        /// </summary>
        public DateTime GetTemplateCreationTime(long uidTemplate)
        {
            if (!IsValid())
                return new DateTime(0);
            
            // A missing UID leaves time at default(DateTime), which is the same value as new
            // DateTime(0).
            DateTime time;
            if (!m_mapUId2CreateTime.TryGetValue(uidTemplate, out time))
                new DateTime(0);

            return time;
        }

		/// <summary>
		/// Получить геометрию по ноде из TreeView.
		/// </summary>
		/// <param name="Node">Нода TreeView </param>
		public List<Pelvira.Geometry.EntityGeometry> GetNodeGeometry(TreeNode Node)
		{
			if (!IsValid())
				return null;

			Element elem = GetNodeElement(Node);
			if (elem == null)
				return null;

			McEntity entity = null;
			if (!m_mapUId2Object.TryGetValue(elem.ID, out entity))
				return null;
            
			return GetGeometry(entity);
		}

		/// <summary>
		/// Получить геометрию по набору объектов.
		/// Это место перегружается.
		/// </summary>
		/// <param name="obj">Объект</param>
		public virtual List<EntityGeometry> GetGeometry(McEntity obj)
		{            
			// The base class has no geometry and always returns null.
			return null;
		}

		/// <summary>
		/// Запрос у коннекции пути шаблона.
		/// </summary>   
		public Element AskTemplatePath(Form form, string sTemplateName, string sFolderName)
		{
			if (m_Connection == null)
				return null;

			// Returns null when the dialog yields no element or an invalid one.
			Element element = m_Connection.ShowCreateElementDialog(form, sTemplateName, sFolderName);

			if (element == null)
				return null;
            if(!element.IsValid())
                return null;
            
			return element;
		}
	}
}
