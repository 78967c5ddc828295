/*
 * Wraps one map element of a property-map file so that its attributes can be read and written as
 * string properties. Each getter and setter works directly on the wrapped element, so a setter
 * changes the owning XmlDocument at once. ConvertToPropertyMapInfo merges these attribute values
 * with the class, property and owner type that the caller supplies, and builds a PropertyMapInfo
 * from them.
 */
using System;
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    internal class MapXmlAdapter
    {
        private const string IfcVersion_AttributeName = "ifc_version";
        private const string PropertySetName_AttributeName = "property_set_name";
        private const string PropertyName_AttributeName = "property_name";
        private const string PropertyType_AttributeName = "property_type";
        private const string PropertyValueType_AttributeName = "property_value_type";
        private const string Unit_AttributeName = "unit";
        /// <summary>
        /// This attribute name is camelCase, while the other map attributes use underscores, so
        /// files must spell it exactly this way.
        /// </summary>
        private const string UnitOverwrite_AttributeName = "unitOverwrite";

        /// <summary>
        /// The element that all the properties read and write. GetAttribute returns an empty
        /// string, not null, when an attribute is absent.
        /// </summary>
        private XmlElement _xmlNode;
        public MapXmlAdapter(XmlElement xmlNode)
        {
            _xmlNode = xmlNode;
        }

        public string IfcVersion
        {
            get
            {
                return _xmlNode.GetAttribute(IfcVersion_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(IfcVersion_AttributeName, value);
            }
        }

        public string PropertySetName
        {
            get
            {
                return _xmlNode.GetAttribute(PropertySetName_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(PropertySetName_AttributeName, value);
            }
        }

        public string PropertyName
        {
            get
            {
                return _xmlNode.GetAttribute(PropertyName_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(PropertyName_AttributeName, value);
            }
        }

        public string PropertyType
        {
            get
            {
                return _xmlNode.GetAttribute(PropertyType_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(PropertyType_AttributeName, value);
            }
        }

        public string PropertyValueType
        {
            get
            {
                return _xmlNode.GetAttribute(PropertyValueType_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(PropertyValueType_AttributeName, value);
            }
        }

        public string Unit
        {
            get
            {
                return _xmlNode.GetAttribute(Unit_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(Unit_AttributeName, value);
            }
        }

        public string UnitOverwrite
        {
            get
            {
                return _xmlNode.GetAttribute(UnitOverwrite_AttributeName);
            }
            set
            {
                _xmlNode.SetAttribute(UnitOverwrite_AttributeName, value);
            }
        }

        /// <summary>
        /// Takes the unit and the unit overwrite from this element's own attributes.
        /// </summary>
        public PropertyMapInfo ConvertToPropertyMapInfo(string sbimClassName, string standardPropertyName, Type ifcOwnerType)
        {
            return ConvertToPropertyMapInfo(sbimClassName, standardPropertyName, ifcOwnerType, Unit, UnitOverwrite);
        }

        /// <summary>
        /// The unit and unitOverwrite arguments replace the element's attributes. Every other value
        /// still comes from the element.
        /// </summary>
        public PropertyMapInfo ConvertToPropertyMapInfo(string sbimClassName, string standardPropertyName, Type ifcOwnerType, string unit, string unitOverwrite)
        {
            // An empty or null unit drops both unit values to null. If the unit is "m" and
            // unitOverwrite is "", ifcUnit becomes "m" and ifcUnitOverwrite stays "", not null.
            var propertyMapInfo = new PropertyMapInfo(sbimClassName, //"sbimClassName"
                                                      standardPropertyName, //propertyStandardName
                                                      PropertySetName, //propertySetName
                                                      PropertyName, //ifcPropertyName
                                                      ifcOwnerType, //ifcOwnerType
                                                      PropertyType, //ifcPropertyType
                                                      PropertyValueType, //ifcValueType
                                                      IfcVersion, //ifcVersion
                                                      !String.IsNullOrEmpty(unit) ? unit : null, //ifcUnit
                                                      !String.IsNullOrEmpty(unit) ? unitOverwrite : null); //ifcUnitOverwrite
            return propertyMapInfo;
        }
    }
}
