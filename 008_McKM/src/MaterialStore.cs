/*
 * Reads the material standards from the XML data file once and caches them, then answers which
 * materials belong to the standard named by the application parameter 22001. The file must have
 * root/Standards/Standard elements, each with a Name attribute and Material children that carry
 * their own Name. A static handler watches global parameter changes and raises
 * OnMaterialStandardChanged when that parameter changes, so lists can be refilled; the cached file
 * contents themselves are not read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;

namespace McKM.UI
{
    public class MaterialStore
    {
        /// <summary>
        /// Application parameter whose string value is the name of the current standard; the event
        /// handler and MaterialListForCurrentStandard both key on it.
        /// </summary>
        public static int PID_MATERIAL_STANDARD = 22001;

        /// <summary>Raised when the current material standard (application parameter PID_MATERIAL_STANDARD) is changed, so that the lists of materials shown are read again.</summary>
        public static event EventHandler OnMaterialStandardChanged;

        /// <summary>
        /// The static constructor runs once, so the ParamChanged handler is subscribed exactly
        /// once; it raises the event with a null sender.
        /// </summary>
        static MaterialStore()
        {
            GlobalEvents.ParamChanged += (sender, e) =>
            {
                if (e.idParam == PID_MATERIAL_STANDARD)
                    OnMaterialStandardChanged?.Invoke(null, EventArgs.Empty);
            };
        }
        /// <summary>
        /// Filled on first access of sMaterialStandards and not reset by any member shown. A failed
        /// load caches an empty list rather than null, so the file is not retried.
        /// </summary>
        private static List<MaterialStandard> m_sMaterialStandards = null;
        public static string DefaultPath
        {
            get
            {
                return McContext.GetDataPath(McContext.DataPathType.DATA_FILE_KmMaterials_xml);
            }
        }

        public static List<MaterialStandard> sMaterialStandards
        {
            get
            {
                if ( m_sMaterialStandards == null)
                {
                    m_sMaterialStandards = GetMaterialStandards(DefaultPath);
                }
                return m_sMaterialStandards;
            }
        }

        public static List<string> MaterialListForCurrentStandard
        {
            get
            {
                List<string> result = new List<string>();
                try
                {
                    List<MaterialStandard> allStandards = MaterialStore.sMaterialStandards;
                    // Each failure path (no standards, empty parameter, unknown name) yields an
                    // empty list instead of null.
                    if (allStandards != null && allStandards.Count > 0)
                    {
                        string strStandard = McParamManager.GetStringParam(PID_MATERIAL_STANDARD);
                        if (!String.IsNullOrEmpty(strStandard))
                        {
                            // String.Compare here is case-sensitive and culture-aware; if two
                            // standards share a name, the first one in the file wins.
                            MaterialStandard stand = allStandards.FirstOrDefault(s => 0 == String.Compare(s.Name, strStandard));
                            if (stand != null)
                            {
                                result.AddRange(stand.Materials);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged, and the caller receives whatever was collected,
                    // usually an empty list.
                    McContext.DebugOutputMessage(ex);
                }
                
                return result;
            }
        }

        /// <summary>
        /// The materials offered for bent profiles: the materials file lists no others, so they are
        /// those of the current standard.
        /// </summary>
        public static List<string> BentSectionMaterialsList
        {
            get { return MaterialListForCurrentStandard; }
        }

        public static List<MaterialStandard> GetMaterialStandards(string sPath)
        {
            List<MaterialStandard> mSt = new List<MaterialStandard>();
            if (!String.IsNullOrEmpty(sPath))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // A null XmlResolver stops the loader from fetching external resources such as
                    // DTDs or entities named in the file.
                    doc.XmlResolver = null;
                    doc.Load(sPath);
                    // If root, Standards or the list of Standard elements is missing, a null
                    // reference is thrown and caught below, so the method returns the standards
                    // read so far, empty here.
                    XmlNodeList xnlStandard = doc.SelectSingleNode(m_sRoot).SelectSingleNode(m_sStandards).SelectNodes(m_sStandard);
                    foreach (XmlNode nodeStandard in xnlStandard)
                    {
                        // A missing Name attribute gives an empty string, and that standard is
                        // still added.
                        string sstandard = GetAttributeValue(nodeStandard, m_sName);
                        List<string> mater = new List<string>();
                        XmlNodeList xnlMaterial = nodeStandard.SelectNodes(m_sMaterial);
                        foreach (XmlNode nodeMaterial in xnlMaterial)
                        {
                            string s = GetAttributeValue(nodeMaterial, m_sName);
                            mater.Add(s);
                        }
                        mSt.Add(new MaterialStandard(sstandard, mater));
                    }
                }
                catch (Exception ex)
                {
                    McContext.DebugOutputMessage(ex);
                }
            }
            return mSt;
        }

        public static string GetAttributeValue(XmlNode xNode, string sAttrName)
        {
            string strResult = string.Empty;
            if (xNode != null)
            {
                // GetNamedItem returns null when the attribute is absent, which leaves the
                // empty-string default.
                XmlAttribute xAttr = (XmlAttribute)xNode.Attributes.GetNamedItem(sAttrName);
                if (xAttr != null)
                {
                    strResult = xAttr.Value;
                }
            }
            return strResult;
        }

        private static string m_sRoot = "root";
        private static string m_sStandards = "Standards";
        private static string m_sStandard = "Standard";
        private static string m_sName = "Name";
        private static string m_sMaterial = "Material";
    }
}
