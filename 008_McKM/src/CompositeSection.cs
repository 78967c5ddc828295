/*
 * Reads and writes a list of composite sections in an XML file, where each section holds standard
 * parts and each part holds per-view placement settings. SEKeys supplies every element and
 * attribute name, so the save and load paths must use the same keys for a file to round-trip.
 * SaveCompositeSections either rebuilds only the Sections element of an existing file or creates a
 * new document, then writes section, part and view-settings nodes with culture-aware numbers and
 * hex identifiers. LoadCompositeSections walks the same tree back into CompositeSection objects,
 * binding each part to a parametric object by its stored identifier and optionally filtering by
 * section type. Both methods log exceptions and report failure through their return value instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM
{
    /// <summary>
    /// Element and attribute names shared by the writer and the reader; renaming a constant changes
    /// the file layout, so files saved under the old name would no longer match.
    /// </summary>
    public static class SEKeys
    {
        /// <summary>
        /// Fallback schematic name used when a section type has no string form.
        /// </summary>
        public const string Custom = "Custom";
        public const string Root = "root";
        
        public const string SectionsList = "Sections";
        public const string Section = "Section";
        public const string Name = "Name";
        public const string ID = "ID";
        public const string SchematicType = "SchematicType";
        
        public const string PartsList = "Parts";
        public const string Part = "Part";
        public const string UID = "UID";
        public const string UniqueUID = "UniqueUID";
        public const string PartClassName = "PartClassName";
        public const string PartClassType = "PartClassType";
        public const string PartClassSubType = "PartClassSubType";

        public const string ViewSettingsList = "ViewSettingsList";
        public const string ViewSettings = "ViewSettings";
        public const string ViewType = "ViewType";
        public const string Edited = "Edited";
        public const string Rotation = "Rotation";
        public const string OffsetX = "OffsetX";
        public const string OffsetY = "OffsetY";
        public const string Value = "Value";
        public const string Hidden = "Hidden";
        public const string PartViewType = "PartViewType";
        public const string Expression = "Expression";

        /// <summary>
        /// Compared with the text written by bool.ToString(), which is exactly "True" or "False".
        /// </summary>
        public const string True = "True";
        public const string False = "False";

        /// <summary>
        /// Maps an enum member name read from the file back to a section type by comparing it,
        /// case-sensitively, with the names of the values 0 through 16 cast to the enum. An
        /// unmatched or empty name yields kUndef. Example: a name equal to
        /// ((KmCompositeSectionType)3).ToString() returns value 3.
        /// </summary>
        public static KmObject.KmCompositeSectionType SystemSectionName2SectionType(string name)
        {
            for (int i = 0; i < 17; ++i)
            {
                if (((KmObject.KmCompositeSectionType) i).ToString() == name)
                {
                    return (KmObject.KmCompositeSectionType) i;
                }
            }

            return KmObject.KmCompositeSectionType.kUndef;
        }
    }

    /// <summary>
    /// In-memory form of one composite section: its name, numeric ID, resolved type, schematic
    /// string and ordered parts.
    /// </summary>
    public class CompositeSection
    {
        /// <summary>
        /// Written to the file as hex only when nonzero, so zero means the section has no unique
        /// UID.
        /// </summary>
        internal long m_UniqueUID = 0;

        internal string m_sName = "";
        /// <summary>
        /// Stays -1 only until loaded. A missing or non-numeric ID attribute becomes 0, because
        /// int.TryParse writes 0 to its out argument on failure.
        /// </summary>
        internal int m_ID = -1;
        internal KmObject.KmCompositeSectionType m_typeSection = KmObject.KmCompositeSectionType.kUndef;
        internal List<SectionStdPart> m_Parts = new List<SectionStdPart>();
        /// <summary>
        /// Converted to a section type on save. On load it is rebuilt from that type and set to
        /// "Custom" when the type has no string form.
        /// </summary>
        internal string m_sSchematicType = "Custom";

        /// <summary>
        /// True when the type's enum value lies in the inclusive range from k2SolidClosedChannels
        /// to k2CrossEqualAngles, so the result depends on the declaration order of those enum
        /// members.
        /// </summary>
        public static bool IsMutiObjectSection(KmObject.KmCompositeSectionType typeSection)
        {
            if(KmObject.KmCompositeSectionType.k2SolidClosedChannels <= typeSection && typeSection <= KmObject.KmCompositeSectionType.k2CrossEqualAngles) 
            {
                return true;
            }

            return false;
        }

        #region Count of section parts
        /// <summary>
        /// Returns -1 rather than 0 when the parts list is null, so callers can tell a missing list
        /// from an empty one.
        /// </summary>
        public int CountSection { get { if (m_Parts != null) return m_Parts.Count; return -1; } }
        #endregion
    }

    /// <summary>
    /// Static helpers for the composite-sections XML file: view-type name mapping, attribute
    /// access, and the save and load routines.
    /// </summary>
    public class CompositeSectionsStore
    {
        #region DefaultPath
        /// <summary>
        /// Path of the composite-sections data file, looked up from the application context on each
        /// access.
        /// </summary>
        public static string DefaultPath 
        {
            get 
            {
                return Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.DATA_FILE_KmCSections_xml);
            }
        }
        #endregion

        #region GetNormalViewTypeName
        /// <summary>
        /// Gives the upper-case name stored in the file for the six named view types. Any other
        /// value yields an empty string, which GetParametricViewType later reads back as Front.
        /// </summary>
        public static string GetNormalViewTypeName(Pelvira.Objects.McParametricObject.ViewType viewType)
        {
            switch (viewType)
            {
                case Pelvira.Objects.McParametricObject.ViewType.Front:
                    return "FRONT";
                case Pelvira.Objects.McParametricObject.ViewType.Back:
                    return "BACK";

                case Pelvira.Objects.McParametricObject.ViewType.Top:
                    return "TOP";
                case Pelvira.Objects.McParametricObject.ViewType.Bottom:
                    return "BOTTOM";

                case Pelvira.Objects.McParametricObject.ViewType.Left:
                    return "LEFT";
                case Pelvira.Objects.McParametricObject.ViewType.Right:
                    return "RIGHT";
            }

            return "";
        }
        #endregion

        #region GetParametricViewType
        /// <summary>
        /// Inverse of GetNormalViewTypeName. Matching is case-sensitive, and any unknown or empty
        /// name falls back to Front, so a misspelt view name silently becomes the front view.
        /// </summary>
        public static Pelvira.Objects.McParametricObject.ViewType GetParametricViewType(string sViewTypeName)
        {
            switch (sViewTypeName)
            {
                case "FRONT":
                    return Pelvira.Objects.McParametricObject.ViewType.Front;
                case "BACK":
                    return Pelvira.Objects.McParametricObject.ViewType.Back;

                case "TOP":
                    return Pelvira.Objects.McParametricObject.ViewType.Top;
                case "BOTTOM":
                    return Pelvira.Objects.McParametricObject.ViewType.Bottom;

                case "LEFT":
                    return Pelvira.Objects.McParametricObject.ViewType.Left;
                case "RIGHT":
                    return Pelvira.Objects.McParametricObject.ViewType.Right;
            }

            return Pelvira.Objects.McParametricObject.ViewType.Front;
        }
        #endregion

        #region AddCreateAttribute
        /// <summary>
        /// Creates an attribute through the node's owning document, sets its value and appends it;
        /// appending a name that already exists replaces the earlier attribute. Returns null for a
        /// null node or a node without an owner document (an XmlDocument itself has none), and logs
        /// the exception and returns null if anything throws.
        /// </summary>
        public static System.Xml.XmlAttribute AddCreateAttribute(XmlNode xNode, string sName, string sValue)
        {
            if (null == xNode || null == xNode.OwnerDocument)
            {
                return null; 
            }

            try
            {
                System.Xml.XmlAttribute xAttribute = xNode.OwnerDocument.CreateAttribute(sName);
                xAttribute.Value = sValue;
                xNode.Attributes.Append(xAttribute);
                return xAttribute;
            }
            catch (Exception ex)
            {
                Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
            }

            return null;
        }
        #endregion

        #region GetAttribute
        /// <summary>
        /// Looks up an attribute by name. A node whose Attributes collection is null, such as a
        /// non-element node, throws inside the try and is logged, so the result is null in that
        /// case as well as for a missing name.
        /// </summary>
        public static System.Xml.XmlAttribute GetAttribute(XmlNode xNode, string sName)
        {
            if (null == xNode)
            {
                return null;
            }

            try
            {
                System.Xml.XmlAttribute xAttribute = xNode.Attributes.GetNamedItem(sName) as System.Xml.XmlAttribute;
                return xAttribute;
            }
            catch (Exception ex)
            {
                Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
            }

            return null;
        }
        #endregion

        #region GetAttributeValue
        /// <summary>
        /// Unlike GetAttribute, returns an empty string instead of null for a null node or a
        /// missing attribute, so the loader can pass results straight to parsers and string fields.
        /// </summary>
        public static string GetAttributeValue(XmlNode xNode, string sAttrName)
        {
            string sAttrValue = string.Empty;
            if (null != xNode)
            {
                System.Xml.XmlAttribute xAttribute = (System.Xml.XmlAttribute)xNode.Attributes.GetNamedItem(sAttrName);
                if (null != xAttribute)
                {
                    sAttrValue = xAttribute.Value;
                }
            }

            return sAttrValue;
        }
        #endregion

        #region SaveCompositeSections
        /// <summary>
        /// Writes the sections to sFilePath while keeping the rest of any existing XML there.
        /// Returns false for a null list, an empty path or any exception during building or saving.
        /// An empty list is valid and leaves an empty Sections element.
        /// </summary>
        public static bool SaveCompositeSections(List<CompositeSection> listSections, string sFilePath)
        {
            if(null == listSections || string.IsNullOrEmpty(sFilePath))
            {
                return false;
            }

            try
            {
                System.Xml.XmlDocument xmlDoc = new XmlDocument();
                bool bXmlPresent = false; 
                // A missing, unreadable or malformed file is not an error here; it only means a
                // fresh document is built.
                try
                {
                    xmlDoc.Load(sFilePath);
                    bXmlPresent = true;
                }
                catch (Exception)
                {
                    bXmlPresent = false;
                }
                
                if (!bXmlPresent)
                {    
                    string xmlStr = @"<?xml version='1.0' encoding='utf-8' standalone='yes'?>";
                    // Builds the empty root element with a version attribute; with the arguments 1
                    // and 1 this gives <root version='1.1'></root>.
                    string rootStr = string.Format(Pelvira.AplicationServices.McContext.GetCulture(), "<{0} version='{1}.{2}'></{3}>", SEKeys.Root, 1, 1, SEKeys.Root);

                    xmlDoc.Load(new StringReader(xmlStr + rootStr));
                }

                XmlNode xRootNode = xmlDoc.SelectSingleNode(SEKeys.Root);

                XmlNode xSectionsNode = null;
                // Reusing an existing Sections node keeps its position among the root's children.
                // RemoveAll also drops that node's attributes, not just the old sections.
                if (bXmlPresent)
                {
                    xSectionsNode = xRootNode.SelectSingleNode(SEKeys.SectionsList);
                    if(null != xSectionsNode)
                    {
                        xSectionsNode.RemoveAll();
                    }
                }
                else
                {
                    // Only fresh documents get this comment, so repeated saves don't stack copies
                    // of it.
                    xRootNode.AppendChild(xmlDoc.CreateComment("Composite sections"));
                }

                // False means the Sections node is new and must still be attached to the root
                // after it is filled.
                bool bAppendSectionsListenToRoot = true;
                if (null == xSectionsNode)
                {
                    xSectionsNode = xmlDoc.CreateElement(SEKeys.SectionsList);
                    bAppendSectionsListenToRoot = false;
                }

                foreach (CompositeSection section in listSections)
                {
                    XmlNode xSectionNode = xmlDoc.CreateElement(SEKeys.Section);
                    AddCreateAttribute(xSectionNode, SEKeys.Name, section.m_sName);
                    AddCreateAttribute(xSectionNode, SEKeys.ID, section.m_ID.ToString());
                    // Stores the enum member name of the schematic type, which the loader matches
                    // with SystemSectionName2SectionType.
                    AddCreateAttribute(xSectionNode, SEKeys.SchematicType, KmObject.StringToSectionType(section.m_sSchematicType).ToString());

                    if (0 != section.m_UniqueUID)
                    {
                        // Hex without a prefix, so 255 becomes "FF"; this matches the
                        // AllowHexSpecifier parse on load.
                        string sSectionUniqueUID = string.Format(Pelvira.AplicationServices.McContext.GetCulture(), "{0:X}", section.m_UniqueUID);
                        AddCreateAttribute(xSectionNode, SEKeys.UniqueUID, sSectionUniqueUID);
                    }

                    XmlNode xParts = xmlDoc.CreateElement(SEKeys.PartsList);

                    for (int isec = 0; isec < section.m_Parts.Count; isec++)
                    {
                        SectionStdPart part = section.m_Parts[isec];
                        XmlNode xPartNode = xmlDoc.CreateElement(SEKeys.Part);
                        // The part's element ID is stored in the same hex form. On load it is the
                        // only key used to find the parametric object again.
                        string sObjectID = string.Format(Pelvira.AplicationServices.McContext.GetCulture(), "{0:X}", part.m_StdPart.ElementID);
                        AddCreateAttribute(xPartNode, SEKeys.UID, sObjectID);
                        AddCreateAttribute(xPartNode, SEKeys.PartClassName, part.m_StdPart.ClassName);
                        AddCreateAttribute(xPartNode, SEKeys.PartClassType, part.m_StdPart.ClassType);
                        AddCreateAttribute(xPartNode, SEKeys.PartClassSubType, part.m_StdPart.ClassSubType);

                        XmlNode xSettingsListNode = xmlDoc.CreateElement(SEKeys.ViewSettingsList);

                        // Writes one ViewSettings node per map entry. The map key goes in the
                        // ViewType attribute and the settings' own view type goes in the ViewType
                        // child element, and the two may differ.
                        foreach (KeyValuePair<Pelvira.Objects.McParametricObject.ViewType, StdPartSettings> pair in part.m_mapViewSettings)
                        {
                            Pelvira.Objects.McParametricObject.ViewType viewType = pair.Key;
                            StdPartSettings settings = pair.Value;

                            XmlNode xSettingsNode = xmlDoc.CreateElement(SEKeys.ViewSettings);
                            AddCreateAttribute(xSettingsNode, SEKeys.ViewType, GetNormalViewTypeName(viewType));

                            XmlNode xNode = xmlDoc.CreateElement(SEKeys.ViewType);
                            xNode.InnerText = GetNormalViewTypeName(settings.m_viewType);
                            xSettingsNode.AppendChild(xNode);

                            xNode = xmlDoc.CreateElement(SEKeys.Edited);
                            xNode.InnerText = settings.m_bEdited.ToString();
                            xSettingsNode.AppendChild(xNode);

                            xNode = xmlDoc.CreateElement(SEKeys.Hidden);
                            xNode.InnerText = settings.m_bHidden.ToString();
                            xSettingsNode.AppendChild(xNode);

                            xNode = xmlDoc.CreateElement(SEKeys.Rotation);
                            // Rotation and both offsets each keep the numeric value, formatted in
                            // the application culture, alongside its expression string.
                            AddCreateAttribute(xNode, SEKeys.Value, settings.m_rRotation.ToString(Pelvira.AplicationServices.McContext.GetCulture()));
                            AddCreateAttribute(xNode, SEKeys.Expression, settings.m_sExprRotation);
                            xSettingsNode.AppendChild(xNode);

                            xNode = xmlDoc.CreateElement(SEKeys.OffsetX);
                            AddCreateAttribute(xNode, SEKeys.Value, settings.m_rOffsetX.ToString(Pelvira.AplicationServices.McContext.GetCulture()));
                            AddCreateAttribute(xNode, SEKeys.Expression, settings.m_sExprOffsetX);
                            xSettingsNode.AppendChild(xNode);

                            xNode = xmlDoc.CreateElement(SEKeys.OffsetY);
                            AddCreateAttribute(xNode, SEKeys.Value, settings.m_rOffsetY.ToString(Pelvira.AplicationServices.McContext.GetCulture()));
                            AddCreateAttribute(xNode, SEKeys.Expression, settings.m_sExprOffsetY);
                            xSettingsNode.AppendChild(xNode);

                            xSettingsListNode.AppendChild(xSettingsNode);
                        }

                        xPartNode.AppendChild(xSettingsListNode);

                        xParts.AppendChild(xPartNode);
                    }

                    xSectionNode.AppendChild(xParts);
                    xSectionsNode.AppendChild(xSectionNode);
                }

                // A newly created Sections node is appended last, after the comment added for a
                // fresh document.
                if(!bAppendSectionsListenToRoot)
                {
                    xRootNode.AppendChild(xSectionsNode);
                }

                // Overwrites the file; if saving throws, the exception is logged and false is
                // returned.
                xmlDoc.Save(sFilePath);
                return true;
            }
            catch (Exception ex)
            {
                Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
            }

            return false;
        }
        #endregion

        #region LoadSections
        /// <summary>
        /// Reads sections from sFilePath. Passing kUndefMax as typeSection loads every section; any
        /// other type keeps only sections of that type. Returns null for an empty path or on any
        /// exception, including a file that lacks the root, the Sections element or a section's
        /// Parts element, since those lookups then dereference null.
        /// </summary>
        public static List<CompositeSection> LoadCompositeSections(string sFilePath, KmObject.KmCompositeSectionType typeSection)
        {
            if (string.IsNullOrEmpty(sFilePath))
            {
                return null;
            }
            try
            {
                List<CompositeSection> listSections = new List<CompositeSection>();

                System.Xml.XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(sFilePath);

                XmlNode xRootNode = xmlDoc.SelectSingleNode(SEKeys.Root);
                XmlNode xSectionsNode = xRootNode.SelectSingleNode(SEKeys.SectionsList);
                XmlNodeList xSectionNodesList = xSectionsNode.SelectNodes(SEKeys.Section);
                foreach (XmlNode xSectionNode in xSectionNodesList)
                {
                    CompositeSection section = new CompositeSection();
                    section.m_sName = GetAttributeValue(xSectionNode, SEKeys.Name);
                    string sAttributeValue = GetAttributeValue(xSectionNode, SEKeys.SchematicType);
                    section.m_typeSection = SEKeys.SystemSectionName2SectionType(sAttributeValue);
                    // Sections of other types are skipped entirely, and their ID, UID and parts
                    // are never read.
                    if (KmObject.KmCompositeSectionType.kUndefMax == typeSection || typeSection == section.m_typeSection)
                    {
                        // Converts the stored enum name back to the schematic string. A type with
                        // no string form yields "", which is then stored as Custom.
                        section.m_sSchematicType = KmObject.SectionTypeToString(section.m_typeSection);
                        if (0 == section.m_sSchematicType.Length)
                        {
                            section.m_sSchematicType = SEKeys.Custom;
                        }

                        int.TryParse(GetAttributeValue(xSectionNode, SEKeys.ID), out section.m_ID);

                        string sSectionUniqueUID = GetAttributeValue(xSectionNode, SEKeys.UniqueUID);
                        long nSectionUniqueUID = 0;
                        // A missing UniqueUID attribute gives an empty string, which fails to
                        // parse and leaves the default 0.
                        if (long.TryParse(sSectionUniqueUID, System.Globalization.NumberStyles.AllowHexSpecifier, Pelvira.AplicationServices.McContext.GetCulture(), out nSectionUniqueUID))
                        {
                            section.m_UniqueUID = nSectionUniqueUID;
                        }
                        XmlNode xPartsNode = xSectionNode.SelectSingleNode(SEKeys.PartsList);
                        XmlNodeList xPartNodesList = xPartsNode.SelectNodes(SEKeys.Part);
                        foreach (XmlNode xPartNode in xPartNodesList)
                        {
                            SectionStdPart part = new SectionStdPart();

                            string sObjectID = GetAttributeValue(xPartNode, SEKeys.UID);
                            long nObjectID = 0;
                            // An unparsable UID leaves nObjectID at 0, and Initialize is then
                            // asked for object 0.
                            long.TryParse(sObjectID, System.Globalization.NumberStyles.AllowHexSpecifier, Pelvira.AplicationServices.McContext.GetCulture(), out nObjectID);

                            string sPartClassName = GetAttributeValue(xPartNode, SEKeys.PartClassName);
                            string sPartClassType = GetAttributeValue(xPartNode, SEKeys.PartClassType);
                            string sPartClassSubType = GetAttributeValue(xPartNode, SEKeys.PartClassSubType);

                            part.m_StdPart = new Pelvira.Objects.McParametricObject();
                            // When Initialize fails, the part is still added below, but it is not
                            // registered and none of its saved view settings are applied.
                            if (part.m_StdPart.Initialize(nObjectID))
                            {
                                Pelvira.DatabaseServices.McObjectManager.Add2Container(part.m_StdPart.DbEntity);

                                // Only the load-all mode refreshes the entity and copies its
                                // public and protected parameter sets into the part; filtered
                                // loads skip that work.
                                if (KmObject.KmCompositeSectionType.kUndefMax == typeSection)
                                {
                                    part.m_StdPart.DbEntity.Update();

                                    part.m_PublicParams = part.m_StdPart.Public;
                                    part.m_ProtectedParams = part.m_StdPart.Protected;
                                }

                                XmlNode xSettingsListNode = xPartNode.SelectSingleNode(SEKeys.ViewSettingsList);
                                XmlNodeList xSettingsNodesList = xSettingsListNode.SelectNodes(SEKeys.ViewSettings);

                                foreach (XmlNode xSettingsNode in xSettingsNodesList)
                                {
                                    Pelvira.Objects.McParametricObject.ViewType svViewType = GetParametricViewType(GetAttributeValue(xSettingsNode, SEKeys.ViewType));
                                    // The ViewType attribute selects which of the part's per-view
                                    // settings objects to fill. Because StdPartSettings is a
                                    // class, the assignments below change the entry held in the
                                    // map directly.
                                    StdPartSettings partSettings = part.m_mapViewSettings[svViewType];

                                    XmlNode xNode = xSettingsNode.SelectSingleNode(SEKeys.ViewType);
                                    partSettings.m_viewType = GetParametricViewType(xNode.InnerText);
                                    // Only the Front entry can change the object's XY view. When
                                    // its saved view type differs both from Front and from the
                                    // current ViewInXY, the object is switched to it, and in
                                    // load-all mode the entity is refreshed again.
                                    if ((Pelvira.Objects.McParametricObject.ViewType.Front == svViewType) && (partSettings.m_viewType != svViewType) && (part.m_StdPart.ViewInXY != partSettings.m_viewType))
                                    {
                                        part.m_StdPart.ViewInXY = partSettings.m_viewType;
                                        if (KmObject.KmCompositeSectionType.kUndefMax == typeSection)
                                        {
                                            part.m_StdPart.DbEntity.Update();
                                        }
                                    }

                                    xNode = xSettingsNode.SelectSingleNode(SEKeys.Edited);
                                    // Any text other than exactly "True", including "true", reads
                                    // as false.
                                    partSettings.m_bEdited = xNode.InnerText == SEKeys.True;

                                    xNode = xSettingsNode.SelectSingleNode(SEKeys.Hidden);
                                    partSettings.m_bHidden = xNode.InnerText == SEKeys.True;

                                    xNode = xSettingsNode.SelectSingleNode(SEKeys.Rotation);
                                    partSettings.m_sExprRotation = GetAttributeValue(xNode, SEKeys.Expression);
                                    // A value that fails to parse under NumberStyles.Number and
                                    // the application culture leaves the field at 0, while the
                                    // expression string is still loaded.
                                    double.TryParse(GetAttributeValue(xNode, SEKeys.Value), System.Globalization.NumberStyles.Number, Pelvira.AplicationServices.McContext.GetCulture(), out partSettings.m_rRotation);

                                    xNode = xSettingsNode.SelectSingleNode(SEKeys.OffsetX);
                                    partSettings.m_sExprOffsetX = GetAttributeValue(xNode, SEKeys.Expression);
                                    double.TryParse(GetAttributeValue(xNode, SEKeys.Value), System.Globalization.NumberStyles.Number, Pelvira.AplicationServices.McContext.GetCulture(), out partSettings.m_rOffsetX);

                                    xNode = xSettingsNode.SelectSingleNode(SEKeys.OffsetY);
                                    partSettings.m_sExprOffsetY = GetAttributeValue(xNode, SEKeys.Expression);
                                    double.TryParse(GetAttributeValue(xNode, SEKeys.Value), System.Globalization.NumberStyles.Number, Pelvira.AplicationServices.McContext.GetCulture(), out partSettings.m_rOffsetY);
                                }
                            }

                            // Parts are added in file order, so their positions match the saved
                            // list.
                            section.m_Parts.Add(part);
                        }

                        // Only sections that passed the type filter reach the result, so a
                        // filtered load can return an empty list.
                        listSections.Add(section);
                    }
                }

                return listSections;
            }
            catch (Exception ex)
            {
                Pelvira.AplicationServices.McContext.DebugOutputMessage(ex);
            }

            return null;
        }
        #endregion
    }
}
