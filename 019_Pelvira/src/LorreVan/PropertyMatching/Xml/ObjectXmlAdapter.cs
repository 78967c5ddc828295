using System.Collections.Generic;
using System.Xml;

namespace LorreVan.PropertyMatching.Xml
{
    internal class ObjectXmlAdapter
    {
        private const string Property_ElementName = "property";
        private XmlNode _xmlNode;

        public ObjectXmlAdapter(XmlNode xmlNode)
        {
            _xmlNode = xmlNode;
        }

        /// <summary>
        /// The object is identified by its XML element name, not by any attribute.
        /// </summary>
        public string Name => _xmlNode.Name;

        public IEnumerable<StandardPropertyXmlAdapter> GetStandardProperties()
        {
            var result = new List<StandardPropertyXmlAdapter>();
            
            //! Bug in MULTICAD.NET 2017! XmlNode.SelectNodes(XPathString) 
            //returns NULL if xPath includes *[1]: "root/objects/*/*[1]", "root/objects/*/*"
            //according https://www.w3schools.com/xml/xpath_examples.asp
            //the query "/bookstore/book[1]" should work normally => query "root/objects/*/*[1]" should (see "Select the first book element") 
            //but probably the implementation is not complete
            //Workaround is to use subnodes from object xml adapter
            
            var nodes = _xmlNode.SelectNodes(".//property");

            foreach (XmlElement node in nodes)
            {
                result.Add(new StandardPropertyXmlAdapter(node));
            }

            return result;
        }
    }
}
