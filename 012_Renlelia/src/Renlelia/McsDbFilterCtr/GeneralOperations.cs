using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Pelvira;
using Pelvira.ComponentModel;
using Pelvira.DataServices;
using Pelvira.Projects;
using Renlelia.Settings;

namespace Renlelia.McsDbFilterCtr
{
    /// <summary>
    /// The catalogue filter's reading of its two XML documents and of the project, as
    /// McsDBFilterCtl calls it. The catalogue of products (the technics XML) holds, for each
    /// product (technics[@index]), its picture, side letter, groups with their sub-item property
    /// (group/output/db_sbuitems/prop), the filter's properties (filter_props/prop) and the
    /// secondary filter's (sub_filter_props//prop), with their aliases. The cache of the data
    /// service (root/technics[@index]/group) holds folders of elements (element[@chk=1]) with
    /// their props and sub-items. Written from its callers; the parts that the older DBFilterCtl
    /// did itself are taken from it (images, side letter, sub-item prop, description, the project
    /// node of a chosen row and its saved filter).
    /// </summary>
    internal static class GeneralOperations
    {
        /// <summary>The text shown for a sub-item property that has no value.</summary>
        private const string NoValue = "-";

        /// <summary>The type of project nodes that hold a chosen product.</summary>
        private const string TechnicsNodeType = "DBTechnics";

