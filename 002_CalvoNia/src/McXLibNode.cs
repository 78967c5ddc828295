using System;
using System.Collections.Generic;
using System.Xml;
using Pelvira.AplicationServices;

namespace CalvoNia
{
	/// <summary>
	/// Узел класса McXPropLibrary, который содержит информацию о группе или свойстве.
	/// Значение свойства берется непосредственно из ассоциированного xNode.
	/// <see cref="CalvoNia.McXPropLibrary">
	/// </summary>
	public class McXLibNode
	{
		/// <summary>
		/// Уникальный код узла
		/// </summary>
		public long tag;

		/// <summary>
		/// Ассоциированный xml узел
		/// </summary>
		public XmlNode xNode;

		/// <summary>
		/// Дочерние узлы
		/// </summary>
		public List<McXLibNode> SubNodes;

		/// <summary>
		/// Пользовательское имя
		/// </summary>
		public String DisplayName;

		/// <summary>
		/// Внутреннее имя
		/// </summary>
		public String SystemName;

		/// <summary>
		/// Имя группы
		/// </summary>
		public String GroupName;

		/// <summary>
		/// Значение свойства
		/// </summary>
		public Object value;

		/// <summary>
		/// Элементы списка свойства
		/// </summary>
		public List<String> listSubItems;

		/// <summary>
		/// Константный конструктор. Требует вызова функций 
		/// <see cref="InitGroupNode"> или <see cref="InitPropNode">
		/// </summary>
		public McXLibNode()
		{
			xNode = null;
			SubNodes = new List<McXLibNode>();
			DisplayName = String.Empty;
			SystemName = String.Empty;
			GroupName = String.Empty;
			value = null;
			tag = 0;
			listSubItems = null;
		}

		/// <summary>
		/// Инициализация узла для группового узла.
		/// </summary>
		/// <param name="xGroupNode">xml узел для узла Group</param>
		/// <param name="library">Свойства, с которыми ассоциирован узел</param>
		/// <returns></returns>
		public bool InitGroupNode(XmlNode xGroupNode, McXPropLibrary library)
		{
			// Null inputs return false before any field changes, so the node stays as the
			// constructor left it.
			if (xGroupNode == null || library == null)
				return false;

			// Every init call draws a new tag, so initialising the same node twice gives it a
			// different tag.
			tag = library.GetFreeTag();
			xNode = xGroupNode;
			SubNodes = new List<McXLibNode>();
			DisplayName = XTool.GetAttributeValue(xGroupNode, "name");
			SystemName = XTool.GetAttributeValue(xGroupNode, "sysName");
			// Fallback name counts from the library's current group count: with 2 groups added,
			// this gives "group3". The name is not checked against existing ones.
			if (SystemName == String.Empty)
				SystemName = "group" + (library.GroupCount + 1).ToString(McContext.GetCulture());

			GroupName = String.Empty;
			value = null;
			listSubItems = null;

			// Returns false even on success, unlike InitPropNode; callers cannot use the result to
			// tell success apart.
			return false;
		}


        /// <summary>
        /// Инициализация узла для табличного узла.
        /// </summary>
        /// <param name="xTableNode">xml узел для узла Table</param>
        /// <param name="library">Свойства, с которыми ассоциирован узел</param>
        /// <returns></returns>
        public bool InitTableNode(XmlNode xTableNode, McXPropLibrary library)
        {
            if (xTableNode == null || library == null)
                return false;

            tag = library.GetFreeTag();
            xNode = xTableNode;
            SubNodes = new List<McXLibNode>();
            // Tables read "userName" for the display name, whereas groups read "name".
            DisplayName = XTool.GetAttributeValue(xTableNode, "userName");
            SystemName = XTool.GetAttributeValue(xTableNode, "sysName");

            // Same fallback as for groups, counted from TableCount: with 4 tables the name is
            // "table5".
            if (SystemName == String.Empty)
                SystemName = "table" + (library.TableCount + 1).ToString(McContext.GetCulture());


            value = null;
            listSubItems = null;

            // Returns false on success, the same as InitGroupNode.
            return false;
        }
    
