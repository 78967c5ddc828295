/*
 * Runs an editing dialog for one or more room objects: a property grid, a marker checklist with
 * preview, a garniture page, a flooring page, and any pages that handlers of
 * McRoom.Fire_OnShowForm add. The caller passes objects through SetObjects, may set
 * IsRoomCreationCase and an undo point, then calls ShowForm or ShowDialogEx. ShowDialogEx shows
 * the form modeless and keeps an input jig waiting until DialogResultEx is set. RoomForm_Shown
 * reads the rooms and fills the controls; Apply and OK write the flooring section, markers and
 * page edits back. Static default floorings, section pictures and last-used markers are shared by
 * every instance, loaded once while wasInit is false and released by RoomUninit.
 */
using System;
using Pelvira.WinForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Renlelia.GUI.Controls;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using Pelvira.Controls.McsPropertyGrid.Base;
using Renlelia.Properties;

namespace Renlelia
{
    public partial class RoomForm : Form, IMgdDialog, IMgdBaseDialog, IDisposable
    {
        /// <summary>
        /// Standard Win32 message codes that WndProc intercepts: help goes to Help_Click, and a
        /// close request first gives focus back to the owner window.
        /// </summary>
        private const int WM_CLOSE = 0x0010;
        private const int WM_HELP = 0x0053;

        /// <summary>
        /// Backing field that ShowDialogEx's loop polls; it stays None until a button, the close
        /// handler or a cancelled input sets it.
        /// </summary>
        private DialogResult _dialogResultEx;
        private GarnitureCtrl _garnitureControl;
        private FlooringControl _flooringControl;
        /// <summary>
        /// Name of the flooring section block applied to the rooms, stored in their mc_flooring_emf
        /// property. Shown sets it to null when the selected rooms disagree. SetChangedInBaseDoc
        /// may extend it with a numeric suffix when it saves a new section.
        /// </summary>
        private string currNameSection;
        private RealModify mod;
        /// <summary>
        /// Only the selected objects that cast to McRoom, built in RoomForm_Shown. It is null
        /// before that, and checkedListBox1_ItemCheck does nothing while it is null.
        /// </summary>
        private List<McRoom> rooms;
        private ICollection<Element> elemsFromBase;
        /// <summary>
        /// For each room id, the live marker object ids of that room mapped to their uids, taken by
        /// loadMarkersFromObjects when the form is shown.
        /// </summary>
        private Dictionary<McObjectId, Dictionary<McObjectId, long>> markersCollection;
        /// <summary>
        /// Static flag: the constructor loads the default floorings and section pictures only while
        /// it is false, and RoomUninit clears it so the next form reloads them.
        /// </summary>
        public static bool wasInit;
        /// <summary>
        /// Tooltip anchor for the owner-drawn combobox. It is taken from the item bounds the first
        /// time an index is highlighted and reused while that index stays selected.
        /// </summary>
        private int posX;
        private int posY;
        /// <summary>
        /// Splitter distance of the flooring tab divided by its width, recorded at Shown and at
        /// resize start so OnResizeEvent can keep the same ratio.
        /// </summary>
        private double beginProportion;
        private IContainer components;
        private Panel panel1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Panel panel2;
        private PictureBox pictureBox1;
        private Button button5;
        private Label label1;
        private Label label2;
        private McToolStrip toolStrip1;
        private ToolStripButton Help;
        private ToolStripButton Options;
        private SplitContainer splitContainer1;
        private McsPropertyGrid propertyGrid1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private Button button1;
        private Button button2;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private SplitContainer splitContainer3;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Panel panel3;
        private PictureBox pictureBox2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private McToolStrip toolStrip4;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripSeparator toolStripSeparator2;
        private McToolStrip toolStrip2;
        private ToolStripButton toolStripButton3;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButton4;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButton7;
        private ComboBox _floorTypeComboBox;
        private CheckedListBox checkedListBox1;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton Hatch;
        private Panel panel4;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton OverrideArea;

        /// <summary>
        /// Set only when SetChangedInBaseDoc copies a new section into BaseDocument; OnClosingEvent
        /// saves the document only if this is true.
        /// </summary>
        private bool DocumentWasModified { get; set; }
        /// <summary>
        /// Keeps Shown from adding the default flooring names to the combobox a second time.
        /// </summary>
        private bool FloorTypeComboBoxFilled { get; set; }
        /// <summary>
        /// The first splitter move that the user does not make is stored here, and
        /// splitContainer3_SplitterMoved restores this distance on later such moves.
        /// </summary>
        private int FlooringTabSplitterDistance { get; set; }
        private bool FlooringTabSplitterInitialized { get; set; }
        /// <summary>
        /// Page controls in tab order after tab 0: garniture at index 0, flooring at index 1, then
        /// add-in controls. SetObjects treats index 2 onward as add-ins.
        /// </summary>
        private List<Control> Pages { get; set; }
        private McUndoPoint UndoService { get; set; }
        /// <summary>
        /// Set by Apply. Cancel in the room-creation case then rolls back through the undo point
        /// and still reports OK.
        /// </summary>
        private bool ApplyButtonWasPushed { get; set; }
        private bool IsRoomCreationCase { get; set; }
        /// <summary>
        /// True between ResizeBegin and ResizeEnd. OnResizeEvent rescales the flooring splitter
        /// only then, and splitContainer3_SplitterMoved leaves it alone.
        /// </summary>
        private bool Resizing { get; set; }
        /// <summary>
        /// Non-null only while ShowDialogEx's loop runs. A second ShowDialogEx call returns None at
        /// once, and OnClosedEvent terminates this jig to end the wait.
        /// </summary>
        private InputJig DummyInputJig { get; set; }

