/*
 * Opens a property-map XML file, or starts a new empty document when the file does not exist. It
 * then works on the root/propertyMapCollections element. Callers enumerate or append
 * propertyMapCollection children through PropertyMapCollectionXmlAdapter, and then save the whole
 * document.
 */
using System.Collections.Generic;
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    internal class PropertyMapFileXmlAdapter
    {
        private const string PropertyMapCollection_ElementName = "propertyMapCollection";
        private const string PropertyMapCollections_ElementName = "propertyMapCollections";
        private readonly XmlElement _xmlNode;

        public PropertyMapFileXmlAdapter(string fileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps Load from resolving external DTDs or entities.
            xmlDoc.XmlResolver = null;

            if (System.IO.File.Exists(fileName))
            {
                xmlDoc.Load(fileName);
            }
            else
            {
                // A new document gets the declaration, a root element and an empty
                // propertyMapCollections element, so the select below finds it.
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
                var rootTag = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("root"));
                rootTag.AppendChild(xmlDoc.CreateElement(PropertyMapCollections_ElementName));
            }

            // For an existing file, this is null unless the file contains
            // root/propertyMapCollections.
            _xmlNode = (XmlElement)xmlDoc.SelectSingleNode("root/" + PropertyMapCollections_ElementName);
        }

        public IEnumerable<PropertyMapCollectionXmlAdapter> GetPropertyMapCollections()
        {
            var result = new List<PropertyMapCollectionXmlAdapter>();
            var nodes = _xmlNode.SelectNodes(PropertyMapCollection_ElementName);

            foreach (XmlElement node in nodes)
            {
                result.Add(new PropertyMapCollectionXmlAdapter(node));
            }
           
            return result;
        }

        public PropertyMapCollectionXmlAdapter AddPropertyMapCollection()
        {
            var child = _xmlNode.OwnerDocument.CreateElement(PropertyMapCollection_ElementName);
            _xmlNode.AppendChild(child);
            return new PropertyMapCollectionXmlAdapter(child);
        }

        public void SaveToXmlFile(string fileName)
        {
            _xmlNode.OwnerDocument.Save(fileName);
        }

        /// <summary>
        /// Loads the collection's file, appends a new collection element and saves back to the same
        /// file. Collection elements already in the file are kept.
        /// </summary>
        public static void SaveToXmlDocument(PropertyMapCollection propertyMapCollection)
        {
            PropertyMapFileXmlAdapter fileXmlAdapter = new PropertyMapFileXmlAdapter(propertyMapCollection.CollectionFileName);
            fileXmlAdapter.AddPropertyMapCollection().FillFrom(propertyMapCollection);
            fileXmlAdapter.SaveToXmlFile(propertyMapCollection.CollectionFileName);
        }
    }
}
