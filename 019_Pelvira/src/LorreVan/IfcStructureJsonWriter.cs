using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Pelvira.Bim;
using System.Linq;

namespace LorreVan
{
	/// <summary>
	/// Пункт структуры IFC-модели - элемент структуры, хранящий информацию о родительско-дочерних отношениях
	/// </summary>
	internal class IfcStructureItem
	{
		/*** Данные ***/

		/// <summary>
		/// Guid IFC-элемента
		/// </summary>
		public Guid Id;	
		
		/// <summary>
		/// Список индексов дочерних элементов (индексы элементов в линейном списке элементов структуры)
		/// </summary>
		public List<int> Children;

		
		/*** Конструкторы ***/

		public IfcStructureItem()
		{
			Id = Guid.Empty;
			Children = new List<int>();
		}

		public IfcStructureItem(Guid guid)
		{
			Id = guid;
			Children = new List<int>();
		}
	}



	/// <summary>
	/// Класс для выгрузки структуры модели в файл в виде JSON-объекта
	/// </summary>
	internal class IfcStructureJsonWriter
	{
		protected StringBuilder _sb;
		protected JsonTextWriter _jsWriter;

		// Информация о структуре модели
		protected IfcItem _itemProject;
		protected IIfcItemsContainter _container;	// не нужен для записи, необходим только для определения состава дочерних объектов
		protected List<IfcStructureItem> _listItems;
		
		protected string _sIndent;

		public IfcStructureJsonWriter()
		{
			_sb = null;
			_jsWriter = null;

			_itemProject = null;
			_container = null;
			_sIndent = "    ";

			_listItems = new List<IfcStructureItem>();
		}

		public IfcStructureJsonWriter(IfcItem itemProject, IIfcItemsContainter container)
			: this()
		{
			_itemProject = itemProject;
			_container = container;
		}

		/// <summary>
		/// Builds a flat list in which each item's children occupy consecutive indices. All
		/// children of one parent are appended before any grandchild, so a parent's child indices
		/// form a contiguous run starting at firstIdx.
		/// </summary>
		bool MakeListItemsRecursive(IfcItem item, int idxParentItem)
		{
			// Returns false for a null item or an out-of-range parent index; callers ignore the
			// result.
			if (null == item || idxParentItem < 0 || idxParentItem >= _listItems.Count)
				return false;

			int count = item.ChildrenIds.Count;
			if (0 == count)
				return true;

			IfcStructureItem parentItem = _listItems[idxParentItem];

			// Добавляем потомков
			var firstIdx = _listItems.Count;

			for (int i = 0; i < count; i++)
			{
				int idxChildItem = firstIdx + i;
				parentItem.Children.Add(idxChildItem);
				_listItems.Add(new IfcStructureItem(item.ChildrenIds[i]));
			}
			for (int i = 0; i < count; i++)
			{
				int idxChildItem = firstIdx + i;
				// A child the container cannot resolve yields null and stops descent at that
				// branch, but its placeholder entry stays in the list.
				IfcItem childItem = _container.Get(item.ChildrenIds[i]);
				MakeListItemsRecursive(childItem, idxChildItem);
			}

			return true;
		}