        /// <summary>
        /// Setting the result also sets Form.DialogResult. It closes the form when it is not modal,
        /// which is the case after ShowDialogEx's Show, so every button handler closes the window
        /// by assigning this.
        /// </summary>
        public DialogResult DialogResultEx
        {
            get
            {
                return _dialogResultEx;
            }
            set
            {
                _dialogResultEx = value;
                DialogResult = _dialogResultEx;
                if (!Modal)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Block name whose picture is shown in pictureBox2. It is null when no cached picture
        /// exists for the chosen name, and it is also the block read back for saving or inserting a
        /// section.
        /// </summary>
        private string KeyPictures { get; set; }
        /// <summary>
        /// Static mix of McRoomDrawType values and long element ids checked at the last
        /// UpdateMarkers. In the creation case InitializeMarkerListBox pre-checks the items found
        /// here, starting with NameAndArea only.
        /// </summary>
        private static IList<object> LastUsedMarkers { get; set; }
        private IWin32Window OwnerEx { get; set; }
        /// <summary>
        /// Default flooring name mapped to an XML string wrapped in a root element; the flooring
        /// control loads it when a name is picked in the combobox.
        /// </summary>
        private static Dictionary<string, string> DefaultXMLs { get; set; }
        /// <summary>
        /// EMF picture of each block in the flooring sections document, keyed by block name. It is
        /// rebuilt whenever a section is added, and its metafiles are disposed through
        /// ClearPictures.
        /// </summary>
        private static Dictionary<string, Metafile> PicturesFromBaseDocument { get; set; }
        /// <summary>
        /// Flooring sections document, opened on first need by the section buttons or
        /// SetChangedInBaseDoc; OnClosingEvent saves it if modified and closes it.
        /// </summary>
        private McDocument BaseDocument { get; set; }
        /// <summary>
        /// True after toolStripButton3 picked objects from the drawing, meaning lstFloorPreviewObs
        /// holds drawing objects not yet stored as a block. Choosing a stored section resets it.
        /// </summary>
        private bool SectionWasModify { get; set; }

        /// <summary>
        /// Gives the shared collections usable empty values before any instance runs; NameAndArea
        /// is the marker pre-checked for a first room creation.
        /// </summary>
        static RoomForm()
        {
            DefaultXMLs = new Dictionary<string, string>();
            PicturesFromBaseDocument = new Dictionary<string, Metafile>();
            LastUsedMarkers = new List<object>() { McRoomDrawType.NameAndArea };
        }

        /// <summary>
        /// Objects being edited. SetObjects appends to this list and nothing here clears it; the
        /// same list instance is handed to every page.
        /// </summary>
        private List<McObjectId> m_objects = new List<McObjectId>();
        /// <summary>
        /// Objects behind the current section preview: either a selection from the drawing or the
        /// contents of block KeyPictures.
        /// </summary>
        private List<McObjectId> lstFloorPreviewObs = new List<McObjectId>();
        /// <summary>
        /// Mirrors checkedListBox1 item for item at the same indexes; UpdateMarkers reads check
        /// states from here, not from the list box.
        /// </summary>
        private BindingList<MarkerListItem> bindingMarkersToCheckedListBox = new BindingList<MarkerListItem>();
        private ToolTip toolTip1 = new ToolTip();
        /// <summary>
        /// Index whose tooltip is currently placed, -1 when none.
        /// </summary>
        private int toolTipIndex = -1;

        /// <summary>
        /// Builds the controls, then in a try block sets icons, owner drawing and the marker
        /// element list. The finally block always attaches the handlers and builds the garniture,
        /// flooring and add-in pages, so Pages is filled even when the try block fails part way.
        /// </summary>
        public RoomForm()
        {
            FlooringTabSplitterDistance = 100;
            Pages = new List<Control>();
            McInitializeComponent();
            try
            {
                if (!wasInit)
                {
                    InitStaticSources();
                }
                ImageList imageList = McContext.CommonImageList;
                toolStrip1.ImageList = imageList;
                Help.ImageIndex = 0;
                Options.ImageIndex = 72;
                Hatch.ImageIndex = 506;
                OverrideArea.ImageIndex = 367;
                toolStrip2.ImageList = imageList;
                toolStripButton3.ImageIndex = 162;
                toolStripButton4.ImageIndex = 433;
                toolStripButton7.ImageIndex = 237;
                toolStrip4.ImageList = imageList;
                toolStripButton1.ImageIndex = 3;
                toolStripButton2.ImageIndex = 165;
                Icon = McContext.MainIcon;
                string dataFolder = McContext.GetDataPath(McContext.DataPathType.ArchDataFolder);
                mod = new RealModify(dataFolder + "\\Room", this);
                // Owner drawing lets the handler below show the full text of a selected item that
                // is wider than the box.
                _floorTypeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
                _floorTypeComboBox.DrawItem += (sender, e) =>
                {
                    if (e.Index < 0)
                    {
                        return;
                    }
                    string text = (string)_floorTypeComboBox.Items[e.Index];
                    e.DrawBackground();
                    using (SolidBrush brush = new SolidBrush(e.ForeColor))
                    {
                        e.Graphics.DrawString(text, e.Font, brush, e.Bounds);
                    }
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        // A tooltip appears only when the text is wider than the combobox. For
                        // example, a 150 pixel box and a 210 pixel wide name show it, while a 120
                        // pixel name hides it.
                        if (_floorTypeComboBox.Width < e.Graphics.MeasureString((string)_floorTypeComboBox.Items[e.Index], e.Font).Width)
                        {
                            if (e.Index != toolTipIndex)
                            {
                                toolTipIndex = e.Index;
                                posX = e.Bounds.Right;
                                posY = e.Bounds.Bottom;
                            }
                            toolTip1.Show(text, _floorTypeComboBox, posX, posY);
                        }
                        else
                        {
                            toolTip1.Hide(_floorTypeComboBox);
                        }
                    }
                    e.DrawFocusRectangle();
                };
                // Resetting the index makes the next drop-down take a fresh tooltip position.
                _floorTypeComboBox.DropDownClosed += (sender, e) =>
                {
                    toolTipIndex = -1;
                    toolTip1.Hide(_floorTypeComboBox);
                };
                // Enter becomes Tab, so focus leaves the combobox and its Validating handler
                // writes the typed flooring type to the rooms.
                _floorTypeComboBox.KeyDown += (sender, e) =>
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        SendKeys.SendWait("{TAB}");
                    }
                };
                // Stored when constructed; InitializeMarkerListBox queries the data service again
                // instead of reading this field.
                elemsFromBase = CreateCustomMarkerElementList();
            }
            catch
            {
            }
            finally
            {
                // Attached in finally so the flooring buttons and combobox work even if the setup
                // above threw.
                Hatch.Click += new EventHandler(hatchButtonClick);
                _floorTypeComboBox.SelectedIndexChanged += new EventHandler(comboBox1_SelectedIndexChanged);
                // Validating rather than TextChanged, so a typed type is written once, when focus
                // leaves the box.
                _floorTypeComboBox.Validating += new CancelEventHandler(comboBox1_TextChanged_1);
                _garnitureControl = new GarnitureCtrl();
                tabPage2.Controls.Add(_garnitureControl);
                _garnitureControl.Dock = DockStyle.Fill;
                _garnitureControl.Name = "garniture";
                Pages.Add(_garnitureControl);
                _flooringControl = new FlooringControl();
                splitContainer3.Panel2.Controls.Add(_flooringControl);
                // Placed by hand 5 pixels from the top and 7 pixels shorter than the panel; the
                // four-side anchor then keeps it stretched as the panel resizes.
                _flooringControl.Height = splitContainer3.Panel2.Height - 7;
                _flooringControl.Width = splitContainer3.Panel2.Width;
                _flooringControl.Location = new System.Drawing.Point(0, 5);
                _flooringControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                Pages.Add(_flooringControl);
                // Outside the Russian UI language the flooring tab is dropped, while
                // _flooringControl stays at Pages index 1 and still receives objects and events.
                if (McContext.LanguageID != LanguageID.Russian)
                {
                    tabControl1.TabPages.Remove(tabPage3);
                }
                try
                {
                    // Handlers may append controls to showArgs.controlList; each one becomes a tab
                    // after the built-in ones.
                    OnShowFormEventArgs showArgs = new OnShowFormEventArgs();
                    McRoom.Fire_OnShowForm(this, showArgs);
                    List<object> extraControls = showArgs.controlList;
                    // Pages order follows the tabs after tab 0: garniture, flooring, then add-in
                    // controls. Handlers find a tab's page through GetPageByTabIndex, as Pages
                    // still holds the flooring control once tabPage3 is removed.
                    for (int count = extraControls.Count, j = 0; j < count; j++)
                    {
                        Control control = extraControls[j] as Control;
                        if (control != null)
                        {
                            // An IMgdDialog control must return its own TabPage from
                            // GetParameter("tab"), or it is skipped. A plain control gets a new
                            // tab whose title ends in j + 2 and is named the same way, so the
                            // first extra control (j = 0) becomes "control2".
                            if (control is IMgdDialog)
                            {
                                IMgdDialog dialog = (IMgdDialog)control;
                                TabPage page = dialog.GetParameter("tab") as TabPage;
                                if (page != null)
                                {
                                    tabControl1.TabPages.Add(page);
                                    Pages.Add(control);
                                    // Code 9 goes to the add-in right after its tab is added, with
                                    // this form as the third argument.
                                    dialog.OnEvent(9, null, this);
                                }
                            }
                            else
                            {
                                Pages.Add(control);
                                tabControl1.TabPages.Add("Отделка " + (j + 2).ToString());
                                tabControl1.TabPages[tabControl1.TabPages.Count - 1].Controls.Add(control);
                                control.Dock = DockStyle.Fill;
                                control.Name = "control" + (j + 2).ToString();
                            }
                        }
                    }
                }
                catch
                {
                }
                // Each IMgdDialog page gets a callback that enables Apply when it reports a
                // change.
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog)
                    {
                        ((IMgdDialog)page).SetParameter("changed", new Action(OnChangedGarnitureControl));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the form modeless and then waits in the dummy jig's GetPoint, keeping the host's
        /// input loop alive until DialogResultEx is set by a button, by closing, or by a cancelled
        /// point input. A call made while a wait is already running returns None without showing
        /// anything.
        /// </summary>
        public DialogResult ShowDialogEx(IWin32Window owner)
        {
            if (DummyInputJig == null)
            {
                OwnerEx = owner;
                Show(owner);
                DummyInputJig = new InputJig();
                try
                {
                    while (DialogResultEx == DialogResult.None)
                    {
                        InputResult input = DummyInputJig.GetPoint();
                        // After each GetPoint the loop condition rechecks DialogResultEx. A
                        // cancelled input becomes Cancel only if no button set a result first.
                        if (input != null && input.Result == InputResult.ResultCode.Cancel)
                        {
                            if (DialogResultEx == DialogResult.None)
                            {
                                DialogResultEx = DialogResult.Cancel;
                            }
                            break;
                        }
                    }
                }
                finally
                {
                    // Cleared in finally so OnClosedEvent does not terminate a finished jig and a
                    // later ShowDialogEx call can run.
                    DummyInputJig = null;
                }
                return DialogResultEx;
            }
            return DialogResult.None;
        }

        /// <summary>
        /// Custom markers are the Markers and ObjTemplates elements directly under the data-service
        /// folder named by a numbered parameter. The list is empty when the name is empty, the root
        /// is missing or it holds no elements.
        /// </summary>
        private static IList<Element> CreateCustomMarkerElementList()
        {
            List<Element> elements = new List<Element>();
            Connection connection = new Connection();
            string rootName = McParamManager.GetStringParam(20675);
            if (!string.IsNullOrEmpty(rootName))
            {
                Folder root = connection.GetRoot(rootName);
                if (root != null)
                {
                    ICollection<Element> rootElements = root.GetElements();
                    if (rootElements != null)
                    {
                        foreach (Element element in rootElements)
                        {
                            if (element.DataType == DbDataTypes.Markers || element.DataType == DbDataTypes.ObjTemplates)
                            {
                                elements.Add(element);
                            }
                        }
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// These three types are always listed first, in this order, which is also their order
        /// around the ring in AddAndLayoutMarkers.
        /// </summary>
        private static IList<McRoomDrawType> CreateStandardMarkerTypeList()
        {
            return new List<McRoomDrawType>() { McRoomDrawType.NameAndArea, McRoomDrawType.Number, McRoomDrawType.StdNameArea };
        }

        /// <summary>
        /// Display names come from resources; any other type gets an empty name.
        /// </summary>
        private static string GetStandardMarkerName(McRoomDrawType markerType)
        {
            switch (markerType)
            {
                case McRoomDrawType.NameAndArea:
                    return Resources.NameAndRrea;
                case McRoomDrawType.Number:
                    return Resources.RoomNumber;
                case McRoomDrawType.StdNameArea:
                    return Resources.StdMarkerNameArea;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the checklist: standard types first, then custom elements. When creating a
        /// room, items found in LastUsedMarkers start checked. When editing, an item is Checked if
        /// every room has the marker, Indeterminate if some do, and Unchecked if none do; with 3
        /// rooms and Number on 2 of them, 2 ≠ 3 gives Indeterminate.
        /// </summary>
        private void InitializeMarkerListBox()
        {
            checkedListBox1.BeginUpdate();
            // Clearing the selection first and setting index 0 at the end raises
            // SelectedIndexChanged, which draws the preview of the first item; the three standard
            // types always make index 0 exist.
            checkedListBox1.SelectedIndex = -1;
            checkedListBox1.Items.Clear();
            bindingMarkersToCheckedListBox.Clear();
            IList<McRoomDrawType> standardTypes = CreateStandardMarkerTypeList();
            IList<Element> customElements = CreateCustomMarkerElementList();
            if (IsRoomCreationCase)
            {
                foreach (McRoomDrawType markerType in standardTypes)
                {
                    MarkerListItem item = new MarkerListItem(markerType);
                    // LastUsedMarkers holds boxed enum values and boxed longs together, and
                    // Contains compares them by value and type, so an enum never matches an
                    // element id.
                    if (LastUsedMarkers.Contains(markerType))
                    {
                        item.CheckState = CheckState.Checked;
                    }
                    bindingMarkersToCheckedListBox.Add(item);
                }
                foreach (Element element in customElements)
                {
                    MarkerListItem item = new MarkerListItem(element);
                    if (LastUsedMarkers.Contains(element.ID))
                    {
                        item.CheckState = CheckState.Checked;
                    }
                    bindingMarkersToCheckedListBox.Add(item);
                }
            }
            else
            {
                Dictionary<McRoomDrawType, int> standardCounts = new Dictionary<McRoomDrawType, int>();
                Dictionary<long, int> customCounts = new Dictionary<long, int>();
                foreach (McRoom room in rooms)
                {
                    foreach (McRoomStdMarkerInfo info in room.StandardMarkers)
                    {
                        if (standardCounts.ContainsKey(info.markerType))
                        {
                            standardCounts[info.markerType]++;
                        }
                        else
                        {
                            standardCounts.Add(info.markerType, 1);
                        }
                    }
                    // Only custom markers whose objects still exist are counted, so erased markers
                    // do not make an item look checked.
                    foreach (long uid in GetValidCustomMarkersFromRoom(room).Keys)
                    {
                        if (customCounts.ContainsKey(uid))
                        {
                            customCounts[uid]++;
                        }
                        else
                        {
                            customCounts.Add(uid, 1);
                        }
                    }
                }
                // Rooms with no such marker add nothing to the counts and leave the item
                // Unchecked.
                int roomCount = rooms.Count;
                foreach (McRoomDrawType markerType in standardTypes)
                {
                    MarkerListItem item = new MarkerListItem(markerType);
                    if (standardCounts.ContainsKey(markerType))
                    {
                        int count = standardCounts[markerType];
                        if (count == roomCount)
                        {
                            item.CheckState = CheckState.Checked;
                        }
                        else if (count > 0)
                        {
                            item.CheckState = CheckState.Indeterminate;
                        }
                    }
                    bindingMarkersToCheckedListBox.Add(item);
                }
                foreach (Element element in customElements)
                {
                    MarkerListItem item = new MarkerListItem(element);
                    if (customCounts.ContainsKey(element.ID))
                    {
                        int count = customCounts[element.ID];
                        if (count == roomCount)
                        {
                            item.CheckState = CheckState.Checked;
                        }
                        else if (count > 0)
                        {
                            item.CheckState = CheckState.Indeterminate;
                        }
                    }
                    bindingMarkersToCheckedListBox.Add(item);
                }
            }
            // Items are added from the binding list in its own order, which keeps the list box
            // index equal to the binding list index that ItemCheck relies on.
            foreach (MarkerListItem item in bindingMarkersToCheckedListBox)
            {
                checkedListBox1.Items.Add(item, item.CheckState);
            }
            checkedListBox1.SelectedIndex = 0;
            checkedListBox1.EndUpdate();
        }

        /// <summary>
        /// Pairs room.MarkersFromBase with room.MarkersUIDS by position and keeps the pairs whose
        /// object still exists, keyed by uid. The uid list needs at least as many entries as the id
        /// list, and a uid repeated among live markers makes Dictionary.Add throw.
        /// </summary>
        private static Dictionary<long, McObjectId> GetValidCustomMarkersFromRoom(McRoom room)
        {
            Dictionary<long, McObjectId> markers = new Dictionary<long, McObjectId>();
            List<long> uids = new List<long>(room.MarkersUIDS);
            List<McObjectId> ids = new List<McObjectId>(room.MarkersFromBase);
            for (int count = ids.Count, i = 0; i < count; i++)
            {
                McObjectId id = ids[i];
                if (id.GetObject() != null)
                {
                    markers.Add(uids[i], id);
                }
            }
            return markers;
        }

        /// <summary>
        /// The annotation that a marker element of the data service holds, put into the active
        /// drawing (the caller places or erases it); null when the element holds no annotation,
        /// and then nothing is left in the drawing.
        /// </summary>
        private static McAnnotation ConvertElementToAnnotation(Element element)
        {
            McObject obj = element == null ? null : ObjectContainerManager.GetObject(element);
            if (obj == null)
            {
                return null;
            }
            McAnnotation annotation = obj.Cast<McAnnotation>();
            if (annotation == null)
            {
                McDbEntity entity = obj.Cast<McDbEntity>();
                if (entity != null)
                {
                    entity.Erase();
                }
            }
            return annotation;
        }

        /// <summary>
        /// Places new markers in a ring around the centre of the room's first outer loop, with a
        /// radius set by the largest marker diagonal so neighbours do not overlap. Custom
        /// annotations take the room's scales first so their size matches, and their uids are
        /// stored on the room only when every annotation has one.
        /// </summary>
        private void AddAndLayoutMarkers(McRoom room, IList<McRoomDrawType> standardMarkerTypes, IList<McAnnotation> customMarkerAnnotations, IList<long> customMarkerUids)
        {
            if (room == null)
            {
                return;
            }
            if (standardMarkerTypes == null)
            {
                standardMarkerTypes = new List<McRoomDrawType>(0);
            }
            if (customMarkerAnnotations == null)
            {
                customMarkerAnnotations = new List<McAnnotation>(0);
            }
            McDbEntity roomEntity = room.Cast<McDbEntity>();
            if (roomEntity == null)
            {
                return;
            }
            // With no markers the placing loops do not run, but the loop centre below is still
            // read from Loops[0].
            int markerCount = standardMarkerTypes.Count + customMarkerAnnotations.Count;
            double maxDiagonal = 0d;
            foreach (McRoomDrawType markerType in standardMarkerTypes)
            {
                double length = room.MarkerBoundBlock(markerType).Diagonal.Length;
                if (maxDiagonal < length)
                {
                    maxDiagonal = length;
                }
            }
            foreach (McAnnotation annotation in customMarkerAnnotations)
            {
                McDbEntity entity = annotation.Cast<McDbEntity>();
                if (entity != null)
                {
                    entity.DScale = roomEntity.DScale;
                    entity.Scale = roomEntity.Scale;
                    double length = entity.BoundingBox.Diagonal.Length;
                    if (maxDiagonal < length)
                    {
                        maxDiagonal = length;
                    }
                }
            }
            // Radius examples with a largest diagonal of 10: 4 markers give a step of π/2 and
            // radius 10 / sin(π/2) = 10; 3 markers give 10 / sin(2π/3) ≈ 11.55; 2 markers give 5;
            // a single marker gets radius 0 and sits at the centre.
            double angleStep = 2d * Math.PI / markerCount;
            double radius = 0d;
            if (markerCount > 2)
            {
                radius = maxDiagonal / Math.Sin(angleStep);
            }
            else if (markerCount == 2)
            {
                radius = maxDiagonal / 2d;
            }
            Point3d center = room.Loops[0].External.boundBlock().Center;
            Point3d start = center;
            if (markerCount > 1)
            {
                start.X += radius;
            }
            // The angle starts at π and decreases, so with 4 markers they land left, top, right
            // and bottom of the centre in that order.
            double angle = Math.PI;
            for (int i = 0; i < standardMarkerTypes.Count; i++)
            {
                Matrix3d rotation = Matrix3d.Rotation(angle, Vector3d.ZAxis, center);
                Point3d location = start.TransformBy(rotation);
                McRoomDrawType markerType = standardMarkerTypes[i];
                // For these two types the point is shifted by the marker's own bound centre,
                // subtracting X and adding Y, before the room places it.
                if (markerType == McRoomDrawType.NameAndArea || markerType == McRoomDrawType.StdNameArea)
                {
                    Point3d markerCenter = room.MarkerBoundBlock(markerType).Center;
                    location.X -= markerCenter.X;
                    location.Y += markerCenter.Y;
                }
                room.AddStandardMarkerAtLocation(markerType, location);
                angle -= angleStep;
            }
            // Custom annotations continue from the angle where the standard markers stopped, so
            // all of them share one ring.
            foreach (McAnnotation annotation in customMarkerAnnotations)
            {
                Matrix3d rotation = Matrix3d.Rotation(angle, Vector3d.ZAxis, center);
                Point3d location = start.TransformBy(rotation);
                annotation.Place(center, room.ID, location);
                angle -= angleStep;
            }
            // Update runs before each ID is read. The new uid and id pairs are merged with the
            // room's live ones, and SetMarkersFromBase replaces the room's whole list with the
            // result.
            if (customMarkerAnnotations.Count > 0 && customMarkerAnnotations.Count == customMarkerUids.Count)
            {
                Dictionary<long, McObjectId> markers = GetValidCustomMarkersFromRoom(room);
                for (int i = 0; i < customMarkerAnnotations.Count; i++)
                {
                    McAnnotation annotation = customMarkerAnnotations[i];
                    annotation.Cast<McDbEntity>().Update();
                    markers.Add(customMarkerUids[i], annotation.ID);
                }
                room.SetMarkersFromBase(markers.Values, markers.Keys);
            }
        }

        /// <summary>
        /// Applies the checklist to each room: Checked adds a missing marker, Unchecked removes one
        /// that is present, and Indeterminate leaves each room as it is. LastUsedMarkers is rebuilt
        /// from the Checked items, once per room, so with several rooms it can hold the same entry
        /// several times; Contains is unaffected by that.
        /// </summary>
        private void UpdateMarkers()
        {
            LastUsedMarkers.Clear();
            foreach (McRoom room in rooms)
            {
                List<McRoomDrawType> standardToAdd = new List<McRoomDrawType>();
                List<McRoomDrawType> standardToRemove = new List<McRoomDrawType>();
                List<McAnnotation> customToAdd = new List<McAnnotation>();
                List<long> customUidsToAdd = new List<long>();
                List<long> customUidsToRemove = new List<long>();
                Dictionary<long, McObjectId> existingCustom = GetValidCustomMarkersFromRoom(room);
                foreach (MarkerListItem item in bindingMarkersToCheckedListBox)
                {
                    if (item.MarkerIsStandard)
                    {
                        if (item.CheckState == CheckState.Checked)
                        {
                            if (!room.HasStandardMarker(item.StandardMarkerType))
                            {
                                standardToAdd.Add(item.StandardMarkerType);
                            }
                            LastUsedMarkers.Add(item.StandardMarkerType);
                        }
                        else if (item.CheckState == CheckState.Unchecked && room.HasStandardMarker(item.StandardMarkerType))
                        {
                            standardToRemove.Add(item.StandardMarkerType);
                        }
                    }
                    else if (item.CheckState == CheckState.Checked)
                    {
                        // Custom items are only added when their element converts to an
                        // annotation.
                        McAnnotation annotation = ConvertElementToAnnotation(item.Element);
                        if (annotation != null)
                        {
                            if (!existingCustom.ContainsKey(item.Element.ID))
                            {
                                customToAdd.Add(annotation);
                                customUidsToAdd.Add(item.Element.ID);
                            }
                            LastUsedMarkers.Add(item.Element.ID);
                        }
                    }
                    else if (item.CheckState == CheckState.Unchecked && existingCustom.ContainsKey(item.Element.ID))
                    {
                        customUidsToRemove.Add(item.Element.ID);
                    }
                }
                // Removals run first, and the room's marker list is reset to the surviving custom
                // markers before AddAndLayoutMarkers reads it again, so erased markers are not
                // carried over.
                foreach (McRoomDrawType markerType in standardToRemove)
                {
                    room.RemoveStandardMarker(markerType);
                }
                foreach (long uid in customUidsToRemove)
                {
                    McObjectId id = existingCustom[uid];
                    McDbEntity entity = id.GetObject().Cast<McDbEntity>();
                    if (entity != null)
                    {
                        entity.Erase();
                    }
                    existingCustom.Remove(uid);
                }
                room.SetMarkersFromBase(existingCustom.Values, existingCustom.Keys);
                AddAndLayoutMarkers(room, standardToAdd, customToAdd, customUidsToAdd);
            }
        }

        /// <summary>
        /// Loads the default floorings and builds a picture per block of the flooring sections
        /// document, closing that document afterwards. wasInit is set even when the document could
        /// not be opened.
        /// </summary>
        private void InitStaticSources()
        {
            LoadDefaultFloorings();
            McDocument baseDocument = McDocumentsManager.OpenDocument(McContext.GetDataPath(McContext.DataPathType.FlooringSectionsDocument), true, true);
            if (baseDocument != null)
            {
                PicturesFromBaseDocument = getPicturesSectionFloorsFromDoc(baseDocument);
                baseDocument.Close();
            }
            wasInit = true;
        }

        /// <summary>
        /// Disposes the cached section pictures and drops the dictionary. The next constructor sees
        /// wasInit false and rebuilds both caches.
        /// </summary>
        public static void RoomUninit()
        {
            if (wasInit)
            {
                ClearPictures(PicturesFromBaseDocument);
                wasInit = false;
            }
            PicturesFromBaseDocument = null;
        }

        /// <summary>
        /// Reads every root/basic/default_flooring/flooring element of the room settings file; the
        /// first element with a given name wins. For example, &lt;flooring
        /// name="A"&gt;&lt;x/&gt;&lt;/flooring&gt; gives key "A" with value
        /// "&lt;root&gt;&lt;flooring&gt;&lt;x/&gt;&lt;/flooring&gt;&lt;/root&gt;". A missing file
        /// or an empty list leaves the previous dictionary in place.
        /// </summary>
        public static void LoadDefaultFloorings()
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // With XmlResolver set to null, external references in the file are not fetched
                // while loading.
                document.XmlResolver = null;
                document.Load(McContext.GetDataPath(McContext.DataPathType.RoomSettingsXml));
                XmlNodeList floorings = document.SelectNodes("root/basic/default_flooring/flooring");
                if (floorings != null && floorings.Count != 0)
                {
                    DefaultXMLs = new Dictionary<string, string>(floorings.Count);
                    foreach (XmlElement flooring in floorings)
                    {
                        string name = flooring.GetAttribute("name");
                        if (!DefaultXMLs.ContainsKey(name))
                        {
                            DefaultXMLs.Add(name, string.Format("<root><flooring>{0}</flooring></root>", flooring.InnerXml));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public IntPtr GetHandle()
        {
            return this.Handle;
        }

        /// <summary>
        /// Appends the objects and hands the same list to the garniture page, the flooring page and
        /// each add-in page from index 2, and the add-ins then receive code 10. The result is true
        /// when the form holds at least one object.
        /// </summary>
        public bool SetObjects(List<McObjectId> objects)
        {
            m_objects.AddRange(objects);
            _garnitureControl.SetObjects(m_objects);
            _flooringControl.SetObjects(m_objects);
            int count = Pages.Count;
            if (count > 2)
            {
                for (int i = 2; i < count; i++)
                {
                    IMgdDialog dialog = Pages[i] as IMgdDialog;
                    if (dialog != null)
                    {
                        dialog.SetObjects(m_objects);
                        dialog.OnEvent(10, null, this);
                    }
                }
            }
            return m_objects.Count > 0;
        }

        /// <summary>
        /// Code 5 from the host opens help exactly as the Help button does; every other code is
        /// reported as not handled.
        /// </summary>
        public bool OnEvent(int Event, object param1, object param2)
        {
            if (Event == 5)
            {
                Help_Click(null, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only IsRoomCreationCase with a bool value is accepted; it decides both how the marker
        /// list is pre-checked and how Cancel behaves after Apply.
        /// </summary>
        public bool SetParameter(string name, object val)
        {
            if (name == "IsRoomCreationCase" && val is bool)
            {
                IsRoomCreationCase = (bool)val;
                return true;
            }
            return false;
        }

        public object GetParameter(string name)
        {
            return null;
        }

        public void SetUndoPoint(McUndoPoint UndoService)
        {
            this.UndoService = UndoService;
        }

        /// <summary>
        /// True only when the dialog ended with OK; Cancel and None both give false.
        /// </summary>
        public bool ShowForm(IWin32Window parent)
        {
            return ShowDialogEx(parent) == DialogResult.OK;
        }

        public void Clear()
        {
            base.Dispose();
        }

        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }

        /// <summary>
        /// Runs once the window is visible and does nothing without objects. Area override is
        /// disabled for several rooms. It fills the grid with each room's properties and keeps the
        /// flooring type and section name only when every room has the same value: rooms with "A",
        /// "A", "B" give null, and null is never restored. It then builds the marker list and
        /// selects the number row for typing.
        /// </summary>
        private void RoomForm_Shown(object sender, EventArgs e)
        {
            if (m_objects.Count == 0)
            {
                return;
            }
            if (m_objects.Count > 1)
            {
                OverrideArea.Enabled = false;
            }
            beginProportion = splitContainer3.SplitterDistance / (double)splitContainer3.Width;
            toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
            toolStrip2.Renderer = new ToolStripSystemRendererWithoutLine();
            toolStrip4.Renderer = new ToolStripSystemRendererWithoutLine();
            if (DefaultXMLs != null && DefaultXMLs.Count > 0 && !FloorTypeComboBoxFilled)
            {
                foreach (string name in DefaultXMLs.Keys)
                {
                    _floorTypeComboBox.Items.Add(name);
                }
                FloorTypeComboBoxFilled = true;
            }
            string flooringType = null;
            // With UseOnlyTargetProperties set, the grid shows just these properties.
            List<string> targetProperties = new List<string>() { "number", "description", "category", "group", "Floor", "appartment_type", "draw_boundary", "label_flooring", "height", "mc_area", "mc_perimeter", "capacity" };
            List<object> selectedProperties = new List<object>();
            rooms = new List<McRoom>(m_objects.Count);
            for (int i = 0; i < m_objects.Count; i++)
            {
                McRoom room = m_objects[i].GetObject().Cast<McRoom>();
                if (room != null)
                {
                    rooms.Add(room);
                    McDbEntity entity = room.DbEntity;
                    selectedProperties.Add(entity.ObjectProperties);
                    if (i == 0)
                    {
                        flooringType = entity.ObjectProperties["mc_flooring_type"] as string;
                        currNameSection = entity.ObjectProperties["mc_flooring_emf"] as string;
                    }
                    else
                    {
                        if (flooringType != null && flooringType != entity.ObjectProperties["mc_flooring_type"] as string)
                        {
                            flooringType = null;
                        }
                        if (currNameSection != null && currNameSection != entity.ObjectProperties["mc_flooring_emf"] as string)
                        {
                            currNameSection = null;
                        }
                    }
                }
            }
            propertyGrid1.TargetPropertiesNames = targetProperties;
            propertyGrid1.SelectedObjects = selectedProperties.ToArray();
            // With no common flooring type, saving or deleting a default flooring is disabled.
            if (string.IsNullOrEmpty(flooringType))
            {
                toolStripButton1.Enabled = false;
                toolStripButton2.Enabled = false;
            }
            _floorTypeComboBox.Text = flooringType;
            // Called directly so a non-empty common type re-enables the flooring buttons, writes
            // the type back to every object and enables Apply.
            comboBox1_TextChanged_1(_floorTypeComboBox, null);
            if (currNameSection != null)
            {
                setToImagesByNameBlokFromBasePcts(currNameSection);
            }
            // The first object's description becomes the title for a single room; several rooms
            // get a count such as the resource text, " 3 " and the unit text.
            string description = (string)m_objects[0].GetObject().Cast<McRoom>().DbEntity.ObjectProperties["description"];
            if (m_objects.Count > 1)
            {
                this.Text = Resources.RoomsInSelObjs + " " + m_objects.Count.ToString() + " " + Resources.cnt;
            }
            else
            {
                this.Text = description;
            }
            markersCollection = loadMarkersFromObjects(rooms);
            // Must follow the assignment of rooms, because the marker counts and the first preview
            // read it.
            InitializeMarkerListBox();
            // Sizes the marker list and preview panel once before any resize event arrives.
            splitContainer1_Panel2_SizeChanged_1(this, null);
            propertyGrid1.Focus();
            propertyGrid1.SetSelectedRow("number");
            McsVirtualControlsGridRow numberRow = propertyGrid1.GetSelectedRow();
            RichTextBox numberBox = numberRow == null ? null : numberRow.GetControl() as RichTextBox;
            if (numberBox != null)
            {
                numberBox.SelectAll();
            }
        }

        /// <summary>
        /// Writes the section name, updates the markers and sends code 7 to each page. The undo
        /// point is then started and told about modified objects, and each room is updated. Apply
        /// is disabled until a new change, and ApplyButtonWasPushed changes what Cancel does. Any
        /// exception ends the steps without a message.
        /// </summary>
        private void OnApplyButtonClickEvent(object sender, EventArgs e)
        {
            try
            {
                SetChangedInBaseDoc();
                UpdateMarkers();
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog)
                    {
                        ((IMgdDialog)page).OnEvent(7, null, null);
                    }
                }
                if (UndoService != null)
                {
                    UndoService.Start();
                    UndoService.UpdateModifiedObjects();
                }
                foreach (McObjectId id in m_objects)
                {
                    McRoom room = id.GetObject().Cast<McRoom>();
                    if (room != null)
                    {
                        room.DbEntity.Update();
                    }
                }
                button2.Enabled = false;
                ApplyButtonWasPushed = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When creating a room after Apply, the applied changes are undone and OK is still
        /// reported; otherwise the result is Cancel. Setting DialogResultEx closes the modeless
        /// form at once, so the pages get closing code 13 before the code 8 sent here.
        /// </summary>
        private void OnCancelButtonClickEvent(object sender, EventArgs e)
        {
            try
            {
                if (IsRoomCreationCase && ApplyButtonWasPushed)
                {
                    if (UndoService != null)
                    {
                        UndoService.Undo();
                    }
                    DialogResultEx = DialogResult.OK;
                }
                else
                {
                    DialogResultEx = DialogResult.Cancel;
                }
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog)
                    {
                        ((IMgdDialog)page).OnEvent(8, null, null);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Performs the same writes as Apply without the undo-point calls or per-room Update.
        /// finally sets OK and closes the form even when a step throws, and that exception then
        /// propagates.
        /// </summary>
        private void OnOkButtonClickEvent(object sender, EventArgs e)
        {
            try
            {
                SetChangedInBaseDoc();
                UpdateMarkers();
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog)
                    {
                        ((IMgdDialog)page).OnEvent(7, null, null);
                    }
                }
            }
            finally
            {
                DialogResultEx = DialogResult.OK;
            }
        }

        /// <summary>
        /// On the room tab the host help topic opens; on any other tab the page's IMgdDialog gets
        /// code 5 with the form as the third argument.
        /// </summary>
        private void Help_Click(object sender, EventArgs e)
        {
            try
            {
                if (tabControl1.SelectedIndex == 0)
                {
                    McContext.CallHelp("MCS_HELP_ROOM", this.Handle);
                }
                else if (GetPageByTabIndex(tabControl1.SelectedIndex) is IMgdDialog)
                {
                    ((IMgdDialog)GetPageByTabIndex(tabControl1.SelectedIndex)).OnEvent(5, null, this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// On the room tab host options open under a fixed parameter key; other tabs pass code 11
        /// to their IMgdDialog page.
        /// </summary>
        private void Options_Click(object sender, EventArgs e)
        {
            try
            {
                if (tabControl1.SelectedIndex == 0)
                {
                    McParamManager.CallOptions("18048", this);
                }
                else if (GetPageByTabIndex(tabControl1.SelectedIndex) is IMgdDialog)
                {
                    ((IMgdDialog)GetPageByTabIndex(tabControl1.SelectedIndex)).OnEvent(11, null, this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A property edit enables Apply and is forwarded to each IMgdDialog page with code 12 and
        /// the changed item.
        /// </summary>
        private void propertyGrid1_PropertyValueChanged_1(object sender, PropertiesValueChangedEventArgs e)
        {
            button2.Enabled = true;
            foreach (Control page in Pages)
            {
                if (page is IMgdDialog)
                {
                    ((IMgdDialog)page).OnEvent(12, e.ChangedItem, this);
                }
            }
        }

        /// <summary>
        /// Sends code 13 to each page. The sections document is saved only when SetChangedInBaseDoc
        /// added a section, and it is closed in every case, so the next open reads it from disk.
        /// </summary>
        private void OnClosingEvent(object sender, FormClosingEventArgs e)
        {
            try
            {
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog)
                    {
                        ((IMgdDialog)page).OnEvent(13, null, this);
                    }
                }
                if (BaseDocument != null)
                {
                    if (DocumentWasModified)
                    {
                        BaseDocument.Save();
                    }
                    BaseDocument.Close();
                    BaseDocument = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Terminating the jig ends ShowDialogEx's wait. Closing without a result, for example with
        /// the title-bar close box, counts as Cancel.
        /// </summary>
        private void OnClosedEvent(object sender, FormClosedEventArgs e)
        {
            if (DummyInputJig != null)
            {
                DummyInputJig.Terminate();
            }
            if (DialogResultEx == DialogResult.None)
            {
                DialogResultEx = DialogResult.Cancel;
            }
        }

        private void RoomForm_Load(object sender, EventArgs e)
        {
            // Makes the main application window accept input again while this form is open.
            NativeMethods.EnableWindow(McContext.MainWindow().Handle, true);
        }

        private void OnChangedGarnitureControl()
        {
            button2.Enabled = true;
        }

        /// <summary>
        /// Acts only when the combobox has focus, so programmatic index changes do not reload the
        /// page. The flooring control is reloaded from the chosen default XML, a name missing from
        /// DefaultXMLs throws there and ends the handler, and the section name and preview follow
        /// the chosen name.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_floorTypeComboBox.Focused)
                {
                    return;
                }
                if (_flooringControl != null)
                {
                    _flooringControl.Clear();
                    if (DefaultXMLs != null)
                    {
                        _flooringControl.AddFlorings(DefaultXMLs[_floorTypeComboBox.Text]);
                    }
                }
                currNameSection = _floorTypeComboBox.Text;
                setToImagesByNameBlokFromBasePcts(currNameSection);
                OnChangedGarnitureControl();
                if (!string.IsNullOrEmpty(_floorTypeComboBox.Text))
                {
                    toolStripButton1.Enabled = true;
                    toolStripButton2.Enabled = true;
                }
                else
                {
                    toolStripButton1.Enabled = false;
                    toolStripButton2.Enabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on Validating and once directly from Shown. An empty text disables the flooring
        /// buttons and writes nothing; any other text becomes mc_flooring_type of every edited
        /// object and enables Apply.
        /// </summary>
        private void comboBox1_TextChanged_1(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_floorTypeComboBox.Text))
            {
                toolStripButton1.Enabled = false;
                toolStripButton2.Enabled = false;
                return;
            }
            toolStripButton1.Enabled = true;
            toolStripButton2.Enabled = true;
            foreach (McObjectId id in m_objects)
            {
                id.GetObject().Cast<McPropertySource>().ObjectProperties["mc_flooring_type"] = _floorTypeComboBox.Text;
            }
            toolStripButton1.Enabled = true;
            toolStripButton2.Enabled = true;
            OnChangedGarnitureControl();
        }

        /// <summary>
        /// Deletes the selected default flooring from the settings file, the dictionary and the
        /// combobox, but only an entry whose isDef attribute is "false". The file is rewritten and
        /// index 0 selected even when nothing was deleted.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(_floorTypeComboBox.Text))
                {
                    return;
                }
                if (DefaultXMLs == null || DefaultXMLs.Count == 0)
                {
                    return;
                }
                if (DefaultXMLs.ContainsKey(_floorTypeComboBox.Text))
                {
                    XmlDocument document = new XmlDocument();
                    document.XmlResolver = null;
                    document.Load(McContext.GetDataPath(McContext.DataPathType.RoomSettingsXml));
                    XmlNodeList floorings = document.SelectNodes("root/basic/default_flooring/flooring");
                    XmlNode defaultFlooring = document.SelectSingleNode("root/basic/default_flooring");
                    if (floorings != null && defaultFlooring != null)
                    {
                        foreach (XmlElement flooring in floorings)
                        {
                            if (flooring.GetAttribute("name") == _floorTypeComboBox.Text && flooring.GetAttribute("isDef") == "false")
                            {
                                defaultFlooring.RemoveChild(flooring);
                                DefaultXMLs.Remove(_floorTypeComboBox.Text);
                                _floorTypeComboBox.Items.Remove(_floorTypeComboBox.Text);
                                break;
                            }
                        }
                    }
                    document.Save(McContext.GetDataPath(McContext.DataPathType.RoomSettingsXml));
                    _floorTypeComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the current flooring as a default under the combobox name, replacing an existing
        /// entry, and stores its section objects as a block of that name in the sections document.
        /// The XML node from the flooring control is then added both to DefaultXMLs and to the
        /// settings file, which is saved.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(_floorTypeComboBox.Text))
                {
                    return;
                }
                if (DefaultXMLs == null)
                {
                    DefaultXMLs = new Dictionary<string, string>();
                }
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(McContext.GetDataPath(McContext.DataPathType.RoomSettingsXml));
                XmlNode defaultFlooring = document.SelectSingleNode("root/basic/default_flooring");
                // An existing name loses its old XML node and dictionary entry here so the Add
                // below does not find a duplicate; a new name is only added to the combobox.
                if (DefaultXMLs.ContainsKey(_floorTypeComboBox.Text) && defaultFlooring != null)
                {
                    XmlNodeList floorings = defaultFlooring.SelectNodes("flooring");
                    if (floorings != null)
                    {
                        foreach (XmlElement flooring in floorings)
                        {
                            if (flooring.GetAttribute("name") == _floorTypeComboBox.Text)
                            {
                                defaultFlooring.RemoveChild(flooring);
                                DefaultXMLs.Remove(_floorTypeComboBox.Text);
                                break;
                            }
                        }
                    }
                    currNameSection = _floorTypeComboBox.Text;
                }
                else
                {
                    _floorTypeComboBox.Items.Add(_floorTypeComboBox.Text);
                }
                if (BaseDocument == null)
                {
                    BaseDocument = McDocumentsManager.OpenDocument(McContext.GetDataPath(McContext.DataPathType.FlooringSectionsDocument), true, true);
                }
                if (BaseDocument != null)
                {
                    // Without a pending drawing selection the objects come from the block that is
                    // currently shown.
                    if (!SectionWasModify && KeyPictures != null)
                    {
                        lstFloorPreviewObs = getGeomElemsFromBlock(KeyPictures);
                    }
                    if (lstFloorPreviewObs != null && lstFloorPreviewObs.Count != 0)
                    {
                        // Drawing objects are copied from the active sheet; block objects are
                        // copied within the sections document under the new name.
                        if (SectionWasModify)
                        {
                            McDocumentsManager.GetActiveSheet().CopyObjects(lstFloorPreviewObs, BaseDocument, _floorTypeComboBox.Text);
                        }
                        else
                        {
                            BaseDocument.CopyObjects(lstFloorPreviewObs, BaseDocument, _floorTypeComboBox.Text);
                        }
                        // The picture cache is rebuilt so the new block has a preview, and the
                        // document is saved at once instead of waiting for close.
                        ClearPictures(PicturesFromBaseDocument);
                        PicturesFromBaseDocument = getPicturesSectionFloorsFromDoc(BaseDocument);
                        BaseDocument.Save();
                        KeyPictures = _floorTypeComboBox.Text;
                        SectionWasModify = false;
                    }
                }
                XmlElement currentXml = _flooringControl.getCurrentXml(_floorTypeComboBox.Text, document);
                DefaultXMLs.Add(_floorTypeComboBox.Text, string.Format("<root>{0}</root>", currentXml.InnerXml));
                if (defaultFlooring != null)
                {
                    defaultFlooring.AppendChild(currentXml.SelectSingleNode("flooring"));
                }
                document.Save(McContext.GetDataPath(McContext.DataPathType.RoomSettingsXml));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hides the form while the user selects drawing objects to define a new section. A null
        /// result means the selection was dropped and changes nothing. An empty selection clears
        /// the preview. Otherwise the ids are kept, previewed as an EMF, and stored later by
        /// SetChangedInBaseDoc under the combobox name.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            try
            {
                Helpers.HideForm(this);
                McObjectId[] selected = McObjectManager.SelectObjects(Resources.SelSectFloor);
                if (selected == null)
                {
                    Helpers.ShowForm(this, true);
                    return;
                }
                currNameSection = _floorTypeComboBox.Text;
                SectionWasModify = true;
                if (selected.Length != 0)
                {
                    McEmfParams emfParams = new McEmfParams();
                    emfParams.BgrColor = System.Drawing.Color.White;
                    emfParams.SquareEmf = true;
                    emfParams.UseColor = true;
                    emfParams.UseWidth = true;
                    lstFloorPreviewObs = new List<McObjectId>(selected.Length);
                    foreach (McObjectId id in selected)
                    {
                        lstFloorPreviewObs.Add(id);
                    }
                    pictureBox2.Image = McNativeGate.CreateEmf(lstFloorPreviewObs, emfParams);
                    pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
                }
                else
                {
                    pictureBox2.Image = null;
                }
                OnChangedGarnitureControl();
                Helpers.ShowForm(this, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lets the user pick a stored block from the sections document; a confirmed pick becomes
        /// the section shown and applied.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            McObjectId blockId = default(McObjectId);
            try
            {
                if (BaseDocument == null)
                {
                    BaseDocument = McDocumentsManager.OpenDocument(McContext.GetDataPath(McContext.DataPathType.FlooringSectionsDocument), true, true);
                }
                if (BaseDocument != null)
                {
                    string blockName = string.Empty;
                    if (BaseDocument.ShowSelectBlockForm(ref blockName, ref blockId, this.Handle))
                    {
                        setToImagesByNameBlokFromBasePcts(blockName);
                        currNameSection = blockName;
                        OnChangedGarnitureControl();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts copies of the section objects into the current drawing, centred on a picked
        /// point. When no objects are held and no drawing selection is pending, the objects of
        /// block KeyPictures are used.
        /// </summary>
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            if (lstFloorPreviewObs == null || lstFloorPreviewObs.Count == 0)
            {
                if (SectionWasModify)
                {
                    return;
                }
                if (BaseDocument == null)
                {
                    BaseDocument = McDocumentsManager.OpenDocument(McContext.GetDataPath(McContext.DataPathType.FlooringSectionsDocument), true, true);
                }
                lstFloorPreviewObs = getGeomElemsFromBlock(KeyPictures);
                if (lstFloorPreviewObs == null || lstFloorPreviewObs.Count == 0)
                {
                    return;
                }
            }
            Helpers.HideForm(this);
            List<McDbObject> clones = new List<McDbObject>(lstFloorPreviewObs.Count);
            foreach (McObjectId id in lstFloorPreviewObs)
            {
                McDbObject source = McObjectManager.GetObject(id).Cast<McDbObject>();
                if (source != null)
                {
                    source = (McDbObject)source.Clone();
                    clones.Add(source);
                }
            }
            if (clones.Count == 0)
            {
                return;
            }
            InputResult input = new InputJig().GetPoint(Resources.SpecInsertPnt);
            if (input.Result != InputResult.ResultCode.Cancel)
            {
                BoundBlock[] bounds = new BoundBlock[clones.Count];
                for (int i = 0; i < clones.Count; i++)
                {
                    if (clones[i].Entity.DbEntity != null)
                    {
                        bounds[i] = clones[i].Entity.DbEntity.BoundingBox;
                    }
                }
                BoundBlock merged = BoundBlock.Merge(bounds, false);
                Vector3d offset = new Vector3d(0d, 0d, 0d);
                if (merged != null)
                {
                    // Moves the merged centre onto the picked point: a centre of (50,20,0) and a
                    // point of (200,100,0) give an offset of (150,80,0).
                    offset = input.RawPoint - merged.Center;
                }
                foreach (McDbObject clone in clones)
                {
                    clone.Entity.DbEntity.Transform(Matrix3d.Displacement(offset));
                    clone.AddToCurrentDocument();
                    clone.Update();
                }
            }
            Helpers.ShowForm(this, true);
        }

        /// <summary>
        /// Does nothing while the section name is empty. A pending drawing selection is stored as a
        /// new block under a free name: if "Tile" is taken the name tries "Tile_0", "Tile_1" and so
        /// on. The pictures are rebuilt and the document is marked for saving. The final name is
        /// then written to every object's custom mc_flooring_emf property.
        /// </summary>
        private void SetChangedInBaseDoc()
        {
            try
            {
                if (!string.IsNullOrEmpty(currNameSection))
                {
                    if (SectionWasModify && lstFloorPreviewObs != null && lstFloorPreviewObs.Count != 0)
                    {
                        if (BaseDocument == null)
                        {
                            BaseDocument = McDocumentsManager.OpenDocument(McContext.GetDataPath(McContext.DataPathType.FlooringSectionsDocument), true, true);
                        }
                        if (BaseDocument != null)
                        {
                            if (BaseDocument.GetBlock(currNameSection) != McObjectId.Null)
                            {
                                int suffix = 0;
                                while (true)
                                {
                                    if (BaseDocument.GetBlock(currNameSection + "_" + suffix.ToString()) == McObjectId.Null)
                                    {
                                        currNameSection = currNameSection + "_" + suffix.ToString();
                                        break;
                                    }
                                    suffix++;
                                }
                            }
                            McDocumentsManager.GetActiveSheet().CopyObjects(lstFloorPreviewObs, BaseDocument, currNameSection);
                            ClearPictures(PicturesFromBaseDocument);
                            PicturesFromBaseDocument = getPicturesSectionFloorsFromDoc(BaseDocument);
                            KeyPictures = currNameSection;
                            SectionWasModify = false;
                            DocumentWasModified = true;
                        }
                    }
                    for (int i = 0; i < m_objects.Count; i++)
                    {
                        m_objects[i].GetObject().Cast<McPropertySource>().GetProperties(McProperties.PropertyType.Custom)["mc_flooring_emf"] = currNameSection;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the preview with a clone of the cached metafile, so disposing the picture box
        /// image never disposes the cached one. Any pending drawing selection is dropped, so a
        /// stored section is shown.
        /// </summary>
        private void setToImagesByNameBlokFromBasePcts(string name)
        {
            if (pictureBox2.Image != null)
            {
                pictureBox2.Image.Dispose();
                pictureBox2.Image = null;
            }
            if (PicturesFromBaseDocument != null && PicturesFromBaseDocument.ContainsKey(name))
            {
                KeyPictures = name;
                pictureBox2.Image = PicturesFromBaseDocument[name].Clone() as Image;
                pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            }
            else
            {
                KeyPictures = null;
            }
            SectionWasModify = false;
            if (lstFloorPreviewObs != null)
            {
                lstFloorPreviewObs.Clear();
            }
        }

        /// <summary>
        /// Returns every object inside the named block of the sections document, or null when the
        /// document is not open or the block is missing.
        /// </summary>
        private List<McObjectId> getGeomElemsFromBlock(string nameBlock)
        {
            List<McObjectId> objects = null;
            if (BaseDocument != null)
            {
                McObjectId blockId = BaseDocument.GetBlock(nameBlock);
                if (blockId != McObjectId.Null)
                {
                    ObjectFilter filter = new ObjectFilter(false);
                    filter.AddDocId(blockId);
                    filter.AllObjects = true;
                    objects = filter.GetObjects();
                }
            }
            return objects;
        }

        /// <summary>
        /// Makes one EMF per named block of the document. Empty blocks and later blocks with a name
        /// already used are skipped. Any exception yields null, and the callers' null checks then
        /// treat every section as having no picture.
        /// </summary>
        public static Dictionary<string, Metafile> getPicturesSectionFloorsFromDoc(McDocument doc)
        {
            try
            {
                List<McObjectId> blocks = doc.GetBlocks();
                Dictionary<string, Metafile> pictures = new Dictionary<string, Metafile>(blocks.Count);
                foreach (McObjectId blockId in blocks)
                {
                    McDocument block = McDocumentsManager.GetDocument(blockId);
                    if (block != null)
                    {
                        string name = block.Name;
                        if (!pictures.ContainsKey(name))
                        {
                            ObjectFilter filter = new ObjectFilter(false);
                            filter.AddDocId(blockId);
                            filter.AllObjects = true;
                            List<McObjectId> objects = filter.GetObjects();
                            if (objects != null && objects.Count != 0)
                            {
                                McEmfParams emfParams = new McEmfParams();
                                emfParams.BgrColor = System.Drawing.Color.White;
                                emfParams.SquareEmf = true;
                                emfParams.UseColor = true;
                                emfParams.UseWidth = true;
                                pictures.Add(name, McNativeGate.CreateEmf(objects, emfParams));
                            }
                        }
                    }
                }
                return pictures;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Disposes every metafile and empties the dictionary but keeps the dictionary object
        /// itself.
        /// </summary>
        public static void ClearPictures(Dictionary<string, Metafile> clPcts)
        {
            if (clPcts != null)
            {
                foreach (Metafile picture in clPcts.Values)
                {
                    if (picture != null)
                    {
                        picture.Dispose();
                    }
                }
                clPcts.Clear();
            }
        }

        /// <summary>
        /// Moves made by the user (splitter focused) or during a resize are left alone. The first
        /// other move records the distance, and later ones are set back to it.
        /// </summary>
        private void splitContainer3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!splitContainer3.Focused && !Resizing)
            {
                if (!FlooringTabSplitterInitialized)
                {
                    FlooringTabSplitterDistance = splitContainer3.SplitterDistance;
                    FlooringTabSplitterInitialized = true;
                    return;
                }
                splitContainer3.SplitterDistance = FlooringTabSplitterDistance;
            }
        }

        /// <summary>
        /// Example: a distance of 300 in a 900 pixel wide container records 1/3, and OnResizeEvent
        /// then sets 400 when the width reaches 1200.
        /// </summary>
        private void OnResizeBeginEvent(object sender, EventArgs e)
        {
            beginProportion = splitContainer3.SplitterDistance / (double)splitContainer3.Width;
            Resizing = true;
        }

        private void OnResizeEndEvent(object sender, EventArgs e)
        {
            Resizing = false;
        }

        private void OnResizeEvent(object sender, EventArgs e)
        {
            if (Resizing)
            {
                splitContainer3.SplitterDistance = (int)(beginProportion * splitContainer3.Width);
            }
        }

        /// <summary>
        /// A help message calls Help_Click and returns 1 as handled without reaching the base
        /// handler. A close hands focus to the owner once and then continues to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HELP)
            {
                Help_Click(null, null);
                m.Result = new IntPtr(1);
                return;
            }
            if (m.Msg == WM_CLOSE && OwnerEx != null)
            {
                NativeMethods.SetFocus(OwnerEx.Handle);
                OwnerEx = null;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Splits Panel2 into two equal columns with 5 and 6 pixel gaps below a 25 pixel header. At
        /// width 416, each half is (416 − 16) / 2 = 200, and panel4 starts at 5 + 200 + 6 = 211.
        /// </summary>
        private void splitContainer1_Panel2_SizeChanged_1(object sender, EventArgs e)
        {
            int halfWidth = (splitContainer1.Panel2.Width - 10 - 6) / 2;
            checkedListBox1.Width = halfWidth;
            panel4.Width = halfWidth;
            panel4.Height = checkedListBox1.Height = splitContainer1.Panel2.Height - 25 - 6;
            panel4.Location = new System.Drawing.Point(5 + halfWidth + 6, 25);
            label2.Location = new System.Drawing.Point(panel4.Location.X, label2.Location.Y);
        }

        /// <summary>
        /// Opens the hatch editor on the hatch the rooms share, or on a new invisible one with
        /// spacing 100 when they differ or have none. Visibility starts true only if every room
        /// displays its hatch. On OK, a visible hatch is given to every room as the same object
        /// with the border shown, and an invisible one removes the hatch.
        /// </summary>
        private void hatchButtonClick(object sender, EventArgs e)
        {
            McRoom firstRoom = m_objects[0].GetObject().Cast<McRoom>();
            EntityGeometry hatch = firstRoom.HatchEntRoom;
            bool displayHatch = firstRoom.DisplayHatch;
            for (int i = 1; i < m_objects.Count; i++)
            {
                McRoom room = m_objects[i].GetObject().Cast<McRoom>();
                if (displayHatch != room.DisplayHatch)
                {
                    displayHatch = false;
                    break;
                }
            }
            bool sameHatch = true;
            for (int i = 1; i < m_objects.Count; i++)
            {
                EntityGeometry roomHatch = m_objects[i].GetObject().Cast<McRoom>().HatchEntRoom;
                if (hatch != roomHatch)
                {
                    sameHatch = false;
                    break;
                }
            }
            if (!sameHatch || hatch == null)
            {
                hatch = new EntityGeometry(new Pelvira.Geometry.Hatch() { Spacing = 100d });
                hatch.Visible = false;
                hatch.LineType = -1;
                hatch.Weight = -1;
            }
            else
            {
                hatch.Visible = displayHatch;
            }
            if (Pelvira.Geometry.UI.HatchPropertiesEditor.ShowDialog(hatch, this))
            {
                for (int i = 0; i < m_objects.Count; i++)
                {
                    McRoom room = m_objects[i].GetObject().Cast<McRoom>();
                    if (hatch.Visible)
                    {
                        room.HatchEntRoom = hatch;
                        room.ShowBorder = true;
                    }
                    else
                    {
                        room.HatchEntRoom = null;
                    }
                }
                button2.Enabled = true;
                propertyGrid1.Refresh();
            }
        }

        /// <summary>
        /// Walks each room's marker ids and uids in step, stopping at the shorter list and skipping
        /// ids whose object is gone. The result is keyed by room id.
        /// </summary>
        private Dictionary<McObjectId, Dictionary<McObjectId, long>> loadMarkersFromObjects(ICollection<McRoom> objs)
        {
            Dictionary<McObjectId, Dictionary<McObjectId, long>> markers = new Dictionary<McObjectId, Dictionary<McObjectId, long>>(objs.Count);
            foreach (McRoom room in objs)
            {
                Dictionary<McObjectId, long> roomMarkers = new Dictionary<McObjectId, long>(room.MarkersFromBase.Count);
                IEnumerator<McObjectId> ids = room.MarkersFromBase.GetEnumerator();
                IEnumerator<long> uids = room.MarkersUIDS.GetEnumerator();
                while (ids.MoveNext() && uids.MoveNext())
                {
                    if (ids.Current.GetObject() != null)
                    {
                        roomMarkers.Add(ids.Current, uids.Current);
                    }
                }
                markers.Add(room.ID, roomMarkers);
            }
            return markers;
        }

        /// <summary>
        /// NewValue is the state the item is about to take; copying it keeps UpdateMarkers in step
        /// with the list box, and any check enables Apply.
        /// </summary>
        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (rooms != null)
            {
                bindingMarkersToCheckedListBox[e.Index].CheckState = e.NewValue;
                button2.Enabled = true;
            }
        }

        /// <summary>
        /// Previews the selected marker against the first room. Standard markers use the room's own
        /// 500 by 350 image. A custom marker is created from its element, scaled and placed beside
        /// the room centre offset by its text size, drawn to an EMF and then erased, so the drawing
        /// keeps nothing.
        /// </summary>
        private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pictureBox1.Image != null)
            {
                pictureBox1.Image.Dispose();
                pictureBox1.Image = null;
            }
            McRoom room = rooms[0];
            MarkerListItem item = (MarkerListItem)checkedListBox1.SelectedItem;
            if (item.MarkerIsStandard)
            {
                pictureBox1.Image = room.GetMarkerImage(item.StandardMarkerType, 500, 350);
                return;
            }
            McAnnotation annotation = ConvertElementToAnnotation(item.Element);
            if (annotation == null)
            {
                return;
            }
            McDbEntity annotationEntity = annotation.Cast<McDbEntity>();
            if (annotationEntity == null)
            {
                return;
            }
            McDbEntity roomEntity = room.Cast<McDbEntity>();
            if (roomEntity == null)
            {
                return;
            }
            annotationEntity.DScale = roomEntity.DScale;
            annotationEntity.Scale = roomEntity.Scale;
            Point3d center = room.Loops[0].External.boundBlock().Center;
            BoundBlock textBounds = annotation.TextBounds;
            Point3d location = center + new Vector3d(textBounds.SizeByX, textBounds.SizeByY, 0d);
            annotation.Place(center, room.ID, location);
            McEmfParams emfParams = new McEmfParams();
            emfParams.BgrColor = System.Drawing.Color.White;
            emfParams.SquareEmf = true;
            emfParams.UseColor = true;
            emfParams.UseWidth = true;
            pictureBox1.Image = McNativeGate.CreateEmf(new List<McObjectId>() { annotation.ID }, emfParams);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            annotationEntity.Erase();
        }

        /// <summary>
        /// Works for one room only. The form is hidden, both built-in pages get code 7 so their
        /// pending edits are applied first, and after a successful contour rebuild both pages
        /// reload the objects.
        /// </summary>
        private void OverrideArea_Click(object sender, EventArgs e)
        {
            if (rooms.Count > 1)
            {
                return;
            }
            Helpers.HideForm(this);
            _garnitureControl.OnEvent(7, null, null);
            _flooringControl.OnEvent(7, null, null);
            if (rooms[0].RebuildContour())
            {
                _garnitureControl.SetObjects(m_objects);
                _flooringControl.SetObjects(m_objects);
            }
            Helpers.ShowForm(this, true);
        }

        public bool SetValues(List<ExValue> vls)
        {
            return false;
        }

        public List<ExValue> GetValues()
        {
            return null;
        }

        /// <summary>
        /// Enter never reaches the base dialog-key handling, so it does not act as an accept key.
        /// It is reported handled only while button5 has focus; otherwise it goes on to the focused
        /// control, where the combobox turns it into Tab.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData & Keys.KeyCode) == Keys.Return)
            {
                return button5.Focused || button5.ContainsFocus;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Tab 0 has no page; every other tab's IMgdDialog page gets code 4 when it becomes
        /// selected.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedIndex > 0)
            {
                IMgdDialog dialog = GetPageByTabIndex(tabControl1.SelectedIndex) as IMgdDialog;
                if (dialog != null)
                {
                    dialog.OnEvent(4, null, this);
                }
            }
        }

        /// <summary>
        /// Tab 1 maps to Pages[0], the garniture page, and with the flooring tab present tab n maps
        /// to Pages[n − 1]. Without it, tab 2 maps to Pages[2], the first add-in.
        /// </summary>
        private Control GetPageByTabIndex(int tabIndex)
        {
            // Without the flooring tab, tabs from index 2 show the pages that follow it in Pages.
            if (tabIndex >= 2 && !tabControl1.TabPages.Contains(tabPage3))
                return Pages[tabIndex];
            return Pages[tabIndex - 1];
        }

        /// <summary>
        /// The grid's selected objects and the shared image list are detached from this form's
        /// controls before the components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                propertyGrid1.SelectedObjects = null;
                toolStrip1.ImageList = null;
                toolStrip2.ImageList = null;
                toolStrip4.ImageList = null;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls, taking texts and layout from resources through
        /// McCompResMan. It also replaces toolTip1 with one owned by components, and that is the
        /// instance the combobox handlers use, since they read the field when they run.
        /// </summary>
        private void McInitializeComponent()
        {
            components = new Container();
            McCompResMan resources = new McCompResMan(typeof(RoomForm));
            splitContainer3 = new SplitContainer();
            groupBox2 = new GroupBox();
            toolStrip2 = new McToolStrip();
            toolStripButton3 = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripButton4 = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripButton7 = new ToolStripButton();
            panel3 = new Panel();
            pictureBox2 = new PictureBox();
            groupBox1 = new GroupBox();
            _floorTypeComboBox = new ComboBox();
            toolStrip4 = new McToolStrip();
            toolStripButton1 = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButton2 = new ToolStripButton();
            panel1 = new Panel();
            button2 = new Button();
            button1 = new Button();
            toolStrip1 = new McToolStrip();
            Help = new ToolStripButton();
            Options = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            Hatch = new ToolStripButton();
            toolStripSeparator5 = new ToolStripSeparator();
            OverrideArea = new ToolStripButton();
            button5 = new Button();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            splitContainer1 = new SplitContainer();
            propertyGrid1 = new McsPropertyGrid();
            panel4 = new Panel();
            pictureBox1 = new PictureBox();
            label2 = new Label();
            label1 = new Label();
            checkedListBox1 = new CheckedListBox();
            tabPage2 = new TabPage();
            tabPage3 = new TabPage();
            contextMenuStrip1 = new ContextMenuStrip(components);
            editToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            panel2 = new Panel();
            toolTip1 = new ToolTip(components);
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            splitContainer3.Panel1.SuspendLayout();
            splitContainer3.SuspendLayout();
            groupBox2.SuspendLayout();
            toolStrip2.SuspendLayout();
            panel3.SuspendLayout();
            ((ISupportInitialize)pictureBox2).BeginInit();
            groupBox1.SuspendLayout();
            toolStrip4.SuspendLayout();
            panel1.SuspendLayout();
            toolStrip1.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            panel4.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            tabPage3.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            panel2.SuspendLayout();
            this.SuspendLayout();
            // splitContainer3
            resources.ApplyResources(splitContainer3, "splitContainer3");
            splitContainer3.Name = "splitContainer3";
            splitContainer3.Panel1.Controls.Add(groupBox2);
            splitContainer3.Panel1.Controls.Add(groupBox1);
            splitContainer3.SplitterMoved += new SplitterEventHandler(splitContainer3_SplitterMoved);
            // groupBox2
            groupBox2.Controls.Add(toolStrip2);
            groupBox2.Controls.Add(panel3);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // toolStrip2
            resources.ApplyResources(toolStrip2, "toolStrip2");
            toolStrip2.BackColor = SystemColors.Control;
            toolStrip2.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip2.Items.AddRange(new ToolStripItem[] { toolStripButton3, toolStripSeparator1, toolStripButton4, toolStripSeparator3, toolStripButton7 });
            toolStrip2.LayoutStyle = ToolStripLayoutStyle.Flow;
            toolStrip2.Location = new System.Drawing.Point(175, 195);
            toolStrip2.Name = "toolStrip2";
            toolStrip2.RenderMode = ToolStripRenderMode.System;
            // toolStripButton3
            toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton3, "toolStripButton3");
            toolStripButton3.Name = "toolStripButton3";
            toolStripButton3.Click += new EventHandler(toolStripButton3_Click);
            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // toolStripButton4
            toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton4, "toolStripButton4");
            toolStripButton4.Name = "toolStripButton4";
            toolStripButton4.Click += new EventHandler(toolStripButton4_Click);
            // toolStripSeparator3
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // toolStripButton7
            toolStripButton7.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton7, "toolStripButton7");
            toolStripButton7.Name = "toolStripButton7";
            toolStripButton7.Click += new EventHandler(toolStripButton7_Click);
            // panel3
            resources.ApplyResources(panel3, "panel3");
            panel3.BackColor = System.Drawing.Color.White;
            panel3.Controls.Add(pictureBox2);
            panel3.Name = "panel3";
            // pictureBox2
            resources.ApplyResources(pictureBox2, "pictureBox2");
            pictureBox2.Name = "pictureBox2";
            pictureBox2.TabStop = false;
            // groupBox1
            groupBox1.Controls.Add(_floorTypeComboBox);
            groupBox1.Controls.Add(toolStrip4);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // _floorTypeComboBox
            resources.ApplyResources(_floorTypeComboBox, "_floorTypeComboBox");
            _floorTypeComboBox.FormattingEnabled = true;
            _floorTypeComboBox.Name = "_floorTypeComboBox";
            // toolStrip4
            resources.ApplyResources(toolStrip4, "toolStrip4");
            toolStrip4.BackColor = SystemColors.Control;
            toolStrip4.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip4.Items.AddRange(new ToolStripItem[] { toolStripButton1, toolStripSeparator2, toolStripButton2 });
            toolStrip4.LayoutStyle = ToolStripLayoutStyle.Flow;
            toolStrip4.Location = new System.Drawing.Point(204, 43);
            toolStrip4.Name = "toolStrip4";
            toolStrip4.RenderMode = ToolStripRenderMode.System;
            // toolStripButton1
            toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton1, "toolStripButton1");
            toolStripButton1.Name = "toolStripButton1";
            toolStripButton1.Click += new EventHandler(toolStripButton1_Click);
            // toolStripSeparator2
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // toolStripButton2
            toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton2, "toolStripButton2");
            toolStripButton2.Name = "toolStripButton2";
            toolStripButton2.Click += new EventHandler(toolStripButton2_Click);
            // panel1
            panel1.Controls.Add(button2);
            panel1.Controls.Add(button1);
            panel1.Controls.Add(toolStrip1);
            panel1.Controls.Add(button5);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // button2
            resources.ApplyResources(button2, "button2");
            button2.Name = "button2";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(OnApplyButtonClickEvent);
            // button1
            resources.ApplyResources(button1, "button1");
            button1.DialogResult = DialogResult.Cancel;
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(OnCancelButtonClickEvent);
            // toolStrip1
            toolStrip1.BackColor = SystemColors.Control;
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new ToolStripItem[] { Help, Options, toolStripSeparator4, Hatch, toolStripSeparator5, OverrideArea });
            toolStrip1.LayoutStyle = ToolStripLayoutStyle.Flow;
            toolStrip1.Location = new System.Drawing.Point(12, 11);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RenderMode = ToolStripRenderMode.System;
            // Help
            Help.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(Help, "Help");
            Help.Name = "Help";
            Help.Click += new EventHandler(Help_Click);
            // Options
            Options.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(Options, "Options");
            Options.Name = "Options";
            Options.Click += new EventHandler(Options_Click);
            // toolStripSeparator4
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // Hatch
            Hatch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(Hatch, "Hatch");
            Hatch.Name = "Hatch";
            // toolStripSeparator5
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // OverrideArea
            OverrideArea.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(OverrideArea, "OverrideArea");
            OverrideArea.Name = "OverrideArea";
            OverrideArea.Click += new EventHandler(OverrideArea_Click);
            // button5
            resources.ApplyResources(button5, "button5");
            button5.DialogResult = DialogResult.OK;
            button5.Name = "button5";
            button5.UseVisualStyleBackColor = true;
            button5.Click += new EventHandler(OnOkButtonClickEvent);
            // tabControl1
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Controls.Add(tabPage3);
            tabControl1.HotTrack = true;
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
            // tabPage1
            tabPage1.Controls.Add(splitContainer1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            // splitContainer1
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(propertyGrid1);
            splitContainer1.Panel2.Controls.Add(panel4);
            splitContainer1.Panel2.Controls.Add(label2);
            splitContainer1.Panel2.Controls.Add(label1);
            splitContainer1.Panel2.Controls.Add(checkedListBox1);
            splitContainer1.Panel2.SizeChanged += new EventHandler(splitContainer1_Panel2_SizeChanged_1);
            // propertyGrid1
            propertyGrid1.ActiveRowColor = SystemColors.MenuBar;
            propertyGrid1.BackColor = SystemColors.Control;
            propertyGrid1.CategoryTitleColor = SystemColors.MenuBar;
            propertyGrid1.DescriptionPanelBorderColor = SystemColors.Control;
            propertyGrid1.DescriptionPanelColor = SystemColors.Control;
            propertyGrid1.DisplayCategories = true;
            resources.ApplyResources(propertyGrid1, "propertyGrid1");
            propertyGrid1.HelpVisible = false;
            propertyGrid1.MainPanelBorderColor = SystemColors.Window;
            propertyGrid1.MainPanelColor = SystemColors.Window;
            propertyGrid1.Name = "propertyGrid1";
            propertyGrid1.Precision = 2;
            propertyGrid1.PropertySort = PropertySort.Categorized;
            propertyGrid1.SelectedObject = null;
            propertyGrid1.TimerIntervalOnTextChanged = 400;
            propertyGrid1.ToolBarColor = SystemColors.Control;
            propertyGrid1.ToolbarVisible = false;
            propertyGrid1.UseOnlyTargetProperties = true;
            propertyGrid1.PropertiesValueChanged += new PropertiesValueChangedEventHandler(propertyGrid1_PropertyValueChanged_1);
            // panel4
            resources.ApplyResources(panel4, "panel4");
            panel4.BackColor = System.Drawing.Color.White;
            panel4.BorderStyle = BorderStyle.FixedSingle;
            panel4.Controls.Add(pictureBox1);
            panel4.Name = "panel4";
            // pictureBox1
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.BackColor = System.Drawing.Color.White;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // label2
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // label1
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // checkedListBox1
            resources.ApplyResources(checkedListBox1, "checkedListBox1");
            checkedListBox1.CheckOnClick = true;
            checkedListBox1.FormattingEnabled = true;
            checkedListBox1.Name = "checkedListBox1";
            checkedListBox1.SelectedIndexChanged += new EventHandler(checkedListBox1_SelectedIndexChanged);
            checkedListBox1.ItemCheck += new ItemCheckEventHandler(checkedListBox1_ItemCheck);
            // tabPage2
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            // tabPage3
            tabPage3.Controls.Add(splitContainer3);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            // contextMenuStrip1
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { editToolStripMenuItem, deleteToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.ShowImageMargin = false;
            // editToolStripMenuItem
            editToolStripMenuItem.Name = "editToolStripMenuItem";
            resources.ApplyResources(editToolStripMenuItem, "editToolStripMenuItem");
            // deleteToolStripMenuItem
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(deleteToolStripMenuItem, "deleteToolStripMenuItem");
            // panel2
            panel2.Controls.Add(tabControl1);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // dataGridViewTextBoxColumn1
            dataGridViewTextBoxColumn1.Frozen = true;
            resources.ApplyResources(dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // dataGridViewTextBoxColumn2
            resources.ApplyResources(dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // dataGridViewTextBoxColumn3
            resources.ApplyResources(dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // RoomForm
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(panel2);
            this.Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "RoomForm";
            ShowInTaskbar = false;
            Load += new EventHandler(RoomForm_Load);
            ResizeBegin += new EventHandler(OnResizeBeginEvent);
            Shown += new EventHandler(RoomForm_Shown);
            FormClosed += new FormClosedEventHandler(OnClosedEvent);
            FormClosing += new FormClosingEventHandler(OnClosingEvent);
            this.Resize += new EventHandler(OnResizeEvent);
            ResizeEnd += new EventHandler(OnResizeEndEvent);
            splitContainer3.Panel1.ResumeLayout(false);
            splitContainer3.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            toolStrip2.ResumeLayout(false);
            toolStrip2.PerformLayout();
            panel3.ResumeLayout(false);
            ((ISupportInitialize)pictureBox2).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            toolStrip4.ResumeLayout(false);
            toolStrip4.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            splitContainer1.ResumeLayout(false);
            panel4.ResumeLayout(false);
            ((ISupportInitialize)pictureBox1).EndInit();
            tabPage3.ResumeLayout(false);
            contextMenuStrip1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// List entry for either a standard marker type or a custom data-service element; ToString
        /// supplies the text shown in the checked list box.
        /// </summary>
        public sealed class MarkerListItem
        {
            /// <summary>
            /// Mirrors the box's check state; UpdateMarkers reads it to decide what to add or
            /// remove.
            /// </summary>
            public CheckState CheckState { get; set; }
            public Element Element { get; private set; }
            public bool MarkerIsStandard { get; private set; }
            public string Name { get; private set; }
            public McRoomDrawType StandardMarkerType { get; private set; }

            public MarkerListItem(McRoomDrawType standardMarkerType)
            {
                MarkerIsStandard = true;
                CheckState = CheckState.Unchecked;
                Name = RoomForm.GetStandardMarkerName(standardMarkerType);
                StandardMarkerType = standardMarkerType;
            }

            /// <summary>
            /// MarkerIsStandard stays false here, and StandardMarkerType is set to Custom so it
            /// never equals a standard type.
            /// </summary>
            public MarkerListItem(Element element)
            {
                CheckState = CheckState.Unchecked;
                Element = element;
                Name = element.Name;
                StandardMarkerType = McRoomDrawType.Custom;
            }

            /// <summary>
            /// Standard items are equal when their types match; custom items are equal only when
            /// they hold the same Element instance, not an equal copy.
            /// </summary>
            public override bool Equals(object obj)
            {
                MarkerListItem other = obj as MarkerListItem;
                if (other != null)
                {
                    if (MarkerIsStandard)
                    {
                        return StandardMarkerType == other.StandardMarkerType;
                    }
                    return ReferenceEquals(Element, other.Element);
                }
                return false;
            }

            /// <summary>
            /// Hashes follow Equals: the enum value for standard items and the element's hash for
            /// custom ones.
            /// </summary>
            public override int GetHashCode()
            {
                if (MarkerIsStandard)
                {
                    return StandardMarkerType.GetHashCode();
                }
                return Element.GetHashCode();
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Resource manager that looks up resources in the culture McContext reports, read afresh
        /// on each call. The default lookup runs only when the culture lookup throws, not when it
        /// returns null.
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            {
                get
                {
                    return McContext.GetCulture();
                }
            }

            public McCompResMan(Type t) : base(t)
            {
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
            /// Declared with new, so it runs only through a McCompResMan reference; calls through a
            /// base-typed reference reach the base method.
            /// </summary>
            public new System.IO.UnmanagedMemoryStream GetStream(string name)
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
            /// Ignores the culture argument and uses McContext's culture, then the invariant
            /// culture, and keeps any failure silent. The two-argument ApplyResources used while
            /// building the form also ends up here.
            /// </summary>
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
