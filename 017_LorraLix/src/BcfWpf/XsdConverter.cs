/*
 * Reads the enumeration values of five named xs:simpleType definitions (TopicType, TopicStatus,
 * Priority, AssignedTo, AssignedDate) from an XSD, given as text or as a file path, into static
 * string collections that other code reads through the properties. Each public loader calls the
 * private parser once per type, so the schema is parsed five times and every property is replaced
 * by a fresh collection. Parsing failures never escape: a failed lookup yields an empty or partly
 * filled collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace BcfWpf
{
    public static class XsdConverter
    {
        #region Members

        /// <summary>
        /// These stay null until a load method runs; the properties raise no change notification,
        /// so code that kept a reference to an earlier collection keeps seeing its old values after
        /// a reload.
        /// </summary>
        private static ObservableCollection<string> m_topicTypeValues;
        private static ObservableCollection<string> m_topicStatusValues;
        private static ObservableCollection<string> m_priorityValues;
        private static ObservableCollection<string> m_assignedToValues;
        private static ObservableCollection<string> m_assignedDateValues;

        #endregion Members

        #region Properties

        public static ObservableCollection<string> TopicTypeValues
        {
            get { return m_topicTypeValues; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references: any
                // different instance, even with the same items, replaces the stored one, and
                // assigning null over a filled collection stores null.
                if (m_topicTypeValues == null || !m_topicTypeValues.Equals(value))
                {
                    m_topicTypeValues = value;
                }
            }
        }

        public static ObservableCollection<string> TopicStatusValues
        {
            get { return m_topicStatusValues; }
            set
            {
                if (m_topicStatusValues == null || !m_topicStatusValues.Equals(value))
                {
                    m_topicStatusValues = value;
                }
            }
        }

        public static ObservableCollection<string> PriorityValues
        {
            get { return m_priorityValues; }
            set
            {
                if (m_priorityValues == null || !m_priorityValues.Equals(value))
                {
                    m_priorityValues = value;
                }
            }
        }

        public static ObservableCollection<string> AssignedToValues
        {
            get { return m_assignedToValues; }
            set
            {
                if (m_assignedToValues == null || !m_assignedToValues.Equals(value))
                {
                    m_assignedToValues = value;
                }
            }
        }

        public static ObservableCollection<string> AssignedDateValues
        {
            get { return m_assignedDateValues; }
            set
            {
                if (m_assignedDateValues == null || !m_assignedDateValues.Equals(value))
                {
                    m_assignedDateValues = value;
                }
            }
        }

        #endregion Properties

        #region Public Methods

        public static void LoadValuesFromXsdToCollections(string xsd)
        {
            TopicTypeValues = LoadValuesCollectionFromXsd(xsd, "TopicType");
            TopicStatusValues = LoadValuesCollectionFromXsd(xsd, "TopicStatus");
            PriorityValues = LoadValuesCollectionFromXsd(xsd, "Priority");
            AssignedToValues = LoadValuesCollectionFromXsd(xsd, "AssignedTo");
            AssignedDateValues = LoadValuesCollectionFromXsd(xsd, "AssignedDate");
        }

        public static void LoadValuesFromXsdFileToCollections(string xsdFileName)
        {
            // Same as the text version, except that each call opens and reads xsdFileName again,
            // so the file is read five times.
            TopicTypeValues = LoadValuesCollectionFromXsdFile(xsdFileName, "TopicType");
            TopicStatusValues = LoadValuesCollectionFromXsdFile(xsdFileName, "TopicStatus");
            PriorityValues = LoadValuesCollectionFromXsdFile(xsdFileName, "Priority");
            AssignedToValues = LoadValuesCollectionFromXsdFile(xsdFileName, "AssignedTo");
            AssignedDateValues = LoadValuesCollectionFromXsdFile(xsdFileName, "AssignedDate");
        }

        #endregion Public Methods

        #region Private Methods

        private static ObservableCollection<string> LoadValuesCollectionFromXsd(string xsd, string simpleTypeName)
        {
            ObservableCollection<string> collection = new ObservableCollection<string>();

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, references to external DTDs or entities are not fetched while
                // the document loads.
                doc.XmlResolver = null;
                doc.LoadXml(xsd);

                // The prefix comes from the root element so the XPath matches whatever prefix the
                // schema uses; for a root of xs:schema and 'Priority' the query is
                // xs:schema/xs:simpleType[@name='Priority']/xs:restriction/xs:enumeration.
                string prefix = doc.DocumentElement.Prefix;
                string namespaceUri = doc.DocumentElement.NamespaceURI;
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace(prefix, namespaceUri);

                string xPath = string.Format(
                    "{0}:schema/{0}:simpleType[@name='{1}']/{0}:restriction/{0}:enumeration",
                    prefix,
                    simpleTypeName);

                // The path is relative to the document node, so it matches only named simpleType
                // elements that are direct children of the root schema element.
                XmlNodeList nodeList = doc.SelectNodes(xPath, nsmgr);
                foreach (XmlNode node in nodeList)
                {
                    // An enumeration element without a value attribute makes this throw
                    // NullReferenceException; the catch then returns the values gathered before
                    // it.
                    collection.Add(node.Attributes["value"].Value);
                }
            }
            catch (Exception)
            {
                // Any exception, including malformed XML, returns the collection as filled so far,
                // which is empty when loading or querying fails.
                return collection;
            }

            return collection;
        }

        private static ObservableCollection<string> LoadValuesCollectionFromXsdFile(string xsdFileName, string simpleTypeName)
        {
            ObservableCollection<string> collection = new ObservableCollection<string>();

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xsdFileName);

                string prefix = doc.DocumentElement.Prefix;
                string namespaceUri = doc.DocumentElement.NamespaceURI;
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace(prefix, namespaceUri);

                string xPath = string.Format(
                    "{0}:schema/{0}:simpleType[@name='{1}']/{0}:restriction/{0}:enumeration",
                    prefix,
                    simpleTypeName);

                XmlNodeList nodeList = doc.SelectNodes(xPath, nsmgr);
                foreach (XmlNode node in nodeList)
                {
                    collection.Add(node.Attributes["value"].Value);
                }
            }
            catch (Exception)
            {
                return collection;
            }

            return collection;
        }

        #endregion Private Methods
    }
}