		/// <summary>
		/// Записать структуру в виде JSON-объекта
		/// </summary>
		/// <param name="sIfcStructureJson">Выходная строка с JSON-объектом</param>
		public bool WriteStructure(out string sIfcStructureJson)
		{
			sIfcStructureJson = "";
			if (null == _itemProject || null == _container)
				return false;

			// The list is rebuilt on every call, and the project root is always index 0, matching
			// the indices written into "Children".
			_listItems.Clear();
			_listItems.Add(new IfcStructureItem(_itemProject.Id));
			MakeListItemsRecursive(_itemProject, 0);

			_sb = new StringBuilder();
			_jsWriter = new JsonTextWriter(new StringWriter(_sb));

			_jsWriter.WriteStartObject(); // object begin
			
			// Whitespace is written by hand to lay out the nodes one per line, which leaves each
			// separating comma at the start of the following line.
			_jsWriter.WriteWhitespace("\n");
			if (!string.IsNullOrEmpty(_sIndent))
				_jsWriter.WriteWhitespace(_sIndent);
			_jsWriter.WritePropertyName("nodes");
			_jsWriter.WriteStartArray(); // array `nodes` begin

			for (int i = 0; i < _listItems.Count; i++)
				WriteItem(_listItems[i]);
			
			_jsWriter.WriteWhitespace("\n");
			if (!string.IsNullOrEmpty(_sIndent))
				_jsWriter.WriteWhitespace(_sIndent);
			_jsWriter.WriteEndArray(); // array `nodes` end
			
			
			_jsWriter.WriteWhitespace("\n");
			_jsWriter.WriteEnd(); // object end

			_jsWriter.Flush();
			_jsWriter.Close();

			// Удяляем запятые в конце строк
			if (!string.IsNullOrEmpty(_sIndent))
			{
				// Moves a comma from the start of the next property line to the end of the
				// previous one. With four-space indent, a quote, newline, twelve spaces and ",\""
				// become a quote, comma, newline and twelve spaces.
				string pattern = "\"\n" + _sIndent + _sIndent + _sIndent + ",\"";
				string to = "\",\n" + _sIndent + _sIndent + _sIndent + "\"";
				_sb.Replace(pattern, to);

				// The same comma move applied between node objects, which sit at two indent
				// levels.
				pattern = "}\n" + _sIndent + _sIndent + ",{";
				to = "},\n" + _sIndent + _sIndent + "{";
				_sb.Replace(pattern, to);
			}
			else
			{
				_sb.Replace("\n,", ",\n");
				_sb.Replace("}\n,", "},\n");
			}
			
			sIfcStructureJson = _sb.ToString();
			return true;
		}

		protected bool WriteItem(IfcStructureItem SItem)
		{
			if (null == SItem)
				return false;

			// Items missing from the container are written with their guid only, so indices in
			// "Children" point into the full list.
			IfcItem item = _container.Get(SItem.Id);

			// Пишем guid 
			_jsWriter.WriteWhitespace("\n");
			if (!string.IsNullOrEmpty(_sIndent))
			{
				_jsWriter.WriteWhitespace(_sIndent);
				_jsWriter.WriteWhitespace(_sIndent);
			}
			_jsWriter.WriteStartObject(); // object begin
			WriteProperty("guid", SItem.Id);
			
			// Пишем тип элемента
			IfcProperty property = null == item ? null : item.Properties.FirstOrDefault(p => p.Name == "IfcType");
			if (null != property)
				WriteProperty(property.Name, property.Value);

			// Пишем объектное имя элемента (если есть)
			property = null == item ? null : item.Properties.FirstOrDefault(p => p.Name == "Name");
			if (null != property)
				WriteProperty(property.Name, property.Value);

			// Пишем порядок расположения дочерних элементов
			if (SItem.Children.Count > 0)
			{
				_jsWriter.WriteWhitespace("\n");
				if (!string.IsNullOrEmpty(_sIndent))
				{
					_jsWriter.WriteWhitespace(_sIndent);
					_jsWriter.WriteWhitespace(_sIndent);
					_jsWriter.WriteWhitespace(_sIndent);
				}
				_jsWriter.WritePropertyName("Children");
				_jsWriter.WriteStartArray(); // array `Children` begin
				for (int i = 0; i < SItem.Children.Count; i++)
				{
					_jsWriter.WriteValue(SItem.Children[i]);
				}
				_jsWriter.WriteEndArray(); // array `Children` end

			}

			// Пишем конец объекта
			_jsWriter.WriteWhitespace("\n");
			if (!string.IsNullOrEmpty(_sIndent))
			{
				_jsWriter.WriteWhitespace(_sIndent);
				_jsWriter.WriteWhitespace(_sIndent);
			}
			_jsWriter.WriteEnd(); // object end

			return true;
		}

		protected bool WriteProperty(string sName, object oValue)
		{
			if (string.IsNullOrEmpty(sName) || null == oValue)
				return false;

			_jsWriter.WriteWhitespace("\n");
			if (!string.IsNullOrEmpty(_sIndent))
			{
				_jsWriter.WriteWhitespace(_sIndent);
				_jsWriter.WriteWhitespace(_sIndent);
				_jsWriter.WriteWhitespace(_sIndent);
			}
			_jsWriter.WritePropertyName(sName);
			// Every value, including the guid, is written as a string.
			_jsWriter.WriteValue(oValue.ToString());
			return true;
		}
	}
}
