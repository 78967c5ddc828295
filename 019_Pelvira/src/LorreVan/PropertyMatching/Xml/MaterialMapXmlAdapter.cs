/*
 * Wraps one materialMap element, which links a standard material name to an IFC material name and
 * an IFC class name. Its properties read and write attributes on the element directly.
 */
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    internal class MaterialMapXmlAdapter
    {
        private const string StandardName_AttributeName = "standardName";
        private const string IfcMaterialName_AttributeName = "ifcMaterialName";
        private const string IfcClassName_AttributeName = "ifcClassName";

        private XmlElement _xmlNode;
        public MaterialMapXmlAdapter(XmlElement xmlNode)
        {
            _xmlNode = xmlNode;
        }

        public string StandardName
        {
            get
            {
                return _xmlNode.GetAttribute(StandardName_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(StandardName_AttributeName, value);
            }
        }

        public string IfcMaterialName
        {
            get
            {
                return _xmlNode.GetAttribute(IfcMaterialName_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(IfcMaterialName_AttributeName, value);
            }
        }

        public string IfcClassName
        {
            get
            {
                return _xmlNode.GetAttribute(IfcClassName_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(IfcClassName_AttributeName, value);
            }
        }

        /// <summary>
        /// StandardName is left out here. PopulateMaterialMaps passes it to the collection
        /// separately, as the key.
        /// </summary>
        public MaterialMapInfo ConvertToMaterialMapInfo()
        {
            return new MaterialMapInfo(IfcMaterialName, IfcClassName);
        }
    }
}
