/*
 * Reads unit definitions from an XML file, tracks the element names at depths 0 to 3 as it goes,
 * and returns the attributes of each element found at the path
 * definitions\measureitemgroups\measureitemgroup\measureitem. Init must succeed before GetNode is
 * called. Each GetNode call moves the forward-only reader to the next matching element and takes
 * the category from the most recent group element. A group whose category is linear also sets
 * LinearSmall, LinearMiddle and LinearLarge. Dispose or the finalizer closes the reader.
 */
using System;
using System.IO;
using System.Xml;

namespace Pelvira.Units
{
	// Класс для чтения XML
	internal class XMLConfigReader : IDisposable
	{
		protected bool m_disposed = false;
		protected XmlReaderSettings m_settings = new XmlReaderSettings(); // параметры чтения XML
		protected System.Xml.XmlReader m_reader = null; // читатель XML
		/// <summary>
		/// Names of the current element's ancestors by depth; Path joins only the levels up to
		/// m_level, so stale deeper names are ignored.
		/// </summary>
		protected string m_level0 = ""; // путь к текущему узлу, уровень 0
		protected string m_level1 = ""; // путь к текущему узлу, уровень 1
		protected string m_level2 = ""; // путь к текущему узлу, уровень 2
		protected string m_level3 = ""; // путь к текущему узлу, уровень 3
		protected string m_category = ""; // имя текущей категории измерений
		/// <summary>
		/// -1 means no element has been read yet or the last one was deeper than 3, and Path is
		/// then empty.
		/// </summary>
		protected int m_level = -1; // уровень текущего узла

		// Линейные унитарные единицы измерения
		public Name LinearSmall { get; private set; } // малая единица измерений
		public Name LinearMiddle { get; private set; } // средняя единица измерений
		public Name LinearLarge { get; private set; } // большая единица измерения

		//---------------------------------------------------------------------
		// Инициализация считывателя
		public bool Init(string fileName)
		{
			// Свойства по умолчанию
			LinearSmall = Name.Default;
			LinearMiddle = Name.Default;
			LinearLarge = Name.Default;

			// Если считыватель инициализирован до этого - закрываем его
			if (m_reader != null) {
				// A reader left over from an earlier Init is closed first, and errors from closing
				// are swallowed, so Init can be called again.
				try {
					m_reader.Close();
				} catch { }
				m_reader = null;
			}

			// Whitespace and comments are skipped, so Read stops only on meaningful nodes.
			m_settings.ConformanceLevel = ConformanceLevel.Document;
			m_settings.IgnoreWhitespace = true;
			m_settings.IgnoreComments = true;

			try {
				// Any exception from Create, such as a missing file, becomes a false return with
				// m_reader left null.
				m_reader = System.Xml.XmlReader.Create(fileName, m_settings);
			} catch {
				m_reader = null;
				return false;
			}
			m_level0 = "";
			m_level1 = "";
			m_level2 = "";
			m_level3 = "";
			m_level = -1;
			return true;
		}

		//---------------------------------------------------------------------
		// Получить информацию об единице измерения из узла
		public bool GetNode(out string matchString, out Name unit, out MeasureCategory category, out double multiplier, out bool forControls, out bool forHeaders, out bool defaultName)
		{
			// All outputs are set before any early return, so every false result still leaves
			// defined values.
			matchString = "";
			unit = Name.Undefined;
			category = MeasureCategory.Undefined;
			multiplier = 0.0;
			forControls = false;
			forHeaders = false;
			defaultName = false;
			if (m_reader.EOF)
				return false;
			if (!ReadNode())
				return false;
			// An unknown or empty category returns false, the same result as end of file, so the
			// caller's loop stops there.
			switch (m_category.ToLower())
			{
				case "linear": category = MeasureCategory.Linear; break;
				case "angle": category = MeasureCategory.Angular; break;
				case "area": category = MeasureCategory.Areal; break;
				case "volume": category = MeasureCategory.Volumetric; break;
				default: return false;
			}
			matchString = getStringAttribute("matchstring", "");
			try {
				// A missing or non-numeric id yields -1, which is cast to Name.
				unit = (Name)getIntAttribute("id", -1);
			} catch {
				return false;
			}
			multiplier = getDoubleAttribute("multiplier", 0);
			// Only the exact string "1" counts as true. A missing useforcontrols or defaultcaption
			// defaults to true, and a missing useforheaders defaults to false.
			forControls = ("1" == getStringAttribute("useforcontrols", "1"));
			forHeaders = ("1" == getStringAttribute("useforheaders", "0"));
			defaultName = ("1" == getStringAttribute("defaultcaption", "1"));
			return true;
		}