        private static XmlElement Technics(XmlDocument techFilter, int techIndex)
        {
            return techFilter == null ? null : techFilter.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "//technics[@index={0}]", techIndex)) as XmlElement;
        }

        /// <summary>A row is a tree root when it is not the sub-item row of another.</summary>
        public static bool isTreeRootItem(ListViewItem item)
        {
            ItemInfo info = item == null ? null : item.Tag as ItemInfo;
            return info == null || info.Parent == null;
        }

        /// <summary>The picture of the product's elements (its "image"); 0 when it has none.</summary>
        public static int GetTechImageIndexFromCache(int techIndex, XmlDocument techFilter)
        {
            XmlElement technics = Technics(techFilter, techIndex);
            return technics == null ? 0 : Util.ToInt32Ex(technics.GetAttribute("image"), 0);
        }

        /// <summary>The letter of the product's side ("SideLetter"); empty when it has none.</summary>
        public static string GetSideLetter(int techIndex, XmlDocument techFilter)
        {
            XmlElement technics = Technics(techFilter, techIndex);
            return technics == null ? string.Empty : technics.GetAttribute("SideLetter");
        }

        /// <summary>
        /// The property that names the sub-items of a group's elements, and their picture (image
        /// set only when the group has one); empty when the group has no sub-items.
        /// </summary>
        public static string GetSubItemsNameAndImgIndex(ref int image, int techIndex, int groupIndex, XmlDocument techFilter)
        {
            XmlElement technics = Technics(techFilter, techIndex);
            XmlElement prop = technics == null ? null : technics.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "group[@index={0}]/output/db_sbuitems/prop", groupIndex)) as XmlElement;
            if (prop == null || !prop.HasAttribute("name"))
                return string.Empty;
            image = Util.ToInt32Ex(prop.GetAttribute("image"), -1);
            return prop.GetAttribute("name");
        }

        /// <summary>All the elements of a group of the cache, filtered or not.</summary>
        public static int GetAllElemCountOfGroupInCache(XmlElement group)
        {
            return group == null ? 0 : group.SelectNodes(".//element").Count;
        }

        /// <summary>The folders of a group that hold elements offered for choice (chk=1).</summary>
        public static XmlNodeList GetFoldersWithElemsInCache(XmlElement group)
        {
            return group.SelectNodes(".//folder[element[@chk=1]]");
        }

        /// <summary>The elements of a folder offered for choice; with the group's query, those with a sub-item that it takes.</summary>
        public static XmlNodeList GetElementsFromFolderInCache(XmlNode folder, string exQuery)
        {
            return folder.SelectNodes(string.IsNullOrEmpty(exQuery) ? "element[@chk=1]" : string.Format("element[@chk=1 and subitem[{0}]]", exQuery));
        }

        /// <summary>The elements of the given groups of the cache that are offered for choice.</summary>
        public static List<XmlElement> GetElementsOfGroupsInCache(XmlNodeList groups)
        {
            List<XmlElement> elements = new List<XmlElement>();
            if (groups == null)
                return elements;
            foreach (XmlNode group in groups)
                foreach (XmlNode element in group.SelectNodes(".//element[@chk=1]"))
                    elements.Add((XmlElement)element);
            return elements;
        }

        /// <summary>The value of a property of an element: its prop of that name, else its attribute.</summary>
        private static string ValueOf(XmlNode node, string name)
        {
            XmlElement element = node as XmlElement;
            if (element == null || string.IsNullOrEmpty(name))
                return null;
            foreach (XmlNode child in element.SelectNodes("prop"))
            {
                XmlElement prop = child as XmlElement;
                if (prop != null && prop.GetAttribute("name") == name)
                    return prop.InnerText;
            }
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        /// <summary>The different values that the elements have for a property, in the order of their digits and letters.</summary>
        public static string[] GetElementsPropertyValuesFromXML(List<XmlElement> elements, string name)
        {
            HashSet<string> seen = new HashSet<string>();
            List<string> values = new List<string>();
            foreach (XmlElement element in elements)
            {
                string value = ValueOf(element, name);
                if (!string.IsNullOrEmpty(value) && seen.Add(value))
                    values.Add(value);
            }
            values.Sort(Util.CompareStrDigit);
            return values.ToArray();
        }

        /// <summary>
        /// The texts of a row of the list: its name (the element's Name, else the name of the row
        /// it belongs to), then the values of the properties shown, empty where it has none.
        /// </summary>
        public static string[] GetPropertiesValuesOfElementFromXML(XmlNode element, List<string> names, string parentName)
        {
            List<string> texts = new List<string>();
            string name = ValueOf(element, "Name");
            texts.Add(!string.IsNullOrEmpty(name) ? name : parentName ?? string.Empty);
            if (names != null)
                foreach (string property in names)
                    texts.Add(ValueOf(element, property) ?? string.Empty);
            return texts.ToArray();
        }

        /// <summary>The texts of a row of the list for a project node (see GetPropertiesValuesOfElementFromXML).</summary>
        public static string[] GetPropertiesValuesOfElementFromProject(McPrjNode node, List<string> names, string parentName)
        {
            List<string> texts = new List<string>();
            texts.Add(!string.IsNullOrEmpty(node.Name) ? node.Name : parentName ?? string.Empty);
            if (names != null)
                foreach (string property in names)
                    texts.Add(Util.ObjectToString(node.ObjectProperties[property]) ?? string.Empty);
            return texts.ToArray();
        }

        /// <summary>
        /// The names of the properties and their aliases: of the secondary filter
        /// (sub_filter_props) or of the product's filter (filter_props); a name without an alias
        /// is its own alias.
        /// </summary>
        public static Dictionary<string, string> GetAliases(XmlDocument techFilter, int techIndex, bool secondaryFilter)
        {
            Dictionary<string, string> aliases = new Dictionary<string, string>();
            XmlElement technics = Technics(techFilter, techIndex);
            if (technics == null)
                return aliases;
            foreach (XmlNode node in technics.SelectNodes(secondaryFilter ? "sub_filter_props//prop" : "filter_props/prop"))
            {
                XmlElement prop = node as XmlElement;
                string name = prop == null ? null : prop.GetAttribute("name");
                if (string.IsNullOrEmpty(name))
                    continue;
                string alias = prop.GetAttribute("alias");
                aliases[name] = string.IsNullOrEmpty(alias) ? name : alias;
            }
            return aliases;
        }

        /// <summary>The names of the properties that the product's elements of the cache have, in the order met.</summary>
        public static List<string> GetValidPropertiesNames(XmlDocument cache, int techIndex)
        {
            List<string> names = new List<string>();
            if (cache == null)
                return names;
            foreach (XmlNode node in cache.SelectNodes(string.Format(CultureInfo.InvariantCulture, "root/technics[@index={0}]/group//element[@chk=1]/prop", techIndex)))
            {
                string name = ((XmlElement)node).GetAttribute("name");
                if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                    names.Add(name);
            }
            return names;
        }

        /// <summary>The names of the properties that the project's nodes of the product have, in the order met.</summary>
        public static List<string> GetValidPropertiesNames(McPrjNode prjNode, int techIndex)
        {
            List<string> names = new List<string>();
            McPrjNode project = prjNode == null ? null : prjNode.Project as McPrjNode;
            if (project == null)
                return names;
            foreach (McPrjNode node in project.SelectNodes(string.Format(CultureInfo.InvariantCulture, "[node-type=\"{0}\"] and [index={1}]", TechnicsNodeType, techIndex), true))
                foreach (string name in node.ObjectProperties.GetNames())
                    if (!names.Contains(name))
                        names.Add(name);
            return names;
        }

        /// <summary>
        /// Whether an element is left out by a value of the secondary filter: true unless the
        /// element or one of its sub-items has that value for the property.
        /// </summary>
        public static bool IsElementMustBeFiltered(XmlElement element, string name, string value)
        {
            if (element == null)
                return true;
            if (ValueOf(element, name) == value)
                return false;
            foreach (XmlNode subItem in element.SelectNodes("subitem"))
                if (ValueOf(subItem, name) == value)
                    return false;
            return true;
        }

        private static McXmlPropertySrc SourceOf(object xml)
        {
            XmlElement element = xml as XmlElement;
            if (element == null)
                return null;
            McXmlPropertySrc source = new McXmlPropertySrc();
            source.init(element);
            return source;
        }

        /// <summary>The properties of a row's element of the cache; null for a project node's row.</summary>
        public static McXmlPropertySrc GetElemPropertySrc(ItemInfo info)
        {
            return info == null ? null : SourceOf(info.xTag);
        }

        /// <summary>The properties of the element that a sub-item row belongs to; null for a root row.</summary>
        public static McXmlPropertySrc GetParentElemPropertySrc(ItemInfo info)
        {
            ItemInfo parent = GetParentItemInfo(info);
            return parent == null ? null : SourceOf(parent.xTag);
        }

        /// <summary>The row that a sub-item row belongs to; null for a root row.</summary>
        public static ItemInfo GetParentItemInfo(ItemInfo info)
        {
            return info == null || info.Parent == null ? null : info.Parent.Tag as ItemInfo;
        }

        /// <summary>
        /// The description of an element ("fulldescription"), its block between include_subitem
        /// and end_include_subitem filled with the sub-item's values (each property name replaced
        /// by its value) or left out when there is no sub-item.
        /// </summary>
        public static string GetDescriptionText(McPropertySource item, McPropertySource subItem)
        {
            if (item == null)
                return string.Empty;
            string text = item.ObjectProperties["fulldescription"] as string ?? string.Empty;
            const string open = "include_subitem", close = "end_include_subitem";
            int start = text.IndexOf(open, StringComparison.Ordinal);
            if (start >= 0)
            {
                int stop = text.IndexOf(close, start, StringComparison.Ordinal);
                if (stop < 0)
                    stop = text.Length;
                string block = text.Substring(start + open.Length, stop - start - open.Length);
                text = text.Remove(start, Math.Min(text.Length, stop + close.Length) - start);
                if (subItem != null)
                {
                    foreach (string name in subItem.ObjectProperties.GetNames())
                        block = block.Replace(name, Util.ObjectToString(subItem.ObjectProperties[name] ?? NoValue));
                    text = text.Insert(start, block);
                }
            }
            return text;
        }

        private static readonly Regex Links = new Regex(@"(https?://|www\.)[^\s<>""]+", RegexOptions.IgnoreCase);

        /// <summary>The description as the page of the description panel: its text, its lines kept, its web addresses as links.</summary>
        public static string ParseAndAddLinks(string text)
        {
            StringBuilder page = new StringBuilder("<html><body style=\"font-family: sans-serif; font-size: 9pt\">");
            string encoded = WebUtility.HtmlEncode(text ?? string.Empty);
            encoded = Links.Replace(encoded, m =>
            {
                string address = WebUtility.HtmlDecode(m.Value);
                string target = address.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + address : address;
                return string.Format("<a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode(target), m.Value);
            });
            page.Append(encoded.Replace("\r\n", "\n").Replace("\n", "<br/>"));
            page.Append("</body></html>");
            return page.ToString();
        }

        /// <summary>Shows the picture of an element (its MCSUID, the id of its element of the data service).</summary>
        public static void ShowPreview(McPropertySource element, PictureBox box)
        {
            ShowPreview(element == null ? null : Util.ObjectToString(element.ObjectProperties["MCSUID"]), box);
        }

        /// <summary>Shows the picture of the data service's element of an id; none when it has none.</summary>
        public static void ShowPreview(string uid, PictureBox box)
        {
            if (box == null)
                return;
            Image old = box.Image;
            box.Image = null;
            if (old != null)
                old.Dispose();
            long id;
            if (string.IsNullOrEmpty(uid) || !long.TryParse(uid, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                return;
            Pelvira.Engine.DataElement element = Pelvira.Engine.DataService.FindElement(id);
            Image preview = element == null ? null : element.Preview as Image;
            if (preview != null)
            {
                box.Image = (Image)preview.Clone();
                box.SizeMode = PictureBoxSizeMode.Zoom;
            }
        }

        /// <summary>
        /// The filter saved with a project node of a product (its "filter" child), read through
        /// the product's filter properties (filter_props): null when the node has none.
        /// </summary>
        public static McPropertySource GetFilterNode(McPrjNode node, int techIndex, XmlDocument techFilter)
        {
            McPrjNode filterNode = node == null ? null : node.GetChildNode("filter");
            XmlElement technics = Technics(techFilter, techIndex);
            XmlElement filterProps = technics == null ? null : technics.SelectSingleNode("filter_props") as XmlElement;
            if (filterNode == null || filterProps == null)
                return null;
            McXmlPropertySrc source = new McXmlPropertySrc();
            source.init(filterProps.CloneNode(true));
            foreach (string key in source.ObjectProperties.GetNames())
                source.ObjectProperties[key] = filterNode.ObjectProperties[key];
            return source;
        }

        /// <summary>
        /// Writes a chosen row of the cache into a project node of a product: the element's name,
        /// comment, id, picture, product, group, side letter and properties, its sub-item (a
        /// "subitem" child) and the filter's values (a "filter" child). False for a project
        /// node's row.
        /// </summary>
        public static bool setItemInfo2PrjNode(McPrjNode node, ListViewItem item, int techIndex, McPropertiesUnion filter, XmlDocument techFilter)
        {
            ItemInfo info = item == null ? null : item.Tag as ItemInfo;
            if (node == null || info == null)
                return false;
            McProperties properties = node.ObjectProperties;
            ItemInfo parent;
            if (info.Parent != null)
            {
                parent = info.Parent.Tag as ItemInfo;
                properties["image"] = parent == null ? -1 : parent.ImageIndex;
            }
            else
            {
                parent = info;
                info = null;
                properties["image"] = item.ImageIndex;
            }
            if (parent == null || parent.xElement == null)
                return false;
            properties["Name"] = parent.xElement.GetAttribute("Name");
            properties["Comment"] = parent.xElement.GetAttribute("Comment");
            properties["MCSUID"] = parent.xElement.GetAttribute("MCSUID");
            properties["index"] = techIndex;
            properties["groupindex"] = parent.GroupIndex;
            properties["SideLetter"] = GetSideLetter(techIndex, techFilter);

            McXmlPropertySrc source = SourceOf(parent.xElement);
            foreach (string name in source.ObjectProperties.GetNames())
                properties[name] = source.ObjectProperties[name];
            if (info != null && info.xElement != null)
            {
                McPrjNode subNode = node.Create("subitem");
                source = SourceOf(info.xElement);
                foreach (string name in source.ObjectProperties.GetNames())
                    subNode.ObjectProperties[name] = source.ObjectProperties[name];
            }
            McPrjNode filterNode = node.Create("filter");
            if (filter != null && filter.m_propSrc != null)
                foreach (string key in filter.m_propSrc.GetNames())
                    filterNode.ObjectProperties[key] = filter.m_propSrc[key];
            return true;
        }

        private static McRegStorage ColumnsStorage(int techIndex)
        {
            return new McRegStorage(true, @"DbFilter\columns\" + techIndex.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The widths of the list's columns of a product, by their headers, as saved.</summary>
        public static Dictionary<string, int> LoadColumnsParametrs(int techIndex)
        {
            Dictionary<string, int> widths = new Dictionary<string, int>();
            string saved = ColumnsStorage(techIndex)["Widths"] as string;
            if (string.IsNullOrEmpty(saved))
                return widths;
            foreach (string pair in saved.Split('\n'))
            {
                int equals = pair.LastIndexOf('=');
                int width;
                if (equals > 0 && int.TryParse(pair.Substring(equals + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out width))
                    widths[pair.Substring(0, equals)] = width;
            }
            return widths;
        }

        /// <summary>Saves the widths of the list's columns of a product (the name column apart), by their headers.</summary>
        public static void SaveColumnsParametrs(ListView list, int techIndex)
        {
            if (list == null)
                return;
            List<string> pairs = new List<string>();
            for (int i = 1; i < list.Columns.Count; i++)
                pairs.Add(list.Columns[i].Text + "=" + list.Columns[i].Width.ToString(CultureInfo.InvariantCulture));
            ColumnsStorage(techIndex)["Widths"] = string.Join("\n", pairs);
        }
    }
}
