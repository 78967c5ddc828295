/*
 * Loads a properties configuration XML file when constructed, then exposes each child element of
 * root/objects as an ObjectXmlAdapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    internal class PropertiesFileXmlAdapter
    {
        private XmlDocument _propertiesConfigFile = new XmlDocument();

        public PropertiesFileXmlAdapter(string propertiesConfigFileName)
        {
            // A null resolver keeps Load from fetching external DTDs or entities.
            _propertiesConfigFile.XmlResolver = null;
            _propertiesConfigFile.Load(propertiesConfigFileName);
        }

        public IEnumerable<ObjectXmlAdapter> GetObjectNodes()
        {
            var objects = _propertiesConfigFile.SelectNodes("root/objects/*");
            // If the query matches nothing, the result is an empty sequence.
            if (objects == null) return Enumerable.Empty<ObjectXmlAdapter>();

            var result = new List<ObjectXmlAdapter>();

            foreach (XmlNode xmlObject in objects)
            {
                result.Add(new ObjectXmlAdapter(xmlObject));
            }

            return result;
        }
    }
}
