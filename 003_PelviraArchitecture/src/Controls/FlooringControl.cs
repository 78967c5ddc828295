/*
 * Edits the flooring layers stored as XML text in the "mc_flooring" property of one or more
 * objects, as rows of a grid. SetObjects parses each object's XML into its own XmlDocument
 * (ObjectInfoByFlooring), and CrossObjects turns the layer elements into FlooringInfo rows. Layers
 * from several objects that share the same "cont" value are merged into one row. The collection is
 * bound to the grid through m_objectsSource, so grid edits and toolbar actions change the XML
 * nodes directly. Nothing reaches the objects until OnEvent receives Save, which writes each
 * document back to its property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Renlelia.GUI.Controls;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls.DataGridViewMultilineComboBox;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using System.Xml;

namespace Pelvira.Architecture.Controls
{
  public class FlooringControl : UserControl, IMgdDialog
  {
    /// <summary>
    /// Reading Handle creates the window handle if the control does not have one yet.
    /// </summary>
    public nint GetHandle()
    {
      return this.Handle;
    }

    /// <summary>
    /// One grid row: a layer as seen across one or more objects. Each entry in Properties is the
    /// property source of that layer in one object. Getters read from these sources and setters
    /// write to all of them.
    /// </summary>
    class FlooringInfo : INotifyPropertyChanged, IDisposable
    {
      List<Pelvira.DataServices.McXmlPropertySrc> _properties = new List<McXmlPropertySrc>();
      string _flooring;
      string _thickness;
      string _unit;

      /// <summary>
      /// A row counts as valid only when its merged layer name is non-empty, which includes the
      /// case of a row with no properties.
      /// </summary>
      public bool IsValid
      {
        get
        {
          if (String.IsNullOrEmpty(Flooring))
            return false;
          return true;
        }
      }
      /// <summary>
      /// Not cached, unlike Flooring. It always reads the first source's "cont" and is the key
      /// CrossObjects uses to merge rows.
      /// </summary>
      public string CompoundName
      {
        get
        {
          if (Properties.Count > 0)
            return (string)((McPropertySource)Properties[0]).ObjectProperties["cont"];
          return String.Empty;
        }
      }
      public List<Pelvira.DataServices.McXmlPropertySrc> Properties
      {
        get
        {
          return _properties;
        }
      }
      /// <summary>
      /// The getter caches the first source's "cont" value in _flooring, and the setter clears that
      /// cache.
      /// </summary>
      public string Flooring
      {
        get
        {
          if (_flooring == null)
          {
            if (Properties.Count > 0)
              _flooring = (string)((McPropertySource)Properties[0]).ObjectProperties["cont"];
            else
              _flooring = String.Empty;
          }
          return _flooring;
        }
        set
        {
          if (value == null)
            value = String.Empty;
          // Holds the first non-empty old name. It stays null when Properties is empty, in which
          // case no dictionary defaults are applied.
          string exValue = null;
          foreach (var props in Properties)
          {
            if (String.IsNullOrEmpty(exValue))
              exValue = (string)props.ObjectProperties["cont"];
            props.ObjectProperties["cont"] = value;
          }

          if (exValue != null)
          {
            // задаем свойства по умолчанию из справочника
            var tmp = ObjectInfoByFlooring.CommonFlooringSource.GetLayerThickness(value);
            if (tmp != null)
            {
              Thickness = tmp;
              NotifyPropertyChanged("Thickness");
            }
            tmp = ObjectInfoByFlooring.CommonFlooringSource.GetLayerUnit(value);
            if (tmp != null)
            {
              Unit = tmp;
              NotifyPropertyChanged("Unit");
            }
          }
          // Resets the cache so the next read comes from the sources just written.
          _flooring = null;
        }
      }

      public string Thickness
      {
        get
        {
          if (_thickness == null)
          {
            // Merges the values of all sources. Equal values give that value, and any difference
            // gives "*". Empty values are skipped until one is found: "", 20, 20 gives "20"; 20,
            // 30 gives "*". An exception keeps whatever was merged so far.
            string one = String.Empty;
            try
            {
              foreach (var props in Properties)
              {
                if (one == String.Empty)
                  one = Util.ObjectToString(props.ObjectProperties["thick"]);
                else if (one != Util.ObjectToString(props.ObjectProperties["thick"]))
                {
                  one = "*";
                  break;
                }
              }
            }
            catch { }
            _thickness = one;
          }
          return _thickness;
        }
        set
        {
          _thickness = null;
          if (value == null)
            value = String.Empty;
          double dvalue = Util.ToDoubleEx(value);
          foreach (var props in Properties)
            props.ObjectProperties["thick"] = dvalue;
        }
      }

      public string Unit
      {
        get
        {
          if (_unit == null)
          {
            // Same merge rule as Thickness: one common unit, or "*" when sources differ.
            string one = String.Empty;
            try
            {
              foreach (var props in Properties)
              {
                if (one == String.Empty)
                  one = Util.ObjectToString(props.ObjectProperties["unit"]);
                else if (one != Util.ObjectToString(props.ObjectProperties["unit"]))
                {
                  one = "*";
                  break;
                }
              }
            }
            catch { }
            _unit = one;

          }
          return _unit;
        }
        // Stored as a string in every source. The cache is cleared afterwards so the merged value
        // is recomputed.
        set
        {
          if (value == null)
            value = String.Empty;
          foreach (var props in Properties)
            props.ObjectProperties["unit"] = value;
          _unit = null;
        }
      }

      /// <summary>
      /// Disposes the property sources but leaves their XML nodes in the documents.
      /// </summary>
      public void Dispose()
      {
        foreach (var p in Properties)
          p.Dispose();
        Properties.Clear();
      }

      public event PropertyChangedEventHandler PropertyChanged;

      void NotifyPropertyChanged(string info)
      {
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }

    /// <summary>
    /// Rows bound to the grid. Removing a row also detaches its layer node from every object's XML,
    /// so deleting in the grid deletes the layer.
    /// </summary>
    class FlooringCollection : Collection<FlooringInfo>, IDisposable
    {
      /// <summary>
      /// Set by Dispose so that clearing during disposal does not strip layers out of the XML.
      /// </summary>
      bool _disposing;
      #region IDisposable Members

      public void Dispose()
      {
        _disposing = true;
        foreach (var item in Items)
          item.Dispose();
        Clear();
      }

      #endregion

      protected override void RemoveItem(int index)
      {
        if (!_disposing)
          Items[index].Properties.ForEach(s => s.Node.ParentNode.RemoveChild(s.Node));
        base.RemoveItem(index);
      }

      protected override void ClearItems()
      {
        if (!_disposing)
        {
          foreach (var item in Items)
            item.Properties.ForEach(s => s.Node.ParentNode.RemoveChild(s.Node));
        }
        base.ClearItems();
      }
    }

    /// <summary>
    /// The ids passed to SetObjects; AddFlorings writes to all of them.
    /// </summary>
    List<Pelvira.McObjectId> _objects;
    /// <summary>
    /// Only objects that passed Init, i.e. those carrying the "mc_flooring" property.
    /// </summary>
    List<ObjectInfoByFlooring> _objectInfoList = new List<ObjectInfoByFlooring>();
    FlooringCollection _flooringElements;
    /// <summary>
    /// Callback supplied through SetParameter("changed"), invoked when the grid content changes
    /// while focused.
    /// </summary>
    Action _onChangedContent;

    private System.ComponentModel.IContainer components;
    private ToolStrip m_toolStrip1;
    private ToolStripButton toolStripButton1;
    private ToolStripButton toolStripButton2;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton toolStripButton3;
    private ToolStripButton toolStripButton4;
    private DataGridView dataGridView1;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewMultilineComboBoxColumn dataGridViewMultilineTextBoxWithButtonColumn1;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private BindingSource m_objectsSource;
    private DataGridViewTextBoxColumn Column1;
    private DataGridViewMultilineComboBoxColumn Column2;
    private DataGridViewTextBoxColumn Column3;
    private DataGridViewMultilineComboBoxColumn Column4;

    /// <summary>
    /// Uses McInitializeComponent so resources load through McCompResMan. Column 0, the unbound
    /// row-number column, is shaded gray.
    /// </summary>
    public FlooringControl()
    {
      McInitializeComponent();
      dataGridView1.AutoGenerateColumns = false;
      DataGridViewCellStyle style = new DataGridViewCellStyle();
      style.BackColor = Color.LightGray;
      dataGridView1.Columns[0].DefaultCellStyle = style;
    }

    /// <summary>
    /// Rebuilds everything from scratch and rebinds the grid. It returns false only for a null
    /// list, in which case the previous rows stay bound. Objects without the property are dropped
    /// silently.
    /// </summary>
    public bool SetObjects(List<McObjectId> objects)
    {
      _objects = objects;
      _objectInfoList.Clear();

      if (_objects == null)
        return false;

      foreach (var id in _objects)
      {
        ObjectInfoByFlooring objInfo = new ObjectInfoByFlooring();
        if (objInfo.Init(id))
          _objectInfoList.Add(objInfo);
      }

      _flooringElements = ObjectInfoByFlooring.CrossObjects(_objectInfoList);
      m_objectsSource.DataSource = _flooringElements;

      // Moving rows is only supported for a single object, because the move buttons shift one node
      // and rebuild from the XML.
      if (_objects.Count > 1)
      {
        toolStripButton3.Enabled = false;
        toolStripButton4.Enabled = false;
      }
      return true;
    }

    #region IMgdDialog Members

    /// <summary>
    /// Save serializes every parsed document back into its object's property. Reset only cancels
    /// the current cell edit and does not undo changes already written to the XML nodes. Every
    /// event, known or not, returns true.
    /// </summary>
    public bool OnEvent(int Event, object param1, object param2)
    {
      if (Event == (int)Mgd.Applications.Interop.ParamUpdate.Save)
      {
        _objectInfoList.ForEach(obj => obj.SaveChanges());
        return true;
      }
      if (Event == (int)Mgd.Applications.Interop.ParamUpdate.Reset)
      {
        dataGridView1.CancelEdit();
        return true;
      }
      if (Event == (int)Mgd.Applications.Interop.ParamUpdate.Help)
      {
        // Help is shown over the window passed as param2 when there is one, else over this
        // control.
        System.Windows.Forms.IWin32Window window = param2 as System.Windows.Forms.IWin32Window;
        if (window == null)
          window = this;
        McContext.CallHelp("MCS_HELP_FLOOR", window.Handle);
        return true;
      }
      if (Event == (int)Mgd.Applications.Interop.ParamUpdate.Options)
      {
        McParamManager.CallOptions("18048", this.ParentForm);
        return true;
      }
      return true;
    }

    private void FlooringControl_Load(object sender, EventArgs e)
    {
      m_toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
      m_toolStrip1.ImageList = McContext.GetImageList(true);
      // Row auto-sizing may grow rows for wrapped text; this keeps them from shrinking below the
      // template height.
      dataGridView1.RowTemplate.MinimumHeight = dataGridView1.RowTemplate.Height;

      toolStripButton1.ImageIndex = (int)KernelConst.ToolbarsImageIndexes.Plus;
      toolStripButton2.ImageIndex = (int)KernelConst.ToolbarsImageIndexes.Minus;
      toolStripButton3.ImageIndex = (int)KernelConst.Extended_17_ToolbarsImageIndexes.ArrowUp;
      toolStripButton4.ImageIndex = (int)KernelConst.Extended_17_ToolbarsImageIndexes.ArrowDown;
      // Repeats the check from SetObjects so the move buttons are disabled whichever of the two
      // runs first.
      if (_objects != null && _objects.Count > 1)
      {
        toolStripButton3.Enabled = false;
        toolStripButton4.Enabled = false;
      }
      dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
    }

    /// <summary>
    /// Only the "changed" name with an Action value is accepted; anything else returns false and is
    /// ignored.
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
    /// The remaining IMgdDialog members return fixed values and keep no state.
    /// </summary>
    public object GetParameter(string name)
    {
      return null;
    }

    public bool SetValues(List<ExValue> vls)
    {
      return false;
    }

    public List<ExValue> GetValues()
    {
      return null;
    }

    public bool ShowForm(IWin32Window parent)
    {
      return true;
    }

    public void SetUndoPoint(McUndoPoint UndoService)
    {
    }

    public IMgdDialog createEntity(string typeEntity, List<object> objs)
    {
      return null;
    }

    #endregion

    /// <summary>
    /// Очищает грид со списком слоев покрытия.
    /// </summary>
    public void Clear()
    {
      dataGridView1.Rows.Clear();
    }

    /// <summary>
    /// Replaces the flooring XML of every object with newXml, then rebuilds the rows, which
    /// discards the parsed documents and any unsaved grid edits. Null input or any exception,
    /// including a null object list, gives false.
    /// </summary>
    public bool AddFlorings(string newXml)
    {
      try
      {
        if (newXml == null)
          return false;
        foreach (McObjectId id in _objects)
        {
          id.GetObject().Cast<McPropertySource>().ObjectProperties["mc_flooring"] = newXml;
        }
        // Unbinds the old collection before SetObjects rebuilds and rebinds a new one.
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
    /// Builds a root/flooring element tree in doc, without attaching it to doc, for the current
    /// rows. Its name attribute comes from nameFlooring and isDef is "false". Each row becomes a
    /// layer with cont, thick and unit props, using the merged values, so differing values come out
    /// as "*".
    /// </summary>
    public XmlElement getCurrentXml(string nameFlooring, XmlDocument doc)
    {
      XmlElement root = doc.CreateElement("root");
      XmlElement flooring = doc.CreateElement("flooring");
      root.AppendChild(flooring);
      flooring.Attributes.Append(doc.CreateAttribute("isDef"));
      flooring.Attributes.Append(doc.CreateAttribute("name"));
      flooring.SetAttribute("name", nameFlooring);
      flooring.SetAttribute("isDef", "false");
      foreach (FlooringInfo flooringInfo in _flooringElements)
      {
        XmlElement layer = doc.CreateElement("layer");
        XmlElement nameLayer = doc.CreateElement("prop");
        nameLayer.Attributes.Append(doc.CreateAttribute("name"));
        nameLayer.SetAttribute("name", "cont");
        nameLayer.InnerText = flooringInfo.Flooring;
        layer.AppendChild(nameLayer);
        nameLayer = doc.CreateElement("prop");
        nameLayer.Attributes.Append(doc.CreateAttribute("name"));
        nameLayer.SetAttribute("name", "thick");
        nameLayer.InnerText = flooringInfo.Thickness;
        layer.AppendChild(nameLayer);
        nameLayer = doc.CreateElement("prop");
        nameLayer.Attributes.Append(doc.CreateAttribute("name"));
        nameLayer.SetAttribute("name", "unit");
        nameLayer.InnerText = flooringInfo.Unit;
        layer.AppendChild(nameLayer);
        flooring.AppendChild(layer);
      }
      return root;
    }

    #region UI events

    /// <summary>
    /// Fills the combo list just before editing: layer names from the dictionary for Column2, units
    /// for Column4.
    /// </summary>
    private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      var row = dataGridView1.Rows[e.RowIndex];
      bool isNew = row.IsNewRow;

      if (e.ColumnIndex == Column2.Index || e.ColumnIndex == Column4.Index)
      {
        var cell = dataGridView1.CurrentCell as DataGridViewMultilineComboBoxCell;
        if (cell != null)
        {
          if (e.ColumnIndex == Column2.Index)
            cell.ListDataSource = ObjectInfoByFlooring.CommonFlooringSource.GetLayerNames();
          else
            cell.ListDataSource = ObjectInfoByFlooring.CommonFlooringSource.Units;
        }
      }
      // Marking the new row's cell dirty makes the grid treat the row as edited, which leads to
      // the binding source creating an item through AddingNew.
      if (isNew)
        dataGridView1.NotifyCurrentCellDirty(true);
    }

    /// <summary>
    /// Each new grid row is backed by a new layer element appended to every object's XML, filled
    /// with the dictionary defaults.
    /// </summary>
    private void m_objectsSource_AddingNew(object sender, AddingNewEventArgs e)
    {
      e.NewObject = ObjectInfoByFlooring.CreateNew(_objectInfoList);
    }

    private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
    {
      // Ignores the new-row placeholder and any row not bound to a FlooringInfo.
      if (!(dataGridView1.Rows[e.RowIndex].DataBoundItem is FlooringInfo))
        return;

      if (e.ColumnIndex == Column2.Index)
      {
        dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
      }
    }

    private void dataGridView1_RowValidating_1(object sender, DataGridViewCellCancelEventArgs e)
    {
    }

    /// <summary>
    /// Inserts a default layer above the current row. CreateNew appends the node at the end of each
    /// object's layer list. The loop then moves each new node before the current row's node in the
    /// same parent, so XML order matches the grid. Example: rows A, B, C with B current (index 1)
    /// gives A, new, B, C.
    /// </summary>
    private void toolStripButton1_Click(object sender, EventArgs e)
    {
      if (dataGridView1.CurrentRow != null)
      {
        dataGridView1.CancelEdit();
        int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
        if (index >= 0)
        {
          var current = (FlooringInfo)dataGridView1.CurrentRow.DataBoundItem;
          var fl = ObjectInfoByFlooring.CreateNew(_objectInfoList);
          foreach (var p in fl.Properties)
          {
            var next = current.Properties.FirstOrDefault(s => s.Node.ParentNode == p.Node.ParentNode);
            if (next != null)
              p.Node.ParentNode.InsertBefore(p.Node, next.Node);
          }
          // The row is inserted at the current row's index and column 0 of it is selected.
          m_objectsSource.Insert(index, fl);
          dataGridView1.CurrentCell = dataGridView1[0, index];
        }
      }
    }

    /// <summary>
    /// With no full rows selected, the current row is removed after committing its edit. Otherwise
    /// every selected row is removed. FlooringCollection.RemoveItem detaches the matching XML nodes
    /// in both cases.
    /// </summary>
    private void toolStripButton2_Click(object sender, EventArgs e)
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
        foreach (DataGridViewRow row in dataGridView1.SelectedRows)
          m_objectsSource.Remove(row.DataBoundItem);
      }
    }

    /// <summary>
    /// Moves the current layer one place up. Only the first source's node is moved, which is enough
    /// because the button is enabled for one object only. The rows are then rebuilt from the XML
    /// and rebound.
    /// </summary>
    private void toolStripButton3_Click(object sender, EventArgs e)
    {
      if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
      {
        dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
        int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
        if (index > 0)
        {
          var temp = ((FlooringInfo)dataGridView1.CurrentRow.DataBoundItem).Properties[0].Node;
          // Swaps the node with its previous sibling. Example: current index 2 becomes index 1,
          // and the selection follows to row 1.
          temp.ParentNode.InsertBefore(temp, temp.PreviousSibling);
          _flooringElements = ObjectInfoByFlooring.CrossObjects(_objectInfoList);
          m_objectsSource.DataSource = _flooringElements;
          dataGridView1.CurrentCell = dataGridView1[0, index - 1];
        }
      }
    }

    /// <summary>
    /// Mirror of the move-up action. The index guard keeps the last layer from moving past the end.
    /// </summary>
    private void toolStripButton4_Click(object sender, EventArgs e)
    {
      if (dataGridView1.CurrentRow != null && !dataGridView1.CurrentRow.IsNewRow)
      {
        dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
        int index = m_objectsSource.IndexOf(dataGridView1.CurrentRow.DataBoundItem);
        if (index < m_objectsSource.Count - 1)
        {
          var temp = ((FlooringInfo)dataGridView1.CurrentRow.DataBoundItem).Properties[0].Node;
          // Inserting after the next sibling swaps the two nodes, e.g. index 0 becomes index 1.
          temp.ParentNode.InsertAfter(temp, temp.NextSibling);
          _flooringElements = ObjectInfoByFlooring.CrossObjects(_objectInfoList);
          m_objectsSource.DataSource = _flooringElements;
          dataGridView1.CurrentCell = dataGridView1[0, index + 1];
        }
      }
    }

    /// <summary>
    /// Writes 1-based numbers into the unbound Column1 for every row but the last, leaving the
    /// new-row placeholder blank. With 4 grid rows, rows 0 to 2 get "1", "2" and "3".
    /// </summary>
    private void dataGridView1_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
    {
      for (int i = dataGridView1.Rows.Count - 1, j = 1; i >= j; j++)
        dataGridView1.Rows[j - 1].Cells[0].Value = j.ToString();
    }

    /// <summary>
    /// Change notifications fire only while focus is inside the control, so updates made while
    /// focus is elsewhere do not invoke the callback.
    /// </summary>
    private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (ContainsFocus)
      {
        if (_onChangedContent != null)
          _onChangedContent();
      }
    }

    private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      if (ContainsFocus)
      {
        if (_onChangedContent != null)
          _onChangedContent();
      }
    }

    private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      if (ContainsFocus)
      {
        if (_onChangedContent != null)
          _onChangedContent();
      }
    }
    #endregion

    #region Designer

    /// <summary>
    /// Disposes only the designer container, which holds m_objectsSource.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Same layout as McInitializeComponent, but resources come from the standard
    /// ComponentResourceManager; the constructor calls McInitializeComponent instead.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FlooringControl));
      DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
      DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
      DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
      this.m_toolStrip1 = new ToolStrip();
      this.toolStripButton1 = new ToolStripButton();
      this.toolStripButton2 = new ToolStripButton();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.toolStripButton3 = new ToolStripButton();
      this.toolStripButton4 = new ToolStripButton();
      this.dataGridView1 = new DataGridView();
      this.Column1 = new DataGridViewTextBoxColumn();
      this.Column2 = new DataGridViewMultilineComboBoxColumn();
      this.Column3 = new DataGridViewTextBoxColumn();
      this.Column4 = new DataGridViewMultilineComboBoxColumn();
      this.m_objectsSource = new BindingSource(this.components);
      this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
      this.dataGridViewMultilineTextBoxWithButtonColumn1 = new DataGridViewMultilineComboBoxColumn();
      this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
      this.m_toolStrip1.SuspendLayout();
      ((ISupportInitialize)(this.dataGridView1)).BeginInit();
      ((ISupportInitialize)(this.m_objectsSource)).BeginInit();
      this.SuspendLayout();
      // 
      // m_toolStrip1
      // 
      this.m_toolStrip1.BackColor = Color.Transparent;
      resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
      this.m_toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
      this.m_toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4});
      this.m_toolStrip1.Name = "m_toolStrip1";
      this.m_toolStrip1.RenderMode = ToolStripRenderMode.System;
      this.m_toolStrip1.Stretch = true;
      // 
      // toolStripButton1
      // 
      this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
      this.toolStripButton1.Name = "toolStripButton1";
      this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click);
      // 
      // toolStripButton2
      // 
      this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
      this.toolStripButton2.Name = "toolStripButton2";
      this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripButton3
      // 
      this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
      this.toolStripButton3.Name = "toolStripButton3";
      this.toolStripButton3.Click += new EventHandler(this.toolStripButton3_Click);
      // 
      // toolStripButton4
      // 
      this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
      this.toolStripButton4.Name = "toolStripButton4";
      this.toolStripButton4.Click += new EventHandler(this.toolStripButton4_Click);
      // 
      // dataGridView1
      // 
      this.dataGridView1.AutoGenerateColumns = false;
      this.dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
      this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
      this.dataGridView1.DataSource = this.m_objectsSource;
      resources.ApplyResources(this.dataGridView1, "dataGridView1");
      this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
      this.dataGridView1.CellEnter += new DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
      this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
      this.dataGridView1.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
      this.dataGridView1.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
      this.dataGridView1.RowStateChanged += new DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
      this.dataGridView1.RowValidating += new DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating_1);
      // 
      // Column1
      // 
      dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
      this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      // 
      // Column2
      // 
      this.Column2.DataPropertyName = "Flooring";
      dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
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
      this.m_objectsSource.AddingNew += new AddingNewEventHandler(this.m_objectsSource_AddingNew);
      // 
      // dataGridViewTextBoxColumn1
      // 
      dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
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
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.dataGridView1);
      this.Controls.Add(this.m_toolStrip1);
      this.Name = "FlooringControl";
      this.Load += new EventHandler(this.FlooringControl_Load);
      this.m_toolStrip1.ResumeLayout(false);
      this.m_toolStrip1.PerformLayout();
      ((ISupportInitialize)(this.dataGridView1)).EndInit();
      ((ISupportInitialize)(this.m_objectsSource)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Builds the toolbar and grid. Column2, Column3 and Column4 are bound to Flooring, Thickness
    /// and Unit; Column1 is unbound and read-only for row numbers. AddingNew supplies the objects
    /// for new rows. Resources load through McCompResMan.
    /// </summary>
    private void McInitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      McCompResMan resources = new McCompResMan(typeof(FlooringControl));
      DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
      DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
      DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
      this.m_toolStrip1 = new ToolStrip();
      this.toolStripButton1 = new ToolStripButton();
      this.toolStripButton2 = new ToolStripButton();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.toolStripButton3 = new ToolStripButton();
      this.toolStripButton4 = new ToolStripButton();
      this.dataGridView1 = new DataGridView();
      this.Column1 = new DataGridViewTextBoxColumn();
      this.Column2 = new DataGridViewMultilineComboBoxColumn();
      this.Column3 = new DataGridViewTextBoxColumn();
      this.Column4 = new DataGridViewMultilineComboBoxColumn();
      this.m_objectsSource = new BindingSource(this.components);
      this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
      this.dataGridViewMultilineTextBoxWithButtonColumn1 = new DataGridViewMultilineComboBoxColumn();
      this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
      this.m_toolStrip1.SuspendLayout();
      ((ISupportInitialize)(this.dataGridView1)).BeginInit();
      ((ISupportInitialize)(this.m_objectsSource)).BeginInit();
      this.SuspendLayout();
      // 
      // m_toolStrip1
      // 
      this.m_toolStrip1.BackColor = Color.Transparent;
      resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
      this.m_toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
      this.m_toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4});
      this.m_toolStrip1.Name = "m_toolStrip1";
      this.m_toolStrip1.RenderMode = ToolStripRenderMode.System;
      this.m_toolStrip1.Stretch = true;
      // 
      // toolStripButton1
      // 
      this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
      this.toolStripButton1.Name = "toolStripButton1";
      this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click);
      // 
      // toolStripButton2
      // 
      this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
      this.toolStripButton2.Name = "toolStripButton2";
      this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripButton3
      // 
      this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
      this.toolStripButton3.Name = "toolStripButton3";
      this.toolStripButton3.Click += new EventHandler(this.toolStripButton3_Click);
      // 
      // toolStripButton4
      // 
      this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
      this.toolStripButton4.Name = "toolStripButton4";
      this.toolStripButton4.Click += new EventHandler(this.toolStripButton4_Click);
      // 
      // dataGridView1
      // 
      this.dataGridView1.AutoGenerateColumns = false;
      this.dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
      this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
      this.dataGridView1.DataSource = this.m_objectsSource;
      resources.ApplyResources(this.dataGridView1, "dataGridView1");
      this.dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
      this.dataGridView1.CellEnter += new DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
      this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
      this.dataGridView1.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
      this.dataGridView1.RowsRemoved += new DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
      this.dataGridView1.RowStateChanged += new DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
      this.dataGridView1.RowValidating += new DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating_1);
      // 
      // Column1
      // 
      dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
      this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      // 
      // Column2
      // 
      this.Column2.DataPropertyName = "Flooring";
      dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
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
      this.m_objectsSource.AddingNew += new AddingNewEventHandler(this.m_objectsSource_AddingNew);
      // 
      // dataGridViewTextBoxColumn1
      // 
      dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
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
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.dataGridView1);
      this.Controls.Add(this.m_toolStrip1);
      this.Name = "FlooringControl";
      this.Load += new EventHandler(this.FlooringControl_Load);
      this.m_toolStrip1.ResumeLayout(false);
      this.m_toolStrip1.PerformLayout();
      ((ISupportInitialize)(this.dataGridView1)).EndInit();
      ((ISupportInitialize)(this.m_objectsSource)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    #region Comp Res Man
    /// <summary>
    /// Патч на загрузку русских ресурсов
    /// </summary>
    class McCompResMan : ComponentResourceManager
    {
      /// <summary>
      /// Read on every call, so each lookup uses the culture McContext reports at that moment.
      /// </summary>
      CultureInfo Culture
      {
        get
        {
          return McContext.GetCulture();
        }
      }

      public McCompResMan(Type t)
        : base(t)
      { }
      /// <summary>
      /// Each getter first tries the McContext culture and falls back to the default lookup when
      /// that throws.
      /// </summary>
      public override object GetObject(string name)
      {
        try
        {
          return base.GetObject(name, Culture);
        }
        catch { }
        return base.GetObject(name);
      }

      public System.IO.UnmanagedMemoryStream GetStream(string name)
      {
        try
        {
          return base.GetStream(name, Culture);
        }
        catch { }
        return base.GetStream(name);
      }

      public override string GetString(string name)
      {
        try
        {
          return base.GetString(name, Culture);
        }
        catch { }
        return base.GetString(name);
      }

      /// <summary>
      /// The culture argument is ignored in favour of the McContext culture. If that fails, the
      /// invariant culture is tried, and a second failure leaves the control's current property
      /// values unchanged.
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
          catch { }
        }
      }
    }
    #endregion

    #region класс по работе с XML-объектом со свойством mc_flooring
    /// <summary>
    /// One object's "mc_flooring" XML, parsed into a private XmlDocument. FlooringInfo sources
    /// created from it point into this document, and SaveChanges writes it back to the object.
    /// </summary>
    class ObjectInfoByFlooring : IDisposable
    {
      /// <summary>
      /// One entry of the layer dictionary file.
      /// </summary>
      public class DefaultLayer
      {
        public string Name { get; set; }
        public string Thickness { get; set; }
        public string Unit { get; set; }
      }

      /// <summary>
      /// Содержит данные из справочника по типам слоев
      /// </summary>
      public class CommonFlooringSource
      {
        static List<DefaultLayer> Layers { get; set; }

        public static List<string> Units { get; set; }
        public static string DefaultLayerValue { get; set; }
        public static string DefaultLayerThickness { get; set; }
        public static string DefaultLayerUnit { get; set; }
        /// <summary>
        /// Loads the dictionary once per process. Hard-coded defaults apply when the file is
        /// missing or unreadable. A prop other than cont, thick or unit throws. The outer catch
        /// keeps the layers read so far, skips the units, and keeps the defaults set up to that
        /// point.
        /// </summary>
        static CommonFlooringSource()
        {
          Layers = new List<DefaultLayer>();
          Units = new List<string>();
          DefaultLayerValue = "слой по умолчанию";
          DefaultLayerThickness = Util.ObjectToString(0d);
          DefaultLayerUnit = "мм";

          XmlDocument doc = new XmlDocument();
          try
          {
            doc.Load(McContext.GetDataPath(McContext.DataPathType.FlooringTypeFilePath));
            XmlNodeList types = doc.SelectNodes("root/flooring_types/flooring/layer");
            bool defaultIsNotSet = true;
            foreach (XmlElement typeNode in types)
            {
              DefaultLayer layer = new DefaultLayer();
              foreach (XmlElement propNode in typeNode.SelectNodes("prop"))
              {
                if (propNode.GetAttribute("name") == "cont")
                  layer.Name = propNode.InnerText;
                else if (propNode.GetAttribute("name") == "thick")
                  layer.Thickness = propNode.InnerText;
                else if (propNode.GetAttribute("name") == "unit")
                  layer.Unit = propNode.InnerText;
                else throw new Exception("Bad XML");
              }
              // ищем слой по умолчанию
              if (defaultIsNotSet && typeNode.GetAttribute("default") == "yes")
              {
                defaultIsNotSet = false;
                DefaultLayerValue = layer.Name;
                DefaultLayerThickness = layer.Thickness;
                DefaultLayerUnit = layer.Unit;
              }

              Layers.Add(layer);
            }
            // Only unit entries with a non-empty value attribute are offered.
            XmlNodeList types2 = doc.SelectNodes("root/unit_types/unit");
            foreach (XmlElement item in types2)
            {
              string val = item.GetAttribute("value");
              if (!string.IsNullOrEmpty(val))
                Units.Add(val);
            }
          }
          catch
          {
          }
        }
        /// <summary>
        /// A copy in file order; duplicate names are kept.
        /// </summary>
        public static List<string> GetLayerNames()
        {
          List<string> layerNames = new List<string>(Layers.Count);
          foreach (var l in Layers)
            layerNames.Add(l.Name);
          return layerNames;
        }

        /// <summary>
        /// Exact, case-sensitive match on the first entry with that name. Null means no match, and
        /// the Flooring setter then keeps the current thickness.
        /// </summary>
        public static string GetLayerThickness(string layerName)
        {
          foreach (var l in Layers)
          {
            if (l.Name == layerName)
              return l.Thickness;
          }
          return null;
        }

        public static string GetLayerUnit(string layerName)
        {
          foreach (var l in Layers)
          {
            if (l.Name == layerName)
              return l.Unit;
          }
          return null;
        }
      }

      const string propertyName = "mc_flooring";
      XmlDocument _xmlDocument = new XmlDocument();
      XmlDocument XmlDocument
      {
        get { return _xmlDocument; }
      }

      public McPropertySource PropertySource { get; set; }

      /// <summary>
      /// Appends a default layer at the end of each object's flooring root, creating root/flooring
      /// when absent. The returned row holds one source per object, or none when the list is empty.
      /// </summary>
      public static FlooringInfo CreateNew(List<ObjectInfoByFlooring> objects)
      {
        FlooringInfo fl = new FlooringInfo();
        foreach (var obj in objects)
        {

          var parent = obj.GetGarnitureRoot();
          if (parent == null || parent.OwnerDocument == null)
            continue;

          XmlNode node = parent.OwnerDocument.CreateElement("layer");
          parent.AppendChild(node);
          McXmlPropertySrc prop = new McXmlPropertySrc();
          prop.init(node);

          prop.ObjectProperties["thick"] = CommonFlooringSource.DefaultLayerThickness;
          prop.ObjectProperties["cont"] = CommonFlooringSource.DefaultLayerValue;
          prop.ObjectProperties["unit"] = CommonFlooringSource.DefaultLayerUnit;
          fl.Properties.Add(prop);

        }
        return fl;
      }

      /// <summary>
      /// One object gives one row per layer, in XML order. With several objects, a layer whose name
      /// matches an existing row joins that row, otherwise it starts a new one. Example: A has
      /// Concrete and Tile, B has Concrete and Wood, giving rows Concrete (2 sources), Tile and
      /// Wood. Same-named layers within one object merge too.
      /// </summary>
      public static FlooringCollection CrossObjects(List<ObjectInfoByFlooring> objects)
      {
        FlooringCollection flList = new FlooringCollection();
        if (objects.Count == 1)
        {
          foreach (var objFlooring in objects[0].GetFloorings())
            flList.Add(objFlooring);
          return flList;
        }
        foreach (var obj in objects)
        {
          foreach (FlooringInfo objFlooring in obj.GetFloorings())
          {
            FlooringInfo fl = flList.FirstOrDefault(g => g.CompoundName == objFlooring.CompoundName);
            if (fl != null)
              fl.Properties.Add(objFlooring.Properties[0]);
            else
              flList.Add(objFlooring);
          }
        }
        return flList;
      }

      /// <summary>
      /// Disposes the wrapped object's property source.
      /// </summary>
      public void Dispose()
      {
        PropertySource.Dispose();
        GC.SuppressFinalize(this);
      }

      public bool Init(McObjectId id)
      {
        return Init(id.GetObject().Cast<McPropertySource>());
      }
      /// <summary>
      /// Returns false for a null source or one without the "mc_flooring" property; PropertySource
      /// is set even then. XML that fails to parse is ignored and Init still returns true.
      /// </summary>
      public bool Init(McPropertySource src)
      {
        PropertySource = src;
        if (PropertySource == null)
          return false;
        if (!PropertySource.ObjectProperties.GetNames().Contains(propertyName))
          return false;
        var val = (string)PropertySource.ObjectProperties[propertyName];
        try
        {
          if (val != null)
            XmlDocument.LoadXml(val);
        }
        catch (Exception)
        {
        }
        return true;
      }

      /// <summary>
      /// Null text leaves the document unchanged and returns true; unparsable text returns false.
      /// </summary>
      public bool SetXML(string textXML)
      {
        try
        {
          if (textXML != null)
            XmlDocument.LoadXml(textXML);
          return true;
        }
        catch (Exception)
        {
          return false;
        }
      }

      /// <summary>
      /// Wraps each layer element directly under root/flooring in a new one-source FlooringInfo.
      /// Every call creates new wrappers, which is how moves and CrossObjects rebuild rows.
      /// </summary>
      public List<FlooringInfo> GetFloorings()
      {
        List<FlooringInfo> floorings = new List<FlooringInfo>();
        var layerNodes = GetGarnitureRoot().SelectNodes("layer");
        if (layerNodes != null)
        {
          foreach (XmlNode node in layerNodes)
          {
            McXmlPropertySrc prop = new McXmlPropertySrc();
            prop.init(node);
            FlooringInfo fl = new FlooringInfo();
            fl.Properties.Add(prop);

            floorings.Add(fl);
          }
        }

        return floorings;
      }

      /// <summary>
      /// Finds root/flooring and creates root and flooring elements when missing, so calling it can
      /// change the document.
      /// </summary>
      public XmlNode GetGarnitureRoot()
      {
        var res = XmlDocument.SelectSingleNode("root/flooring");
        if (res == null)
        {
          XmlNode root = XmlDocument.SelectSingleNode("root");
          if (root == null)
          {
            root = XmlDocument.CreateElement("root");
            XmlDocument.AppendChild(root);
          }
          res = XmlDocument.CreateElement("flooring");
          root.AppendChild(res);
        }
        return res;
      }

      /// <summary>
      /// Writes the whole document as text back into the property; the result is always true.
      /// </summary>
      public bool SaveChanges()
      {
        System.IO.TextWriter tr = new System.IO.StringWriter();
        XmlDocument.Save(tr);
        PropertySource.ObjectProperties[propertyName] = tr.ToString();
        return true;
      }
    }
    #endregion
  }
}
