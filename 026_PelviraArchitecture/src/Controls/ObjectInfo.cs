/*
 * Keeps a drawing object's garniture elements and wall groups as one XML document stored in a
 * single string property of an McPropertySource. Init reads that property into xdoc and builds the
 * WallGroupsManager. GetGarnitures wraps each root/garniture/element node for editing, and
 * SaveChanges writes the whole document back into the property. The static CreateNew and
 * CrossObjects build GarnitureInfo entries across several objects. The nested
 * CommonGarnitureSource holds process-wide tables of garniture variants, filled from a settings
 * file and from the rooms of the active document.
 */
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Pelvira.AplicationServices;
using Renlelia;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Init must succeed before WallGroups, SaveChanges or Dispose are used, because m_wallGroups
    /// is only assigned there.
    /// </summary>
    class ObjectInfo : IDisposable
    {
        public void Dispose()
        {
            m_wallGroups.Dispose();
            source.Dispose();
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Returns root/garniture, creating a missing root or garniture element first, so callers
        /// always get a node. Anything created here lives only in xdoc until SaveChanges writes it
        /// out.
        /// </summary>
        public XmlNode GetGarnitureRoot()
        {
            XmlNode xroot = xdoc.SelectSingleNode("root/garniture");
            if (xroot == null)
            {
                XmlNode xn = xdoc.SelectSingleNode("root");
                if (xn == null)
                {
                    xn = xdoc.CreateElement("root");
                    xdoc.AppendChild(xn);
                }
                xroot = xdoc.CreateElement("garniture");
                xn.AppendChild(xroot);
            }

            return xroot;
        }

        /// <summary>
        /// Works the same way as GetGarnitureRoot, but for the root/wallgroups node handed to
        /// WallGroupsManager.
        /// </summary>
        public XmlNode GetWallGroupRoot()
        {
            XmlNode xroot = xdoc.SelectSingleNode("root/wallgroups");
            if (xroot == null)
            {
                XmlNode xn = xdoc.SelectSingleNode("root");
                if (xn == null)
                {
                    xn = xdoc.CreateElement("root");
                    xdoc.AppendChild(xn);
                }
                xroot = xdoc.CreateElement("wallgroups");
                xn.AppendChild(xroot);
            }

            return xroot;
        }


        public bool Init(McObjectId id)
        {
            // Casts the object behind the id to a property source and passes it to the other
            // overload.
            source = id.GetObject().Cast<McPropertySource>();
            return Init(source);
        }

        public bool Init(McPropertySource src)
        {
            // The field is assigned before the null check, so it holds the value even when Init
            // returns false.
            source = src;
            if (source == null)
                return false;
            // An object without the garniture property is rejected, and no WallGroupsManager is
            // created for it.
            if (!source.ObjectProperties.GetNames().Contains(propertyName))
                return false;
            string xml = (string)source.ObjectProperties[propertyName];
            // XML that cannot be parsed is ignored, which leaves xdoc empty for a fresh instance;
            // the root nodes are then created on demand.
            try
            {
                if (xml != null)
                    xdoc.LoadXml(xml);
            }
            catch (Exception)
            { }

            m_wallGroups = new WallGroupsManager(GetWallGroupRoot(), this);
            return true;
        }



        public List<GarnitureInfo> GetGarnitures()
        {
            List<GarnitureInfo> garnitures = new List<GarnitureInfo>();

            // Each element node becomes its own GarnitureInfo with exactly one object (this) and
            // one property source. CrossObjects relies on that when it reads index 0.
            XmlNodeList xlst = GetGarnitureRoot().SelectNodes("element");
            foreach (XmlElement xel in xlst)
            {
                McXmlPropertySrc src = new McXmlPropertySrc();
                src.init(xel);
                GarnitureInfo garniture = new GarnitureInfo();
                garniture.objects.Add(this);
                garniture.props.Add(src);
                garnitures.Add(garniture);
            }
            return garnitures;
        }

        public WallGroupsManager WallGroups
        {
            get { return m_wallGroups; }
        }

        public bool SaveChanges()
        {
            // WallGroups.Save runs before xdoc is serialised, so anything it writes into the
            // wallgroups node is included in the stored string.
            WallGroups.Save();
            TextWriter tw = new StringWriter();
            xdoc.Save(tw);
            // The whole document is stored as one string under propertyName. The method has no
            // failing path that returns false.
            source.ObjectProperties[propertyName] = tw.ToString();
            return true;
        }

        /// <summary>
        /// Appends a new element to each object's garniture root and fills it with starting values.
        /// The caller's list itself becomes result.objects, and props index i pairs with objects
        /// index i. The Default fields of CommonGarnitureSource are still empty strings unless one
        /// of its getters has already run Init.
        /// </summary>
        public static GarnitureInfo CreateNew(List<ObjectInfo> objects)
        {
            GarnitureInfo result = new GarnitureInfo();
            result.objects = objects;
            foreach (var obj in result.objects)
            {
                XmlNode xgarnitures = obj.GetGarnitureRoot();
                XmlNode xel = xgarnitures.OwnerDocument.CreateElement("element");
                xgarnitures.AppendChild(xel);
                McXmlPropertySrc src = new McXmlPropertySrc();
                src.init(xel);
                src.ObjectProperties["height"] = -1;
                src.ObjectProperties["thickness"] = 10;
                src.ObjectProperties["description"] = "";
                src.ObjectProperties["garniture"] = CommonGarnitureSource.DefaultGarniture;
                src.ObjectProperties["element_type"] = CommonGarnitureSource.DefaultType;
                src.ObjectProperties["calculate_by"] = CommonGarnitureSource.DefaultMethod;
                src.ObjectProperties["value"] = 0.0;
                result.props.Add(src);
            }
            return result;
        }

        /// <summary>
        /// With one object, its garnitures are returned unmerged. With several, garnitures that
        /// share a CompoundName are merged. For example, A holding X and Y plus B holding X gives X
        /// with objects [A, B] and two props, and Y with [A]. An empty list takes the else branch
        /// and yields an empty collection.
        /// </summary>
        public static GarnitureCollection CrossObjects(List<ObjectInfo> objects)
        {
            GarnitureCollection result = new GarnitureCollection();
            if (objects.Count == 1)
            {
                List<GarnitureInfo> garnitures = objects[0].GetGarnitures();
                foreach (GarnitureInfo garniture in garnitures)
                    result.Add(garniture);
            }
            else
            {
                foreach (ObjectInfo obj in objects)
                {
                    List<GarnitureInfo> garnitures = obj.GetGarnitures();
                    foreach (GarnitureInfo objGarniture in garnitures)
                    {
                        // Matches are looked up in entries already merged, so two same-named
                        // elements of one object are merged as well.
                        GarnitureInfo existing = result.FirstOrDefault(g => g.CompoundName == objGarniture.CompoundName, null);
                        if (existing != null)
                        {
                            existing.objects.Add(objGarniture.objects[0]);
                            existing.props.Add(objGarniture.props[0]);
                        }
                        else
                        {
                            result.Add(objGarniture);
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// All state is static and shared. Entries come from the settings file (isDefault true) and
        /// from room objects (isDefault false), and no table is ever cleared.
        /// </summary>
        public class CommonGarnitureSource
        {
            /// <summary>
            /// Set after the first attempt even if loading failed, so the settings file is read at
            /// most once.
            /// </summary>
            private static bool Intited = false;
            /// <summary>
            /// Document whose rooms were last scanned; a different active document triggers a
            /// rescan.
            /// </summary>
            private static McObjectId documentID = default(McObjectId);
            private static Dictionary<string, HashSet<string>> m_CommonGarnitureSource = new Dictionary<string, HashSet<string>>();
            /// <summary>
            /// Variants keyed by calculation method, filled only by settings entries that have an
            /// empty name.
            /// </summary>
            private static Dictionary<string, HashSet<string>> m_CommonGarnitureSourceByType = new Dictionary<string, HashSet<string>>();
            /// <summary>
            /// Holds the last method added for each type name; a later Add overwrites it.
            /// </summary>
            private static Dictionary<string, string> m_CommonGarnitureMethod = new Dictionary<string, string>();
            private static Dictionary<string, string> m_CommonGarnitureDefault = new Dictionary<string, string>();

            /// <summary>
            /// These stay empty until Init finds a variant with default="yes"; if several have it,
            /// the last one wins.
            /// </summary>
            public static string DefaultType = string.Empty;
            public static string DefaultGarniture = string.Empty;
            public static string DefaultMethod = string.Empty;

            static void Init()
            {
                if (!Intited)
                {
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        doc.Load(McContext.GetDataPath(McContext.DataPathType.GarnitureSettings));
                        XmlNodeList xlist = doc.SelectNodes("root/garniture_types/garniture");
                        foreach (XmlElement el in xlist)
                        {
                            XmlNodeList vlist = el.SelectNodes("variant");
                            foreach (XmlElement xn in vlist)
                            {
                                // Carriage returns are removed so that variant text compares the
                                // same whatever the line endings.
                                string check = xn.InnerText.Replace("\r", "");
                                Add(el.GetAttribute("name"), check, el.GetAttribute("clculate_by"), true);
                                if (xn.GetAttribute("default") == "yes")
                                {
                                    DefaultType = el.GetAttribute("name");
                                    DefaultGarniture = check;
                                    DefaultMethod = el.GetAttribute("clculate_by");
                                }
                            }
                        }
                    }
                    catch (Exception)
					{ }
                    Intited = true;
                }


                // Rooms are scanned again only when the active document changes. Entries from the
                // previous document are kept in the tables.
                if (documentID != McDocumentsManager.GetActiveDoc().ID)
                {
                    List<McObjectId> _rooms = ObjectFilter.Create(false).AddType(typeof(McRoom)).GetObjects();
                    foreach (McObjectId id in _rooms)
                    {
                        ObjectInfo obj = new ObjectInfo();
                        // Rooms without the garniture property fail Init and are skipped.
                        if (obj.Init(id))
                        {

                            List<GarnitureInfo> garnitures = obj.GetGarnitures();
                            foreach (GarnitureInfo garniture in garnitures)
                            {
                                Add(garniture.ElementType, garniture.Garniture, garniture.CalculateBy, false);
                            }
                        }
                    }
                    documentID = McDocumentsManager.GetActiveDoc().ID;
                }
            }

            /// <summary>
            /// Replaces the children and attributes of root/basic/default_garniture with a deep
            /// copy of node, then rewrites the settings file. It quietly does nothing if root/basic
            /// is absent or any step throws.
            /// </summary>
            public static void SaveDefultGarniture(XmlNode node)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.Load(McContext.GetDataPath(McContext.DataPathType.GarnitureSettings));
                    XmlNode xlist = doc.SelectSingleNode("root/basic/default_garniture");

                    if (xlist == null)
                    {
                        XmlNode xn = doc.SelectSingleNode("root/basic");
                        if (xn == null)
                            return;
                        xlist = doc.CreateElement("default_garniture");
                        xn.AppendChild(xlist);
                    }

                    xlist.RemoveAll();
                    // ImportNode is needed because node belongs to a different XmlDocument.
                    xlist.AppendChild(doc.ImportNode(node, true));
                    using (TextWriter textwriter = new StreamWriter(McContext.GetDataPath(McContext.DataPathType.GarnitureSettings)))
                    {
                        doc.Save(textwriter);
                    }


                }
                catch (Exception) { }
            }


            /// <summary>
            /// Entries with an empty variant or method are dropped. An empty name is accepted only
            /// from settings, and such entries go to the by-method table. Otherwise the latest call
            /// sets the default and method for the name. For example, Add("W","A","m1",true) then
            /// Add("W","B","m2",false) gives set {A,B}, default B and method m2.
            /// </summary>
            public static void Add(string name, string garniture, string calculateType, bool isDefault)
            {
                if (string.IsNullOrEmpty(garniture) || string.IsNullOrEmpty(calculateType))
                    return;
                if (!isDefault && string.IsNullOrEmpty(name))
                    return;

                if (string.IsNullOrEmpty(name))
                {
                    if (!m_CommonGarnitureSourceByType.ContainsKey(calculateType))
                        m_CommonGarnitureSourceByType.Add(calculateType, new HashSet<string>());
                    m_CommonGarnitureSourceByType[calculateType].Add(garniture);
                    return;
                }

                if (!m_CommonGarnitureSource.ContainsKey(name))
                    m_CommonGarnitureSource.Add(name, new HashSet<string>());
                m_CommonGarnitureSource[name].Add(garniture);

                m_CommonGarnitureDefault[name] = garniture;
                m_CommonGarnitureMethod[name] = calculateType;
            }


            /// <summary>
            /// Returns the union of the variants for name and those for calculateType; an empty
            /// name gives an empty list.
            /// </summary>
            public static List<string> GetList(string name, string calculateType)
            {
                Init();
                HashSet<string> list = new HashSet<string>();
                if (string.IsNullOrEmpty(name))
                    return new List<string>();
                // An unknown name is registered with an empty set, so it then shows up in
                // GetListTypes.
                if (!m_CommonGarnitureSource.ContainsKey(name))
                    m_CommonGarnitureSource.Add(name, new HashSet<string>());

                HashSet<string> set = m_CommonGarnitureSource[name];
                foreach (string var in set)
                    list.Add(var);

                if (m_CommonGarnitureSourceByType.ContainsKey(calculateType))
                {
                    foreach (string var in m_CommonGarnitureSourceByType[calculateType])
                        list.Add(var);
                }

                // The result comes from a HashSet, so no ordering is implied.
                return list.ToList();
            }

            public static List<string> GetListTypes()
            {
                Init();
                return m_CommonGarnitureSource.Keys.ToList();
            }

            public static string GetMethod(string type)
            {
                Init();
                string method = string.Empty;
                // On a miss, TryGetValue sets method to null, so an unknown type returns null
                // rather than an empty string.
                m_CommonGarnitureMethod.TryGetValue(type, out method);
                return method;
            }

            public static string GetDefGarniture(string name, string typeCalculateBy)
            {
                Init();
                string garniture = string.Empty;
                // Falls back to the first listed variant, and then to the NotSpecified resource if
                // that is still null or empty.
                if (!m_CommonGarnitureDefault.TryGetValue(name, out garniture))
                {
                    garniture = CommonGarnitureSource.GetList(name, typeCalculateBy).FirstOrDefault();
                }

                if (string.IsNullOrEmpty(garniture))
                    garniture = Renlelia.Properties.Resources.NotSpecified;

                return garniture;
            }
        }



        /// <summary>
        /// Name of the object property that holds the serialised XML.
        /// </summary>
        private const string propertyName = "mc_garniture";
        private XmlDocument xdoc = new XmlDocument();
        private WallGroupsManager m_wallGroups;
        public McPropertySource source;
    }
}
