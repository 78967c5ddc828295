/*
 * Maps one propertyMapCollection element to and from a PropertyMapCollection, in both directions.
 * Reading creates a PropertyMapInfo for every map under every propertyMap child, and an entry for
 * every materialMap child. Writing first empties the element, then rebuilds it. It writes one
 * propertyMap per group of maps that share a class, a property and an owner type, followed by one
 * materialMap per material entry. IFC owner types are resolved by their simple type name, looked
 * up among the types that implement IIfcRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.PropertyMatching.Xml
{
    internal class PropertyMapCollectionXmlAdapter
    {
        private const string ApplicationFullName_AttributeName = "applicationFullName";
        private const string Name_AttributeName = "name";
        private const string PropertyMap_ElementName = "propertyMap";
        private const string MaterialMap_ElementName = "materialMap";

        /// <summary>
        /// All the adapters that this class creates share this element's OwnerDocument.
        /// </summary>
        private readonly XmlElement _xmlNode;

        public PropertyMapCollectionXmlAdapter(XmlElement element)
        {
            _xmlNode = element;
        }

        public string ApplicationFullName
        {
            get { return _xmlNode.GetAttribute(ApplicationFullName_AttributeName); }
            set { _xmlNode.SetAttribute(ApplicationFullName_AttributeName, value); }
        }

        public string CollectionName
        {
            get { return _xmlNode.GetAttribute(Name_AttributeName); }
            set { _xmlNode.SetAttribute(Name_AttributeName, value); }
        }

        /// <summary>
        /// RemoveAll deletes the attributes as well as the child elements, which is why FillFrom
        /// sets the name attributes again afterwards.
        /// </summary>
        public void Clear()
        {
            _xmlNode.RemoveAll();
        }

        public IEnumerable<PropertyMapXmlAdapter> GetPropertyMaps()
        {
            var result = new List<PropertyMapXmlAdapter>();
            // A bare element name selects only the direct children with that name, not deeper
            // descendants.
            var nodes = _xmlNode.SelectNodes(PropertyMap_ElementName);

            foreach (XmlElement node in nodes)
            {
                result.Add(new PropertyMapXmlAdapter(node));
            }

            return result;
        }

        public IEnumerable<MaterialMapXmlAdapter> GetMaterialMaps()
        {
            var result = new List<MaterialMapXmlAdapter>();
            var nodes = _xmlNode.SelectNodes(MaterialMap_ElementName);

            foreach (XmlElement node in nodes)
            {
                result.Add(new MaterialMapXmlAdapter(node));
            }

            return result;
        }

        /// <summary>
        /// AppendChild adds the new element last, so elements appear in the document in the order
        /// they were added.
        /// </summary>
        private PropertyMapXmlAdapter AddPropertyMap()
        {
            var child = _xmlNode.OwnerDocument.CreateElement(PropertyMap_ElementName);
            _xmlNode.AppendChild(child);
            return new PropertyMapXmlAdapter(child);
        }

        private MaterialMapXmlAdapter AddMaterialMap()
        {
            var child = _xmlNode.OwnerDocument.CreateElement(MaterialMap_ElementName);
            _xmlNode.AppendChild(child);
            return new MaterialMapXmlAdapter(child);
        }

        public PropertyMapCollection ConvertToPropertyMapCollection(string fileName)
        {
            // The property maps are added before the material maps.
            PropertyMapCollection result = new PropertyMapCollection(fileName, CollectionName, ApplicationFullName);
            PopulatePropertyMaps(result);
            PopulateMaterialMaps(result);
            return result;
        }

        public void FillFrom(PropertyMapCollection propertyMapCollection)
        {
            // Clear runs first so that calling this method twice does not duplicate children.
            Clear();

            CollectionName = propertyMapCollection.CollectionName;
            ApplicationFullName = propertyMapCollection.ApplicationFullName;

            AddPropertyMaps(propertyMapCollection.PropertyMaps);
            AddMaterialMaps(propertyMapCollection.MaterialMaps);
        }

        private void AddPropertyMaps(IEnumerable<PropertyMapInfo> propertyMaps)
        {
            // Maps with a null IfcOwnerType are filtered out and never written. Two maps with
            // class "Wall", property "Height" and an owner type named IfcWall share the key
            // "Wall.Height.IfcWall", so they end up under one propertyMap element.
            var groupsOfProperyMaps = from map in propertyMaps
                                      where map.IfcOwnerType != null // - premahva se Unknown ot PropertyMapCollection.PropertyNameToTypeMap 
                                      group map by map.SbimClassName + "." + map.StandardPropertyName + "." + map.IfcOwnerType.Name;

            foreach (var groupOfPropertyMaps in groupsOfProperyMaps)
            {
                PropertyMapXmlAdapter propertyMapXmlAdapter = AddPropertyMap();
                // The group key is not written. The first map's compound name and owner type name
                // are stored instead.
                propertyMapXmlAdapter.CompoundName = groupOfPropertyMaps.First().StandardCompoundPropertyName;
                propertyMapXmlAdapter.IfcClassName = groupOfPropertyMaps.First().IfcOwnerType == null ? null : groupOfPropertyMaps.First().IfcOwnerType.Name;

                foreach (var map in groupOfPropertyMaps)
                {
                    MapXmlAdapter mapXmlAdapter = propertyMapXmlAdapter.AddMap();
                    mapXmlAdapter.IfcVersion = map.IfcVersion;
                    mapXmlAdapter.PropertySetName = map.PropertySetName;
                    mapXmlAdapter.PropertyName = map.PropertyName;

                    mapXmlAdapter.PropertyType = map.IfcPropertyType;
                    mapXmlAdapter.PropertyValueType = map.IfcValueType;
                    // Empty units are left out of the file. When read back, they give empty
                    // strings.
                    if (!String.IsNullOrEmpty(map.IfcUnit))
                    {
                        mapXmlAdapter.Unit = map.IfcUnit;
                    }
                    if (!String.IsNullOrEmpty(map.IfcUnitOverwrite))
                    {
                        mapXmlAdapter.UnitOverwrite = map.IfcUnitOverwrite;
                    }
                }
            }
        }

        /// <summary>
        /// Each dictionary key becomes the standardName attribute.
        /// </summary>
        private void AddMaterialMaps(IEnumerable<KeyValuePair<string, MaterialMapInfo>> materialMaps)
        {
            foreach (var materialMap in materialMaps)
            {
                var materialMapXmlAdapter = AddMaterialMap();
                materialMapXmlAdapter.StandardName = materialMap.Key;
                materialMapXmlAdapter.IfcClassName = materialMap.Value.IfcClassName;
                materialMapXmlAdapter.IfcMaterialName = materialMap.Value.MaterialName;
            }
        }

        private void PopulateMaterialMaps(PropertyMapCollection collection)
        {
            foreach (MaterialMapXmlAdapter materialMapXmlAdapter in GetMaterialMaps())
            {
                MaterialMapInfo materMapInfo = materialMapXmlAdapter.ConvertToMaterialMapInfo();
                collection.AddMaterialMap(materialMapXmlAdapter.StandardName, materMapInfo);
            }
        }

        private void PopulatePropertyMaps(PropertyMapCollection collection)
        {
            // The type map is built once per call and is reused for every propertyMap.
            var nameToIfcRootDescendedType = GetNameToIfcRootDescendedTypeMap();

            foreach (var propertyMapXmlAdapter in GetPropertyMaps())
            {
                // If the ifcClassName is not among the collected type names, the dictionary
                // indexer throws KeyNotFoundException.
                var ifcOwnerType = nameToIfcRootDescendedType[propertyMapXmlAdapter.IfcClassName];
                var sbimClassName = propertyMapXmlAdapter.SbimClassName;
                var sbimPropertyName = propertyMapXmlAdapter.StandardPropertyName;

                foreach (var mapXmlAdapter in propertyMapXmlAdapter.GetMaps())
                {
                    var map = mapXmlAdapter.ConvertToPropertyMapInfo(sbimClassName, sbimPropertyName, ifcOwnerType);
                    collection.AddPropertyMap(map);
                }
            }
        }

        /// <summary>
        /// Scans every type in the assembly that defines IIfcRoot. This includes interfaces as well
        /// as classes.
        /// </summary>
        private static Dictionary<string, Type> GetNameToIfcRootDescendedTypeMap()
        {
            var result = new Dictionary<string, Type>();

            var ifc4Types = Assembly.GetAssembly(typeof(IIfcRoot)).GetTypes();
            foreach (var type in ifc4Types)
            {
                if (typeof(IIfcRoot).IsAssignableFrom(type))
                {
                    // The key is the simple type name. A later type with the same name overwrites
                    // an earlier one.
                    result[type.Name] = type;
                }
            }

            return result;
        }
    }
}
