/*
 * Edits an XML library of attribute templates built from group, table and prop elements, with a
 * tree beside a property grid. Loading turns library nodes into tree nodes, each paired with an
 * McLibPropertySource through two dictionaries that every later step uses to move between tree,
 * grid and XML. Grid edits reach PropertiesValueChangedEventHandler, which adjusts dependent
 * properties and linked table columns, then writes the affected nodes back into XML. Adding,
 * erasing, dragging and Ctrl+C/Ctrl+V change the XML directly; drops and pastes reload the library
 * and rebuild the tree. OK saves the document when the database library source is editable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Renlelia.GUI.Controls;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Units;
using Pelvira.WinForms;


namespace CalvoNia
{
  /// <summary>
  /// A tree node's ImageIndex doubles as its kind marker: IDX_COMMON_COMBIN marks a group and
  /// IDX_COMMON_CUSTOMUNITSETTINGS a table. OnAddNewLibraryNode, the DragDrop handler, paste and
  /// UpdateSelectedNodes all branch on these values, so changing the icons chosen in MakeTreeNode
  /// changes behaviour, not just appearance.
  /// </summary>
  public class DynPropLibraryForm : Form
  {
    /// <summary>
    /// Library being edited. The Load handler creates it only when it is still null, so a derived
    /// form can assign it beforehand. DropProcessing disposes it and swaps in a reloaded instance,
    /// which is why paste looks its copied nodes up again by UniqueId afterwards.
    /// </summary>
    protected McXPropLibrary m_XLibrary = null;
    /// <summary>
    /// Number of nodes that are neither group nor table, incremented in MakeTreeNode.
    /// InitLibraryPropTree resets it; nodes added with the toolbar also pass through MakeTreeNode,
    /// so it grows then too. The result label shows it whenever no search is active.
    /// </summary>
    protected int m_nTotalPropCount = 0;

    /// <summary>
    /// Node-to-source map, kept as the mirror of the reverse map below: MakeLibPropertySource adds
    /// to both, OnEraseLibraryNodes removes from both, and the Load handler, InitLibraryPropTree
    /// and FormClosed clear both. Grid refreshes and XML write-back look sources up by tree node
    /// here.
    /// </summary>
    protected Dictionary<TreeNode, McLibPropertySource> m_mapNode2PropSource = new Dictionary<TreeNode, McLibPropertySource>();
    /// <summary>
    /// Reverse lookup used when a column edit has to find the tree nodes of its parent table and
    /// sibling columns so they can be marked for XML write-back.
    /// </summary>
    protected Dictionary<McLibPropertySource, TreeNode> m_mapPropSource2Node = new Dictionary<McLibPropertySource, TreeNode>();

    /// <summary>
    /// Tags captured by Ctrl+C: the selected nodes plus their leaf descendants. After a paste it is
    /// refilled with the tags the same UniqueIds have in the reloaded library, so pressing Ctrl+V
    /// again copies the same nodes once more.
    /// </summary>
    private HashSet<long> m_hsetCopiedLibNodeTags = new HashSet<long>();
    /// <summary>
    /// Tags of the nodes being moved or copied. ItemDrag fills it through GetSelectedLibNodeList,
    /// the DragEnter handler uses it to refuse targets inside the selection, and DropProcessing
    /// trims it to the topmost nodes and then empties it.
    /// </summary>
    private HashSet<long> m_hsetSelLibNodeTags = new HashSet<long>();
    /// <summary>
    /// UniqueId attribute values of the nodes copied with Ctrl+C, collected before DropProcessing
    /// so the same nodes can be found again after the library is reloaded.
    /// </summary>
    private HashSet<string> m_hsetUniqueIds = new HashSet<string>();

    /// <summary>
    /// Parent for dropped or pasted XML: a group node, the parent of whatever other node was hit,
    /// or null when the drop lands on empty space or on a top-level non-group node, in which case
    /// DropProcessing looks up tag 0.
    /// </summary>
    private TreeNode m_nodeDragDropTarget = null;
    /// <summary>
    /// Effect from the DragDrop event, kept because the work happens later in timerOnDrop_Tick; a
    /// Copy effect renames the clones, a Move effect removes the originals.
    /// </summary>
    private DragDropEffects m_DragDropEffect = DragDropEffects.None;


    /// <summary>
    /// Expanded state and first visible node, remembered by UniqueId across the tree rebuild in
    /// DropProcessing, because every tree node and tag is recreated there. Both are cleared again
    /// once they have been restored.
    /// </summary>
    private HashSet<string> m_hsetExpandedNodesUIds = new HashSet<string>();
    private string m_sUIdTopNode = string.Empty;

    //template highlight
    private int m_idxSelFoundPropTemplate = -1;
    /// <summary>
    /// Results of the last search; the index above points at the current one and is -1 when there
    /// is none. Back and Next wrap around this list.
    /// </summary>
    protected List<TreeNode> m_listFoundPropTemplates = new List<TreeNode>();


    /// <summary>
    /// Set from the database library source in the Load handler. When false the OK button is
    /// disabled and buttonOk_Click skips saving, although edits still change the in-memory XML.
    /// </summary>
    private bool m_bEnableEditLibrary = false;

    /// <summary>
    /// Created in the constructor with this form and a registry key made from the module path and
    /// the form's type name.
    /// </summary>
    protected RealModify m_FormRegSaver;

    /// <summary>
    /// Designer container; both timers are created with it, so Dispose(bool) releases them together
    /// with it.
    /// </summary>
    private IContainer components = null;
    private Button buttonOk;
    private Button buttonCancel;
    private McToolStrip toolStripBottom;
    private ToolStripButton toolStripButtonHelp;
    private SplitContainer splitContainer1;
    /// <summary>
    /// McTreeViewEx supplies the multi-selection (SelectedNodes) and the search (FindNodes,
    /// FoundNodes) used throughout; SelectedNode is the single focused node, used as the anchor for
    /// adding and pasting.
    /// </summary>
    private McTreeViewEx treeViewLibrary;
    private Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid propertyGridAttributes;
    private Label labelFoundResult;
    private TextBox textBoxFindTemplate;
    private Label labelFind;
    private McToolStrip toolStripFind;
    private ToolStripButton toolStripButtonBackResult;
    private ToolStripButton toolStripButtonNextResult;
    /// <summary>
    /// Defers the search while the user types: each text change enables it, and its tick runs the
    /// search once and switches it off.
    /// </summary>
    private Timer timerLibrary;
    private McToolStrip toolStripTools;
    private ToolStripButton toolStripButtonAddEditBox;
    private ToolStripButton toolStripButtonAddCheckBox;
    private ToolStripButton toolStripButtonAddCombobox;
    private ToolStripButton toolStripButtonAddGroup;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton toolStripButtonEraseSelected;
    /// <summary>
    /// Moves the XML work of a drop out of the DragDrop event and onto a later timer tick.
    /// </summary>
    private Timer timerOnDrop;
    private ToolStripButton toolStripButtonAddTable;

    /// <summary>
    /// The registry key is the module path, a backslash and this form's type name. Controls are
    /// then built by McInitializeComponent, which reads resources in the application culture
    /// through McCompResMan.
    /// </summary>
    public DynPropLibraryForm()
    {
      string regKeyModules = Main.RegGetModulePath();
      String sRegKey = regKeyModules + "\\" + Main.GetSystemTypeName(this);
      m_FormRegSaver = new RealModify(sRegKey, this);

      McInitializeComponent();
    }

    /// <summary>
    /// Runs when the form is shown. The library is loaded only if none was supplied, the maps are
    /// emptied, images and grid options are set, the tree is built, and finally editability is read
    /// from the database; OK stays enabled only when the library source reports IsEditable.
    /// </summary>
    private void DynPropLibraryForm_Load(object sender, EventArgs e)
    {
      // Keeps drop processing off until a DragDrop event starts the timer.
      timerOnDrop.Enabled = false;

      if (null == m_XLibrary)
      {
        // XTool builds the library from Main.LibraryData and, in the same step, assigns freshly
        // read system records to Main.XRecords.
        XTool xtool = new XTool();
        m_XLibrary = xtool.InitLibraryXml(Main.LibraryData);
        Main.XRecords = xtool.InitSystemRecordsXml();
      }
      m_mapNode2PropSource.Clear();
      m_mapPropSource2Node.Clear();

      // The form opens without a result; OK and Cancel set one before closing.
      DialogResult = DialogResult.None;
      this.Text = Properties.Resources.IDS_ATTRIBUTE_LIBRARY_EDITOR;
      this.Icon = McContext.MainIcon;

      toolStripBottom.ImageList = McContext.CommonImageList;
      this.toolStripButtonHelp.ImageIndex = (int)CommonImages.IDX_COMMON_IMAGEHELP;

      toolStripFind.ImageList = McContext.CommonImageList;
      this.toolStripButtonBackResult.ImageIndex = (int)CommonImages.IDX_COMMON_IMAGEBACK;
      this.toolStripButtonNextResult.ImageIndex = (int)CommonImages.IDX_COMMON_IMAGEFORWARD;

      toolStripTools.ImageList = McContext.CommonImageList;
      this.toolStripButtonAddGroup.ImageIndex = (int)CommonImages.IDX_COMMON_COMBIN;
      this.toolStripButtonAddTable.ImageIndex = (int)CommonImages.IDX_COMMON_CUSTOMUNITSETTINGS;
      this.toolStripButtonAddEditBox.ImageIndex = (int)CommonImages.IDX_COMMON_MTEXT;
      this.toolStripButtonAddCheckBox.ImageIndex = (int)CommonImages.IDX_COMMON_LVLEDT;
      this.toolStripButtonAddCombobox.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM;
      this.toolStripButtonEraseSelected.ImageIndex = (int)CommonImages.IDX_COMMON_DELRESERV;

      //  PropertyGrid param
      propertyGridAttributes.NotNestedPropertiesTypes = new List<Type>();
      propertyGridAttributes.NotNestedPropertiesTypes.Add(typeof(Point3d));
      propertyGridAttributes.NotNestedPropertiesTypes.Add(typeof(Vector3d));
      propertyGridAttributes.NotNestedPropertiesTypes.Add(typeof(Guid));
      propertyGridAttributes.NotNestedPropertiesTypes.Add(typeof(McObjectId));
      propertyGridAttributes.ShowTextInBoolEditor = true;
      propertyGridAttributes.MandatoryNestedLevel = 1;
      propertyGridAttributes.ToolbarVisible = false;
      propertyGridAttributes.HelpVisible = false;
      // Every grid edit is routed to PropertiesValueChangedEventHandler, which is where dependent
      // properties, tree nodes and the XML are brought up to date.
      propertyGridAttributes.PropertiesValueChanged += new PropertiesValueChangedEventHandler(PropertiesValueChangedEventHandler);

      // AllowDrop enables the tree's DragEnter, DragOver and DragDrop handlers; the common image
      // list supplies the indices that MakeTreeNode uses as node-kind markers.
      treeViewLibrary.AllowDrop = true;
      treeViewLibrary.ImageList = McContext.CommonImageList;

      if (null != m_XLibrary)
      {
        // With bInitAtLoad true the rebuild brackets itself with BeginUpdate/EndUpdate and expands
        // every node.
        InitLibraryPropTree(true);
      }
      else
      {
        // Without a library the buttons of the bottom strip are disabled; in the layout built by
        // McInitializeComponent that strip holds only the help button.
        foreach (ToolStripButton button in toolStripBottom.Items)
        {
          button.Enabled = false;
        }
      }

      m_bEnableEditLibrary = false;

      {
        {
          {
            // The nested blocks only scope these locals. DatabaseGetLibrarySource must succeed and
            // return a non-null source for editing to be enabled; any other outcome leaves
            // m_bEnableEditLibrary false and disables OK.
            Connection connection;
            Element libSource;
            Document libDoc;
            if (XTool.DatabaseGetLibrarySource(out connection, out libSource, out libDoc))
            {
              if (libSource != null)
              {
                m_bEnableEditLibrary = libSource.IsEditable();
              }
            }
            if (!m_bEnableEditLibrary)
            {
              buttonOk.Enabled = false;
            }
          }
        }
      }
    }

    /// <summary>
    /// Every source is unlinked before both maps are emptied, so the sources this form created are
    /// detached from it when it closes.
    /// </summary>
    private void DynPropLibraryForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      var enumer = m_mapNode2PropSource.GetEnumerator();
      while (enumer.MoveNext())
      {
        enumer.Current.Value.UnLink();
      }
      m_mapNode2PropSource.Clear();
      m_mapPropSource2Node.Clear();
    }

    /// <summary>
    /// Main.ProcessCmdKey sees each key first; when it returns true the key is treated as handled,
    /// otherwise the base form processes it.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (Main.ProcessCmdKey(msg, this))
        return true;
      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Saving happens only when a library exists and editing is enabled; in every case the dialog
    /// then closes with OK.
    /// </summary>
    private void buttonOk_Click(object sender, EventArgs e)
    {
      //  save Library of AttributesTemplate
      if (null != m_XLibrary && m_bEnableEditLibrary)
      {
        string sDefLibPath = XTool.GetDefaultLibraryPath();
        // An existing file is opened with FileMode.Truncate, which empties it, and closed again
        // before the library's XML document is saved to the same path. The database copy is
        // written afterwards by XTool.DatabaseWriteLibrary.
        if (File.Exists(sDefLibPath))
        {
          FileStream sw = new FileStream(sDefLibPath, FileMode.Truncate, FileAccess.ReadWrite);
          if (sw != null)
          {
            sw.Close();
          }
        }

        m_XLibrary.Doc.Save(sDefLibPath);

        XTool.DatabaseWriteLibrary();
      }

      DialogResult = DialogResult.OK;
      Close();
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }


    /// <summary>
    /// Opens the help topic identified by the fixed key, passing no owner window handle.
    /// </summary>
    private void toolStripButtonHelp_Click(object sender, EventArgs e)
    {
      McContext.CallHelp("MCS_HELP_ENGINEER_NETS_EDIT_ATTRIBUTES", IntPtr.Zero);
    }

    private void DynPropLibraryForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      // Marking the event handled stops default help processing, so F1 shows the same topic as the
      // help button.
      hlpevent.Handled = true;
      toolStripButtonHelp_Click(null, null);
    }


    /// <summary>
    /// Steps backwards through the search results with wrap-around: with three results, index 0
    /// becomes -1 and is reset to 2. Nothing happens when the list is empty.
    /// </summary>
    private void toolStripButtonBackResult_Click(object sender, EventArgs e)
    {
      if (m_listFoundPropTemplates.Count == 0)
      {
        return;
      }

      m_idxSelFoundPropTemplate--;
      if (m_idxSelFoundPropTemplate < 0)
      {
        m_idxSelFoundPropTemplate = m_listFoundPropTemplates.Count - 1;
      }
      OnTemplateResultButton();
    }

    /// <summary>
    /// Steps forward with wrap-around: with three results, index 2 becomes 3 and is reset to 0.
    /// </summary>
    private void toolStripButtonNextResult_Click(object sender, EventArgs e)
    {
      if (m_listFoundPropTemplates.Count == 0)
      {
        return;
      }

      m_idxSelFoundPropTemplate++;
      if (m_idxSelFoundPropTemplate >= m_listFoundPropTemplates.Count)
      {
        m_idxSelFoundPropTemplate = 0;
      }
      OnTemplateResultButton();
    }

    /// <summary>
    /// Selects and scrolls to the current result and shows its one-based position: index 1 of 3
    /// results displays "2", the IDS_FROM text, then "3". The range check keeps the -1 state from
    /// indexing the list.
    /// </summary>
    private void OnTemplateResultButton()
    {
      if ((0 <= m_idxSelFoundPropTemplate) && (m_idxSelFoundPropTemplate < m_listFoundPropTemplates.Count))
      {
        treeViewLibrary.SelectedNode = m_listFoundPropTemplates[m_idxSelFoundPropTemplate];
        m_listFoundPropTemplates[m_idxSelFoundPropTemplate].EnsureVisible();
      }
      treeViewLibrary.Update();

      labelFoundResult.Text = (m_idxSelFoundPropTemplate + 1).ToString(McContext.GetCulture())
        + " " + Properties.Resources.IDS_FROM
        + " " + m_listFoundPropTemplates.Count.ToString(McContext.GetCulture());
    }


    /// <summary>
    /// Rebuilds the whole tree from the library's VirtualRoot children and returns the number of
    /// prop nodes. Both maps and the count restart from zero because every tree node and source is
    /// recreated. With bInitAtLoad false, as from DropProcessing, the caller supplies
    /// BeginUpdate/EndUpdate and restores expansion itself, so this method neither brackets the
    /// update nor expands.
    /// </summary>
    protected int InitLibraryPropTree(bool bInitAtLoad)
    {
      m_mapNode2PropSource.Clear();
      m_mapPropSource2Node.Clear();

      m_nTotalPropCount = 0;

      if (bInitAtLoad)
      {
        treeViewLibrary.BeginUpdate();
      }

      if (null != treeViewLibrary.SelectedNode)
      {
        treeViewLibrary.SelectedNode = null;
      }
      treeViewLibrary.Nodes.Clear();

      foreach (McXLibNode nextNode in m_XLibrary.VirtualRoot.SubNodes)
      {
        InitLibraryTreeNode(nextNode, null);
      }

      // The label shows the total prop count until a search replaces it.
      labelFoundResult.Text = m_nTotalPropCount.ToString(McContext.GetCulture());
      labelFoundResult.Update();

      if (bInitAtLoad)
      {
        treeViewLibrary.ExpandAll();
      }

      // Selects the first child of the first top-level node, if there is one; a first top-level
      // node without children leaves nothing selected and the grid is not refreshed.
      if (treeViewLibrary.Nodes.Count > 0 && treeViewLibrary.Nodes[0].Nodes.Count > 0)
      {
        treeViewLibrary.SelectedNode = treeViewLibrary.Nodes[0].Nodes[0];
      }

      if (bInitAtLoad)
      {
        treeViewLibrary.EndUpdate();
      }

      if (null != treeViewLibrary.SelectedNode)
      {
        UpdatePropertyGrid();
      }

      return m_nTotalPropCount;
    }

    /// <summary>
    /// Builds one tree node and its source, then its children, then attaches the node to its parent
    /// or to the tree root. The source is registered in the maps before the children are built,
    /// which is what lets a column child find its table's source in MakeLibPropertySource. A child
    /// that fails is skipped and its siblings still load.
    /// </summary>
    protected bool InitLibraryTreeNode(McXLibNode libNode, TreeNode topTreeNode)
    {
      if (null == libNode)
      {
        return false;
      }

      TreeNode node;
      McLibPropertySource source;

      bool bOK = MakeLibPropertySource(libNode, topTreeNode, out node, out source);
      if (!bOK)
      {
        return false;
      }

      if (null != libNode.SubNodes)
      {
        foreach (McXLibNode nextNode in libNode.SubNodes)
        {
          InitLibraryTreeNode(nextNode, node);
        }
      }

      if (null == topTreeNode)
      {
        treeViewLibrary.Nodes.Add(node);
      }
      else
      {
        topTreeNode.Nodes.Add(node);
      }

      return true;
    }

    /// <summary>
    /// Returns null for a missing node or XML element. Tag carries the library node's long tag, the
    /// key every later lookup passes to GetLibraryNode. The icon comes from the element name, then
    /// the ctrlType and fixed attributes; a ComboBox with fixed "TRUE" gets
    /// IDX_COMMON_COMBOXITEM_DISABLED since the comparison lowercases. Every element other than
    /// group or table counts toward m_nTotalPropCount; an unknown ctrlType keeps image 0.
    /// </summary>
    protected TreeNode MakeTreeNode(McXLibNode libNode)
    {
      if (null == libNode || null == libNode.xNode)
      {
        return null;
      }

      TreeNode node = new TreeNode(libNode.DisplayName);
      node.Tag = libNode.tag;
      node.ImageIndex = 0;

      String sType = libNode.xNode.Name;
      if ("group" == sType)
      {
        node.ImageIndex = (int)CommonImages.IDX_COMMON_COMBIN;
      }
      else if ("table" == sType)
      {
        node.ImageIndex = (int)CommonImages.IDX_COMMON_CUSTOMUNITSETTINGS;
      }
      else
      {
        m_nTotalPropCount++;

        String sVal = XTool.GetAttributeValue(libNode.xNode, "ctrlType");
        String sFixedVal = XTool.GetAttributeValue(libNode.xNode, "fixed");
        if ("EditBox" == sVal)
        {
          node.ImageIndex = (int)CommonImages.IDX_COMMON_MTEXT;
        }
        else if ("CheckBox" == sVal)
        {
          node.ImageIndex = (int)CommonImages.IDX_COMMON_LVLEDT;
        }
        else if ("ComboBox" == sVal)
        {
          if (sFixedVal.ToLower() == "true")
          {
            node.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM_DISABLED;
          }
          else
          {
            node.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM;
          }
        }
        else if ("SystemComboBox" == sVal)
        {
          node.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM_DISABLED;
        }
        else if ("StaticBox" == sVal)
        {
          node.ImageIndex = (int)CommonImages.IDX_COMMON_RECTANGLESLANT;
        }
      }
      // The selected image matches so the icon does not change when the node is selected.
      node.SelectedImageIndex = node.ImageIndex;

      return node;
    }

    /// <summary>
    /// Creates the tree node and a fresh McLibPropertySource whose properties mirror the XML
    /// element: groups get one property, tables get names and sync data, props get main and
    /// additional fields. On success the pair is entered in both maps. Returns false only when
    /// MakeTreeNode returns null, and then nothing is registered.
    /// </summary>
    protected bool MakeLibPropertySource(McXLibNode libNode, TreeNode parentTreeNode, out TreeNode node, out McLibPropertySource source)
    {
      source = null;
      node = MakeTreeNode(libNode);
      if (null == node)
      {
        return false;
      }

      source = new McLibPropertySource();
      // The new source is emptied of system and custom properties and taken data so it holds only
      // what is added below.
      source.RemoveSystemProperties();
      source.RemoveCustomProperties();
      source.ClearTakeData();
      source.TypeName = libNode.xNode.Name;

      // XTool derives this helper property from the library node; its list items, fixed flag,
      // limits and unit settings seed the ListItems, fixed, maxCount, min, max, measureCategory
      // and measureUnit rows below.
      McDynPropertyImpl2 dpCtrlType = XTool.MakeDynProperty(libNode, source);

      string sMainCategory = Properties.Resources.IDS_MAIN_PARAMETERS;

      string sAdditionalCategory = Properties.Resources.IDS_ADDITIONAL_PARAMETERS;

      {
        // A group exposes only its "name" attribute, under the property key "userName";
        // UpdateXmlAttributes writes that property back into "name".
        if ("group" == libNode.xNode.Name)
        {
          string sUserName = XTool.GetAttributeValue(libNode.xNode, "name");
          string sDisplayName = McDynPropObject2.SystemKey2UserName("userName");
          McDynPropertyImpl2 dp = new McDynPropertyImpl2(source, sMainCategory, "userName", sDisplayName, sUserName);
          source.AddProperty(dp);
        }
        else if ("table" == libNode.xNode.Name)
        {
          // A table shows sysName and userName in the main category and an empty "table" row in
          // the additional one; an edit to that row is what triggers column syncing in the
          // value-changed handler.
          string sSysName = "sysName";
          string sUserName = XTool.GetAttributeValue(libNode.xNode, sSysName);
          string sDisplayName = McDynPropObject2.SystemKey2UserName(sSysName);
          McDynPropertyImpl2 dp = new McDynPropertyImpl2(source, sMainCategory, sSysName, sDisplayName, sUserName);
          source.AddProperty(dp);

          sSysName = "userName";
          sUserName = XTool.GetAttributeValue(libNode.xNode, sSysName);
          sDisplayName = McDynPropObject2.SystemKey2UserName(sSysName);
          dp = new McDynPropertyImpl2(source, sMainCategory, sSysName, sDisplayName, sUserName);
          source.AddProperty(dp);

          sSysName = "table";
          dp = new McDynPropertyImpl2(source, sAdditionalCategory, sSysName, McDynPropObject2.SystemKey2UserName(sSysName), string.Empty);
          source.AddProperty(dp);

          // syncIndex and rowCount are applied only when present and parseable as integers;
          // otherwise TableSyncIndex and TableRowCount keep the source's defaults.
          string sSyncIndex = XTool.GetAttributeValue(libNode.xNode, "syncIndex");
          if (sSyncIndex != string.Empty)
          {
            int nSyncIdx = 0;
            if (int.TryParse(sSyncIndex, out nSyncIdx))
            {
              source.TableSyncIndex = nSyncIdx;
            }
          }

          string sRowCount = XTool.GetAttributeValue(libNode.xNode, "rowCount");
          if (sRowCount != string.Empty)
          {
            int nRowCount = 0;
            if (int.TryParse(sRowCount, out nRowCount))
            {
              source.TableRowCount = nRowCount;
            }
          }
        }
        else if ("prop" == libNode.xNode.Name)
        {
          // A prop counts as a table column only when it is a ComboBox whose XML parent element is
          // named "table". Such sources get TypeName "column", read-only ctrlType and fixed rows,
          // and a link to the parent table's source further down.
          string sValType = XTool.GetAttributeValue(libNode.xNode, "ctrlType");
          bool bColumn = false;
          if ("ComboBox" == sValType)
          {
            bColumn = "table" == libNode.xNode.ParentNode.Name;
          }

          if (bColumn)
          {
            source.TypeName = "column";
          }

          // These five fields go to the main category in this order; a SystemComboBox prop makes
          // every one of them read-only.
          string[] sFields = { "sysName", "userName", "ctrlType", "dataType", "value" };
          foreach (string nextField in sFields)
          {
            String sVal = XTool.GetAttributeValue(libNode.xNode, nextField);
            String sDisplayName = McDynPropObject2.SystemKey2UserName(nextField);
            McDynPropertyImpl2 dp = new McDynPropertyImpl2(source, sMainCategory, nextField, sDisplayName, sVal);
            if ("SystemComboBox" == sValType)
            {
              dp.SetReadOnly(true);
            }
            // CheckBox values are stored as text; "true" in any letter case becomes true, anything
            // else false.
            if ("CheckBox" == sValType && "value" == nextField)
            {
              dp.Value = sVal.ToLower() == "true";
            }
            // The ComboBox value row reuses the helper's item list and fixed flag so the grid
            // offers the same choices; without items it gets an empty list.
            if ("ComboBox" == sValType && "value" == nextField)
            {
              if (null != dpCtrlType.SubValuesList)
              {
                if (null == dp.SubValuesList)
                {
                  dp.SubValuesList = new List<object>();
                }
                else
                {
                  dp.SubValuesList.Clear();
                }
                dp.SubValuesList.AddRange(dpCtrlType.SubValuesList);
                dp.IsFixedList = dpCtrlType.IsFixedList;
              }
              else
              {
                if (null == dp.SubValuesList)
                {
                  dp.SubValuesList = new List<object>();
                }
                else
                {
                  dp.SubValuesList.Clear();
                }
                dp.IsFixedList = dpCtrlType.IsFixedList;
              }
            }

            // For a column, a non-string helper value replaces the raw attribute text, so the
            // column shows a typed value.
            if ("value" == nextField)
            {
              if (bColumn && (dpCtrlType.Value.GetType() != typeof(string)))
                dp.Value = dpCtrlType.Value;
            }
            else if ("ctrlType" == nextField)
            {
              dp.Value = McDynPropObject2.SystemKey2UserName(sVal);
              dp.IsFixedList = true;
              dp.SubValuesList = new List<object>();
              dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("EditBox"));
              dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("CheckBox"));
              dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("ComboBox"));
              if ("SystemComboBox" == sVal)
              {
                dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("SystemComboBox"));
              }

              if (bColumn)
              {
                dp.SetReadOnly(true);
              }
            }
            else if ("dataType" == nextField)
            {
              dp.Value = McDynPropObject2.SystemKey2UserName(sVal);
              dp.IsFixedList = true;
              dp.SubValuesList = new List<object>();
              if ("CheckBox" == sValType)
              {
                dp.SetReadOnly(true);
                dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("bool"));
              }
              else
              {
                dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("string"));
                dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("int"));
                dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("real"));
                if ("layer" == sVal)
                {
                  dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("layer"));
                }
                else if ("color" == sVal)
                {
                  dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("color"));
                }
                else if ("linetype" == sVal)
                {
                  dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("linetype"));
                }
                else if ("lineweight" == sVal)
                {
                  dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("lineweight"));
                }
              }

            }

            source.AddProperty(dp);
          }

          {
            //sAdditionalCategory
            string[] sFields1 = { "ListItems" };
            foreach (var nextField in sFields1)
            {
              McDynPropertyImpl2 dp = new McDynPropertyImpl2(source, sAdditionalCategory, nextField, McDynPropObject2.SystemKey2UserName(nextField), string.Empty);
              if (null != dpCtrlType.SubValuesList)
              {
                if (null == dp.SubValuesList)
                {
                  dp.SubValuesList = new List<object>();
                }
                else
                {
                  dp.SubValuesList.Clear();
                }
                dp.SubValuesList.AddRange(dpCtrlType.SubValuesList);
              }
              else
              {
                dp.SubValuesList = new List<object>();
              }
              source.AddProperty(dp);
            }

            // Missing helper values become empty strings, which UpdateXmlAttributes later leaves
            // out of the XML. fixed is read-only for columns.
            string[] sFields2 = { "fixed", "maxCount", "min", "max" };
            foreach (var nextField in sFields2)
            {
              McDynPropertyImpl2 dp = null;
              if ("fixed" == nextField)
              {
                dp = new McDynPropertyImpl2(source, sAdditionalCategory, nextField, McDynPropObject2.SystemKey2UserName(nextField), dpCtrlType.IsFixedList);
                if (bColumn)
                {
                  dp.SetReadOnly(true);
                }
              }
              else if ("maxCount" == nextField)
              {
                dp = new McDynPropertyImpl2(source, sAdditionalCategory, nextField, McDynPropObject2.SystemKey2UserName(nextField), null == dpCtrlType.SubValuesMaxCount ? string.Empty : dpCtrlType.SubValuesMaxCount);
              }
              else if ("min" == nextField)
              {
                dp = new McDynPropertyImpl2(source, sAdditionalCategory, nextField, McDynPropObject2.SystemKey2UserName(nextField), null == dpCtrlType.MinValue ? string.Empty : dpCtrlType.MinValue);
              }
              else if ("max" == nextField)
              {
                dp = new McDynPropertyImpl2(source, sAdditionalCategory, nextField, McDynPropObject2.SystemKey2UserName(nextField), null == dpCtrlType.MaxValue ? string.Empty : dpCtrlType.MaxValue);
              }

              if (null != dp)
              {
                source.AddProperty(dp);
              }
            }

            {
              {
                // The category row shows the display name of the helper's UnitCategory and offers
                // every category XTool reports as supported.
                McDynPropertyImpl2 dp = new McDynPropertyImpl2(source, sAdditionalCategory, "measureCategory", McDynPropObject2.SystemKey2UserName("measureCategory"),
                  McDynPropObject2.SystemKey2UserName(dpCtrlType.UnitCategory.ToString()));
                dp.IsFixedList = true;
                dp.SubValuesList = new List<object>();
                {
                  var enumSupportedMeasureCategories = XTool.GetSupportedMeasureCategories();
                  foreach (var nextUnit in enumSupportedMeasureCategories)
                  {
                    dp.SubValuesList.Add(McDynPropObject2.SystemKey2UserName(nextUnit.ToString()));
                  }
                }
                source.AddProperty(dp);

                // The unit row offers only units of the current category, each as the unit string
                // UnitUtils produces; changing the category reloads this list in the value-changed
                // handler.
                McDynPropertyImpl2 dpUnits = new McDynPropertyImpl2(source, sAdditionalCategory, "measureUnit", McDynPropObject2.SystemKey2UserName("measureUnit"),
                  UnitUtils.GetUnitString(dpCtrlType.UnitCategory, dpCtrlType.UnitName, false));
                dpUnits.IsFixedList = true;
                dpUnits.SubValuesList = new List<object>();
                {
                  var enumSupportedNameUnits = XTool.GetMeasureCategoryUnitsList(dpCtrlType.UnitCategory);
                  foreach (var nextUnit in enumSupportedNameUnits)
                  {
                    string sNextUnit = UnitUtils.GetUnitString(dpCtrlType.UnitCategory, nextUnit, false);
                    dpUnits.SubValuesList.Add(sNextUnit);
                  }
                }
                source.AddProperty(dpUnits);
              }
            }

            // Column sources are linked both ways with their table's source. This needs the parent
            // tree node already in the map, which InitLibraryTreeNode guarantees by registering
            // each node before building its children.
            if (bColumn && (null != parentTreeNode))
            {
              McLibPropertySource parentSource = null;
              if (m_mapNode2PropSource.TryGetValue(parentTreeNode, out parentSource))
              {
                source.SetParent(parentSource);
                parentSource.AddSubSource(source);
              }
            }
          }
        }
      }

      // Every other lookup between tree node and source depends on these two entries.
      m_mapNode2PropSource.Add(node, source);
      m_mapPropSource2Node.Add(source, node);

      return true;
    }

    /// <summary>
    /// Each text change re-enables the timer; the search runs on its tick rather than inside this
    /// handler.
    /// </summary>
    private void textBoxFindTemplate_TextChanged(object sender, EventArgs e)
    {
      timerLibrary.Enabled = true;
    }

    /// <summary>
    /// The timer is switched off before searching, so each enable yields one search.
    /// </summary>
    private void timerLibrary_Tick(object sender, EventArgs e)
    {
      timerLibrary.Enabled = false;

      HighlightTreeViewItems(treeViewLibrary, textBoxFindTemplate.Text);
    }

    /// <summary>
    /// Runs a search and returns the number of hits. Empty text clears the highlight and repaints
    /// at once. Otherwise the old highlight is cleared without repainting, the tree searches the
    /// lowercased text, and the first hit is selected and labelled "1", IDS_FROM, count. No hits
    /// paints the label red, sets the index to -1 and sets SelectedNodes to null.
    /// </summary>
    private int HighlightTreeViewItems(McTreeViewEx treeView, string sSelText)
    {
      if (null == treeView)
      {
        return 0;
      }
      if (sSelText == string.Empty)
      {
        UnhighlightTreeViewItems(treeView, true);
        return 0;
      }

      UnhighlightTreeViewItems(treeView, false);

      treeView.FindNodes(sSelText.ToLowerInvariant());
      m_listFoundPropTemplates = treeView.FoundNodes;
      if (m_listFoundPropTemplates.Count > 0)
      {
        m_idxSelFoundPropTemplate = 0;
        treeView.SelectedNode = m_listFoundPropTemplates[0];
        m_listFoundPropTemplates[0].EnsureVisible();

        labelFoundResult.Text = "1 " + Properties.Resources.IDS_FROM + " " + m_listFoundPropTemplates.Count.ToString(McContext.GetCulture());
        labelFoundResult.BackColor = this.BackColor;

        toolStripButtonBackResult.Enabled = true;
        toolStripButtonNextResult.Enabled = true;
      }
      else
      {
        labelFoundResult.Text = "0 " + Properties.Resources.IDS_FROM + " 0";
        labelFoundResult.BackColor = Color.Red;

        m_idxSelFoundPropTemplate = -1;
        treeView.SelectedNodes = null;
      }

      labelFoundResult.Update();
      treeView.Update();

      return m_listFoundPropTemplates.Count;
    }

    /// <summary>
    /// Clears search results and highlight, shows the total prop count again and disables Back and
    /// Next. bUpdateNow repaints immediately; HighlightTreeViewItems passes false because it
    /// repaints after the new search. Returns the number of top-level nodes.
    /// </summary>
    private int UnhighlightTreeViewItems(McTreeViewEx treeView, bool bUpdateNow)
    {
      if (null == treeView)
      {
        return 0;
      }

      treeView.FoundNodes = null;
      treeView.SelectedNodes = null;
      labelFoundResult.Text = m_nTotalPropCount.ToString(McContext.GetCulture());
      labelFoundResult.BackColor = this.BackColor;

      toolStripButtonBackResult.Enabled = false;
      toolStripButtonNextResult.Enabled = false;

      m_idxSelFoundPropTemplate = -1;
      m_listFoundPropTemplates.Clear();

      if (bUpdateNow)
      {
        treeView.Update();
        labelFoundResult.Update();
      }

      return treeView.Nodes.Count;
    }

    /// <summary>
    /// Only a node that ends up selected refreshes the grid; OnAddNewLibraryNode also calls this
    /// directly after adding a node.
    /// </summary>
    private void treeViewLibrary_AfterSelect(object sender, TreeViewEventArgs e)
    {
      if (null != e)
      {
        if (null != e.Node)
        {
          if (e.Node.IsSelected)
          {
            UpdatePropertyGrid();
          }
        }
      }
    }

    /// <summary>
    /// Central reaction to grid edits. Selected tree nodes are marked for XML write-back first;
    /// sources are recovered from the edited McProperties owners through their McDbEntity. The
    /// changed property's key then picks a branch that adjusts dependent properties, refreshes
    /// nodes or the grid, and may add table or column nodes to the write-back list. Keys without a
    /// branch, such as sysName, min or max, go straight to UpdateXmlAttributes.
    /// </summary>
    public void PropertiesValueChangedEventHandler(object sender, PropertiesValueChangedEventArgs e)
    {
      List<TreeNode> UpdatedNodes = new List<TreeNode>();
      //  Update Tree Nodes
      {
        if (null != treeViewLibrary.SelectedNodes)
        {
          if (treeViewLibrary.SelectedNodes.Count > 0)
          {
            UpdatedNodes.AddRange(treeViewLibrary.SelectedNodes);
          }
        }

        List<McLibPropertySource> sourcelist = new List<McLibPropertySource>();
        foreach (object owner in e.Owners)
        {
          var props = owner as McProperties;
          if (null != props)
          {
            var ent = props.Source.Cast<Pelvira.DatabaseServices.McDbEntity>();
            if (null != ent)
            {
              McLibPropertySource source = ent.Entity as McLibPropertySource;
              if (null != source)
              {
                sourcelist.Add(source);
              }
            }
          }
        }

        // Without sources there is nothing to adjust or save, so even the selected nodes are not
        // written back.
        if (sourcelist.Count == 0)
        {
          return;
        }

        // Control type changes reset data type and value to fit the new control. Comparisons use
        // system keys because the grid holds display names.
        if ("ctrlType" == e.ChangedItem.PropertyDescriptor.Name)
        {
          string sDisplTypeName = e.ChangedItem.Value as string;
          string sCtrlName = McDynPropObject2.UserName2SystemKey(sDisplTypeName);
          // Switching to CheckBox forces dataType bool and read-only, sets value true and removes
          // its item list; a source already typed bool is left as it is.
          if ("CheckBox" == sCtrlName)
          {
            foreach (var nextSource in sourcelist)
            {
              var sourcedt = nextSource.GetProperty("dataType") as McDynPropertyImpl2;
              if (null != sourcedt)
              {
                if ("bool" != McDynPropObject2.UserName2SystemKey(sourcedt.Value as string))
                {
                  sourcedt.Value = McDynPropObject2.SystemKey2UserName("bool");
                  sourcedt.SetReadOnly(true);
                  if (!sourcedt.SubValuesList.Contains(McDynPropObject2.SystemKey2UserName("bool")))
                  {
                    sourcedt.SubValuesList.Add(McDynPropObject2.SystemKey2UserName("bool"));
                  }

                  var sourcevl = nextSource.GetProperty("value") as McDynPropertyImpl2;
                  if (null != sourcevl)
                  {
                    sourcevl.Value = true;
                    if (null != sourcevl.SubValuesList)
                    {
                      sourcevl.SubValuesList.Clear();
                      sourcevl.SubValuesList = null;
                      sourcevl.IsFixedList = false;
                    }
                  }
                }
              }
            }
          }
          else if ("EditBox" == sCtrlName)
          {
            foreach (var nextSource in sourcelist)
            {
              var sourcedt = nextSource.GetProperty("dataType") as McDynPropertyImpl2;
              if (null != sourcedt)
              {
                sourcedt.Value = McDynPropObject2.SystemKey2UserName("string");
                sourcedt.SetReadOnly(false);
                int nIdxDispl = sourcedt.SubValuesList.IndexOf(McDynPropObject2.SystemKey2UserName("bool"));
                if (-1 < nIdxDispl)
                {
                  sourcedt.SubValuesList.RemoveAt(nIdxDispl);
                }

                var sourcevl = nextSource.GetProperty("value") as McDynPropertyImpl2;
                if (null != sourcevl)
                {
                  sourcevl.Value = string.Empty;
                  if (null != sourcevl.SubValuesList)
                  {
                    sourcevl.SubValuesList.Clear();
                    sourcevl.SubValuesList = null;
                    sourcevl.IsFixedList = false;
                  }
                }
              }
            }
          }
          else if ("ComboBox" == sCtrlName)
          {
            foreach (var nextSource in sourcelist)
            {
              var sourcedt = nextSource.GetProperty("dataType") as McDynPropertyImpl2;
              if (null != sourcedt)
              {
                sourcedt.Value = McDynPropObject2.SystemKey2UserName("string");
                sourcedt.SetReadOnly(false);
                int nIdxDispl = sourcedt.SubValuesList.IndexOf(McDynPropObject2.SystemKey2UserName("bool"));
                if (-1 < nIdxDispl)
                {
                  sourcedt.SubValuesList.RemoveAt(nIdxDispl);
                }

                var sourcff = nextSource.GetProperty("fixed") as McDynPropertyImpl2;
                if (null != sourcff)
                {
                  sourcff.Value = true;
                }

                var sourcelst = nextSource.GetProperty("value") as McDynPropertyImpl2;
                if (null != sourcelst)
                {
                  if (null == sourcelst.SubValuesList)
                  {
                    sourcelst.SubValuesList = new List<object>();
                  }
                  else
                  {
                    sourcelst.SubValuesList.Clear();
                  }
                  sourcelst.SubValuesList.Add(Properties.Resources.IDS_STRING + "1");
                  sourcelst.SubValuesList.Add(Properties.Resources.IDS_STRING + "2");
                  sourcelst.Value = sourcelst.SubValuesList[0];
                  sourcelst.IsFixedList = true;
                }

                var sourceli = nextSource.GetProperty("ListItems") as McDynPropertyImpl2;
                if (null != sourceli)
                {
                  if (null == sourceli.SubValuesList)
                  {
                    sourceli.SubValuesList = new List<object>();
                  }
                  else
                  {
                    sourceli.SubValuesList.Clear();
                  }
                  sourceli.SubValuesList.Add(Properties.Resources.IDS_STRING + "1");
                  sourceli.SubValuesList.Add(Properties.Resources.IDS_STRING + "2");
                }
              }
            }
          }

          // Tree text and icons are refreshed for the new type, and the grid is rebuilt so the new
          // lists and read-only states appear.
          UpdateSelectedNodes();
          UpdatePropertyGrid();
        }
        else if ("measureCategory" == e.ChangedItem.PropertyDescriptor.Name)
        {
          string sDisplyCatName = e.ChangedItem.Value as string;
          string sCatName = McDynPropObject2.UserName2SystemKey(sDisplyCatName);
          MeasureCategory nextCat = XTool.GetMeasureCategoryFromString(sCatName);
          var nextUnitsSet = XTool.GetMeasureCategoryUnitsList(nextCat);

          foreach (var nextSource in sourcelist)
          {
            var nextPropUnit = nextSource.GetProperty("measureUnit") as McDynPropertyImpl2;
            if (null != nextPropUnit)
            {
              string sNewUnit1 = UnitUtils.GetUnitString(nextCat, nextUnitsSet[0], false);
              if (sNewUnit1 != (string)nextPropUnit.Value)
              {
                nextPropUnit.Value = sNewUnit1;
                if (null == nextPropUnit.SubValuesList)
                {
                  nextPropUnit.SubValuesList = new List<object>();
                }
                else
                {
                  nextPropUnit.SubValuesList.Clear();
                }

                foreach (var lnextUnit in nextUnitsSet)
                {
                  string sNewUnit = UnitUtils.GetUnitString(nextCat, lnextUnit, false);
                  nextPropUnit.SubValuesList.Add(sNewUnit);
                }
              }
            }
          }

          UpdatePropertyGrid();
        }
        else if ("fixed" == e.ChangedItem.PropertyDescriptor.Name)
        {
          bool bFixed = (bool)e.ChangedItem.Value;

          foreach (var nextSource in sourcelist)
          {
            var sourcev = nextSource.GetProperty("value") as McDynPropertyImpl2;
            if (null != sourcev)
            {
              sourcev.IsFixedList = bFixed;
            }
          }

          UpdateSelectedNodes();
          UpdatePropertyGrid();
        }
        else if ("dataType" == e.ChangedItem.PropertyDescriptor.Name)
        {
          string sType = McDynPropObject2.UserName2SystemKey(e.ChangedItem.Value as string);

          if ("int" == sType)
          {
            foreach (var nextSource in sourcelist)
            {
              var sourcev = nextSource.GetProperty("value") as McDynPropertyImpl2;
              if (null != sourcev)
              {
                sourcev.Value = 1;
                if (null != sourcev.SubValuesList)
                {
                  int nSubCount = sourcev.SubValuesList.Count;
                  if (nextSource.TypeName != "column")
                  {
                    nSubCount = 2;
                  }
                  sourcev.SubValuesList.Clear();
                  for (int k = 0; k < nSubCount; k++)
                  {
                    sourcev.SubValuesList.Add(k + 1);
                  }
                  if ((nextSource.TypeName == "column") && (null != nextSource.ParentSource) &&
                    (nextSource.ParentSource.TypeName == "table") && (nextSource.ParentSource.TableSyncIndex > -1) &&
                    (nextSource.ParentSource.TableSyncIndex < sourcev.SubValuesList.Count))
                  {
                    sourcev.Value = sourcev.SubValuesList[nextSource.ParentSource.TableSyncIndex];
                  }
                }
              }

              // ListItems follows the same rule, taking the count from its own list for columns;
              // it is rebuilt only when the value row has a list.
              var sourcel = nextSource.GetProperty("ListItems") as McDynPropertyImpl2;
              if (null != sourcel && null != sourcev.SubValuesList)
              {
                int nSubCount = sourcel.SubValuesList.Count;
                if (nextSource.TypeName != "column")
                {
                  nSubCount = 2;
                }
                sourcel.SubValuesList.Clear();
                for (int k = 0; k < nSubCount; k++)
                {
                  sourcel.SubValuesList.Add(k + 1);
                }
              }
            }
          }
          else if ("real" == sType)
          {
            foreach (var nextSource in sourcelist)
            {
              var sourcev = nextSource.GetProperty("value") as McDynPropertyImpl2;
              if (null != sourcev)
              {
                sourcev.Value = 1.1;
                if (null != sourcev.SubValuesList)
                {
                  int nSubCount = sourcev.SubValuesList.Count;
                  if (nextSource.TypeName != "column")
                  {
                    nSubCount = 2;
                  }
                  sourcev.SubValuesList.Clear();
                  for (int k = 0; k < nSubCount; k++)
                  {
                    sourcev.SubValuesList.Add(1.1 + k);
                  }
                  if ((nextSource.TypeName == "column") && (null != nextSource.ParentSource) &&
                    (nextSource.ParentSource.TypeName == "table") && (nextSource.ParentSource.TableSyncIndex > -1) &&
                    (nextSource.ParentSource.TableSyncIndex < sourcev.SubValuesList.Count))
                  {
                    sourcev.Value = sourcev.SubValuesList[nextSource.ParentSource.TableSyncIndex];
                  }
                }
              }

              var sourcel = nextSource.GetProperty("ListItems") as McDynPropertyImpl2;
              if (null != sourcel && null != sourcev.SubValuesList)
              {
                int nSubCount = sourcel.SubValuesList.Count;
                if (nextSource.TypeName != "column")
                {
                  nSubCount = 2;
                }
                sourcel.SubValuesList.Clear();
                for (int k = 0; k < nSubCount; k++)
                {
                  sourcel.SubValuesList.Add(1.1 + k);
                }
              }
            }
          }
          else if ("string" == sType)
          {
            foreach (var nextSource in sourcelist)
            {
              var sourcev = nextSource.GetProperty("value") as McDynPropertyImpl2;
              if (null != sourcev)
              {
                sourcev.Value = Properties.Resources.IDS_STRING + "1";
                if (null != sourcev.SubValuesList)
                {
                  int nSubCount = sourcev.SubValuesList.Count;
                  if (nextSource.TypeName != "column")
                  {
                    nSubCount = 2;
                  }
                  sourcev.SubValuesList.Clear();
                  for (int k = 0; k < nSubCount; k++)
                  {
                    sourcev.SubValuesList.Add(Properties.Resources.IDS_STRING + (k + 1).ToString(McContext.GetCulture()));
                  }
                  if ((nextSource.TypeName == "column") && (null != nextSource.ParentSource) &&
                    (nextSource.ParentSource.TypeName == "table") && (nextSource.ParentSource.TableSyncIndex > -1) &&
                    (nextSource.ParentSource.TableSyncIndex < sourcev.SubValuesList.Count))
                  {
                    sourcev.Value = sourcev.SubValuesList[nextSource.ParentSource.TableSyncIndex];
                  }
                }
              }

              var sourcel = nextSource.GetProperty("ListItems") as McDynPropertyImpl2;
              if (null != sourcel && null != sourcev.SubValuesList)
              {
                int nSubCount = sourcel.SubValuesList.Count;
                if (nextSource.TypeName != "column")
                {
                  nSubCount = 2;
                }
                sourcel.SubValuesList.Clear();
                for (int k = 0; k < nSubCount; k++)
                {
                  sourcel.SubValuesList.Add(Properties.Resources.IDS_STRING + (k + 1).ToString(McContext.GetCulture()));
                }
              }
            }
          }

          UpdatePropertyGrid();
        }
        else if ("userName" == e.ChangedItem.PropertyDescriptor.Name)
        {
          UpdateSelectedNodes();
        }
        else if ("ListItems" == e.ChangedItem.PropertyDescriptor.Name)
        {
          UpdatePropertyGrid();
        }
        else if ("value" == e.ChangedItem.PropertyDescriptor.Name)
        {
          bool bUpdatePG = false;

          foreach (var nextSource in sourcelist)
          {
            if (nextSource.ParentSource != null)
            {
              if (nextSource.TypeName == "column")
              {
                var nextSrcDP = nextSource.GetProperty("value") as McDynPropertyImpl2;
                if (null != nextSrcDP)
                {
                  if (nextSrcDP.SubValuesList != null)
                  {
                    int sourceidx = nextSrcDP.SubValuesList.IndexOf(nextSrcDP.Value);
                    if (sourceidx >= 0)
                    {
                      TreeNode parentnode = null;
                      if (m_mapPropSource2Node.TryGetValue(nextSource.ParentSource, out parentnode))
                      {
                        McXLibNode libParentNode = m_XLibrary.GetLibraryNode((long)parentnode.Tag);
                        if (null != libParentNode)
                        {
                          nextSource.ParentSource.TableSyncIndex = sourceidx;
                          UpdatedNodes.Add(parentnode);
                        }
                      }

                      if (nextSource.ParentSource.SubSources.Count > 1)
                      {
                        foreach (var nextColDef in nextSource.ParentSource.SubSources)
                        {
                          if (nextColDef.ID != nextSource.ID)
                          {
                            var nextColDP = nextColDef.GetProperty("value") as McDynPropertyImpl2;
                            if (null != nextColDP)
                            {
                              if (nextColDP.SubValuesList != null && sourceidx < nextColDP.SubValuesList.Count)
                              {
                                nextColDP.SetValue(nextColDP.SubValuesList[sourceidx]);

                                TreeNode colnode = null;
                                if (m_mapPropSource2Node.TryGetValue(nextColDef, out colnode))
                                {
                                  UpdatedNodes.Add(colnode);
                                }
                              }
                            }
                          }
                        }
                      }

                      bUpdatePG = true;
                      break;
                    }
                  }
                }
              }
            }
          }

          if (bUpdatePG)
          {
            UpdatePropertyGrid();
          }
        }
        else if ("table" == e.ChangedItem.PropertyDescriptor.Name)
        {
          foreach (var nextSource in sourcelist)
          {
            if (nextSource.TypeName == "table")
            {
              int nCurSyncIdx = nextSource.TableSyncIndex;
              if (nextSource.SubSources.Count > 1)
              {
                foreach (var nextColDef in nextSource.SubSources)
                {
                  var nextColDP = nextColDef.GetProperty("value") as McDynPropertyImpl2;
                  if (nextColDP != null && nextColDP.SubValuesList != null && nCurSyncIdx < nextColDP.SubValuesList.Count)
                  {
                    nextColDP.SetValue(nextColDP.SubValuesList[nCurSyncIdx]);

                    TreeNode colnode = null;
                    if (m_mapPropSource2Node.TryGetValue(nextColDef, out colnode))
                    {
                      UpdatedNodes.Add(colnode);
                    }
                  }
                }
              }
              break;
            }
          }

          UpdatePropertyGrid();
        }

        // Writes back every node collected above: the selection plus any table or column nodes
        // changed by syncing.
        UpdateXmlAttributes(UpdatedNodes);
      }
    }

    /// <summary>
    /// Copies source values into the XML element of each given node that has both a source and a
    /// library node. Groups write name; tables write userName and sysName when those attributes
    /// exist, and syncIndex and rowCount, creating those two if missing. Every other element loses
    /// all its attributes and gets one per property, so only attributes with a matching property in
    /// the source remain afterwards.
    /// </summary>
    public void UpdateXmlAttributes(List<TreeNode> UpdatedNodes)
    {
      if (null == UpdatedNodes || UpdatedNodes.Count == 0)
      {
        return;
      }

      foreach (TreeNode nextNode in UpdatedNodes)
      {
        McLibPropertySource nextSource = null;
        if (m_mapNode2PropSource.TryGetValue(nextNode, out nextSource))
        {
          McXLibNode nextLibNode = m_XLibrary.GetLibraryNode((long)nextNode.Tag);
          if (nextLibNode != null && nextLibNode.xNode != null)
          {
            if (nextLibNode.xNode.Name == "group")
            {
              var Name = nextSource.GetProperty("userName") as McDynPropertyImpl2;

              XmlAttribute attributeName = XTool.GetAttribute(nextLibNode.xNode, "name");
              if (null != attributeName && null != Name)
              {
                attributeName.Value = (string)Name.Value;
              }
            }
            else if (nextLibNode.xNode.Name == "table")
            {
              var userName = nextSource.GetProperty("userName") as McDynPropertyImpl2;

              XmlAttribute attributeName = XTool.GetAttribute(nextLibNode.xNode, "userName");
              if (null != attributeName && null != userName)
              {
                attributeName.Value = (string)userName.Value;
              }

              var sysName = nextSource.GetProperty("sysName") as McDynPropertyImpl2;

              XmlAttribute attribSName = XTool.GetAttribute(nextLibNode.xNode, "sysName");
              if (null != attribSName && null != sysName)
              {
                attribSName.Value = (string)sysName.Value;
              }

              int ntblSyncIndex = nextSource.TableSyncIndex;
              XmlAttribute attribSyncIdx = XTool.GetAttribute(nextLibNode.xNode, "syncIndex");
              if (null != attribSyncIdx)
              {
                attribSyncIdx.Value = ntblSyncIndex.ToString(McContext.GetCulture());
              }
              else
              {
                XTool.AddCreateAttribute(nextLibNode.xNode, "syncIndex", ntblSyncIndex.ToString(McContext.GetCulture()));
              }

              int ntblRowCount = nextSource.TableRowCount;
              XmlAttribute attribRowCount = XTool.GetAttribute(nextLibNode.xNode, "rowCount");
              if (null != attribRowCount)
              {
                attribRowCount.Value = ntblRowCount.ToString(McContext.GetCulture());
              }
              else
              {
                XTool.AddCreateAttribute(nextLibNode.xNode, "rowCount", ntblRowCount.ToString(McContext.GetCulture()));
              }
            }
            else
            {
              nextLibNode.xNode.Attributes.RemoveAll();

              var nextDspProps = nextSource.GetProperties();
              foreach (McDynPropertyImpl2 nextDspProp in nextDspProps)
              {
                // Null becomes empty text and booleans are written as lowercase "true"/"false",
                // matching how MakeLibPropertySource reads CheckBox values.
                string sVal = string.Empty;
                if (nextDspProp.Value != null)
                {
                  sVal = Util.ObjectToString(nextDspProp.Value);
                }
                if (nextDspProp.Value is bool)
                {
                  sVal = (bool)nextDspProp.Value ? "true" : "false";
                }

                // The attribute name comes from the property's display name mapped back to a
                // system key; ctrlType, dataType and measureCategory values are display names too
                // and are mapped the same way.
                string sAttribName = McDynPropObject2.UserName2SystemKey(nextDspProp.DisplayName);
                if (sAttribName == "ctrlType" || sAttribName == "dataType" || sAttribName == "measureCategory")
                {
                  sVal = McDynPropObject2.UserName2SystemKey(sVal);
                }
                else if (sAttribName == "measureUnit")
                {
                  // A unit display string is turned back into its unit name by scanning the units
                  // of the current category for a matching string; if none matches, the display
                  // string is written unchanged.
                  var nextCatProp = nextSource.GetProperty("measureCategory") as McDynPropertyImpl2;
                  if (null != nextCatProp)
                  {
                    string sCatVal = McDynPropObject2.UserName2SystemKey(nextCatProp.Value as string);
                    MeasureCategory nextCat = XTool.GetMeasureCategoryFromString(sCatVal);
                    var nextUnitsSet = XTool.GetMeasureCategoryUnitsList(nextCat);
                    foreach (var muName in nextUnitsSet)
                    {
                      if (sVal == UnitUtils.GetUnitString(nextCat, muName, false))
                      {
                        sVal = muName.ToString();
                        break;
                      }
                    }
                  }
                }

                // Empty values are dropped except for value and ListItems, so an empty value
                // attribute is still kept and ListItems is processed even with an empty value.
                if (sVal != string.Empty || sAttribName == "value" || sAttribName == "ListItems")
                {
                  if (sAttribName != "ListItems")
                  {
                    XmlAttribute attribute = XTool.GetAttribute(nextLibNode.xNode, sAttribName);
                    if (null == attribute)
                    {
                      attribute = XTool.AddCreateAttribute(nextLibNode.xNode, sAttribName, sVal);
                    }
                    else
                    {
                      attribute.Value = sVal;
                    }
                  }
                  // ListItems becomes a child element with one item element per entry. An existing
                  // element is emptied and reused; a new one is appended after it has been filled.
                  if (sAttribName == "ListItems" && nextDspProp.SubValuesList != null)
                  {
                    bool bCreateList = false;
                    XmlNode xChilds = nextLibNode.xNode.SelectSingleNode("ListItems");
                    if (null == xChilds)
                    {
                      xChilds = nextLibNode.xNode.OwnerDocument.CreateElement("ListItems");
                      bCreateList = true;
                    }
                    else
                    {
                      xChilds.RemoveAll();
                    }

                    for (int i = 0; i < nextDspProp.SubValuesList.Count; i++)
                    {
                      string sCaption = Util.ObjectToString(nextDspProp.SubValuesList[i]);
                      // Empty captions are skipped, and a single-space caption is skipped only
                      // when it is the last entry: items "a" and " " write only "a", while " " and
                      // "a" write both.
                      if (sCaption != string.Empty)
                      {
                        if (sCaption != " " || i != nextDspProp.SubValuesList.Count - 1)
                        {
                          if (i != nextDspProp.SubValuesList.Count - 1 || sCaption != " ")
                          {
                            XmlNode xCaption = xChilds.OwnerDocument.CreateElement("item");
                            xCaption.InnerText = sCaption;
                            xChilds.AppendChild(xCaption);
                          }
                        }
                      }
                    }

                    if (bCreateList)
                    {
                      nextLibNode.xNode.AppendChild(xChilds);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Refreshes text and icon of every selected node from its source after an edit. Group icons
    /// are left alone; tables have no ctrlType property, so no icon branch matches and their image
    /// is kept. ComboBox icons follow the fixed property.
    /// </summary>
    public void UpdateSelectedNodes()
    {
      List<TreeNode> selNodes = treeViewLibrary.SelectedNodes;
      if (selNodes.Count == 0)
      {
        return;
      }

      treeViewLibrary.BeginUpdate();

      foreach (TreeNode nextNode in selNodes)
      {
        McLibPropertySource nextSource = null;
        if (m_mapNode2PropSource.TryGetValue(nextNode, out nextSource))
        {
          //  Display Name
          var nextDispName = nextSource.GetProperty("userName") as McDynPropertyImpl2;
          if (null != nextDispName)
          {
            nextNode.Text = (string)nextDispName.Value;
          }

          //  icon
          if (nextNode.ImageIndex != (int)CommonImages.IDX_COMMON_COMBIN)
          {
            string sValType = string.Empty;
            var prop = nextSource.GetProperty("ctrlType") as McDynPropertyImpl2;
            if (null != prop)
            {
              sValType = McDynPropObject2.UserName2SystemKey((string)prop.Value);
            }
            if ("EditBox" == sValType)
            {
              nextNode.ImageIndex = (int)CommonImages.IDX_COMMON_MTEXT;
            }
            else if ("CheckBox" == sValType)
            {
              nextNode.ImageIndex = (int)CommonImages.IDX_COMMON_LVLEDT;
            }
            else if ("ComboBox" == sValType)
            {
              bool bFixedVal = false;
              var fProp = nextSource.GetProperty("fixed") as McDynPropertyImpl2;
              if (null != fProp)
              {
                bFixedVal = (bool)fProp.Value;
              }
              if (bFixedVal)
              {
                nextNode.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM_DISABLED;
              }
              else
              {
                nextNode.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM;
              }
            }
            else if ("SystemComboBox" == sValType)
            {
              nextNode.ImageIndex = (int)CommonImages.IDX_COMMON_COMBOXITEM_DISABLED;
            }
            else if ("StaticBox" == sValType)
            {
              nextNode.ImageIndex = (int)CommonImages.IDX_COMMON_RECTANGLESLANT;
            }
            nextNode.SelectedImageIndex = nextNode.ImageIndex;
          }
        }
      }

      treeViewLibrary.EndUpdate();
    }

    /// <summary>
    /// Shows the sources of all selected nodes together in the grid, one slot per selected node in
    /// selection order; a node without a source leaves its slot null. No library or no selection
    /// clears the grid.
    /// </summary>
    public void UpdatePropertyGrid()
    {
      List<TreeNode> selNodes = treeViewLibrary.SelectedNodes;
      if (null == m_XLibrary || selNodes.Count == 0)
      {
        propertyGridAttributes.SelectedObjects = null;
        return;
      }

      McProperties[] plist = new McProperties[selNodes.Count];
      for (int k = 0; k < selNodes.Count; k++)
      {
        TreeNode nextNode = selNodes[k];
        McLibPropertySource nextSource = null;
        if (m_mapNode2PropSource.TryGetValue(nextNode, out nextSource))
        {
          plist[k] = nextSource.DbEntity.ObjectProperties;
        }
      }

      propertyGridAttributes.SelectedObjects = plist;
    }

    /// <summary>
    /// Starts a drag: the selected nodes and their leaf descendants are recorded in
    /// m_hsetSelLibNodeTags and serialized as text for the drag data. Left-button drags move,
    /// right-button drags copy, and Scroll is added so OnDragOver_AutoScroll works. Nothing starts
    /// when no node was serialized. The drop itself uses the recorded tags; the text is only
    /// checked for presence.
    /// </summary>
    private void treeViewLibrary_ItemDrag(object sender, ItemDragEventArgs e)
    {
      List<McXLibNode> list_selNodes = GetSelectedLibNodeList(ref m_hsetSelLibNodeTags);
      if (m_XLibrary == null || list_selNodes == null)
      {
        return;
      }
      string sourcesJSON = string.Empty;
      int nCopiedCount = McXPropLibrary.LibNodes2Text(list_selNodes, ref sourcesJSON);
      if (nCopiedCount > 0)
      {
        DragDropEffects ddEffect = DragDropEffects.Move | DragDropEffects.Scroll;
        if (e.Button == MouseButtons.Right)
        {
          ddEffect = DragDropEffects.Copy | DragDropEffects.Scroll;
        }
        treeViewLibrary.DoDragDrop(sourcesJSON, ddEffect);
      }
    }

    /// <summary>
    /// Decides whether the pointer position accepts the drop; the DragOver handler calls it too.
    /// The effect stays None without drag text or library. Empty space accepts. A node refuses when
    /// it is selected or in the dragged set, and for moves also when any ancestor is, which stops a
    /// group from moving into itself.
    /// </summary>
    private void treeViewLibrary_DragEnter(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.None;

      string text = McXPropLibrary.ReadDragData(e);
      if (null == m_XLibrary || null == text)
      {
        return;
      }

      Point ptDrop = this.treeViewLibrary.PointToClient(new Point(e.X, e.Y));
      TreeViewHitTestInfo hitInfo = this.treeViewLibrary.HitTest(ptDrop);
      if (null == hitInfo)
      {
        return;
      }

      OnDragOver_AutoScroll(hitInfo.Node, ptDrop, e.AllowedEffect);

      if (hitInfo.Node != null)
      {
        if (hitInfo.Node.IsSelected)
        {
          //Cannot drag a selected node onto itself
          return;
        }
        if (m_hsetSelLibNodeTags.Contains((long)hitInfo.Node.Tag))
        {
          //Cannot drag a selected node onto itself
          return;
        }
        for (TreeNode ancestor = hitInfo.Node.Parent; null != ancestor; ancestor = ancestor.Parent)
        {
          if ((int)DragDropEffects.Move == ((int)e.AllowedEffect & (int)DragDropEffects.Move) &&
            (ancestor.IsSelected || m_hsetSelLibNodeTags.Contains((long)ancestor.Tag)))
          {
            //Cannot move a selected node into its own subtree
            return;
          }
        }
      }

      e.Effect = e.AllowedEffect;
    }

    /// <summary>
    /// Scrolls while dragging near the tree edges, only when Scroll is allowed and a node is under
    /// the pointer. Within 16 pixels of the top the previous sibling, or failing that the previous
    /// visible node, is brought into view; within 16 pixels of the bottom the next one. Returns
    /// false when it did nothing.
    /// </summary>
    private bool OnDragOver_AutoScroll(TreeNode overNode, Point ptDrop,
      DragDropEffects Effect)
    {
      if (null == overNode || (int)DragDropEffects.Scroll != ((int)Effect & (int)DragDropEffects.Scroll))
      {
        return false;
      }

      overNode.EnsureVisible();

      if (ptDrop.Y < 16)
      {
        if (null != overNode.PrevNode && !overNode.PrevNode.IsVisible)
        {
          overNode.PrevNode.EnsureVisible();
        }
        else if (null != overNode.PrevVisibleNode && !overNode.PrevVisibleNode.IsVisible)
        {
          overNode.PrevVisibleNode.EnsureVisible();
        }
      }
      else if (ptDrop.Y > (treeViewLibrary.Height - 16))
      {
        if (null != overNode.NextNode && !overNode.NextNode.IsVisible)
        {
          overNode.NextNode.EnsureVisible();
        }
        else if (null != overNode.NextVisibleNode && !overNode.NextVisibleNode.IsVisible)
        {
          overNode.NextVisibleNode.EnsureVisible();
        }
      }

      return true;
    }

    private void treeViewLibrary_DragOver(object sender, DragEventArgs e)
    {
      treeViewLibrary_DragEnter(sender, e);
    }

    /// <summary>
    /// Records the effect and target, then starts timerOnDrop so the XML work runs after the drag
    /// operation has returned. A hit on a group is the target; a hit on any other node, tables
    /// included, uses its parent, which is null for a top-level node. A drop outside nodes leaves
    /// the target null.
    /// </summary>
    private void treeViewLibrary_DragDrop(object sender, DragEventArgs e)
    {
      m_DragDropEffect = e.Effect;
      m_nodeDragDropTarget = null;

      string text = McXPropLibrary.ReadDragData(e);
      if (null == m_XLibrary || null == text || 0 == m_hsetSelLibNodeTags.Count)
      {
        return;
      }

      Point ptDrop = this.treeViewLibrary.PointToClient(new Point(e.X, e.Y));
      TreeViewHitTestInfo hitInfo = this.treeViewLibrary.HitTest(ptDrop);
      if (null == hitInfo)
      {
        return;
      }
      if (hitInfo.Node != null)
      {
        m_nodeDragDropTarget = hitInfo.Node;
        if (hitInfo.Node.ImageIndex != (int)CommonImages.IDX_COMMON_COMBIN)
        {
          //Cannot drop node on a prop item
          m_nodeDragDropTarget = hitInfo.Node.Parent;
        }
      }

      timerOnDrop.Start();
    }

    /// <summary>
    /// The timer is stopped first so the drop runs once. DropProcessing and the expanded-state
    /// helpers read UniqueId attributes, so it runs between InitializeUniqueId and RemoveUniqueId.
    /// </summary>
    private void timerOnDrop_Tick(object sender, EventArgs e)
    {
      timerOnDrop.Stop();

      if (0 == m_hsetSelLibNodeTags.Count || 0 == m_DragDropEffect)
      {
        return;
      }

      m_XLibrary.InitializeUniqueId();
      DropProcessing();
      m_XLibrary.RemoveUniqueId();
    }

    /// <summary>
    /// Copies or moves the XML of the recorded nodes under the target and rebuilds everything.
    /// Descendants are removed from the set first because CloneNode(true) carries them along with
    /// their ancestor: with group G and its props P1 and P2 all recorded, only G is cloned. Clones
    /// are appended in ascending tag order. Expanded state and top node are saved by UniqueId, the
    /// library is reloaded over the same document, and the tree is rebuilt and restored.
    /// </summary>
    private void DropProcessing()
    {
      long lNewDstParentTag = (null != m_nodeDragDropTarget) ? (long)m_nodeDragDropTarget.Tag : 0;

      // If the target's tag does not resolve to a library node the drop is abandoned before
      // anything changes.
      McXLibNode nwNode = m_XLibrary.GetLibraryNode(lNewDstParentTag);
      if (null == nwNode)
      {
        return;
      }

      List<long> lst_SelLibNodeTags = m_hsetSelLibNodeTags.ToList();
      //Exclude nested when move/copy
      for (int k = 0; k < lst_SelLibNodeTags.Count; k++)
      {
        long lnt = lst_SelLibNodeTags[k];
        McXLibNode nextLibNode = m_XLibrary.GetLibraryNode(lnt);
        ExcludeSubNodes(nextLibNode);
      }
      if (0 == m_hsetSelLibNodeTags.Count)
      {
        return;
      }
      lst_SelLibNodeTags.Clear();
      lst_SelLibNodeTags = m_hsetSelLibNodeTags.ToList();
      m_hsetSelLibNodeTags.Clear();
      lst_SelLibNodeTags.Sort();

      //  Change select top node
      m_hsetExpandedNodesUIds.Clear();
      SaveNodesExpandedState(treeViewLibrary.Nodes);
      m_sUIdTopNode = string.Empty;
      if (null != treeViewLibrary.TopNode)
      {
        var treeVTopLibNode = m_XLibrary.GetLibraryNode((long)treeViewLibrary.TopNode.Tag);
        if (null != treeVTopLibNode)
        {
          m_sUIdTopNode = XTool.GetAttributeValue(treeVTopLibNode.xNode, "UniqueId");
        }
      }

      for (int k = 0; k < lst_SelLibNodeTags.Count; k++)
      {
        long srcNodeTag = lst_SelLibNodeTags[k];
        McXLibNode src = m_XLibrary.GetLibraryNode(srcNodeTag);
        if (null != src)
        {
          // For copies the clone gets free names and a UniqueId ending in "c"; for moves the clone
          // keeps its names, and the original element is emptied and detached after the clone has
          // been appended.
          XmlNode srcClone = src.xNode.CloneNode(true);
          if (null != srcClone)
          {
            if ((int)DragDropEffects.Copy == ((int)m_DragDropEffect & (int)DragDropEffects.Copy))
            {
              UpdateNamesAtClonedNode(srcClone);
            }
            nwNode.xNode.AppendChild(srcClone);
          }
          if ((int)DragDropEffects.Move == ((int)m_DragDropEffect & (int)DragDropEffects.Move))
          {
            src.xNode.RemoveAll();
            src.xNode.ParentNode.RemoveChild(src.xNode);
          }
        }
      }

      {
        // A new library object is built over the same document and root and reloaded; if reloading
        // reports failure the method returns before the old library is disposed or the tree is
        // rebuilt.
        McXPropLibrary xPLibReload = new McXPropLibrary(m_XLibrary.Doc, m_XLibrary.Root);
        if (!XTool.ReloadLibraryXml(xPLibReload))
        {
          return;
        }

        m_XLibrary.Dispose();
        m_XLibrary = xPLibReload;

        treeViewLibrary.BeginUpdate();

        InitLibraryPropTree(false);

        // Expansion is restored before the top node is chosen, so the remembered first visible
        // node is reachable when scrolled to.
        RestoreNodesExpandedState(treeViewLibrary.Nodes);

        if (treeViewLibrary.Nodes.Count > 0 && m_sUIdTopNode != string.Empty)
        {
          TreeNode treeNT = GetNodeByUniqueId(treeViewLibrary.Nodes, m_sUIdTopNode);
          if (treeViewLibrary.TopNode != treeNT)
          {
            treeViewLibrary.TopNode = treeNT;
          }
        }

        m_hsetExpandedNodesUIds.Clear();
        m_sUIdTopNode = string.Empty;

        treeViewLibrary.EndUpdate();
      }
    }

    /// <summary>
    /// Collects the UniqueIds of expanded nodes, children before parents, into
    /// m_hsetExpandedNodesUIds and returns how many expanded nodes were found at this level; counts
    /// from the recursive calls are not added.
    /// </summary>
    private int SaveNodesExpandedState(TreeNodeCollection Nodes)
    {
      if (null == Nodes || Nodes.Count == 0)
      {
        return 0;
      }

      int nCount = 0;

      foreach (TreeNode nextNode in Nodes)
      {
        SaveNodesExpandedState(nextNode.Nodes);
        if (nextNode.IsExpanded)
        {
          McXLibNode nextLibNode = m_XLibrary.GetLibraryNode((long)nextNode.Tag);
          if (null != nextLibNode)
          {
            string uid = XTool.GetAttributeValue(nextLibNode.xNode, "UniqueId");
            m_hsetExpandedNodesUIds.Add(uid);
            nCount++;
          }
        }
      }

      return nCount;
    }

    /// <summary>
    /// Expands nodes whose UniqueId, without a trailing "c", was saved, so a copy with id "Xc"
    /// opens like its source "X". Children are handled before parents. Returns the number expanded
    /// at this level.
    /// </summary>
    private int RestoreNodesExpandedState(TreeNodeCollection Nodes)
    {
      if (null == Nodes || Nodes.Count == 0)
      {
        return 0;
      }

      int nCount = 0;

      foreach (TreeNode nextNode in Nodes)
      {
        RestoreNodesExpandedState(nextNode.Nodes);
        McXLibNode nextLibNode = m_XLibrary.GetLibraryNode((long)nextNode.Tag);
        if (null != nextLibNode)
        {
          string uid = XTool.GetAttributeValue(nextLibNode.xNode, "UniqueId");
          if (uid.EndsWith("c"))
          {
            uid = uid.Remove(uid.Length - 1);
          }
          if (m_hsetExpandedNodesUIds.Contains(uid))
          {
            nextNode.Expand();
            nCount++;
          }
        }
      }

      return nCount;
    }

    /// <summary>
    /// Depth-first search that checks a node's children before the node itself; returns the first
    /// node whose UniqueId matches, or null.
    /// </summary>
    private TreeNode GetNodeByUniqueId(TreeNodeCollection Nodes, string sUniqueId)
    {
      if (null == Nodes || Nodes.Count == 0)
      {
        return null;
      }

      foreach (TreeNode nextNode in Nodes)
      {
        TreeNode treeNT = GetNodeByUniqueId(nextNode.Nodes, sUniqueId);
        if (null != treeNT)
        {
          return treeNT;
        }

        McXLibNode nextLibNode = m_XLibrary.GetLibraryNode((long)nextNode.Tag);
        if (null != nextLibNode)
        {
          string uid = XTool.GetAttributeValue(nextLibNode.xNode, "UniqueId");
          if (uid == sUniqueId)
          {
            return nextNode;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Gives a cloned element and its descendants new identities before a copy: UniqueId gets "c"
    /// appended, and names are replaced by free ones from the library. Only group, table and prop
    /// elements are renamed and descended into; any other element, such as ListItems, returns false
    /// and its children are left untouched.
    /// </summary>
    private bool UpdateNamesAtClonedNode(XmlNode xNode)
    {
      if (null == xNode || null == m_XLibrary)
      {
        return false;
      }

      XmlAttribute attribUniqueId = XTool.GetAttribute(xNode, "UniqueId");
      if (null != attribUniqueId)
      {
        attribUniqueId.Value += "c";
      }

      if ("group" == xNode.Name)
      {
        XmlAttribute attribName = XTool.GetAttribute(xNode, "name");
        if (null != attribName)
        {
          attribName.Value = m_XLibrary.GetFreeGroupDisplayName(attribName.Value);
        }
        else
        {
          XTool.AddCreateAttribute(xNode, "name", m_XLibrary.GetFreeGroupDisplayName(string.Empty));
        }
      }
      else if ("table" == xNode.Name)
      {
        XmlAttribute attribSysName = XTool.GetAttribute(xNode, "sysName");
        if (null != attribSysName)
        {
          attribSysName.Value = m_XLibrary.GetFreePropertySystemName(attribSysName.Value);
        }
        else
        {
          XTool.AddCreateAttribute(xNode, "sysName", m_XLibrary.GetFreePropertySystemName("table"));
        }
        XmlAttribute attribDisplName = XTool.GetAttribute(xNode, "userName");
        if (null != attribDisplName)
        {
          attribDisplName.Value = m_XLibrary.GetFreeTableDisplayName(attribDisplName.Value);
        }
        else
        {
          XTool.AddCreateAttribute(xNode, "userName", m_XLibrary.GetFreeTableDisplayName(string.Empty));
        }
      }
      else if ("prop" == xNode.Name)
      {
        XmlAttribute attribSysName = XTool.GetAttribute(xNode, "sysName");
        if (null != attribSysName)
        {
          attribSysName.Value = m_XLibrary.GetFreePropertySystemName(attribSysName.Value);
        }
        else
        {
          XTool.AddCreateAttribute(xNode, "sysName", m_XLibrary.GetFreePropertySystemName(string.Empty));
        }
        XmlAttribute attribDisplName = XTool.GetAttribute(xNode, "userName");
        if (null != attribDisplName)
        {
          attribDisplName.Value = m_XLibrary.GetFreePropertyDisplayName(attribDisplName.Value);
        }
        else
        {
          XTool.AddCreateAttribute(xNode, "userName", m_XLibrary.GetFreePropertyDisplayName(string.Empty));
        }
      }
      else
      {
        return false;
      }

      if (xNode.HasChildNodes)
      {
        foreach (XmlNode xChildNode in xNode.ChildNodes)
        {
          UpdateNamesAtClonedNode(xChildNode);
        }
      }

      return true;
    }

    /// <summary>
    /// Removes the tags of all descendants of the node from m_hsetSelLibNodeTags and returns how
    /// many tags remain.
    /// </summary>
    private int ExcludeSubNodes(McXLibNode libNode)
    {
      foreach (McXLibNode nextNode in libNode.SubNodes)
      {
        m_hsetSelLibNodeTags.Remove(nextNode.tag);
        ExcludeSubNodes(nextNode);
      }

      return m_hsetSelLibNodeTags.Count;
    }

    /// <summary>
    /// Clears the given set and refills it with the tags of the selected nodes and of their leaf
    /// descendants, returning the matching library nodes without duplicates. Intermediate nodes
    /// between a selected node and its leaves are not included. Returns null when there is no
    /// library, no selection or no tag resolves to a library node.
    /// </summary>
    private List<McXLibNode> GetSelectedLibNodeList(ref HashSet<long> hsetProcessNodes)
    {
      hsetProcessNodes.Clear();

      List<TreeNode> selNodes = treeViewLibrary.SelectedNodes;

      if (null == m_XLibrary || selNodes.Count == 0)
      {
        return null;
      }

      List<TreeNode> chldlist = new List<TreeNode>();
      for (int i = 0; i < selNodes.Count; i++)
      {
        List<TreeNode> subchldlist = GetChildrenNodesRecursive(selNodes[i]);
        chldlist.AddRange(subchldlist);
      }
      if (chldlist.Count > 0)
      {
        selNodes.AddRange(chldlist);
      }

      List<McXLibNode> selLibNodes = null;
      for (int k = 0; k < selNodes.Count; k++)
      {
        TreeNode nextNode = selNodes[k];
        long lnt = (long)nextNode.Tag;
        if (!hsetProcessNodes.Contains(lnt))
        {
          hsetProcessNodes.Add(lnt);
          McXLibNode nextLibNode = m_XLibrary.GetLibraryNode(lnt);
          if (null != nextLibNode)
          {
            if (null == selLibNodes)
            {
              selLibNodes = new List<McXLibNode>();
            }
            selLibNodes.Add(nextLibNode);
          }
        }
      }

      return selLibNodes;
    }

    /// <summary>
    /// Returns the leaves of a subtree; a node without children returns itself. For group G holding
    /// subgroup S with prop P1, plus prop P2, the result is P1, P2, and neither G nor S is
    /// included.
    /// </summary>
    private List<TreeNode> GetChildrenNodesRecursive(TreeNode nodeTop)
    {
      List<TreeNode> list = new List<TreeNode>();

      if (null == nodeTop)
      {
        return list;
      }

      foreach (TreeNode nextNode in nodeTop.Nodes)
      {
        List<TreeNode> sublist = GetChildrenNodesRecursive(nextNode);
        if (sublist.Count > 0)
        {
          list.AddRange(sublist);
        }
        else
        {
          list.Add(nextNode);
        }
      }

      if (nodeTop.Nodes.Count == 0)
      {
        list.Add(nodeTop);
      }

      return list;
    }

    /// <summary>
    /// Each add button passes a type; OnAddNewLibraryNode turns group and table into their own
    /// elements and the control types into prop elements.
    /// </summary>
    private void toolStripButtonAddGroup_Click(object sender, EventArgs e)
    {
      OnAddNewLibraryNode("group");
    }

    private void toolStripButtonAddTable_Click(object sender, EventArgs e)
    {
      OnAddNewLibraryNode("table");
    }

    private void toolStripButtonAddEditBox_Click(object sender, EventArgs e)
    {
      OnAddNewLibraryNode("EditBox");
    }

    private void toolStripButtonAddCheckBox_Click(object sender, EventArgs e)
    {
      OnAddNewLibraryNode("CheckBox");
    }

    private void toolStripButtonAddCombobox_Click(object sender, EventArgs e)
    {
      OnAddNewLibraryNode("ComboBox");
    }

    private void toolStripButtonEraseSelected_Click(object sender, EventArgs e)
    {
      OnEraseLibraryNodes(treeViewLibrary.SelectedNodes);
    }

    /// <summary>
    /// Removes the given nodes from the XML, the library, both maps and the tree. Selection first
    /// moves to the next sibling of the last node, or to its previous sibling, so a neighbour stays
    /// selected when there is one; the grid is refreshed at the end. Returns false for a null or
    /// empty list.
    /// </summary>
    private bool OnEraseLibraryNodes(List<TreeNode> Nodes)
    {
      if (null == Nodes)
      {
        return false;
      }
      if (Nodes.Count == 0)
      {
        return false;
      }

      treeViewLibrary.BeginUpdate();

      TreeNode trNextSelected = Nodes[Nodes.Count - 1].NextNode;
      if (null == trNextSelected)
      {
        trNextSelected = Nodes[Nodes.Count - 1].PrevNode;
      }
      treeViewLibrary.SelectedNode = trNextSelected;

      foreach (TreeNode nextNode in Nodes)
      {
        McXLibNode nextLibNode = m_XLibrary.GetLibraryNode((long)nextNode.Tag);
        if (null != nextLibNode)
        {
          if (null != nextLibNode.xNode.ParentNode)
          {
            nextLibNode.xNode.ParentNode.RemoveChild(nextLibNode.xNode);
          }
          m_XLibrary.RemoveLibraryNode(nextLibNode);
        }
        McLibPropertySource nextSource = null;
        if (m_mapNode2PropSource.TryGetValue(nextNode, out nextSource))
        {
          nextSource.UnLink();
          m_mapNode2PropSource.Remove(nextNode);
          m_mapPropSource2Node.Remove(nextSource);
        }
        nextNode.Remove();
      }

      treeViewLibrary.EndUpdate();

      if (null != treeViewLibrary.SelectedNode)
      {
        treeViewLibrary.SelectedNode.EnsureVisible();
      }

      UpdatePropertyGrid();

      return true;
    }

    /// <summary>
    /// Adds a node of the given type under the nearest suitable ancestor of the selection, creates
    /// its XML with default attributes, registers it with the library, the maps and the tree, and
    /// selects it. Returns false for an unknown type or when creation fails.
    /// </summary>
    private bool OnAddNewLibraryNode(string sNodeType)
    {
      string[] sValidTypes = { "group", "table", "EditBox", "CheckBox", "ComboBox" };
      if (!sValidTypes.Contains(sNodeType))
      {
        return false;
      }
      bool bGroup = ("group" == sNodeType);
      bool btable = ("table" == sNodeType);

      // Walks up from the selection to the first group; a table ends the walk only when adding a
      // ComboBox, which becomes a column. For an EditBox added under a table in group G the parent
      // is G, while a ComboBox goes into the table. No group found means the new element goes
      // under Root.
      TreeNode nwNodeParent = treeViewLibrary.SelectedNode;
      while (null != nwNodeParent)
      {
        if (nwNodeParent.ImageIndex == (int)CommonImages.IDX_COMMON_COMBIN)
        {
          break;
        }
        else if (nwNodeParent.ImageIndex == (int)CommonImages.IDX_COMMON_CUSTOMUNITSETTINGS)
        {
          if ("ComboBox" == sNodeType)
          {
            break;
          }

          nwNodeParent = nwNodeParent.Parent;
          continue;
        }
        else
        {
          nwNodeParent = nwNodeParent.Parent;
        }
      }

      XmlNode nwXmlNode = m_XLibrary.Doc.CreateElement((bGroup || btable) ? (sNodeType) : ("prop"));
      // Group and table names come from the library's GetFree helpers. A new table starts with
      // rowCount 2 and syncIndex 0; a new prop gets dataType bool for CheckBox and string
      // otherwise, plus depend None.
      if (bGroup)
      {
        //Name attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "name", m_XLibrary.GetFreeGroupDisplayName(string.Empty));
      }
      else if (btable)
      {
        //sysName attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "sysName", m_XLibrary.GetFreePropertySystemName("table"));
        //userName attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "userName", m_XLibrary.GetFreeTableDisplayName(string.Empty));
        //rowCount attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "rowCount", "2");
        //syncIndex attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "syncIndex", "0");
      }
      else
      {
        //sysName attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "sysName", m_XLibrary.GetFreePropertySystemName(string.Empty));
        //displName attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "userName", m_XLibrary.GetFreePropertyDisplayName(string.Empty));
        //ctrlType attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "ctrlType", sNodeType);
        //dataType attribute --------->
        XTool.AddCreateAttribute(nwXmlNode, "dataType", ("CheckBox" == sNodeType) ? ("bool") : ("string"));
        //depend attribute (default - none)
        XTool.AddCreateAttribute(nwXmlNode, "depend", McDynPropertyImpl2.DependTypes.None.ToString());
        // fixed true and an empty maxCount are written for ComboBox only.
        if ("ComboBox" == sNodeType)
        {
          //fixed attribute (default - true) ComboBox only
          XTool.AddCreateAttribute(nwXmlNode, "fixed", "true");
          //maxCount attribute (default - empty) ComboBox only
          XTool.AddCreateAttribute(nwXmlNode, "maxCount", string.Empty);
        }
        // Default value: "true" for CheckBox, the first sample item for ComboBox, empty for
        // EditBox.
        if ("CheckBox" == sNodeType)
        {
          XTool.AddCreateAttribute(nwXmlNode, "value", "true");
        }
        else if ("ComboBox" == sNodeType)
        {
          XTool.AddCreateAttribute(nwXmlNode, "value", Properties.Resources.IDS_STRING + "1");
        }
        else
        {
          XTool.AddCreateAttribute(nwXmlNode, "value", string.Empty);
        }

        // A ComboBox gets sample items IDS_STRING plus 1..n. Outside a table n is 2. Inside a
        // table n is the table's rowCount; a missing, unparseable or below-1 rowCount is treated
        // as 2 and written to the table. If syncIndex is in range, value is written again with the
        // synced item: rowCount 3 and syncIndex 1 give three items and value IDS_STRING plus "2".
        if ("ComboBox" == sNodeType)
        {
          int nCountSubItems = 2;
          List<string> listSubItems = new List<string>();

          if (null != nwNodeParent)
          {
            if (nwNodeParent.ImageIndex == (int)CommonImages.IDX_COMMON_CUSTOMUNITSETTINGS)
            {
              McXLibNode nextLibNode = m_XLibrary.GetLibraryNode((long)nwNodeParent.Tag);
              if (null == nextLibNode.xNode)
              {
                return false;
              }

              string stblRowCount = XTool.GetAttributeValue(nextLibNode.xNode, "rowCount");
              string stblSyncIndex = XTool.GetAttributeValue(nextLibNode.xNode, "syncIndex");

              int nRowCount = 0;
              if (!int.TryParse(stblRowCount, out nRowCount))
              {
                nRowCount = -1;
              }
              if (nRowCount < 1)
              {
                nRowCount = nCountSubItems;
                XTool.AddCreateAttribute(nextLibNode.xNode, "rowCount", nCountSubItems.ToString(McContext.GetCulture()));
              }
              nCountSubItems = nRowCount;

              if (stblSyncIndex != string.Empty)
              {
                int nSyncIndValue = -1;
                if (int.TryParse(stblSyncIndex, out nSyncIndValue))
                {
                  if (nSyncIndValue > -1 && nSyncIndValue < nCountSubItems)
                  {
                    XTool.AddCreateAttribute(nwXmlNode, "value", Properties.Resources.IDS_STRING + (nSyncIndValue + 1).ToString(McContext.GetCulture()));
                  }
                }
              }
            }
          }

          for (int nCnt = 1; nCnt <= nCountSubItems; nCnt++)
          {
            listSubItems.Add(Properties.Resources.IDS_STRING + nCnt.ToString(McContext.GetCulture()));
          }
          //Item attributes for ComboBox
          XTool.AddCreateSubItems(nwXmlNode, listSubItems.ToArray());
        }
      }

      // If the parent tree node has no library node the element goes under Root and the tree node
      // is added at top level instead.
      if (null == nwNodeParent)
      {
        m_XLibrary.Root.AppendChild(nwXmlNode);
      }
      else
      {
        McXLibNode parentLibNode = m_XLibrary.GetLibraryNode((long)nwNodeParent.Tag);
        if (null != parentLibNode)
        {
          parentLibNode.xNode.AppendChild(nwXmlNode);
        }
        else
        {
          nwNodeParent = null;
          m_XLibrary.Root.AppendChild(nwXmlNode);
        }
      }

      // A library node of the matching kind wraps the element and is registered with the library
      // before the tree node and source are built, because MakeLibPropertySource reads from it.
      McXLibNode nwLibNode = new McXLibNode();
      if (bGroup)
      {
        nwLibNode.InitGroupNode(nwXmlNode, m_XLibrary);
      }
      else if (btable)
      {
        nwLibNode.InitTableNode(nwXmlNode, m_XLibrary);
      }
      else
      {
        nwLibNode.InitPropNode(nwXmlNode, m_XLibrary);
      }
      m_XLibrary.AddLibraryNode(nwLibNode);

      TreeNode nwTreeNode = null;
      McLibPropertySource nwProperty = null;
      bool bOK = MakeLibPropertySource(nwLibNode, nwNodeParent, out nwTreeNode, out nwProperty);
      if (!bOK)
      {
        return false;
      }

      treeViewLibrary.BeginUpdate();

      if (null == nwNodeParent)
      {
        treeViewLibrary.Nodes.Add(nwTreeNode);
      }
      else
      {
        nwNodeParent.Nodes.Add(nwTreeNode);
      }

      treeViewLibrary.SelectedNode = nwTreeNode;

      treeViewLibrary.EndUpdate();

      nwTreeNode.EnsureVisible();

      // Called directly with the new node so the grid shows its properties.
      treeViewLibrary_AfterSelect(treeViewLibrary, new TreeViewEventArgs(nwTreeNode));

      return true;
    }

    /// <summary>
    /// Ctrl+C records the selected nodes and their leaf descendants. Ctrl+V, anchored on the
    /// selected node, copies them synchronously into that group or into the parent of another node.
    /// The copied UniqueIds are noted first and looked up after DropProcessing, because the old
    /// tags came from the library instance that DropProcessing replaces; the copy set then points
    /// at the same source nodes, so Ctrl+V can be repeated.
    /// </summary>
    private void treeViewLibrary_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.C && e.Control)
      {
        List<McXLibNode> list_selNodes = GetSelectedLibNodeList(ref m_hsetCopiedLibNodeTags);
        return;
      }
      if (e.KeyCode == Keys.V && e.Control)
      {
        if (m_hsetCopiedLibNodeTags.Count > 0)
        {
          if (null != treeViewLibrary.SelectedNode && null != m_XLibrary)
          {
            // The UniqueIds are read after InitializeUniqueId and looked up again before
            // RemoveUniqueId, so both steps stay inside that bracket.
            m_XLibrary.InitializeUniqueId();

            m_hsetUniqueIds.Clear();
            m_hsetSelLibNodeTags.Clear();
            foreach (long nextLTag in m_hsetCopiedLibNodeTags)
            {
              m_hsetSelLibNodeTags.Add(nextLTag);
              McXLibNode lNode = m_XLibrary.GetLibraryNode(nextLTag);
              string sUnId = XTool.GetAttributeValue(lNode.xNode, "UniqueId");
              m_hsetUniqueIds.Add(sUnId);
            }
            foreach (long nextLTag in m_hsetCopiedLibNodeTags)
            {
              m_hsetSelLibNodeTags.Add(nextLTag);
            }
            m_DragDropEffect = DragDropEffects.Copy;
            m_nodeDragDropTarget = treeViewLibrary.SelectedNode;
            if (m_nodeDragDropTarget.ImageIndex != (int)CommonImages.IDX_COMMON_COMBIN)
            {
              //Cannot drop node on a prop item
              m_nodeDragDropTarget = m_nodeDragDropTarget.Parent;
            }

            DropProcessing();
            m_hsetCopiedLibNodeTags.Clear();

            foreach (string nextUId in m_hsetUniqueIds)
            {
              // -1 means no node has that UniqueId in the reloaded library; such entries drop out
              // of the copy set.
              long lCopid = m_XLibrary.GetPropertyTag4UniqueId(nextUId);
              if (-1 != lCopid)
              {
                m_hsetCopiedLibNodeTags.Add(lCopid);
              }
            }

            m_XLibrary.RemoveUniqueId();
          }

        }
      }
    }

    /// <summary>
    /// Disposes the designer container, and with it both timers, before the base form cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the controls with the standard ComponentResourceManager. The constructor builds the
    /// form with McInitializeComponent, which creates the same controls and handlers but reads
    /// resources through McCompResMan.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(DynPropLibraryForm));
      this.buttonOk = new Button();
      this.buttonCancel = new Button();
      this.toolStripBottom = new McToolStrip();
      this.toolStripButtonHelp = new ToolStripButton();
      this.splitContainer1 = new SplitContainer();
      this.toolStripTools = new McToolStrip();
      this.toolStripButtonAddGroup = new ToolStripButton();
      this.toolStripButtonAddTable = new ToolStripButton();
      this.toolStripButtonAddEditBox = new ToolStripButton();
      this.toolStripButtonAddCheckBox = new ToolStripButton();
      this.toolStripButtonAddCombobox = new ToolStripButton();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.toolStripButtonEraseSelected = new ToolStripButton();
      this.toolStripFind = new McToolStrip();
      this.toolStripButtonBackResult = new ToolStripButton();
      this.toolStripButtonNextResult = new ToolStripButton();
      this.labelFoundResult = new Label();
      this.textBoxFindTemplate = new TextBox();
      this.labelFind = new Label();
      this.treeViewLibrary = new McTreeViewEx();
      this.propertyGridAttributes = new Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid();
      this.timerLibrary = new Timer(this.components);
      this.timerOnDrop = new Timer(this.components);
      this.toolStripBottom.SuspendLayout();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.toolStripTools.SuspendLayout();
      this.toolStripFind.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
      // 
      // toolStripBottom
      // 
      resources.ApplyResources(this.toolStripBottom, "toolStripBottom");
      this.toolStripBottom.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStripBottom.Items.AddRange(new ToolStripItem[] { this.toolStripButtonHelp });
      this.toolStripBottom.Location = new Point(9, 566);
      this.toolStripBottom.Name = "toolStripBottom";
      // 
      // toolStripButtonHelp
      // 
      this.toolStripButtonHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
      this.toolStripButtonHelp.Name = "toolStripButtonHelp";
      this.toolStripButtonHelp.Click += new EventHandler(this.toolStripButtonHelp_Click);
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel1.Controls.Add(this.toolStripTools);
      this.splitContainer1.Panel1.Controls.Add(this.toolStripFind);
      this.splitContainer1.Panel1.Controls.Add(this.labelFoundResult);
      this.splitContainer1.Panel1.Controls.Add(this.textBoxFindTemplate);
      this.splitContainer1.Panel1.Controls.Add(this.labelFind);
      this.splitContainer1.Panel1.Controls.Add(this.treeViewLibrary);
      this.splitContainer1.Panel2.Controls.Add(this.propertyGridAttributes);
      // 
      // toolStripTools
      // 
      resources.ApplyResources(this.toolStripTools, "toolStripTools");
      this.toolStripTools.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStripTools.Items.AddRange(new ToolStripItem[] {
        this.toolStripButtonAddGroup,
        this.toolStripButtonAddTable,
        this.toolStripButtonAddEditBox,
        this.toolStripButtonAddCheckBox,
        this.toolStripButtonAddCombobox,
        this.toolStripSeparator1,
        this.toolStripButtonEraseSelected });
      this.toolStripTools.Location = new Point(3, 28);
      this.toolStripTools.Name = "toolStripTools";
      // 
      // toolStripButtonAddGroup
      // 
      this.toolStripButtonAddGroup.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddGroup, "toolStripButtonAddGroup");
      this.toolStripButtonAddGroup.Name = "toolStripButtonAddGroup";
      this.toolStripButtonAddGroup.Click += new EventHandler(this.toolStripButtonAddGroup_Click);
      // 
      // toolStripButtonAddTable
      // 
      this.toolStripButtonAddTable.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddTable, "toolStripButtonAddTable");
      this.toolStripButtonAddTable.Name = "toolStripButtonAddTable";
      this.toolStripButtonAddTable.Click += new EventHandler(this.toolStripButtonAddTable_Click);
      // 
      // toolStripButtonAddEditBox
      // 
      this.toolStripButtonAddEditBox.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddEditBox, "toolStripButtonAddEditBox");
      this.toolStripButtonAddEditBox.Name = "toolStripButtonAddEditBox";
      this.toolStripButtonAddEditBox.Click += new EventHandler(this.toolStripButtonAddEditBox_Click);
      // 
      // toolStripButtonAddCheckBox
      // 
      this.toolStripButtonAddCheckBox.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddCheckBox, "toolStripButtonAddCheckBox");
      this.toolStripButtonAddCheckBox.Name = "toolStripButtonAddCheckBox";
      this.toolStripButtonAddCheckBox.Click += new EventHandler(this.toolStripButtonAddCheckBox_Click);
      // 
      // toolStripButtonAddCombobox
      // 
      this.toolStripButtonAddCombobox.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddCombobox, "toolStripButtonAddCombobox");
      this.toolStripButtonAddCombobox.Name = "toolStripButtonAddCombobox";
      this.toolStripButtonAddCombobox.Click += new EventHandler(this.toolStripButtonAddCombobox_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripButtonEraseSelected
      // 
      this.toolStripButtonEraseSelected.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonEraseSelected, "toolStripButtonEraseSelected");
      this.toolStripButtonEraseSelected.Name = "toolStripButtonEraseSelected";
      this.toolStripButtonEraseSelected.Click += new EventHandler(this.toolStripButtonEraseSelected_Click);
      // 
      // toolStripFind
      // 
      resources.ApplyResources(this.toolStripFind, "toolStripFind");
      this.toolStripFind.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStripFind.Items.AddRange(new ToolStripItem[] {
        this.toolStripButtonBackResult,
        this.toolStripButtonNextResult });
      this.toolStripFind.Location = new Point(183, 3);
      this.toolStripFind.Name = "toolStripFind";
      // 
      // toolStripButtonBackResult
      // 
      this.toolStripButtonBackResult.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonBackResult, "toolStripButtonBackResult");
      this.toolStripButtonBackResult.Name = "toolStripButtonBackResult";
      this.toolStripButtonBackResult.Click += new EventHandler(this.toolStripButtonBackResult_Click);
      // 
      // toolStripButtonNextResult
      // 
      this.toolStripButtonNextResult.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonNextResult, "toolStripButtonNextResult");
      this.toolStripButtonNextResult.Name = "toolStripButtonNextResult";
      this.toolStripButtonNextResult.Click += new EventHandler(this.toolStripButtonNextResult_Click);
      // 
      // labelFoundResult
      // 
      resources.ApplyResources(this.labelFoundResult, "labelFoundResult");
      this.labelFoundResult.Name = "labelFoundResult";
      // 
      // textBoxFindTemplate
      // 
      resources.ApplyResources(this.textBoxFindTemplate, "textBoxFindTemplate");
      this.textBoxFindTemplate.Name = "textBoxFindTemplate";
      this.textBoxFindTemplate.TextChanged += new EventHandler(this.textBoxFindTemplate_TextChanged);
      // 
      // labelFind
      // 
      resources.ApplyResources(this.labelFind, "labelFind");
      this.labelFind.Name = "labelFind";
      // 
      // treeViewLibrary
      // 
      resources.ApplyResources(this.treeViewLibrary, "treeViewLibrary");
      this.treeViewLibrary.DrawMode = TreeViewDrawMode.OwnerDrawText;
      this.treeViewLibrary.Name = "treeViewLibrary";
      this.treeViewLibrary.DragDrop += new DragEventHandler(this.treeViewLibrary_DragDrop);
      this.treeViewLibrary.AfterSelect += new TreeViewEventHandler(this.treeViewLibrary_AfterSelect);
      this.treeViewLibrary.DragEnter += new DragEventHandler(this.treeViewLibrary_DragEnter);
      this.treeViewLibrary.KeyDown += new KeyEventHandler(this.treeViewLibrary_KeyDown);
      this.treeViewLibrary.ItemDrag += new ItemDragEventHandler(this.treeViewLibrary_ItemDrag);
      this.treeViewLibrary.DragOver += new DragEventHandler(this.treeViewLibrary_DragOver);
      // 
      // propertyGridAttributes
      // 
      this.propertyGridAttributes.ActiveRowColor = SystemColors.MenuBar;
      this.propertyGridAttributes.BackColor = SystemColors.Control;
      this.propertyGridAttributes.CategoryTitleColor = SystemColors.MenuBar;
      this.propertyGridAttributes.DescriptionPanelBorderColor = SystemColors.Control;
      this.propertyGridAttributes.DescriptionPanelColor = SystemColors.Control;
      this.propertyGridAttributes.DisplayCategories = true;
      resources.ApplyResources(this.propertyGridAttributes, "propertyGridAttributes");
      this.propertyGridAttributes.HelpVisible = false;
      this.propertyGridAttributes.MainPanelBorderColor = SystemColors.Window;
      this.propertyGridAttributes.MainPanelColor = SystemColors.Window;
      this.propertyGridAttributes.Name = "propertyGridAttributes";
      this.propertyGridAttributes.SelectedObject = null;
      this.propertyGridAttributes.TimerIntervalOnTextChanged = 400;
      this.propertyGridAttributes.ToolBarColor = SystemColors.Control;
      this.propertyGridAttributes.ToolbarVisible = false;
      // 
      // timerLibrary
      // 
      this.timerLibrary.Tick += new EventHandler(this.timerLibrary_Tick);
      // 
      // timerOnDrop
      // 
      this.timerOnDrop.Tick += new EventHandler(this.timerOnDrop_Tick);
      // 
      // DynPropLibraryForm
      // 
      this.AcceptButton = this.buttonOk;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.toolStripBottom);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOk);
      this.MinimizeBox = false;
      this.Name = "DynPropLibraryForm";
      this.ShowInTaskbar = false;
      this.Load += new EventHandler(this.DynPropLibraryForm_Load);
      this.FormClosed += new FormClosedEventHandler(this.DynPropLibraryForm_FormClosed);
      this.HelpRequested += new HelpEventHandler(this.DynPropLibraryForm_HelpRequested);
      this.toolStripBottom.ResumeLayout(false);
      this.toolStripBottom.PerformLayout();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.ResumeLayout(false);
      this.toolStripTools.ResumeLayout(false);
      this.toolStripTools.PerformLayout();
      this.toolStripFind.ResumeLayout(false);
      this.toolStripFind.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Creates and lays out the controls and wires every event handler used above, including Load,
    /// FormClosed, the tree's drag, select and key events, and both timer ticks. Resources are
    /// applied through McCompResMan so text and layout follow McContext's culture, with fallbacks
    /// when a lookup fails.
    /// </summary>
    private void McInitializeComponent()
    {
      this.components = new Container();
      McCompResMan resources = new McCompResMan(typeof(DynPropLibraryForm));
      this.buttonOk = new Button();
      this.buttonCancel = new Button();
      this.toolStripBottom = new McToolStrip();
      this.toolStripButtonHelp = new ToolStripButton();
      this.splitContainer1 = new SplitContainer();
      this.toolStripTools = new McToolStrip();
      this.toolStripButtonAddGroup = new ToolStripButton();
      this.toolStripButtonAddTable = new ToolStripButton();
      this.toolStripButtonAddEditBox = new ToolStripButton();
      this.toolStripButtonAddCheckBox = new ToolStripButton();
      this.toolStripButtonAddCombobox = new ToolStripButton();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.toolStripButtonEraseSelected = new ToolStripButton();
      this.toolStripFind = new McToolStrip();
      this.toolStripButtonBackResult = new ToolStripButton();
      this.toolStripButtonNextResult = new ToolStripButton();
      this.labelFoundResult = new Label();
      this.textBoxFindTemplate = new TextBox();
      this.labelFind = new Label();
      this.treeViewLibrary = new McTreeViewEx();
      this.propertyGridAttributes = new Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid();
      this.timerLibrary = new Timer(this.components);
      this.timerOnDrop = new Timer(this.components);
      this.toolStripBottom.SuspendLayout();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.toolStripTools.SuspendLayout();
      this.toolStripFind.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
      // 
      // toolStripBottom
      // 
      resources.ApplyResources(this.toolStripBottom, "toolStripBottom");
      this.toolStripBottom.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStripBottom.Items.AddRange(new ToolStripItem[] { this.toolStripButtonHelp });
      this.toolStripBottom.Location = new Point(9, 566);
      this.toolStripBottom.Name = "toolStripBottom";
      // 
      // toolStripButtonHelp
      // 
      this.toolStripButtonHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
      this.toolStripButtonHelp.Name = "toolStripButtonHelp";
      this.toolStripButtonHelp.Click += new EventHandler(this.toolStripButtonHelp_Click);
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel1.Controls.Add(this.toolStripTools);
      this.splitContainer1.Panel1.Controls.Add(this.toolStripFind);
      this.splitContainer1.Panel1.Controls.Add(this.labelFoundResult);
      this.splitContainer1.Panel1.Controls.Add(this.textBoxFindTemplate);
      this.splitContainer1.Panel1.Controls.Add(this.labelFind);
      this.splitContainer1.Panel1.Controls.Add(this.treeViewLibrary);
      this.splitContainer1.Panel2.Controls.Add(this.propertyGridAttributes);
      // 
      // toolStripTools
      // 
      resources.ApplyResources(this.toolStripTools, "toolStripTools");
      this.toolStripTools.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStripTools.Items.AddRange(new ToolStripItem[] {
        this.toolStripButtonAddGroup,
        this.toolStripButtonAddTable,
        this.toolStripButtonAddEditBox,
        this.toolStripButtonAddCheckBox,
        this.toolStripButtonAddCombobox,
        this.toolStripSeparator1,
        this.toolStripButtonEraseSelected });
      this.toolStripTools.Location = new Point(3, 28);
      this.toolStripTools.Name = "toolStripTools";
      // 
      // toolStripButtonAddGroup
      // 
      this.toolStripButtonAddGroup.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddGroup, "toolStripButtonAddGroup");
      this.toolStripButtonAddGroup.Name = "toolStripButtonAddGroup";
      this.toolStripButtonAddGroup.Click += new EventHandler(this.toolStripButtonAddGroup_Click);
      // 
      // toolStripButtonAddTable
      // 
      this.toolStripButtonAddTable.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddTable, "toolStripButtonAddTable");
      this.toolStripButtonAddTable.Name = "toolStripButtonAddTable";
      this.toolStripButtonAddTable.Click += new EventHandler(this.toolStripButtonAddTable_Click);
      // 
      // toolStripButtonAddEditBox
      // 
      this.toolStripButtonAddEditBox.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddEditBox, "toolStripButtonAddEditBox");
      this.toolStripButtonAddEditBox.Name = "toolStripButtonAddEditBox";
      this.toolStripButtonAddEditBox.Click += new EventHandler(this.toolStripButtonAddEditBox_Click);
      // 
      // toolStripButtonAddCheckBox
      // 
      this.toolStripButtonAddCheckBox.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddCheckBox, "toolStripButtonAddCheckBox");
      this.toolStripButtonAddCheckBox.Name = "toolStripButtonAddCheckBox";
      this.toolStripButtonAddCheckBox.Click += new EventHandler(this.toolStripButtonAddCheckBox_Click);
      // 
      // toolStripButtonAddCombobox
      // 
      this.toolStripButtonAddCombobox.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonAddCombobox, "toolStripButtonAddCombobox");
      this.toolStripButtonAddCombobox.Name = "toolStripButtonAddCombobox";
      this.toolStripButtonAddCombobox.Click += new EventHandler(this.toolStripButtonAddCombobox_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripButtonEraseSelected
      // 
      this.toolStripButtonEraseSelected.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonEraseSelected, "toolStripButtonEraseSelected");
      this.toolStripButtonEraseSelected.Name = "toolStripButtonEraseSelected";
      this.toolStripButtonEraseSelected.Click += new EventHandler(this.toolStripButtonEraseSelected_Click);
      // 
      // toolStripFind
      // 
      resources.ApplyResources(this.toolStripFind, "toolStripFind");
      this.toolStripFind.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStripFind.Items.AddRange(new ToolStripItem[] {
        this.toolStripButtonBackResult,
        this.toolStripButtonNextResult });
      this.toolStripFind.Location = new Point(183, 3);
      this.toolStripFind.Name = "toolStripFind";
      // 
      // toolStripButtonBackResult
      // 
      this.toolStripButtonBackResult.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonBackResult, "toolStripButtonBackResult");
      this.toolStripButtonBackResult.Name = "toolStripButtonBackResult";
      this.toolStripButtonBackResult.Click += new EventHandler(this.toolStripButtonBackResult_Click);
      // 
      // toolStripButtonNextResult
      // 
      this.toolStripButtonNextResult.DisplayStyle = ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.toolStripButtonNextResult, "toolStripButtonNextResult");
      this.toolStripButtonNextResult.Name = "toolStripButtonNextResult";
      this.toolStripButtonNextResult.Click += new EventHandler(this.toolStripButtonNextResult_Click);
      // 
      // labelFoundResult
      // 
      resources.ApplyResources(this.labelFoundResult, "labelFoundResult");
      this.labelFoundResult.Name = "labelFoundResult";
      // 
      // textBoxFindTemplate
      // 
      resources.ApplyResources(this.textBoxFindTemplate, "textBoxFindTemplate");
      this.textBoxFindTemplate.Name = "textBoxFindTemplate";
      this.textBoxFindTemplate.TextChanged += new EventHandler(this.textBoxFindTemplate_TextChanged);
      // 
      // labelFind
      // 
      resources.ApplyResources(this.labelFind, "labelFind");
      this.labelFind.Name = "labelFind";
      // 
      // treeViewLibrary
      // 
      resources.ApplyResources(this.treeViewLibrary, "treeViewLibrary");
      this.treeViewLibrary.DrawMode = TreeViewDrawMode.OwnerDrawText;
      this.treeViewLibrary.Name = "treeViewLibrary";
      this.treeViewLibrary.DragDrop += new DragEventHandler(this.treeViewLibrary_DragDrop);
      this.treeViewLibrary.AfterSelect += new TreeViewEventHandler(this.treeViewLibrary_AfterSelect);
      this.treeViewLibrary.DragEnter += new DragEventHandler(this.treeViewLibrary_DragEnter);
      this.treeViewLibrary.KeyDown += new KeyEventHandler(this.treeViewLibrary_KeyDown);
      this.treeViewLibrary.ItemDrag += new ItemDragEventHandler(this.treeViewLibrary_ItemDrag);
      this.treeViewLibrary.DragOver += new DragEventHandler(this.treeViewLibrary_DragOver);
      // 
      // propertyGridAttributes
      // 
      this.propertyGridAttributes.ActiveRowColor = SystemColors.MenuBar;
      this.propertyGridAttributes.BackColor = SystemColors.Control;
      this.propertyGridAttributes.CategoryTitleColor = SystemColors.MenuBar;
      this.propertyGridAttributes.DescriptionPanelBorderColor = SystemColors.Control;
      this.propertyGridAttributes.DescriptionPanelColor = SystemColors.Control;
      this.propertyGridAttributes.DisplayCategories = true;
      resources.ApplyResources(this.propertyGridAttributes, "propertyGridAttributes");
      this.propertyGridAttributes.HelpVisible = false;
      this.propertyGridAttributes.MainPanelBorderColor = SystemColors.Window;
      this.propertyGridAttributes.MainPanelColor = SystemColors.Window;
      this.propertyGridAttributes.Name = "propertyGridAttributes";
      this.propertyGridAttributes.SelectedObject = null;
      this.propertyGridAttributes.TimerIntervalOnTextChanged = 400;
      this.propertyGridAttributes.ToolBarColor = SystemColors.Control;
      this.propertyGridAttributes.ToolbarVisible = false;
      // 
      // timerLibrary
      // 
      this.timerLibrary.Tick += new EventHandler(this.timerLibrary_Tick);
      // 
      // timerOnDrop
      // 
      this.timerOnDrop.Tick += new EventHandler(this.timerOnDrop_Tick);
      // 
      // DynPropLibraryForm
      // 
      this.AcceptButton = this.buttonOk;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.toolStripBottom);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOk);
      this.MinimizeBox = false;
      this.Name = "DynPropLibraryForm";
      this.ShowInTaskbar = false;
      this.Load += new EventHandler(this.DynPropLibraryForm_Load);
      this.FormClosed += new FormClosedEventHandler(this.DynPropLibraryForm_FormClosed);
      this.HelpRequested += new HelpEventHandler(this.DynPropLibraryForm_HelpRequested);
      this.toolStripBottom.ResumeLayout(false);
      this.toolStripBottom.PerformLayout();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.ResumeLayout(false);
      this.toolStripTools.ResumeLayout(false);
      this.toolStripTools.PerformLayout();
      this.toolStripFind.ResumeLayout(false);
      this.toolStripFind.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    //  Resource manager that prefers the application culture
    private class McCompResMan : ComponentResourceManager
    {
      /// <summary>
      /// Read anew on each call, so a culture change in McContext applies to later lookups.
      /// </summary>
      private CultureInfo Culture
      {
        get { return McContext.GetCulture(); }
      }

      public McCompResMan(Type t)
        : base(t)
      {
      }

      /// <summary>
      /// Looks up in the application culture first; any exception falls back to the lookup without
      /// an explicit culture, which ResourceManager resolves with the current UI culture.
      /// </summary>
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
      /// Declared with new rather than override, so only calls made through an McCompResMan
      /// reference reach this culture-first version; calls through a base-typed reference go to the
      /// base method.
      /// </summary>
      public new UnmanagedMemoryStream GetStream(string name)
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

      /// <summary>
      /// Same application-culture-first lookup for strings, falling back to the culture-less
      /// overload on any exception.
      /// </summary>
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
      /// The culture argument is ignored in favour of the application culture. On failure the
      /// invariant culture is tried, and a second failure is swallowed so the control keeps the
      /// values set in code. The two-argument ApplyResources calls in McInitializeComponent reach
      /// this override through ComponentResourceManager.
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
  }
}