		//------------------------------------------------------------------
		// Получить текстовый атрибут
		protected string getStringAttribute(string attrName, string defaultValue)
		{
			string attrStr = "";
			try {
				attrStr = m_reader.GetAttribute(attrName);
			} catch {
				attrStr = defaultValue;
			}
			// GetAttribute returns null for an absent attribute, and that is mapped to the
			// default.
			if (attrStr == null)
				return defaultValue;
			return attrStr;
		}

		//------------------------------------------------------------------
		// Получить целочисленный атрибут
		protected int getIntAttribute(string attrName, int defaultValue)
		{
			string attrStr = getStringAttribute(attrName, "");
			if (attrStr == "")
				return defaultValue;

			try {
				// "12" gives 12. Text that does not parse or overflows Int32 throws, and the
				// default is returned.
				return Convert.ToInt32(attrStr);
			} catch { }
			return defaultValue;
		}

		//------------------------------------------------------------------
		// Получить вещественный атрибут
		protected double getDoubleAttribute(string attrName, double defaultValue)
		{
			string attrStr = getStringAttribute(attrName, "");
			if (attrStr == "")
				return defaultValue;
			try {
				return MeasureItemDB.ToDoubleEx(attrStr);
			} catch { }
			return defaultValue;
		}

		//------------------------------------------------------------------
		// Прочитать текущее состояние читателя на следующем узле
		protected bool ReadNode()
		{
			if (m_reader == null)
				return false;
			while (m_reader.Read())
			{
				// Интересует только узлы-элементы
				if (m_reader.NodeType == XmlNodeType.Element)
				{
					// Depth is zero-based, so the root element is at depth 0.
					switch (m_reader.Depth)
					{
						case 0:
							m_level = 0;
							m_level0 = m_reader.Name;
							break;
						case 1:
							m_level = 1;
							m_level1 = m_reader.Name;
							break;
						case 2:
							m_level = 2;
							m_level2 = m_reader.Name;
							// Только для базовых единиц измерений
							if (Path == "definitions\\measureitemgroups\\measureitemgroup" && m_reader.HasAttributes) 
							{
								// The category is cleared first. A group without a category
								// attribute makes ToString throw on null, which is caught, so the
								// items that follow are rejected by GetNode.
								m_category = "";
								try {
									m_category = m_reader.GetAttribute("category").ToString(UnitUtils.g_Culture);
								} catch { }
								// The Small, Middle and Large attributes each default to 255 when
								// they are missing.
								if (m_category.ToLower() == "linear")
								{
									// Читаем единицы измерений по умолчанию
									LinearSmall = (Name)getIntAttribute("Small", 255);
									LinearMiddle = (Name)getIntAttribute("Middle", 255);
									LinearLarge = (Name)getIntAttribute("Large", 255);
								}
							}
							break;
						case 3:
							m_level = 3;
							m_level3 = m_reader.Name;
							break;
						default:
							m_level = -1;
							break;
					}
					// Только для узла с единицами измерения
					if (Path == "definitions\\measureitemgroups\\measureitemgroup\\measureitem")
						return true;
				}
			}
			// Reached when the input is exhausted without another matching item.
			return false;
		}

		//------------------------------------------------------------------
		// Путь к текущему читаемому узлу
		public string Path
		{
			get 
			{
				// Gives a lowercased path joined by backslashes. For example,
				// Definitions/MeasureItemGroups at depth 1 gives "definitions\measureitemgroups".
				string path = "";
				if (m_level >= 0)
					path += m_level0.ToLower();
				if (m_level >= 1)
					path += ("\\" + m_level1.ToLower());
				if (m_level >= 2)
					path += ("\\" + m_level2.ToLower());
				if (m_level >= 3)
					path += ("\\" + m_level3.ToLower());
				return path;
			}
		}		
		
		//---------------------------------------------------------------------
		// Деструктор считывателя
		~XMLConfigReader()
		{
			Dispose();
		}

		//---------------------------------------------------------------------
		// Удаление считывателя
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		//---------------------------------------------------------------------
		// Частное удаление считывателя
		protected virtual void Dispose(bool disposing)
		{
			// The m_disposed flag makes repeated Dispose calls harmless. The disposing argument is
			// not consulted.
			if (!m_disposed)
			{
				if (m_reader != null)
				{
					m_reader.Close();
					m_reader = null;
				}
				m_disposed = true;
			}
		}
	}
}
