/*
 * Wraps one propertyMap element. The element holds a compound class-and-property name, an IFC
 * class name and a list of map children, each of which is exposed as a MapXmlAdapter.
 */
using System.Collections.Generic;
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    internal class PropertyMapXmlAdapter
    {
        private const string StandardTypeCompoundName_AttributeName = "standardTypeCompoundName";
        private const string IfcClassName_AttributeName = "ifcClassName";
        private const string Map_ElementName = "map";

        private readonly XmlElement _xmlNode;

        public PropertyMapXmlAdapter(XmlElement element)
        {
            _xmlNode = element;
        }

        public string CompoundName
        {
            get { return _xmlNode.GetAttribute(StandardTypeCompoundName_AttributeName); }
            set { _xmlNode.SetAttribute(StandardTypeCompoundName_AttributeName, value); }
        }

        public string StandardPropertyName
        {
            // Takes the second dot-separated part, so "Wall.Height" gives "Height". Any parts
            // after it are ignored. A name without a dot throws IndexOutOfRangeException.
            get { return CompoundName.Split('.')[1]; }
        }

        public string SbimClassName
        {
            // Takes the first part, so "Wall.Height" gives "Wall". Both derived names are
            // read-only and change only through CompoundName.
            get { return CompoundName.Split('.')[0]; }
        }

        public string IfcClassName
        {
            get { return _xmlNode.GetAttribute(IfcClassName_AttributeName); }
            set { _xmlNode.SetAttribute(IfcClassName_AttributeName, value); }
        }

        public IEnumerable<MapXmlAdapter> GetMaps()
        {
            var result = new List<MapXmlAdapter>();
            var nodes = _xmlNode.SelectNodes(Map_ElementName);

            foreach (XmlElement node in nodes)
            {
                result.Add(new MapXmlAdapter(node));
            }

            return result;
        }

        /// <summary>
        /// The new map element is appended last, after any existing map children.
        /// </summary>
        public MapXmlAdapter AddMap()
        {
            var child = _xmlNode.OwnerDocument.CreateElement(Map_ElementName);
            _xmlNode.AppendChild(child);
            return new MapXmlAdapter(child);
        }
    }
}
