using LorreVan.IfcAccess;
using System.Collections.Generic;
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    /// <summary>
    /// Адаптер предоставляющий методы получения данных из документа стандартного свойства.
    /// </summary>
    internal class StandardPropertyXmlAdapter
    {
        private readonly XmlElement _xmlNode;

        public StandardPropertyXmlAdapter(XmlElement element)
        {
            _xmlNode = element;
        }

        /// <summary>
        /// Имя свойства.
        /// </summary>
        public string Name
        {
            get
            {
                // GetAttribute returns an empty string, never null, when the attribute is absent,
                // so a missing name reads as empty.
                return _xmlNode.GetAttribute("name");
            }
        }

        /// <summary>
        /// Строковое описание единицы измерения свойства.
        /// </summary>
        internal string UnitString
        {
            get
            {
                // The null-conditional yields null only when the adapter was built with a null
                // element; the other properties would throw in that case.
                return _xmlNode?.GetAttribute("unit");
            }
        }

        /// <summary>
        /// Описание свойства.
        /// </summary>
        public string Description
        {
            get
            {
                return _xmlNode.GetAttribute("description");
            }
        }

        /// <summary>
        /// Локализованное краткое обозначение свойства.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _xmlNode.GetAttribute("display_name");
            }
        }

        /// <summary>
        /// Категория свойства. Определяет в каком наборе свойств по умолчанию создаётся свойство.
        /// </summary>
        public string Category
        {
            get
            {
                return _xmlNode.GetAttribute("category");
            }
        }

        /// <summary>
        /// Строковое описание типа.
        /// </summary>
        internal string PropertyValueType
        {
            get
            {
                return _xmlNode.GetAttribute("type");
            }
        }

        /// <summary>
        /// Получает перечень отображений свойства.
        /// </summary>
        /// <returns>Перечень объектов-адаптеров отображений свойства.</returns>
        public IEnumerable<MapXmlAdapter> GetMaps()
        {
            var maps = new List<MapXmlAdapter>();
            // The XPath "map" selects only direct child elements named map, not deeper
            // descendants.
            foreach (XmlElement mapNode in _xmlNode.SelectNodes("map"))
            {
                maps.Add(new MapXmlAdapter(mapNode));
            }

            // A new list is built on every call, so callers may modify it without affecting later
            // results.
            return maps;
        }

        /// <summary>
        /// Создаёт описатель стандартного свойства.
        /// </summary>
        /// <param name="model">Xbim-модель репозитория.</param>
        public StandardPropertyDescriptor ConvertToStandardPropertyDescriptor(Model model)
        {
            // Category and PropertyValueType are not passed to the descriptor; only unit, name,
            // display name and description are carried over.
            return new StandardPropertyDescriptor(model, UnitString, Name, DisplayName, Description);
        }
    }
}