        /// <summary>
		/// Инициализация узла для свойства.
		/// </summary>
		/// <param name="xPropNode">xml узел для узла Prop</param>
		/// <param name="library">Свойства, с которыми ассоциирован узел</param>
		/// <returns></returns>
		public bool InitPropNode(XmlNode xPropNode, McXPropLibrary library)
		{
			if (xPropNode == null || library == null)
				return false;

			tag = library.GetFreeTag();
			xNode = xPropNode;
			DisplayName = XTool.GetAttributeValue(xPropNode, "userName");
			SystemName = XTool.GetAttributeValue(xPropNode, "sysName");
			GroupName = XTool.GetAttributeValue(xPropNode, "group");
			// An empty "group" attribute falls back to the parent element's "name", so props
			// nested in a group take its name.
			if (GroupName == String.Empty && xPropNode.ParentNode != null) 
				GroupName = XTool.GetAttributeValue(xPropNode.ParentNode, "name");

			// Value is always a string, possibly empty and never null, so RemoveLibraryNode treats
			// every prop as a property rather than a group.
			value = XTool.GetAttributeValue(xPropNode, "value");
			
            
            //listSubItems инициализируем для всех типов свойств, 
            //таблица при создании будет наполнена подстановками для всех таблиц
			XmlNode subNode = xPropNode.SelectSingleNode("ListItems");
			// listSubItems stays null when there is no ListItems element; it is an empty list when
			// ListItems has no item children.
			if (subNode != null)
			{
				XmlNodeList nodes = subNode.SelectNodes("item");
				if (nodes != null)
				{
					listSubItems = new List<string>();
					for (int i = 0; i < nodes.Count; i++)
					{
						XmlNode node = nodes[i];
						listSubItems.Add(node.InnerText);
					}
				}
			}

			return true;
		}
	}


	/// <summary>
	/// Коллекция записей типа Tag-Value
	/// </summary>
	public class McXRecordSet 
	{
		/// <summary>
		/// Количество записей в библиотеке
		/// </summary>
		public int Count
		{
			get { return m_mapSysRecords.Count; }
		}

		/// <summary>
		/// Записи системных свойств
		/// </summary>
		protected Dictionary<string, Object> m_mapSysRecords = new Dictionary<string,object>();


		public McXRecordSet() 
		{
		}


		/// <summary>
		/// Очищает все записи библиотеки
		/// </summary>
		public void Clear()
		{
			m_mapSysRecords.Clear();
		}


		/// <summary>
		/// Добавляет новую запись в библиотеку.
		/// </summary>
		/// <param name="name">Имя свойства</param>
		/// <param name="value">Значение свойства</param>
		/// <returns>Возвращает true, если запись добавлена успешно</returns>
		public bool AddRecord(String name, Object value)
		{
			// Null values are refused so that a null from GetRecord only ever means the name is
			// missing.
			if (name == null || value == null)
				return false;
			if (name.Length == 0)
				return false;

			// A repeated name returns false and keeps the first value.
			if (m_mapSysRecords.ContainsKey(name))
				return false;
			m_mapSysRecords.Add(name, value);

			return true;
		}


        /// <summary>
        /// Удаляет запись из записей библиотеки
        /// </summary>
        /// <param name="name">Имя свойства</param>
        /// <returns>Возвращает true, если запись удалена успешно</returns>
        public bool RemoveRecord(String name)
        {
            if (name == null)
                return false;

            return m_mapSysRecords.Remove(name);
            
        }


		/// <summary>
		/// Возвращает запись по имени свойства
		/// </summary>
		/// <param name="name">Имя свойства записи</param>
		/// <returns>
		/// Возвращает записи ввиде объекта; 
		/// если записи по указанному имени не обнаружено, то null
		/// </returns>
		public Object GetRecord(String name)
		{
			// A null name yields a boxed false rather than null.
			if (name == null)
				return false;
			
			Object value = null;
			if (!m_mapSysRecords.TryGetValue(name, out value))
				return null;

			return value;
		}
	}

	public class McLibrarySyncData
	{
		public DateTime Time;
		public String PathDb;

		public McLibrarySyncData()
		{
			Time = new DateTime();
			PathDb = String.Empty;
		}
	}
} // end of namespace CalvoNia
