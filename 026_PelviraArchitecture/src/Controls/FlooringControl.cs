/*
 * Edits the list of floor layers that one or more selected objects store as an XML string in their
 * "mc_flooring" property. SetObjects wraps each object in an ObjectInfoByFlooring, which parses
 * that string into its own XmlDocument. CrossObjects then turns the layer nodes into FlooringInfo
 * rows and binds them to the grid through m_objectsSource. Grid edits, inserts, deletes and moves
 * change those XML nodes directly, but the objects are updated only when OnEvent receives event 7
 * and SaveChanges writes each document back. A static library of layer names, thicknesses and
 * units, loaded once from a data file, fills the combo lists and the values for new rows.
 */
#pragma warning disable 660,661
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Renlelia.GUI.Controls.DataGridViewMultilineComboBox;
using DataGridViewMultilineComboBox = Renlelia.GUI.Controls.DataGridViewMultilineComboBox;
using Pelvira.DataServices;
using Renlelia.GUI.Controls;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Controls
{
    public class FlooringControl : UserControl, IMgdDialog
    {
        /// <summary>
        /// Object ids from the last SetObjects call; AddFlorings reuses them to rewrite and reload.
        /// Null until SetObjects has run.
        /// </summary>
        List<McObjectId> _objects;
        /// <summary>
        /// One entry per object that has the "mc_flooring" property; these documents own every XML
        /// node the rows edit. SetObjects empties it before refilling.
        /// </summary>
        List<ObjectInfoByFlooring> _objectInfoList = new List<ObjectInfoByFlooring>();
        /// <summary>
        /// The collection currently bound to the grid, replaced on every rebuild; removing items
        /// from it also deletes XML nodes.
        /// </summary>
        FlooringCollection _flooringElements;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip m_toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripButton toolStripButton4;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn dataGridViewMultilineTextBoxWithButtonColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.BindingSource m_objectsSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn Column4;

        /// <summary>
        /// One grid row, covering one or more XML layer nodes. Getters read the first node or
        /// combine all nodes, and setters write to every node. _flooring, _thickness and _unit
        /// cache the read values; each setter resets its cache to null so the next get reads the
        /// nodes again.
        /// </summary>
        class FlooringInfo : INotifyPropertyChanged, IDisposable
        {
            /// <summary>
            /// Only an empty or null Flooring makes the row invalid; dataGridView1_RowValidating_1
            /// uses this to keep the user in a row that has no layer name.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    if (string.IsNullOrEmpty(Flooring))
                        return false;
                    else
                        return true;
                }
            }

            /// <summary>
            /// Reads the first node's "cont" on every call, with no caching; CrossObjects merges
            /// layers from different objects when these values are equal. Returns empty when the
            /// row has no nodes.
            /// </summary>
            public string CompoundName
            {
                get
                {
                    if (Properties.Count > 0)
                        return (string)(Properties[0].ObjectProperties["cont"]); else
                        return string.Empty;
                }
            }

            public List<McXmlPropertySrc> Properties
            {
                get { return _properties; }
            }

            string _flooring;
            /// <summary>
            /// The getter caches the first node's "cont"; the setter writes every node and may pull
            /// thickness and unit from the library.
            /// </summary>
            public string Flooring
            {
                get
                {
                    if (_flooring == null)
                    {
                        if (Properties.Count > 0)
                            _flooring = (string)(Properties[0].ObjectProperties["cont"]); else
                            _flooring = string.Empty;
                    }
                    return _flooring;
                }
                set
                {
                    if (value == null)
                        value = string.Empty;
                    string oldValue = null;
                    // oldValue keeps the first non-empty "cont" found before the overwrite, or an
                    // empty string if every value was empty, or null if every value was null or
                    // there were no nodes.
                    foreach (McPropertySource p in Properties)
                    {
                        if (string.IsNullOrEmpty(oldValue))
                        {
                            oldValue = (string)(p.ObjectProperties["cont"]);
                        }                        
                        p.ObjectProperties["cont"] = value;
                    }
                    // The library lookup runs only when some node had a non-null name. A name that
                    // is not in the library makes both lookups return null, so thickness and unit
                    // stay as they are. A library name overwrites them in every node and raises
                    // PropertyChanged so the grid refreshes those two cells.
                    if (oldValue != null)
                    {
                        string res;
                        res = ObjectInfoByFlooring.CommonFlooringSource.GetLayerThickness(value);
                        if (res != null)
                        {
                            Thickness = res;
                            NotifyPropertyChanged("Thickness");
                        }
                        res = ObjectInfoByFlooring.CommonFlooringSource.GetLayerUnit(value);
                        if (res != null)
                        {
                            Unit = res;
                            NotifyPropertyChanged("Unit");
                        }
                    }
                    // Clears the cache so the next get reads the new value from the first node.
                    _flooring = null;
                }
            }

            string _thickness;
            /// <summary>
            /// Combines the "thick" values of all nodes: a shared value is shown as it is, and
            /// differing values give "*". An empty value lets the next node's value take its place.
            /// Examples: "10","10" gives "10"; "10","20" gives "*"; "","10" gives "10". An
            /// exception during reading is swallowed, and whatever was gathered so far is cached.
            /// </summary>
            public string Thickness
            {
                get
                {
                    if (_thickness == null)
                    {
                        string res = string.Empty;
                        try
                        {
                            foreach (McPropertySource p in Properties)
                            {
                                if (res == string.Empty)
                                {
                                    // Util.ObjectToString is used because the setter stores a
                                    // double, while new rows store a string.
                                    res = Util.ObjectToString(p.ObjectProperties["thick"]);
                                }
                                else
                                if (res != Util.ObjectToString(p.ObjectProperties["thick"]))
                                {
                                    res = "*";
                                    break;
                                }
                            }                            
                        }
                        catch (Exception)
                        {
                        }
                        _thickness = res;
                    }
                    return _thickness;
                }
                set
                {
                    _thickness = null;
                    if (value == null)
                        value = string.Empty;
                    double val = Util.ToDoubleEx(value);
                    foreach (McPropertySource p in Properties)
                        p.ObjectProperties["thick"] = val;
                }
            }

            string _unit;
            /// <summary>
            /// Uses the same combining rule as Thickness, so differing units across merged objects
            /// show as "*".
            /// </summary>
            public string Unit
            {
                get
                {
                    if (_unit == null)
                    {
                        string res = string.Empty;
                        try
                        {
                            foreach (McPropertySource p in Properties)
                            {
                                if (res == string.Empty)
                                {
                                    res = Util.ObjectToString(p.ObjectProperties["unit"]);
                                }
                                else
                                if (res != Util.ObjectToString(p.ObjectProperties["unit"]))
                                {
                                    res = "*";
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        _unit = res;
                    }
                    return _unit;
                }
                // Unlike Thickness, the unit is stored as the given string, with null turned into
                // empty.
                set
                {
                    if (value == null)
                        value = string.Empty;
                    foreach (McPropertySource p in Properties)
                        p.ObjectProperties["unit"] = value;
                    _unit = null;
                }
            }

            /// <summary>
            /// Raised only from the Flooring setter, for "Thickness" and "Unit", so that bound
            /// cells pick up values taken from the library.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Disposes each node wrapper and empties the list; afterwards CompoundName and
            /// Flooring read as empty.
            /// </summary>
            public void Dispose()
            {
                foreach (McXmlPropertySrc p in Properties)
                    p.Dispose();
                Properties.Clear();
            }


            void NotifyPropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// Holds more than one wrapper only when CrossObjects merged equal names from several
            /// objects or CreateNew added one node per object.
            /// </summary>
            private List<McXmlPropertySrc> _properties = new List<McXmlPropertySrc>();
        }

        /// <summary>
        /// Wraps one selected object: its property source and a private XmlDocument parsed from the
        /// object's "mc_flooring" text. Layers are the "layer" children of root/flooring. Changes
        /// stay in the document until SaveChanges.
        /// </summary>
        class ObjectInfoByFlooring : IDisposable
        {
            /// <summary>
            /// The property key read by Init and written by SaveChanges; AddFlorings writes the
            /// same literal directly.
            /// </summary>
            const string propertyName = "mc_flooring";
            
            public McPropertySource PropertySource { get; set; }
            /// <summary>
            /// XmlResolver is null, so loading the object's XML does not resolve external
            /// references.
            /// </summary>
            XmlDocument _xmlDocument = new XmlDocument { XmlResolver = null };
            
            XmlDocument XmlDocument 
            {
                get { return _xmlDocument; } 
            }

            /// <summary>
            /// One library entry; all three values are kept as the raw text from the file.
            /// </summary>
            public class DefaultLayer
            {
                public string Name      { get; set; }
                public string Thickness { get; set; }
                public string Unit      { get; set; }
            }

            /// <summary>
            /// Library shared by every control in the process, filled once by the static
            /// constructor. A failed load leaves the built-in defaults and whatever lists were
            /// filled before the failure.
            /// </summary>
            public class CommonFlooringSource
            {
                static List<DefaultLayer> Layers { get; set; }   
                public static List<string> Units { get; set; }   

                public static string DefaultLayerValue     { get; set; }
                public static string DefaultLayerThickness { get; set; }
                public static string DefaultLayerUnit      { get; set; }

                /// <summary>
                /// Sets the fallback defaults before loading so that they remain if the file is
                /// missing or unreadable. Each root/flooring_types/flooring/layer element becomes a
                /// DefaultLayer built from its "prop" children named cont, thick or unit. Any other
                /// prop name throws, and the catch-all ends the load early, so the units are then
                /// never read.
                /// </summary>
                static CommonFlooringSource()
                {
                    Layers = new List<DefaultLayer>();
                    Units = new List<string>();
                    DefaultLayerValue     = "слой по умолчанию";
                    // Zero thickness, formatted the same way Util.ObjectToString formats thickness
                    // values elsewhere.
                    DefaultLayerThickness = Util.ObjectToString(0d);
                    DefaultLayerUnit      = "мм";

                    XmlDocument cashDoc = new XmlDocument();                        
                    cashDoc.XmlResolver = null;
                    
                    try
                    {
                        cashDoc.Load(McContext.GetDataPath(McContext.DataPathType.FlooringGarnitureLibrary));
                        XmlNodeList nl = cashDoc.SelectNodes("root/flooring_types/flooring/layer");
                        
                        bool defaultLayerFlag = false;
                        foreach (XmlElement layerElement in nl)
                        {
                            var defaultLayer = new DefaultLayer();
                            XmlNodeList nlp = layerElement.SelectNodes("prop");
                            foreach (XmlElement n in nlp)
                            {
                                if (n.GetAttribute("name") == "cont")
                                {
                                    defaultLayer.Name = n.InnerText;
                                }
                                else
                                if (n.GetAttribute("name") == "thick")
                                {
                                    defaultLayer.Thickness = n.InnerText;
                                }
                                else
                                if (n.GetAttribute("name") == "unit")
                                {
                                    defaultLayer.Unit = n.InnerText;
                                }
                                else throw new Exception("Bad XML");
                            }
                            // Only the first layer marked default="yes" sets the defaults; later
                            // marked layers are still added to Layers as ordinary entries.
                            if (!defaultLayerFlag && layerElement.GetAttribute("default") == "yes")
                            {
                                defaultLayerFlag = true;
                                DefaultLayerValue = defaultLayer.Name;
                                DefaultLayerThickness = defaultLayer.Thickness;
                                DefaultLayerUnit = defaultLayer.Unit;
                            }
                            Layers.Add(defaultLayer);
                        }

                        XmlNodeList unitsNodes = cashDoc.SelectNodes("root/unit_types/unit");                        
                        // Units come from the "value" attribute of each root/unit_types/unit
                        // element; empty values are skipped and duplicates are kept.
                        foreach (XmlElement unitElement in unitsNodes)
                        {
                            string unit = unitElement.GetAttribute("value");
                            if (!string.IsNullOrEmpty(unit))
                            {
                                Units.Add(unit);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                /// <summary>
                /// Returns a fresh list in file order, which CellBeginEdit assigns to the layer
                /// combo; duplicate names are kept.
                /// </summary>
                public static List<string> GetLayerNames()
                {
                    var names = new List<string>(Layers.Count);
                    foreach (DefaultLayer l in Layers)
                        names.Add(l.Name);
                    return names;
                }

                /// <summary>
                /// Returns the thickness text of the first layer whose name matches exactly
                /// (case-sensitive), or null when there is none. The Flooring setter treats null as
                /// "leave unchanged".
                /// </summary>
                public static string GetLayerThickness(string layerName)
                {
                    foreach (DefaultLayer l in Layers)
                    {
                        if (l.Name == layerName)
                            return l.Thickness;
                    }
                    return null;
                }

                /// <summary>
                /// Same lookup as GetLayerThickness, but for the unit.
                /// </summary>
                public static string GetLayerUnit(string layerName)
                {
                    foreach (DefaultLayer l in Layers)
                    {
                        if (l.Name == layerName)
                            return l.Unit;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Builds a new row by appending an empty "layer" element to each object's
            /// root/flooring (creating it if needed) and filling in the library defaults. The nodes
            /// are in the documents as soon as this returns, at the end of each layer list. With no
            /// objects the row has no nodes, so it reads as empty and fails validation.
            /// </summary>
            public static FlooringInfo CreateNew(List<ObjectInfoByFlooring> objects)
            {
                var newObj = new FlooringInfo();
                foreach (ObjectInfoByFlooring o in objects)
                {
                    XmlNode root = o.GetGarnitureRoot();
                    if (root != null && root.OwnerDocument != null)
                    {
                        var newNode = root.OwnerDocument.CreateElement("layer");
                        root.AppendChild(newNode);
                        var p = new McXmlPropertySrc();
                        p.init(newNode);
                        // The thickness is stored here as text, while the Thickness setter stores
                        // a double; the Thickness getter accepts both.
                        p.ObjectProperties["thick"] = CommonFlooringSource.DefaultLayerThickness;
                        p.ObjectProperties["cont"] = CommonFlooringSource.DefaultLayerValue;
                        p.ObjectProperties["unit"] = CommonFlooringSource.DefaultLayerUnit;
                        newObj.Properties.Add(p);
                    }
                }
                return newObj;
            }

            /// <summary>
            /// With one object, each layer becomes its own row, even when names repeat. With
            /// several objects, a layer joins the first row whose CompoundName matches, and rows
            /// keep the order of first appearance. Example: A=[Tile, Screed], B=[Screed,
            /// Insulation] gives Tile(A), Screed(A,B), Insulation(B).
            /// </summary>
            public static FlooringCollection CrossObjects(List<ObjectInfoByFlooring> objects)
            {
                var result = new FlooringCollection();
                if (objects.Count == 1)
                {
                    List<FlooringInfo> objFloorings = objects[0].GetFloorings();
                    foreach (FlooringInfo objFlooring in objFloorings)
                    {
                        result.Add(objFlooring);
                    }
                }
                else
                {
                    foreach (ObjectInfoByFlooring o in objects)
                    {
                        List<FlooringInfo> objFloorings = o.GetFloorings();
                        foreach (FlooringInfo objFlooring in objFloorings)
                        {
                            // Only the incoming row's first node is attached, since each row from
                            // GetFloorings holds exactly one.
                            var existFlooring = Util.FirstOrDefault(result, g => g.CompoundName == objFlooring.CompoundName, null);
                            if (existFlooring != null)
                                existFlooring.Properties.Add(objFlooring.Properties[0]);
                            else
                                result.Add(objFlooring);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Disposes the wrapped property source; the XmlDocument is left alone.
            /// </summary>
            public void Dispose()
            {
                PropertySource.Dispose();
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Opens the object behind the id as a property source and continues with the overload
            /// below.
            /// </summary>
            public bool Init(McObjectId id)
            {
                return Init(id.GetObject().Cast<McPropertySource>());
            }

            /// <summary>
            /// Returns false when the source is null or lacks "mc_flooring". Otherwise it returns
            /// true even when the XML is null or fails to parse; the document then stays empty, and
            /// GetGarnitureRoot later creates root/flooring in it.
            /// </summary>
            public bool Init(McPropertySource src)
            {
                PropertySource = src;
                if (PropertySource == null)
                    return false;
                if (!PropertySource.ObjectProperties.GetNames().Contains(propertyName))
                        return false;
                string xml = (string)(PropertySource.ObjectProperties[propertyName]);
                try
                {
                    if (xml != null)
                        XmlDocument.LoadXml(xml);
                }
                catch (Exception )
                {   
                }
                return true;
            }

            /// <summary>
            /// Parses new text into the document like Init, but reports a parse failure as false;
            /// null text is ignored and counts as success.
            /// </summary>
            public bool SetXML(string textXML)
            {
                try
                {
                    if (textXML != null)
                        XmlDocument.LoadXml(textXML);
                }
                catch (Exception )
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Creates new wrappers on every call, so rows from an earlier call are separate
            /// objects over the same nodes. Calling it may add root/flooring to an empty document.
            /// </summary>
            public List<FlooringInfo> GetFloorings()
            {
                var result = new List<FlooringInfo>();
                XmlNodeList nl = GetGarnitureRoot().SelectNodes("layer");
                if (nl != null)
                {
                    foreach (XmlNode n in nl)
                    {
                        var p = new McXmlPropertySrc();
                        p.init(n);
                        var info = new FlooringInfo();
                        info.Properties.Add(p);
                        result.Add(info);
                    }
                }
                return result;
            }

            /// <summary>
            /// Finds root/flooring, or creates the missing "root" and "flooring" elements. A
            /// created node becomes part of what SaveChanges writes.
            /// </summary>
            public XmlNode GetGarnitureRoot()
            {
                XmlNode root = XmlDocument.SelectSingleNode("root/flooring");
                if (root == null)
                {
                    var doc = XmlDocument.SelectSingleNode("root");
                    if (doc == null)
                    {
                        doc = XmlDocument.CreateElement("root");
                        XmlDocument.AppendChild(doc);
                    }
                    root = XmlDocument.CreateElement("flooring");
                    doc.AppendChild(root);
                }
                return root;
            }

            /// <summary>
            /// Serializes the whole document, created nodes included, into a string and stores it
            /// in the object's property; it always returns true.
            /// </summary>
            public bool SaveChanges()
            {
                TextWriter tw = new StringWriter();
                XmlDocument.Save(tw);
                PropertySource.ObjectProperties[propertyName] = tw.ToString();
                return true;
            }
        }


        /// <summary>
        /// Keeps the XML in step with the grid: removing a row detaches its nodes from their
        /// parents in every object that shares the row. Dispose sets _disposing so that clearing
        /// only releases the wrappers and leaves the XML as it is.
        /// </summary>
        class FlooringCollection : Collection<FlooringInfo>, IDisposable
        {

            public void Dispose()
            {
                _disposing = true;
                foreach (FlooringInfo f in Items)
                    f.Dispose();
                Clear();
            }

            bool _disposing;

            /// <summary>
            /// Each node of the row is removed from its own parent, so one merged row deletes the
            /// layer from every object that contributed to it.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                if (!_disposing)
                {
                    var f = Items[index];
                    f.Properties.ForEach(src =>
                    {
                        var parent = src.Node.ParentNode;
                        parent.RemoveChild(src.Node);
                    });
                }
                base.RemoveItem(index);
            }

            /// <summary>
            /// Called by Clear(); outside Dispose it removes the layer nodes of every row from the
            /// documents.
            /// </summary>
            protected override void ClearItems()
            {
                if (!_disposing)
                {
                    foreach (FlooringInfo f in Items)
                    {
                        f.Properties.ForEach(src =>
                        {
                            var parent = src.Node.ParentNode;
                            parent.RemoveChild(src.Node);
                        });
                    }
                }
                base.ClearItems();
            }
        }

        /// <summary>
        /// Resource manager that first looks up resources in McContext.GetCulture(). Each member
        /// falls back to the default lookup when the culture-specific call throws.
        /// </summary>
        class McCompResMan : ComponentResourceManager
        {
            public McCompResMan(Type t)
                : base(t)
            {
            }

            CultureInfo Culture
            {
                get
                {
                    return McContext.GetCulture();
                }
            }

            public override object GetObject(string name)
            {
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch
                {
                }
                return base.GetObject(name);
            }

            /// <summary>
            /// This is a new member, not an override, so the culture lookup applies only when it is
            /// called through an McCompResMan reference.
            /// </summary>
            public System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch
                {
                }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch
                {
                }
                return base.GetString(name);
            }

            /// <summary>
            /// Ignores the culture argument and uses McContext's culture. If that fails it retries
            /// with the invariant culture, and if that also fails the control keeps the values set
            /// in code.
            /// </summary>
            public override void ApplyResources(object value, string objectName, CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Lays out the toolbar and grid with McCompResMan instead of the standard resource
        /// manager, so texts and sizes follow McContext's culture. The grid is bound to
        /// m_objectsSource with columns for the row number, Flooring, Thickness and Unit.
        /// </summary>
        void McInitializeComponent()
        {
#pragma warning restore 660,661
            this.components = new System.ComponentModel.Container();
            var resources = new McCompResMan(typeof(FlooringControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_objectsSource = new System.Windows.Forms.BindingSource(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewMultilineTextBoxWithButtonColumn1 = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).BeginInit();
            this.SuspendLayout();
            // 
            // m_toolStrip1
            // 
            this.m_toolStrip1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
            this.m_toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4});
            this.m_toolStrip1.Name = "m_toolStrip1";
            this.m_toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip1.Stretch = true;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.dataGridView1.DataSource = this.m_objectsSource;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            this.dataGridView1.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating_1);
            // 
            // Column1
            // 
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.DataPropertyName = "Flooring";
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.Column2.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            // 
            // Column3
            // 
            this.Column3.DataPropertyName = "Thickness";
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // Column4
            // 
            this.Column4.DataPropertyName = "Unit";
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            // 
            // m_objectsSource
            // 
            this.m_objectsSource.AllowNew = true;
            this.m_objectsSource.AddingNew += new System.ComponentModel.AddingNewEventHandler(this.m_objectsSource_AddingNew);
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewTextBoxColumn1.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewMultilineTextBoxWithButtonColumn1
            // 
            resources.ApplyResources(this.dataGridViewMultilineTextBoxWithButtonColumn1, "dataGridViewMultilineTextBoxWithButtonColumn1");
            this.dataGridViewMultilineTextBoxWithButtonColumn1.Name = "dataGridViewMultilineTextBoxWithButtonColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.m_toolStrip1);
            this.Name = "FlooringControl";
            this.Load += new System.EventHandler(this.FlooringControl_Load);
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// McInitializeComponent must run first, because it creates the grid whose first column
        /// gets the gray style here. That style replaces the wrapping style set for that column
        /// during layout.
        /// </summary>
        public FlooringControl()
        {
            McInitializeComponent();
            
            dataGridView1.AutoGenerateColumns = false;
            var grayStyle = new DataGridViewCellStyle();
            grayStyle.BackColor = Color.LightGray;
            dataGridView1.Columns[0].DefaultCellStyle = grayStyle;
        }

        /// <summary>
        /// Reading Handle creates the window handle if the control does not have one yet.
        /// </summary>
        public IntPtr GetHandle()
        {
            return this.Handle;
        }

        /// <summary>
        /// Rebuilds everything from the given ids. Objects without the property are skipped without
        /// notice. A null list clears the wrappers and returns false but leaves the grid bound to
        /// the old rows. Move up and move down are disabled for more than one object, because those
        /// handlers shift only the first node of a row.
        /// </summary>
        public bool SetObjects(List<McObjectId> objects)
        {
            _objects = objects;
            _objectInfoList.Clear();

            if (_objects == null)
                return false;

            foreach (var id in _objects)
            {
                var o = new ObjectInfoByFlooring();
                if (o.Init(id))
                {
                    _objectInfoList.Add(o);
                }
            }
            _flooringElements = ObjectInfoByFlooring.CrossObjects(_objectInfoList);
            m_objectsSource.DataSource = _flooringElements;
            if (_objects.Count > 1)
            {
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;
            }
            return true;
        }

        /// <summary>
        /// Callback set through SetParameter("changed"); it is invoked on cell edits and on rows
        /// added or removed, but only while the control contains focus.
        /// </summary>
        Action _onChangedContent;

        /// <summary>
        /// Event 7 writes every object's XML back, event 8 drops the current cell edit, event 5
        /// opens help for the window in param2 or for this control, and event 11 opens option page
        /// "18048". Every event, handled or not, returns true.
        /// </summary>
        public bool OnEvent(int Event, object param1, object param2)
        {
            if (Event == 7)  
            {
                _objectInfoList.ForEach(obj => obj.SaveChanges());
                return true;
            }
            if (Event == 8)
            {
                dataGridView1.CancelEdit();
                return true;
            }
            if (Event == 5)
            {
                var w = param2 as IWin32Window;
                if (w == null)
                    w = this;
                McContext.CallHelp("MCS_HELP_FLOOR", w.Handle);
                return true;
            }
            if (Event == 11)
            {
                McParamManager.CallOptions("18048", this.ParentForm);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Accepts only the name "changed" with an Action value; anything else returns false and
        /// leaves the callback as it was.
        /// </summary>
        public bool SetParameter(string name, object val)
        {
            if (name == "changed" && val is Action)
            {
                _onChangedContent = (Action)val;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for every name.
        /// </summary>
        public object GetParameter(string name)
        {
            return null;
        }

        /// <summary>
        /// Returns true without showing anything.
        /// </summary>
        public bool ShowForm(IWin32Window parent)
        {
            return true;   
        }

        public void SetUndoPoint(McUndoPoint UndoService)
        {
            
        }

        /// <summary>
        /// Returns null for every type and object list.
        /// </summary>
        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }

        public void Clear()
        {
            dataGridView1.Rows.Clear();
        }

        /// <summary>
        /// Writes newXml straight into every object's "mc_flooring" property, bypassing the parsed
        /// documents, and then reloads. Edits not yet saved by event 7 are therefore lost. Null
        /// input returns false. Any exception, including one from _objects still being null,
        /// returns false.
        /// </summary>
        public bool AddFlorings(string newXml)
        {
            try
            {
                if (newXml == null)
                    return false;
                foreach (McObjectId id in _objects)
                {
                    var src = id.GetObject().Cast<McPropertySource>();
                    src.ObjectProperties["mc_flooring"] = newXml;
                }
                // Unbinds the grid from the old rows before SetObjects binds the rebuilt
                // collection.
                m_objectsSource.DataSource = null;
                SetObjects(_objects);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a detached root/flooring element with the given name and isDef="false", holding
        /// one layer per row. Each layer uses the prop/name layout of the library file. Values come
        /// from the combining getters, so mixed values are written as "*". The element is created
        /// in doc but not appended; the caller has to insert it.
        /// </summary>
        public XmlElement getCurrentXml(string nameFlooring, XmlDocument doc)
        {

            XmlElement eRoot = doc.CreateElement("root");
            XmlElement e = doc.CreateElement("flooring");
            eRoot.AppendChild(e);
            e.Attributes.Append(doc.CreateAttribute("isDef"));
            e.Attributes.Append(doc.CreateAttribute("name"));
            e.SetAttribute("name", nameFlooring);
            e.SetAttribute("isDef", "false");
            foreach (FlooringInfo f in _flooringElements)
            {
                XmlElement layerRoot = doc.CreateElement("layer");
                XmlElement prop = doc.CreateElement("prop");
                prop.Attributes.Append(doc.CreateAttribute("name"));
                prop.SetAttribute("name", "cont");
                prop.InnerText = f.Flooring;
                layerRoot.AppendChild(prop);
                prop = doc.CreateElement("prop");
                prop.Attributes.Append(doc.CreateAttribute("name"));
                prop.SetAttribute("name", "thick");
                prop.InnerText = f.Thickness;
                layerRoot.AppendChild(prop);
                prop = doc.CreateElement("prop");
                prop.Attributes.Append(doc.CreateAttribute("name"));
                prop.SetAttribute("name", "unit");
                prop.InnerText = f.Unit;
                layerRoot.AppendChild(prop);
                e.AppendChild(layerRoot);
            }
            return eRoot;
        }

        /// <summary>
        /// Button images come from the shared McContext list. Setting MinimumHeight to the template
        /// height keeps auto-sized rows from shrinking below one line. The move buttons are
        /// disabled again because Load can run after SetObjects.
        /// </summary>
        private void FlooringControl_Load(object sender, EventArgs e)
        {
            m_toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
            m_toolStrip1.ImageList = McContext.CommonImageList;
            dataGridView1.RowTemplate.MinimumHeight = dataGridView1.RowTemplate.Height;
                                                                          
            toolStripButton1.ImageIndex = 2;  //ins
            toolStripButton2.ImageIndex = 3;  //del
            toolStripButton3.ImageIndex = 215;
            toolStripButton4.ImageIndex = 214;
            if (_objects != null && _objects.Count > 1)
            {
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;
            }
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;

        }     
        
        /// <summary>
        /// Returns false for any input.
        /// </summary>
        public bool SetValues(List<ExValue> vls)
        {
            return false;
        }
        /// <summary>
        /// Returns null.
        /// </summary>
        public List<ExValue> GetValues()
        {
            return null;
        }

        /// <summary>
        /// Fills the combo list each time editing starts: layer names for Column2, units for
        /// Column4. When the new-row placeholder is edited, the cell is flagged dirty so the grid
        /// treats the row as changed right away.
        /// </summary>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            bool isNewRow = dataGridView1.Rows[e.RowIndex].IsNewRow;
            if (e.ColumnIndex == Column2.Index || e.ColumnIndex == Column4.Index)
            {
                DataGridViewMultilineComboBoxCell cell = dataGridView1.CurrentCell as DataGridViewMultilineComboBoxCell;
                if (cell != null)
                {
                    if (e.ColumnIndex == Column2.Index)
                    {
                        cell.ListDataSource = ObjectInfoByFlooring.CommonFlooringSource.GetLayerNames();
                    }
                    else
                    {
                        cell.ListDataSource = ObjectInfoByFlooring.CommonFlooringSource.Units;
                    }
                }
            }
            if (isNewRow)
            {
                dataGridView1.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Supplies a row whose nodes CreateNew has already appended to every object's XML.
        /// </summary>
        private void m_objectsSource_AddingNew(object sender, AddingNewEventArgs e)
        {
            e.NewObject = ObjectInfoByFlooring.CreateNew(_objectInfoList);
        }

        /// <summary>
        /// Makes the Flooring cell of a bound row editable when it is entered; the new-row
        /// placeholder has no FlooringInfo and is skipped.
        /// </summary>
        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            var finfo = dataGridView1.Rows[e.RowIndex].DataBoundItem as FlooringInfo;
            if (finfo == null)
                return;
            if (e.ColumnIndex == Column2.Index)
            {
                dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
            }
        }

        /// <summary>
        /// Cancels leaving a row whose Flooring is empty and shows an error text on it; a valid row
        /// gets its error cleared. If reading the row throws, finfo stays null and no check is
        /// made.
        /// </summary>
        private void dataGridView1_RowValidating_1(object sender, DataGridViewCellCancelEventArgs e)
        {
            FlooringInfo finfo = null;
            try
            {
                finfo = dataGridView1.Rows[e.RowIndex].DataBoundItem as FlooringInfo;
            }
            catch (Exception)
            {
            }
            if (finfo != null)
            {
                if (!finfo.IsValid)
                {
                    dataGridView1.Rows[e.RowIndex].ErrorText = "Значение не может быть пустым";
                    e.Cancel = true;
                    return;
                }
                else
                    dataGridView1.Rows[e.RowIndex].ErrorText = string.Empty;
            }
        }

        /// <summary>
        /// Drops any pending cell edit, then inserts a row with library defaults at the current
        /// row's index. Focus moves to the new row's first cell; nothing happens if the current
        /// item is not in the list.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)   // INS
        {
            if (dataGridView1.CurrentRow != null)
            {
                dataGridView1.CancelEdit();
                int n = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (n >= 0)
                {
                    // The new layer is inserted into the collection at the current row's position,
                    // and its XML node of each element before the current row's.
                    var current = (FlooringInfo)dataGridView1.CurrentRow.DataBoundItem;
                    var newObj = ObjectInfoByFlooring.CreateNew(_objectInfoList);
                    foreach (var p in newObj.Properties)
                    {
                        // Moves each new node in front of the current row's node in the same
                        // object. Example: with the current row at layer 2 of objects A and B,
                        // both new nodes become the new layer 2. If the current row has no node in
                        // an object, that object's new node stays last.
                        var next = current.Properties.FirstOrDefault(s => s.Node.ParentNode == p.Node.ParentNode);
                        if (next != null)
                            p.Node.ParentNode.InsertBefore(p.Node, next.Node);
                    }
                    // FlooringCollection does not override InsertItem, so this only adds the row;
                    // the XML order was set above.
                    m_objectsSource.Insert(n, newObj);
                    dataGridView1.CurrentCell = dataGridView1[0, n];
                }
            }
        }

        /// <summary>
        /// Without a row selection, commits the edit and removes the current row; otherwise removes
        /// every selected row. Each removal goes through FlooringCollection.RemoveItem, which
        /// deletes the row's nodes from the XML.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)  //DEL
        {
            if (dataGridView1.SelectedRows.Count == 0)
            {
                if (dataGridView1.CurrentRow != null)
                {
                    dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    m_objectsSource.Remove(dataGridView1.CurrentRow.DataBoundItem);
                }
            }
            else
            {
                foreach (DataGridViewRow r in dataGridView1.SelectedRows)
                {
                    m_objectsSource.Remove(r.DataBoundItem);
                }
            }
        }

        /// <summary>
        /// Moves the current layer one place up in the XML, rebuilds all rows from the documents
        /// and reselects the row above. Example: [A,B,C] with B current (n=1) becomes [B,A,C], and
        /// row 0 is selected.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)  //↑
        {
            if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                int n = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (n > 0)
                {
                    var obj = (FlooringInfo)dataGridView1.CurrentRow.DataBoundItem;

                    // Only the first node moves; this is enough because the button is enabled only
                    // for a single object, where each row has one node.
                    var node = obj.Properties[0].Node;
                    var parent = node.ParentNode;
                    parent.InsertBefore(node, node.PreviousSibling);
                    // Rows are rebuilt rather than reordered, so the grid shows the new XML order,
                    // and every FlooringInfo is a new object afterwards.
                    _flooringElements = ObjectInfoByFlooring.CrossObjects(_objectInfoList);
                    m_objectsSource.DataSource = _flooringElements;
                    dataGridView1.CurrentCell = dataGridView1[0, n - 1];
                }
            }
        }

        /// <summary>
        /// Mirror of the move-up handler. Example: [A,B,C] with B current (n=1) becomes [A,C,B],
        /// and row 2 is selected; the last row is not moved.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e)  //↓
        {
            if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                int n = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
                if (n < m_objectsSource.Count - 1)
                {
                    var obj = (FlooringInfo)dataGridView1.CurrentRow.DataBoundItem;

                    var node = obj.Properties[0].Node;
                    var parent = node.ParentNode;
                    parent.InsertAfter(node, node.NextSibling);
                    _flooringElements = ObjectInfoByFlooring.CrossObjects(_objectInfoList);
                    m_objectsSource.DataSource = _flooringElements;
                    dataGridView1.CurrentCell = dataGridView1[0, n + 1];
                }
            }
        }

        /// <summary>
        /// Writes 1-based numbers into column 0 of every row except the last one, which here is the
        /// new-row placeholder. Example: 3 layers plus the placeholder gives Rows.Count 4, so rows
        /// 0 to 2 show "1", "2" and "3". This runs on every row state change, selection included.
        /// </summary>
        private void dataGridView1_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            for (int i = dataGridView1.Rows.Count - 1, j = 1; j <= i; j++)
            {
                dataGridView1.Rows[j - 1].Cells[0].Value = j.ToString();
            }
        }

        /// <summary>
        /// Reports edits only while the control has focus; without a callback set it does nothing.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (ContainsFocus)
            {
                if (_onChangedContent != null)
                    _onChangedContent();
            }
        }

        /// <summary>
        /// Same focus-gated notification as cell edits, for added rows.
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (ContainsFocus)
            {
                if (_onChangedContent != null)
                    _onChangedContent();
            }
        }

        /// <summary>
        /// Same focus-gated notification, for removed rows, including those removed by the delete
        /// button.
        /// </summary>
        private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (ContainsFocus)
            {
                if (_onChangedContent != null)
                    _onChangedContent();
            }
        }

        /// <summary>
        /// Disposes the component container, then detaches the shared McContext.CommonImageList
        /// from the toolbar before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                m_toolStrip1.ImageList = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlooringControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_objectsSource = new System.Windows.Forms.BindingSource(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewMultilineTextBoxWithButtonColumn1 = new DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).BeginInit();
            this.SuspendLayout();
            // 
            // m_toolStrip1
            // 
            this.m_toolStrip1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
            this.m_toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4});
            this.m_toolStrip1.Name = "m_toolStrip1";
            this.m_toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip1.Stretch = true;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.dataGridView1.DataSource = this.m_objectsSource;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            this.dataGridView1.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating_1);
            // 
            // Column1
            // 
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.DataPropertyName = "Flooring";
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.Column2.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            // 
            // Column3
            // 
            this.Column3.DataPropertyName = "Thickness";
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // Column4
            // 
            this.Column4.DataPropertyName = "Unit";
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            // 
            // m_objectsSource
            // 
            this.m_objectsSource.AllowNew = true;
            this.m_objectsSource.AddingNew += new System.ComponentModel.AddingNewEventHandler(this.m_objectsSource_AddingNew);
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewTextBoxColumn1.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewMultilineTextBoxWithButtonColumn1
            // 
            resources.ApplyResources(this.dataGridViewMultilineTextBoxWithButtonColumn1, "dataGridViewMultilineTextBoxWithButtonColumn1");
            this.dataGridViewMultilineTextBoxWithButtonColumn1.Name = "dataGridViewMultilineTextBoxWithButtonColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // FlooringControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.m_toolStrip1);
            this.Name = "FlooringControl";
            this.Load += new System.EventHandler(this.FlooringControl_Load);
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
