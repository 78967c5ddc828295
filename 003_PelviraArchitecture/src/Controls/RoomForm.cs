/*
 * Edits one or more rooms in a dialog that has a property grid for room parameters, a checked list
 * of name and area markers, a fittings page, and a floor-section page. The floor-section page
 * keeps section descriptions in the work config XML and section blocks in the base flooring
 * drawing; handlers of McRoom.Fire_OnShowForm can add further tabs. A caller such as RoomsEdit
 * calls SetObjects, and optionally SetParameter and SetUndoPoint, before ShowDialogEx, because
 * RoomForm_Shown builds the rooms list, the grid and the marker list from m_objects. ShowDialogEx
 * shows the form non-modally and spins an InputJig until a button or a close sets DialogResultEx.
 * Apply and OK push changes in a fixed order: the section block goes to the base drawing, then the
 * markers, then every page's mgAPPLY. The section XML and preview metafile caches are static,
 * shared by all instances and loaded once under wasInit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.WinForms;
using Renlelia.GUI.Controls;
using McUnits;
namespace Pelvira.Architecture.Controls
{
    #region definition definition
    public partial class RoomForm : Form, IMgdDialog
    {
        #region definition property
        /// <summary>
        /// Set only after SetChangedInBaseDoc copies a section block into BaseDocument.
        /// OnClosingEvent saves the base drawing only when this is true; otherwise it just closes
        /// it.
        /// </summary>
        bool DocumentWasModified { get; set; }
        /// <summary>
        /// Backing field for DialogResultEx. It stays DialogResult.None while ShowDialogEx is
        /// waiting, and any other value ends that loop.
        /// </summary>
        DialogResult _dialogResultEx;
        /// <summary>
        /// Fittings page. It is Pages[0] and sits on tabPage2; SetObjects and GetPageByTabIndex
        /// rely on that position.
        /// </summary>
        private GarnitureCtrl _garnitureControl;
        /// <summary>
        /// Flooring page. It is Pages[1] even when its tab is removed, which is why
        /// GetPageByTabIndex has to shift the later indexes.
        /// </summary>
        private FlooringControl _flooringControl;
        /// <summary>
        /// Makes RoomForm_Shown add the DefaultXMLs names to the combo box only once per form
        /// instance.
        /// </summary>
        bool FloorTypeComboBoxFilled { get; set; }
        /// <summary>
        /// Custom marker elements read by the constructor through CreateCustomMarkerElementList. It
        /// stays null if the constructor's try block threw before that call.
        /// </summary>
        ICollection<Pelvira.DataServices.Element> elemsFromBase;
        /// <summary>
        /// Name of the floor section block chosen for the rooms. SetChangedInBaseDoc writes it to
        /// each room's mc_flooring_emf and may give it a "_N" suffix. It is null when the selected
        /// rooms disagree.
        /// </summary>
        string currNameSection;
        /// <summary>
        /// Настройки положения и размеров окна 
        /// </summary>
        private RealModify mod;
        /// <summary>
        /// Редактируемые помещения 
        /// </summary>
        private List<McRoom> rooms;
        /// <summary>
        /// posX and posY hold the tooltip anchor for the combo item in toolTipIndex. They are taken
        /// once when that item is first drawn selected, so later repaints of the same item reuse
        /// them.
        /// </summary>
        private int posX;
        private int posY;
        /// <summary>
        /// Список объектов на ltr 
        /// </summary>
        List<McObjectId> lstFloorPreviewObs = new List<McObjectId>();
        /// <summary>
        /// Элементы списка маркеров 
        /// </summary>
        private BindingList<MarkerListItem> bindingMarkersToCheckedListBox = new BindingList<MarkerListItem>();
        /// <summary>
        /// The field initializer creates this tooltip, and McInitializeComponent replaces it with
        /// one owned by components, which is the one the draw handler uses.
        /// </summary>
        private ToolTip toolTip1 = new ToolTip();
        /// <summary>
        /// Index of the combo item the stored anchor belongs to. The value -1 means none;
        /// DropDownClosed resets it to -1.
        /// </summary>
        private int toolTipIndex = -1;
        /// <summary>
        /// Список страниц окна 
        /// </summary>
        List<Control> Pages { get; set; } = new List<Control>();
        /// <summary>
        /// Драфт операций при удалении помещения 
        /// </summary>
        McUndoPoint UndoService { get; set; }
        /// <summary>
        /// Флаг использования кнопки "Применить" 
        /// </summary>
        private bool ApplyButtonWasPushed { get; set; } = false;
        /// <summary>
        /// Флаг:помещение было создано с помощью команды 
        /// </summary>
        private bool IsRoomCreationCase { get; set; } = false;
        /// <summary>
        /// Объект с которого начались работы диалогового окна 
        /// (для обращения к потоку u.i. VisualLisp-а)
        /// </summary>
        private InputJig DummyInputJig { get; set; }
        /// <summary>
        /// Setting this also sets Form.DialogResult and, when the form is not modal, closes it.
        /// This is how buttons and OnClosedEvent end the wait in ShowDialogEx.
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
                // Mirrors the value into Form.DialogResult, so a modal ShowDialog call ends with
                // the same result.
                this.DialogResult = _dialogResultEx;
                if (!this.Modal)
                    this.Close();
            }
        }
        /// <summary>
        /// Маркеры, выбранные при последнем применении 
        /// </summary>
        static private IList<object> LastUsedMarkers { get; set; } = new List<object>() { McRoomDrawType.NameAndArea };
        /// <summary>
        /// Окно-владелец, которому возвращается фокус при закрытии 
        /// </summary>
        private IWin32Window OwnerEx { get; set; }
        /// <summary>
        /// Структура хранения xml-описания section_perimeter по названиям разрезов 
        /// </summary>
        static private Dictionary<string, string> DefaultXMLs { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Структура хранения объектов-превьшек разрезов пола 
        /// </summary>
        static private Dictionary<string, Metafile> PicturesFromBaseDocument { get; set; } = new Dictionary<string, Metafile>();
        /// <summary>
        /// Ключ активной картинки в PicturesFromBasePcts 
        /// </summary>
        private string KeyPictures { get; set; } = null;
        /// <summary>
        /// Объект подключения к базовому чертежу 
        /// </summary>
        McDocument BaseDocument { get; set; }
        /// <summary>
        /// Флаг загрузки статических ресурсов 
        /// </summary>
        static public bool wasInit = false;
        /// <summary>
        /// Флаг:был ли изменен выбранный разрез 
        /// </summary>
        bool SectionWasModify { get; set; } = false;

        /// <summary>
        /// Owns the tooltip and the context menu created in McInitializeComponent; Dispose releases
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox _paramsTabMarkPreviewPictureBox;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton Help;
        private System.Windows.Forms.ToolStripButton Options;
        private System.Windows.Forms.SplitContainer _paramsTabSplitContainer;
        private Renlelia.GUI.Controls.McsPropertyGrid.Base.McsPropertyGrid _paramsTabPropertyGrid;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.SplitContainer _flooringTabSplitContainer;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton7;
        private System.Windows.Forms.ComboBox _floorTypeComboBox;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton Hatch;
        private System.Windows.Forms.Panel _paramsTabMarkPreviewPanel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton OverrideArea;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// Called from RoomForm_Load to keep the main application window enabled while this form is
        /// up.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hwnd, bool bEnable);
        /// <summary>
        /// Called from WndProc to hand keyboard focus back to OwnerEx when the form is closing.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);
        #endregion
        #region constructor
        /// <summary>
        /// Builds the controls first. A try block then loads the static caches once, sets toolbar
        /// images and sets up the owner-drawn floor combo; anything that throws there is swallowed.
        /// The finally block always wires the handlers and creates the pages, so Pages keeps a
        /// fixed order: fittings at 0, flooring at 1, external pages from 2.
        /// </summary>
        public RoomForm()
        {
            // Must come first, because every later line touches controls that this call creates.
            McInitializeComponent();
            try
            {
                // wasInit is static, so the base flooring drawing is opened and its previews are
                // rendered once per process rather than once per dialog. RoomUninit clears the
                // flag so that the next form reloads them.
                if (!wasInit)
                    InitStaticSources();
                // All three toolbars share the host's image list. The ImageIndex values that
                // follow are positions in that list.
                ImageList imageList = McContext.GetImageList(true);
                toolStrip1.ImageList = imageList;
                toolStrip1.Renderer = new ToolStripSystemRendererWithoutLine();
                Help.ImageIndex = 0;
                Options.ImageIndex = 72;
                Hatch.ImageIndex = 506;
                OverrideArea.ImageIndex = 367;
                toolStrip2.ImageList = imageList;
                toolStrip2.Renderer = new ToolStripSystemRendererWithoutLine();
                toolStripButton3.ImageIndex = 162;
                toolStripButton4.ImageIndex = 433;
                toolStripButton7.ImageIndex = 237;
                toolStrip4.ImageList = imageList;
                toolStrip4.Renderer = new ToolStripSystemRendererWithoutLine();
                toolStripButton1.ImageIndex = 3;
                toolStripButton2.ImageIndex = 165;
                this.Icon = McContext.MainIcon;
                string settingsPath = McContext.GetDataPath(McContext.DataPathType.WORK_SETTINGS);
                // RealModify receives the Room subfolder of the work settings path and this form;
                // per its field note, it keeps the window position and size.
                mod = new RealModify(settingsPath + "\\Room", this);
                //Подсказка для длинных названий разрезов
                _floorTypeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
                // Owner draw lets the handler measure each item and show its full name in a
                // tooltip when the text is wider than the box.
                _floorTypeComboBox.DrawItem += (object sender, DrawItemEventArgs e) =>
                {
                    // Index -1 arrives when there is no item to paint, so the handler returns
                    // without drawing.
                    if (e.Index < 0)
                        return;
                    string text = (string)_floorTypeComboBox.Items[e.Index];
                    e.DrawBackground();
                    using (SolidBrush brush = new SolidBrush(e.ForeColor))
                    {
                        e.Graphics.DrawString(text, e.Font, brush, e.Bounds);
                    }
                    // Only the highlighted item gets a tooltip. For example, 240 px of text in a
                    // 180 px wide box shows it, while 120 px of text hides it.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        if (_floorTypeComboBox.Width < e.Graphics.MeasureString((string)_floorTypeComboBox.Items[e.Index], e.Font).Width)
                        {
                            // The anchor is taken only when a different item becomes highlighted,
                            // so the tooltip does not move while the same item repaints.
                            if (e.Index != toolTipIndex)
                            {
                                toolTipIndex = e.Index;
                                posX = e.Bounds.Right;
                                posY = e.Bounds.Bottom;
                            }
                            toolTip1.Show(text, _floorTypeComboBox, posX, posY);
                        }
                        else
                            toolTip1.Hide(_floorTypeComboBox);
                    }
                    e.DrawFocusRectangle();
                };
                // Closing the drop-down forgets the anchor and hides the tooltip, so the next
                // opening positions it afresh.
                _floorTypeComboBox.DropDownClosed += (object sender, EventArgs e) =>
                {
                    toolTipIndex = -1;
                    toolTip1.Hide(_floorTypeComboBox);
                };
                // Enter is turned into Tab so that focus leaves the combo. Leaving raises
                // Validating, which runs comboBox1_TextChanged_1 and stores the typed type on the
                // rooms.
                _floorTypeComboBox.KeyDown += (object sender, KeyEventArgs e) =>
                {
                    if (e.KeyCode == Keys.Enter)
                        SendKeys.SendWait("{TAB}");
                };
                // Custom marker list from the base; InitializeMarkerListBox loads its own copy
                // later.
                elemsFromBase = CreateCustomMarkerElementList();
            }
            catch
            {
            }
            finally
            {
                // These handlers sit in finally, so they are attached even when the setup in the
                // try block failed.
                Hatch.Click += new EventHandler(hatchButtonClick);
                // SelectedIndexChanged reacts to picks from the list, and Validating commits text
                // typed by hand.
                _floorTypeComboBox.SelectedIndexChanged += new EventHandler(comboBox1_SelectedIndexChanged);
                _floorTypeComboBox.Validating += new CancelEventHandler(comboBox1_TextChanged_1);
                // The fittings page becomes Pages[0] and fills tabPage2.
                _garnitureControl = new GarnitureCtrl();
                tabPage2.Controls.Add(_garnitureControl);
                _garnitureControl.Dock = DockStyle.Fill;
                _garnitureControl.Name = "garniture";
                Pages.Add(_garnitureControl);
                // The flooring page becomes Pages[1] and fills the right panel of the flooring
                // tab's split container.
                _flooringControl = new FlooringControl();
                _flooringControl.Dock = DockStyle.Fill;
                _flooringTabSplitContainer.Panel2.Controls.Add(_flooringControl);
                Pages.Add(_flooringControl);
                // For languages other than Russian, the flooring tab is removed while its control
                // stays in Pages[1]; GetPageByTabIndex allows for this.
                if (McContext.LanguageID != Pelvira.LanguageID.Russian)
                    tabControl1.TabPages.Remove(tabPage3);
                //Дополнительные закладки от внешних модулей
                try
                {
                    // External handlers fill showFormArgs.controlList. An IMgdDialog page supplies
                    // its own TabPage through GetParameter("tab") and gets mgINIT. An IMgdDialog
                    // without a tab is skipped, and a plain Control gets a new tab of its own.
                    OnShowFormEventArgs showFormArgs = new OnShowFormEventArgs();
                    McRoom.Fire_OnShowForm(this, showFormArgs);
                    List<object> controlList = showFormArgs.controlList;
                    for (int count = controlList.Count, i = 0; i < count; i++)
                    {
                        // Entries that are not controls are ignored.
                        if (!(controlList[i] is Control control))
                            continue;
                        if (control is IMgdDialog mgdPage)
                        {
                            if (mgdPage.GetParameter("tab") is TabPage tab)
                            {
                                tabControl1.TabPages.Add(tab);
                                Pages.Add(control);
                                mgdPage.OnEvent((int)EconstType.mgINIT, null, this);
                            }
                        }
                        else
                        {
                            Pages.Add(control);
                            // The tab title and the control name use i + 2, so the first list
                            // entry gets the title "Отделка 2" and the name "control2".
                            tabControl1.TabPages.Add("Отделка " + (i + 2).ToString());
                            tabControl1.TabPages[tabControl1.TabPages.Count - 1].Controls.Add(control);
                            control.Dock = DockStyle.Fill;
                            control.Name = "control" + (i + 2).ToString();
                        }
                    }
                }
                catch { }
                // Every IMgdDialog page gets OnChangedGarnitureControl as its "changed" callback,
                // so an edit on any page enables Apply.
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog mgdPage)
                        mgdPage.SetParameter("changed", new Action(OnChangedGarnitureControl));
                }
            }
        }
        /// <summary>
        /// Немодальный показ окна с ожиданием результата 
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public DialogResult ShowDialogEx(IWin32Window owner)
        {
            // A second call while a wait is already running returns None at once instead of
            // starting another loop.
            if (DummyInputJig != null)
                return DialogResult.None;
            OwnerEx = owner;
            // Show rather than ShowDialog keeps the form non-modal; the loop below keeps the
            // caller waiting.
            this.Show(owner);
            DummyInputJig = new InputJig();
            try
            {
                // Each GetPoint call waits for host input. The loop ends once a button, a close or
                // a cancel has set DialogResultEx.
                while (DialogResultEx == DialogResult.None)
                {
                    InputResult result = DummyInputJig.GetPoint();
                    // Cancelling the jig while no result is set yet counts as Cancel.
                    if (result != null && result.Result == InputResult.ResultCode.Cancel)
                    {
                        if (DialogResultEx == DialogResult.None)
                            DialogResultEx = DialogResult.Cancel;
                        break;
                    }
                }
            }
            finally
            {
                // Cleared in finally so a later ShowDialogEx is allowed even if GetPoint threw.
                // OnClosedEvent terminates the jig only while this is set.
                DummyInputJig = null;
            }
            return DialogResultEx;
        }
        #endregion
        #region markers
        /// <summary>
        /// Список пользовательских маркеров из базы 
        /// </summary>
        /// <returns></returns>
        private static IList<Pelvira.DataServices.Element> CreateCustomMarkerElementList()
        {
            // Reads the base folder named by parameter 20675 and keeps the elements whose DataType
            // is 648 or 647. An empty path, a missing folder or a null element list yields an
            // empty list, never null.
            List<Pelvira.DataServices.Element> result = new List<Pelvira.DataServices.Element>();
            Connection connection = new Connection();
            string rootPath = McParamManager.GetStringParam(20675);
            if (!string.IsNullOrEmpty(rootPath))
            {
                Folder folder = connection.GetRoot(rootPath);
                if (folder != null)
                {
                    ICollection<Pelvira.DataServices.Element> elements = folder.GetElements();
                    if (elements != null)
                    {
                        foreach (Pelvira.DataServices.Element element in elements)
                        {
                            if (element.DataType == 648 || element.DataType == 647)
                                result.Add(element);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Fixed order of the standard markers. The list box shows them in this order, ahead of the
        /// custom ones.
        /// </summary>
        private static IList<McRoomDrawType> CreateStandardMarkerTypeList()
        {
            return new List<McRoomDrawType>()
            {
                McRoomDrawType.NameAndArea,
                McRoomDrawType.RoomNumber,
                McRoomDrawType.Area,
                McRoomDrawType.NameAndFinishedArea,
                McRoomDrawType.FinishedArea
            };
        }
        /// <summary>
        /// Display text for a standard marker type. Any other value, including Custom, gives an
        /// empty string.
        /// </summary>
        private static string GetStandardMarkerName(McRoomDrawType markerType)
        {
            switch (markerType)
            {
                case McRoomDrawType.NameAndArea:
                    return RoomDialogResources.StdMarkerName_NameAndArea;
                case McRoomDrawType.RoomNumber:
                    return RoomDialogResources.StdMarkerName_RoomNumber;
                case McRoomDrawType.Area:
                    return RoomDialogResources.StdMarkerName_Area;
                case McRoomDrawType.NameAndFinishedArea:
                    return RoomDialogResources.StdMarkerName_NameAndFinishedArea;
                case McRoomDrawType.FinishedArea:
                    return RoomDialogResources.StdMarkerName_FinishedArea;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Заполнение списка маркеров с учетом состояния выделенных помещений 
        /// </summary>
        private void InitializeMarkerListBox()
        {
            // BeginUpdate and EndUpdate suppress redraws while the list is rebuilt. Clearing the
            // selection first stops a stale item from being previewed.
            checkedListBox1.BeginUpdate();
            checkedListBox1.SelectedIndex = -1;
            checkedListBox1.Items.Clear();
            // The binding list and the list box items are kept index-aligned, because
            // checkedListBox1_ItemCheck reaches the binding item through e.Index.
            bindingMarkersToCheckedListBox.Clear();
            IList<McRoomDrawType> standardTypes = CreateStandardMarkerTypeList();
            IList<Pelvira.DataServices.Element> customElements = CreateCustomMarkerElementList();
            // When a room is being created, the check boxes come from the static LastUsedMarkers.
            // That is the selection from the last apply, and by default it holds only NameAndArea.
            if (IsRoomCreationCase)
            {
                foreach (McRoomDrawType markerType in standardTypes)
                {
                    MarkerListItem item = new MarkerListItem(markerType);
                    if (LastUsedMarkers.Contains(markerType))
                        item.CheckState = CheckState.Checked;
                    bindingMarkersToCheckedListBox.Add(item);
                }
                foreach (Pelvira.DataServices.Element element in customElements)
                {
                    MarkerListItem item = new MarkerListItem(element);
                    // Custom markers are remembered by their element ID, while standard ones are
                    // remembered by type.
                    if (LastUsedMarkers.Contains(element.ID))
                        item.CheckState = CheckState.Checked;
                    bindingMarkersToCheckedListBox.Add(item);
                }
            }
            else
            {
                // When editing, count how many of the selected rooms carry each marker.
                Dictionary<McRoomDrawType, int> standardCounts = new Dictionary<McRoomDrawType, int>();
                Dictionary<long, int> customCounts = new Dictionary<long, int>();
                foreach (McRoom room in rooms)
                {
                    foreach (McRoomStdMarkerInfo info in room.StandardMarkers)
                    {
                        if (standardCounts.ContainsKey(info.markerType))
                            standardCounts[info.markerType]++;
                        else
                            standardCounts.Add(info.markerType, 1);
                    }
                    // A custom marker counts only if its object still exists in the drawing.
                    foreach (long uid in GetValidCustomMarkersFromRoom(room).Keys)
                    {
                        if (customCounts.ContainsKey(uid))
                            customCounts[uid]++;
                        else
                            customCounts.Add(uid, 1);
                    }
                }
                // Tri-state rule: a marker on every room is Checked, on some rooms Indeterminate,
                // on none Unchecked.
                int roomsCount = rooms.Count;
                foreach (McRoomDrawType markerType in standardTypes)
                {
                    MarkerListItem item = new MarkerListItem(markerType);
                    if (standardCounts.ContainsKey(markerType))
                    {
                        int count = standardCounts[markerType];
                        // For example, with 3 rooms a count of 3 gives Checked, a count of 1 or 2
                        // gives Indeterminate, and a missing key leaves the item Unchecked.
                        if (count == roomsCount)
                            item.CheckState = CheckState.Checked;
                        else if (count > 0)
                            item.CheckState = CheckState.Indeterminate;
                    }
                    bindingMarkersToCheckedListBox.Add(item);
                }
                foreach (Pelvira.DataServices.Element element in customElements)
                {
                    MarkerListItem item = new MarkerListItem(element);
                    if (customCounts.ContainsKey(element.ID))
                    {
                        int count = customCounts[element.ID];
                        if (count == roomsCount)
                            item.CheckState = CheckState.Checked;
                        else if (count > 0)
                            item.CheckState = CheckState.Indeterminate;
                    }
                    bindingMarkersToCheckedListBox.Add(item);
                }
            }
            // The box items are added with the states worked out above.
            foreach (MarkerListItem item in bindingMarkersToCheckedListBox)
                checkedListBox1.Items.Add(item, item.CheckState);
            // Selecting index 0 raises checkedListBox1_SelectedIndexChanged, which previews the
            // first standard marker on rooms[0].
            checkedListBox1.SelectedIndex = 0;
            checkedListBox1.EndUpdate();
        }
        /// <summary>
        /// Пользовательские маркеры помещения, которые не были удалены вручную (uid -> id маркера)
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        private static Dictionary<long, McObjectId> GetValidCustomMarkersFromRoom(McRoom room)
        {
            // Pairs MarkersFromBase[i] with MarkersUIDS[i] by position, so the two room lists must
            // stay parallel. Ids that are null, or whose object is gone, are left out; a uid seen
            // twice makes Dictionary.Add throw.
            Dictionary<long, McObjectId> result = new Dictionary<long, McObjectId>();
            List<long> uids = new List<long>(room.MarkersUIDS);
            List<McObjectId> markers = new List<McObjectId>(room.MarkersFromBase);
            for (int count = markers.Count, i = 0; i < count; i++)
            {
                McObjectId markerId = markers[i];
                if (!markerId.IsNull && markerId.GetObject() != null)
                    result.Add(uids[i], markerId);
            }
            return result;
        }
        /// <summary>
        /// Добавление маркеров с размещением по окружности вокруг центра помещения 
        /// </summary>
        private void AddAndLayoutMarkers(McRoom room, IList<McRoomDrawType> standardMarkerTypes, IList<McAnnotation> customMarkerAnnotations, IList<long> customMarkerUids)
        {
            // A null room, or one that cannot be cast to an entity, gets no markers.
            if (room == null)
                return;
            // Null marker lists become empty lists, so the counts and loops below still work.
            if (standardMarkerTypes == null)
                standardMarkerTypes = new List<McRoomDrawType>(0);
            if (customMarkerAnnotations == null)
                customMarkerAnnotations = new List<McAnnotation>(0);
            McDbEntity roomEntity = room.Cast<McDbEntity>();
            if (roomEntity == null)
                return;
            // maxDiagonal becomes the largest bounding diagonal of all markers to be added, and
            // the radius is derived from it so that neighbours keep apart.
            int markersCount = standardMarkerTypes.Count + customMarkerAnnotations.Count;
            double maxDiagonal = 0;
            foreach (McRoomDrawType markerType in standardMarkerTypes)
            {
                double diagonal = room.MarkerBoundBlock(markerType).Diagonal.Length;
                if (maxDiagonal < diagonal)
                    maxDiagonal = diagonal;
            }
            foreach (McAnnotation annotation in customMarkerAnnotations)
            {
                McDbEntity entity = annotation.Cast<McDbEntity>();
                if (entity != null)
                {
                    // Custom annotations take the room's scales before they are measured, so their
                    // box matches the size they will be drawn at.
                    entity.DScale = roomEntity.DScale;
                    entity.Scale = roomEntity.Scale;
                    double diagonal = entity.BoundingBox.Diagonal.Length;
                    if (maxDiagonal < diagonal)
                        maxDiagonal = diagonal;
                }
            }
            // Markers are spread evenly around a circle. With n markers, each one is 2π/n further
            // round than the last.
            double angleStep = 2 * Math.PI / markersCount;
            double radius = 0;
            // For n > 2 the radius is d / sin(2π/n). With n = 4 the step is π/2, sin is 1 and the
            // radius is d; with n = 3 the step is about 2.094, sin is about 0.866 and the radius
            // is about 1.155·d. With n = 2 the markers sit d/2 either side of the center, and with
            // n = 1 the radius stays 0.
            if (markersCount > 2)
                radius = maxDiagonal / Math.Sin(angleStep);
            else if (markersCount == 2)
                radius = maxDiagonal / 2;
            // The circle's center is the center of the bounding box of the room's first loop's
            // external contour.
            Point3d center = room.Loops[0].External.boundBlock().Center;
            Point3d start = center;
            // The start point lies radius to the right of the center; a single marker stays on the
            // center itself.
            if (markersCount > 1)
                start.X += radius;
            // Rotating the start point by π about the center puts the first marker radius to the
            // left of the center.
            double angle = Math.PI;
            for (int i = 0; i < standardMarkerTypes.Count; i++)
            {
                Matrix3d rotation = Matrix3d.Rotation(angle, Vector3d.ZAxis, center);
                Point3d location = start.TransformBy(rotation);
                room.AddStandardMarkerAtLocation(standardMarkerTypes[i], location);
                // With 4 markers the angles used are π, π/2, 0 and −π/2.
                angle -= angleStep;
            }
            // Custom markers continue the same angle sequence after the standard ones, so the two
            // kinds never share a position.
            foreach (McAnnotation annotation in customMarkerAnnotations)
            {
                Matrix3d rotation = Matrix3d.Rotation(angle, Vector3d.ZAxis, center);
                Point3d location = start.TransformBy(rotation);
                annotation.Place(center, room.ID, location);
                angle -= angleStep;
            }
            // Only when every annotation has a matching uid are the room's existing valid pairs
            // read back and the new ones appended. The result is then written to the room as
            // parallel id and uid lists.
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
        /// Применение выбранных в списке маркеров ко всем помещениям 
        /// </summary>
        private void UpdateMarkers()
        {
            // LastUsedMarkers is rebuilt from the checked items. Because it is filled inside the
            // room loop, entries repeat once per room, which the Contains checks in
            // InitializeMarkerListBox tolerate.
            LastUsedMarkers.Clear();
            foreach (McRoom room in rooms)
            {
                List<McRoomDrawType> standardToAdd = new List<McRoomDrawType>();
                List<McRoomDrawType> standardToRemove = new List<McRoomDrawType>();
                List<McAnnotation> customToAdd = new List<McAnnotation>();
                List<long> customToAddUids = new List<long>();
                List<long> customToRemoveUids = new List<long>();
                Dictionary<long, McObjectId> customMarkers = GetValidCustomMarkersFromRoom(room);
                // For each item, Checked adds the marker where it is missing and Unchecked removes
                // it where present. Indeterminate touches no room, so mixed states keep each
                // room's own markers.
                foreach (MarkerListItem item in bindingMarkersToCheckedListBox)
                {
                    if (item.MarkerIsStandard)
                    {
                        if (item.CheckState == CheckState.Checked)
                        {
                            if (!room.HasStandardMarker(item.StandardMarkerType))
                                standardToAdd.Add(item.StandardMarkerType);
                            LastUsedMarkers.Add(item.StandardMarkerType);
                        }
                        else if (item.CheckState == CheckState.Unchecked && room.HasStandardMarker(item.StandardMarkerType))
                            standardToRemove.Add(item.StandardMarkerType);
                    }
                    else if (item.CheckState == CheckState.Checked)
                    {
                        // An element that cannot be converted to an annotation is neither added
                        // nor remembered in LastUsedMarkers.
                        McAnnotation annotation = ConvertElementToAnnotation(item.Element);
                        if (annotation != null)
                        {
                            if (!customMarkers.ContainsKey(item.Element.ID))
                            {
                                customToAdd.Add(annotation);
                                customToAddUids.Add(item.Element.ID);
                            }
                            LastUsedMarkers.Add(item.Element.ID);
                        }
                    }
                    else if (item.CheckState == CheckState.Unchecked && customMarkers.ContainsKey(item.Element.ID))
                        customToRemoveUids.Add(item.Element.ID);
                }
                // Removals run before additions, so the layout below only arranges markers that
                // are new.
                foreach (McRoomDrawType markerType in standardToRemove)
                    room.RemoveStandardMarker(markerType);
                foreach (long uid in customToRemoveUids)
                {
                    McObjectId markerId = customMarkers[uid];
                    McDbEntity entity = markerId.GetObject().Cast<McDbEntity>();
                    if (entity != null)
                        entity.Erase();
                    // The erased marker is also dropped from the dictionary, so SetMarkersFromBase
                    // writes only the markers that remain.
                    customMarkers.Remove(uid);
                }
                // The remaining list is stored before AddAndLayoutMarkers, which reads the room's
                // list back and appends the new uids to it.
                room.SetMarkersFromBase(customMarkers.Values, customMarkers.Keys);
                AddAndLayoutMarkers(room, standardToAdd, customToAdd, customToAddUids);
            }
        }
        #endregion
        #region static sources
        /// <summary>
        /// Загрузка разрезов и превью из базового документа 
        /// </summary>
        private void InitStaticSources()
        {
            // Reads the section XML from the config, then opens the base drawing only to render
            // the previews and closes it again. wasInit is set even when the drawing could not be
            // opened, so no retry happens until RoomUninit.
            LoadDefaultFloorings();
            McDocument document = McDocumentsManager.OpenDocument(McContext.GetDataPath(McContext.DataPathType.BASE_FLOORING_DWG), true, true);
            if (document != null)
            {
                PicturesFromBaseDocument = getPicturesSectionFloorsFromDoc(document);
                document.Close();
            }
            wasInit = true;
        }
        /// <summary>
        /// Обработка редактирования помещений 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        internal static void RoomsEdit(object sender, EditObjectsArgs arg)
        {
            // Another handler has already dealt with this edit.
            if (arg.EditComplete)
                return;
            // Both rooms and annotations are collected; GetOriginalRooms turns them into the room
            // ids to edit.
            List<McObjectId> objects = arg.GetObjectsByType(McRoom.TypeID);
            objects.AddRange(arg.GetObjectsByType(McAnnotation.TypeID));
            if (objects.Count > 0)
            {
                objects = RoomsFinishingTableForm.GetOriginalRooms(objects);
                if (objects.Count > 0)
                {
                    // The undo point is started before the dialog opens, so any result other than
                    // OK rolls back everything the dialog changed, including its Apply steps.
                    McUndoPoint undoPoint = new McUndoPoint();
                    undoPoint.Start();
                    using (RoomForm form = new RoomForm())
                    {
                        // SetParameter does not handle "isEdit", so IsRoomCreationCase stays false
                        // and the marker list shows the rooms' current markers.
                        form.SetParameter("isEdit", null);
                        form.SetUndoPoint(undoPoint);
                        form.SetObjects(objects);
                        if (form.ShowDialogEx(McContext.MainWindow()) != DialogResult.OK)
                            undoPoint.Undo();
                        else
                        {
                            // After OK, each room that still exists checks its included markers.
                            foreach (McObjectId id in objects)
                            {
                                McRoom room = id.GetObject().Cast<McRoom>();
                                if (room != null)
                                    room.VerificationIncludedMarkers();
                            }
                        }
                        // EditComplete is set whatever the dialog result, so no other handler
                        // processes the same edit.
                        arg.EditComplete = true;
                    }
                }
            }
        }
        internal static void RoomUninit()
        {
            // Disposes the cached metafiles and resets wasInit, so the next form's constructor
            // runs InitStaticSources again and rebuilds the dictionary.
            if (wasInit)
            {
                ClearPictures(PicturesFromBaseDocument);
                wasInit = false;
            }
            PicturesFromBaseDocument = null;
        }
        /// <summary>
        /// Чтение описаний разрезов пола из конфигурации 
        /// </summary>
        public static void LoadDefaultFloorings()
        {
            try
            {
                // Each flooring node under root/basic/default_flooring becomes name →
                // "<root><flooring>…</flooring></root>", and a duplicate name keeps the first
                // node. The dictionary is replaced only when nodes exist; a load or parse error
                // leaves the previous contents.
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(McContext.GetDataPath(McContext.DataPathType.WORK_CONFIG));
                XmlNodeList nodesList = xDoc.SelectNodes("root/basic/default_flooring/flooring");
                if (nodesList != null && nodesList.Count != 0)
                {
                    DefaultXMLs = new Dictionary<string, string>(nodesList.Count);
                    foreach (XmlElement node in nodesList)
                    {
                        string name = node.GetAttribute("name");
                        if (!DefaultXMLs.ContainsKey(name))
                            DefaultXMLs.Add(name, string.Format("<root><flooring>{0}</flooring></root>", node.InnerXml));
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region public property (ex mgd dialog)
        /// <summary>
        /// Value exchange through ExValue is not supported; this always returns false.
        /// </summary>
        public bool SetValues(List<Pelvira.ExValue> vls)
        {
            return false;
        }
        /// <summary>
        /// Always returns null; values travel through the property grid and the pages instead.
        /// </summary>
        public List<Pelvira.ExValue> GetValues()
        {
            return null;
        }
        //Новая версия диалогов
        public IntPtr GetHandle()
        {
            return this.Handle;
        }
        /// <summary>
        /// Возможность работать с несколькими деталями 
        /// </summary>
        /// <param name="objects"></param>
        /// <returns></returns>
        List<Pelvira.McObjectId> m_objects = new List<Pelvira.McObjectId>();
        /// <summary>
        /// Filled in RoomForm_Shown by loadMarkersFromObjects and read by
        /// getAvailableItemsForOverride.
        /// </summary>
        Dictionary<McObjectId, Dictionary<McObjectId, long>> markersCollection; //Словарь id помещения (ключ) -> словарь id маркера (ключ) -> uid маркера в базе (значение)
        public bool SetObjects(List<McObjectId> objects)
        {
            // AddRange appends, so a second call adds to the ids already held. The two fixed pages
            // get the list directly; pages from index 2 that implement IMgdDialog also receive
            // mgOBJECTSSETTED.
            m_objects.AddRange(objects);
            this._garnitureControl.SetObjects(m_objects);
            this._flooringControl.SetObjects(m_objects);
            if (Pages.Count > 2)
            {
                for (int i = 2; i < Pages.Count; i++)
                {
                    if (!(Pages[i] is IMgdDialog mgdPage))
                        continue;
                    mgdPage.SetObjects(m_objects);
                    mgdPage.OnEvent((int)EconstType.mgOBJECTSSETTED, null, this);
                }
            }
            // True when at least one id is held.
            return m_objects.Count > 0;
        }
        /// <summary>
        /// Обработка внешних событий 
        /// </summary>
        /// <param name="Event"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <returns></returns>
        public bool OnEvent(int Event, object param1, object param2)
        {
            //Help
            if (Event == (int)EconstType.mgHELP)
            {
                // Only mgHELP is handled; every other event returns false.
                Help_Click(null, null);
                return true;
            }
            return false;
        }
        public bool SetParameter(string name, object val)
        {
            switch (name)
            {
                // Only this name is recognised, and only with a bool value; anything else returns
                // false and changes nothing.
                case "IsRoomCreationCase":
                    if (val is bool)
                    {
                        IsRoomCreationCase = (bool)val;
                        return true;
                    }
                    else
                        break;
            }
            return false;
        }
        public object GetParameter(string name)
        {
            // No parameters are exposed; every name returns null.
            return null;
        }
        /// <summary>
        /// Устанавливаем связку с драфтом 
        /// </summary>
        /// <param name="UndoService"></param>
        public void SetUndoPoint(McUndoPoint UndoService)
        {
            // Apply restarts this undo point, and Cancel after Apply in the creation case undoes
            // it.
            this.UndoService = UndoService;
        }
        public bool ShowForm(IWin32Window parent)
        {
            // True only when the dialog ended with OK.
            return ShowDialogEx(parent) == DialogResult.OK;
        }
        public void Clear()
        {
            // Clearing means disposing the whole form.
            this.Dispose();
        }
        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            // This dialog creates no entities; always returns null.
            return null;
        }
        #endregion
        #region All Events
        /// <summary>
        /// Событие обработки загрузки оъектов Shown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoomForm_Shown(object sender, EventArgs e)
        {
            // With no objects the form opens empty and rooms stays null, so the marker check
            // handler does nothing.
            if (this.m_objects.Count == 0)
                return;
            // Rebuilding a contour works on a single room only, so the button is disabled for a
            // group.
            if (this.m_objects.Count > 1)
            {
                this.OverrideArea.Enabled = false;
            }
            // The combo box gets the DefaultXMLs names once, guarded by FloorTypeComboBoxFilled.
            if (DefaultXMLs != null && DefaultXMLs.Count > 0 && FloorTypeComboBoxFilled == false)
            {
                foreach (string key in DefaultXMLs.Keys)
                    _floorTypeComboBox.Items.Add(key);
                FloorTypeComboBoxFilled = true;
            }
            string typeFlooring = null;
            // Property names shown in the grid; the grid is set to show only these target
            // properties.
            List<string> names = new List<string>(new string[] { "number", "description", "category", "group", "Floor", "appartment_type", "draw_boundary", "label_flooring", "height", "mc_area", "mc_perimeter", "capacity"});
            List<object> objs = new List<object>();
            rooms = new List<McRoom>(m_objects.Count);
            for (int i = 0; i < m_objects.Count; i++)
            {
                //Первый элемент в списке - ID помещения
                McRoom room = m_objects[i].GetObject().Cast<McRoom>();
                // Ids that are not rooms are skipped, so rooms can be shorter than m_objects.
                if (room != null)
                {
                    rooms.Add(room);
                    var de = room.DbEntity;
                    objs.Add(de.ObjectProperties);
                    // The first room sets the floor type and section name; any later room that
                    // differs clears them to null. For example, types "A", "A", "B" give null.
                    if (i == 0)
                    {
                        typeFlooring = de.ObjectProperties["mc_flooring_type"] as string;
                        currNameSection = de.ObjectProperties["mc_flooring_emf"] as string; 
                    }
                    else
                    {
                        if (typeFlooring != null && typeFlooring != (de.ObjectProperties["mc_flooring_type"] as string))
                        {
                            typeFlooring = null;
                        }
                        if (currNameSection != null && currNameSection != (de.ObjectProperties["mc_flooring_emf"] as string))
                        {
                            currNameSection = null;
                        }
                    }
                }
            }
            this._paramsTabPropertyGrid.TargetPropertiesNames = names;
            this._paramsTabPropertyGrid.SelectedObjects = objs.ToArray();
            // With no common type, the delete and save section buttons are disabled.
            if (string.IsNullOrEmpty(typeFlooring))
            {
                this.toolStripButton1.Enabled = false;
                this.toolStripButton2.Enabled = false;
            }
            var pType = typeFlooring;
            this._floorTypeComboBox.Text = pType;
            // Called directly so the buttons match the text and, when the text is not empty, the
            // type is written to every object.
            comboBox1_TextChanged_1(_floorTypeComboBox, null);
            // A preview is shown only when all rooms share one section name.
            if (currNameSection != null)
            {
                setToImagesByNameBlokFromBasePcts(currNameSection);
            }
            // The title is the first room's description, or the room count when several rooms are
            // selected.
            var descr = (string)m_objects[0].GetObject().Cast<McRoom>().DbEntity.ObjectProperties["description"];
            if (this.m_objects.Count > 1)
            {
                this.Text = string.Format(RoomDialogResources.NumberOfSelectedRooms_Format, m_objects.Count);
            }
            else
            {
                this.Text = descr;
            }
            // The marker map and the list box need rooms, which the loop above fills, so these
            // calls must come after it.
            markersCollection = loadMarkersFromObjects(rooms);
            this.InitializeMarkerListBox();
            // Runs the layout handler once so the marker list and preview get their sizes before
            // the user sees them.
            splitContainer1_Panel2_SizeChanged_1(this, null); //Layout
            this._paramsTabPropertyGrid.Focus();
            // Focuses the "number" row and selects its text, so the user can type a new number
            // straight away.
            this._paramsTabPropertyGrid.SetSelectedRow("number");
            if (this._paramsTabPropertyGrid.GetSelectedRow() != null && this._paramsTabPropertyGrid.GetSelectedRow().Control is System.Windows.Forms.RichTextBox tb)
                tb.SelectAll();
        }
        /// <summary>
        /// Событие нажатия на кнопку "Применить"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnApplyButtonClickEvent(object sender, EventArgs e)
        {
            // Apply writes the section block, then the markers, then each page's mgAPPLY, then
            // refreshes the undo point and the room entities. Any exception is swallowed and
            // leaves Apply enabled.
            try
            {
                SetChangedInBaseDoc();
                this.UpdateMarkers();
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog mgdPage)
                        mgdPage.OnEvent((int)EconstType.mgAPPLY, null, null);
                }
                // The undo point is started again and takes in the objects modified so far, so a
                // later Cancel or undo covers this Apply.
                if (UndoService != null)
                {
                    UndoService.Start();
                    UndoService.UpdateModifiedObjects();
                }
                // Each selected room's entity is updated so the drawing shows the applied values.
                foreach (var item in m_objects)
                {
                    if (item.GetObject().Cast<McRoom>() is McRoom room)
                        room.DbEntity.Update();
                }
                // Apply stays disabled until some page, the grid or the marker list reports a
                // change.
                this.button2.Enabled = false;
                ApplyButtonWasPushed = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Событие нажатия на кнопку "Отменить"  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelButtonClickEvent(object sender, EventArgs e)
        {
            try
            {
                // In the creation case after an Apply, the undo point rolls back and the result is
                // still OK. In every other case the result is Cancel.
                if (IsRoomCreationCase && ApplyButtonWasPushed)
                {
                    if (UndoService != null)
                        UndoService.Undo();
                    this.DialogResultEx = DialogResult.OK;
                }
                else
                    this.DialogResultEx = DialogResult.Cancel;
                // Pages are told about the cancel after the result is set.
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog mgdPage)
                        mgdPage.OnEvent((int)EconstType.mgCANCEL, null, null);
                }
            }
            catch{}
        }
        /// <summary>
        /// Событие нажатия на кнопку "OK"   
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkButtonClickEvent(object sender, EventArgs e)
        {
            try
            {
                // OK runs the same apply steps as Apply, without restarting the undo point or
                // updating the entities.
                SetChangedInBaseDoc();
                this.UpdateMarkers();
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog mgdPage)
                        mgdPage.OnEvent((int)EconstType.mgAPPLY, null, null);
                }
            }
            finally
            {
                // The result is set to OK even if applying threw; the exception still propagates
                // after this runs.
                this.DialogResultEx = DialogResult.OK;
            }
        }
        /// <summary>
        /// Событие нажатия на кнопку справки  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_Click(object sender, EventArgs e)
        {
            try
            {
                // Tab 0 is the parameters tab. Other tabs map to Pages through GetPageByTabIndex,
                // so that order must match the order of TabPages.
                if (tabControl1.SelectedIndex == 0)
                {
                    // Help topic for the parameters tab; other tabs pass the request to their
                    // page.
                    Pelvira.AplicationServices.McContext.CallHelp("MCS_HELP_ROOM", this.Handle);
                }
                else if (GetPageByTabIndex(tabControl1.SelectedIndex) is IMgdDialog mgdPage)
                    mgdPage.OnEvent((int)EconstType.mgHELP, null, this);
            }
            catch { }
        }
        /// <summary>
        /// Событие выбора настроек
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Options_Click(object sender, EventArgs e)
        {
            try
            {
                if (tabControl1.SelectedIndex == 0)
                {
                    // Options page for the parameters tab; other tabs pass the request to their
                    // page as mgCALL_OPTIONS.
                    McParamManager.CallOptions("18048", this);
                }
                else if (GetPageByTabIndex(tabControl1.SelectedIndex) is IMgdDialog mgdPage)
                    mgdPage.OnEvent((int)EconstType.mgCALL_OPTIONS, null, this);
            }
            catch { }
        }
        /// <summary>
        /// Обработка получения стиля прорисовки свойства
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        private UITypeEditor GetEditor(McProperty prop)
        {
            // No property gets a custom editor; this returns null for every property.
            return null;
        }

        /// <summary>
        /// A grid edit enables Apply and forwards mgCHANGE with the changed item to every
        /// IMgdDialog page.
        /// </summary>
        private void propertyGrid1_PropertyValueChanged_1(object sender, Renlelia.GUI.Controls.McsPropertyGrid.Base.PropertiesValueChangedEventArgs e)
        {
            this.button2.Enabled = true;
            foreach (var page in Pages)
            {
                if (page is IMgdDialog gmPage)
                    gmPage.OnEvent((int)EconstType.mgCHANGE, e.ChangedItem, this);
            }
        }
        #region garniture ctrl events
        /// <summary>
        /// Обработка закрытия окна 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosingEvent(object sender, FormClosingEventArgs e)
        {
            // Pages receive mgCLOSED. The base drawing is then saved if a section was copied into
            // it, closed and released; errors are ignored so closing goes ahead.
            try
            {
                foreach (Control page in Pages)
                {
                    if (page is IMgdDialog mgdPage)
                        mgdPage.OnEvent((int)EconstType.mgCLOSED, null, this);
                }
                if (BaseDocument != null)
                {
                    if (this.DocumentWasModified)
                        BaseDocument.Save();
                    BaseDocument.Close();
                    BaseDocument = null;
                }
            }
            catch { }
        }
        private void OnClosedEvent(object sender, FormClosedEventArgs e)
        {
            // Terminating the jig releases the GetPoint call that ShowDialogEx is waiting on, so
            // its loop can end.
            if (DummyInputJig != null)
                DummyInputJig.Terminate();
            //Если закрыли окно крестиком, кнопками Ctrl+F4 или на панели задач
            //устанавливаем результат выполнения диалога DialogResult.Cancel
            if (this.DialogResultEx == DialogResult.None)
                this.DialogResultEx = DialogResult.Cancel;
        }
        /// <summary>
        /// Применение при загрузке (EnableWindow)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoomForm_Load(object sender, EventArgs e)
        {
            // Keeps the main application window enabled while this form is shown, so the host can
            // still take input for the jig.
            EnableWindow(McContext.MainWindow().Handle, true);
        }
        /// <summary>
        /// Событие изменения в окне редактирования составляющих частей для разрезов 
        /// </summary>
        private void OnChangedGarnitureControl()
        {
            // Enables Apply; pages call this through their "changed" callback.
            this.button2.Enabled = true;
        }
        /// <summary>
        /// Активное событие редактирования ячейки ввода 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Only changes the user makes while the combo has focus are handled; selection
                // changes made from code are ignored.
                if (!_floorTypeComboBox.Focused)
                    return;
                if (_flooringControl != null)
                {
                    // The flooring page reloads from the stored XML for the chosen name. A name
                    // missing from DefaultXMLs throws KeyNotFoundException, and the catch ends the
                    // handler before the preview and buttons update.
                    this._flooringControl.Clear();
                    if (DefaultXMLs != null)
                        _flooringControl.AddFlorings(DefaultXMLs[_floorTypeComboBox.Text]);
                }
                //Обработка разреза для помещения
                currNameSection = _floorTypeComboBox.Text;
                // The preview comes from the cached block of the same name; if no such block
                // exists, KeyPictures becomes null and the preview is empty.
                setToImagesByNameBlokFromBasePcts(currNameSection);
                OnChangedGarnitureControl();
                if (!string.IsNullOrEmpty(this._floorTypeComboBox.Text))
                {
                    this.toolStripButton1.Enabled = true;
                    this.toolStripButton2.Enabled = true;
                }
                else
                {
                    this.toolStripButton1.Enabled = false;
                    this.toolStripButton2.Enabled = false;
                }
            }
            catch (Exception)
            {        
            }
        }
        /// <summary>
        /// Событие изменения текста ввода именованного разреза 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox1_TextChanged_1(object sender, EventArgs e)
        {
            // Runs on Validating and from RoomForm_Shown. Non-empty text is written as
            // mc_flooring_type to every selected object and enables Apply; empty text only
            // disables the two section buttons.
            if (string.IsNullOrEmpty(this._floorTypeComboBox.Text))
            {
                this.toolStripButton1.Enabled = false;
                this.toolStripButton2.Enabled = false;
            }
            else
            {
                this.toolStripButton1.Enabled = true;
                this.toolStripButton2.Enabled = true;
                foreach (var item in m_objects)
                    item.GetObject().Cast<Pelvira.McPropertySource>().ObjectProperties["mc_flooring_type"] = this._floorTypeComboBox.Text;
                this.toolStripButton1.Enabled = true;
                this.toolStripButton2.Enabled = true;
                this.OnChangedGarnitureControl();
            }
        }
        /// <summary>
        /// Удаление выборанного варианта разреза 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing to delete without a name or a loaded list.
                if (string.IsNullOrEmpty(this._floorTypeComboBox.Text))
                    return;
                if (DefaultXMLs == null || DefaultXMLs.Count == 0)
                    return;
                // The config is re-read from disk, and only a node with this name whose isDef is
                // "false" is removed from the file, the dictionary and the combo; other entries
                // stay everywhere.
                if (DefaultXMLs.ContainsKey(_floorTypeComboBox.Text))
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(McContext.GetDataPath(McContext.DataPathType.WORK_CONFIG));
                    var nodesList = xDoc.SelectNodes("root/basic/default_flooring/flooring");
                    var nodeElCfg = xDoc.SelectSingleNode("root/basic/default_flooring");
                    if (nodesList != null && nodeElCfg != null)
                    {
                        foreach (XmlElement node in nodesList)
                        {
                            if (node.GetAttribute("name") == _floorTypeComboBox.Text && node.GetAttribute("isDef") == "false")
                            {
                                nodeElCfg.RemoveChild(node);
                                DefaultXMLs.Remove(_floorTypeComboBox.Text);
                                _floorTypeComboBox.Items.Remove(_floorTypeComboBox.Text);
                                break;
                            }
                        }
                    }
                    // The config is saved even when nothing matched, and the first combo item is
                    // selected afterwards.
                    xDoc.Save(McContext.GetDataPath(McContext.DataPathType.WORK_CONFIG));
                    this._floorTypeComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Сохрание выделенного состава пола в качестве разреза 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            try
            {
                // A section cannot be saved without a name.
                if (string.IsNullOrEmpty(this._floorTypeComboBox.Text))
                    return;

                // Creates the dictionary if none is held, so the Add below has a target.
                if (DefaultXMLs == null)
                    DefaultXMLs = new Dictionary<string, string>();

                XmlDocument document = new XmlDocument();
                document.Load(McContext.GetDataPath(McContext.DataPathType.WORK_CONFIG));
                var nodeElCfg = document.SelectSingleNode("root/basic/default_flooring");
                // For an existing name, the old config node and dictionary entry are removed so
                // the Add below does not collide; a new name is only added to the combo.
                if (DefaultXMLs.ContainsKey(_floorTypeComboBox.Text) && nodeElCfg != null)
                {
                    var nodesList = nodeElCfg.SelectNodes("flooring");
                    if (nodesList != null)
                    {
                        foreach (XmlElement node in nodesList)
                        {
                            if (node.GetAttribute("name") == _floorTypeComboBox.Text)
                            {
                                nodeElCfg.RemoveChild(node);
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
                // The base drawing is opened on first need and stays open until OnClosingEvent.
                if (BaseDocument == null)
                    BaseDocument = McDocumentsManager.OpenDocument(Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.BASE_FLOORING_DWG), true, true);
                if (BaseDocument != null)//Есть базовый документ - обавление перспективного вида 
                {
                    // If no geometry was picked from the drawing, the block behind the current
                    // preview (KeyPictures) supplies the geometry to store under the new name.
                    if (SectionWasModify == false && KeyPictures != null)
                    {
                        lstFloorPreviewObs = getGeomElemsFromBlock(KeyPictures);//используется, если ползунок не двигался, т.е. KeyPictures - текущий
                    }
                    if (lstFloorPreviewObs != null && lstFloorPreviewObs.Count != 0)
                    {
                        // Picked geometry is copied from the active sheet; otherwise the existing
                        // block's objects are copied within the base drawing.
                        if (SectionWasModify)
                        {
                            McDocumentsManager.GetActiveSheet().CopyObjects(lstFloorPreviewObs, BaseDocument, _floorTypeComboBox.Text);
                        }
                        else
                        {

                            BaseDocument.CopyObjects(lstFloorPreviewObs, BaseDocument, _floorTypeComboBox.Text);
                        }
                        // The preview cache is rebuilt and the base drawing saved, and the new
                        // name becomes the current preview.
                        ClearPictures(PicturesFromBaseDocument);
                        PicturesFromBaseDocument = getPicturesSectionFloorsFromDoc(BaseDocument);
                        BaseDocument.Save();
                        KeyPictures = _floorTypeComboBox.Text;
                        SectionWasModify = false;
                    }


                }
                // getCurrentXml builds the page's node for this name inside the config document.
                // The dictionary keeps "<root>…</root>" around it, and its flooring child is then
                // moved into the config section.
                var nn = _flooringControl.getCurrentXml(_floorTypeComboBox.Text, document);
                DefaultXMLs.Add(_floorTypeComboBox.Text, string.Format("<root>{0}</root>", nn.InnerXml));
                if (nodeElCfg != null)
                    nodeElCfg.AppendChild(nn.SelectSingleNode("flooring"));
                document.Save(Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.WORK_CONFIG));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Выбор разреза с чертежа 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            try
            {
                // The form is hidden while the user selects objects in the drawing.
                Helpers.HideForm(this);
                McObjectId[] objs;
                objs = McObjectManager.SelectObjects(RoomDialogResources.SelectFloorCrossSection_Prompt);
                // A null selection brings the form back and changes nothing.
                if (objs == null)
                {
                    Helpers.ShowForm(this, true);
                    return;
                }
                this.currNameSection = _floorTypeComboBox.Text;
                // Marks the geometry as new, so SetChangedInBaseDoc and the save button copy it
                // from the active sheet into the base drawing.
                this.SectionWasModify = true; //Получены данные графических примитивов
                if (objs.Length != 0)
                {
                    // Same metafile settings as the other previews: white background, square
                    // image, colours and line widths kept.
                    Pelvira.AplicationServices.McEmfParams param = new McEmfParams();
                    param.BgrColor = System.Drawing.Color.White;
                    param.SquareEmf = true;
                    param.UseColor = true;
                    param.UseWidth = true;
                    lstFloorPreviewObs = new List<McObjectId>(objs.Length);
                    foreach (var item in objs)
                    {
                        lstFloorPreviewObs.Add(item);
                    }
                    // The preview is rendered straight from the picked ids; nothing is written to
                    // the base drawing yet.
                    this.pictureBox2.Image = McNativeGate.CreateEmf(lstFloorPreviewObs, param);
                    this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
                }
                else
                {
                    this.pictureBox2.Image = null;
                }
                OnChangedGarnitureControl();
                Helpers.ShowForm(this, true);
            }
            catch (Exception)
            {
            }
        }
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the base drawing if needed and lets the user pick one of its blocks.
                if (BaseDocument == null)
                    BaseDocument = McDocumentsManager.OpenDocument(Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.BASE_FLOORING_DWG), true, true);
                if (BaseDocument != null)
                {
                    string nameBlock = String.Empty;
                    McObjectId idBlock;
                    if (BaseDocument.ShowSelectBlockForm(ref nameBlock, out idBlock, this.Handle))
                    {
                        // The chosen block becomes the section, previewed from the cache, and
                        // Apply is enabled.
                        setToImagesByNameBlokFromBasePcts(nameBlock);
                        currNameSection = nameBlock;
                        OnChangedGarnitureControl();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            // Without geometry in hand, the block behind the current preview is loaded. When the
            // user picked geometry but the list is empty, nothing is inserted.
            if (lstFloorPreviewObs == null || lstFloorPreviewObs.Count == 0)
            {
                if (SectionWasModify)
                    return;
                if (BaseDocument == null)
                    BaseDocument = McDocumentsManager.OpenDocument(Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.BASE_FLOORING_DWG), true, true);

                lstFloorPreviewObs = getGeomElemsFromBlock(KeyPictures);
                if (lstFloorPreviewObs == null || lstFloorPreviewObs.Count == 0)
                    return;
            }
            // The form is hidden while the user picks the insertion point.
            Helpers.HideForm(this);
            List<McDbObject> lstObjects = new List<McDbObject>(lstFloorPreviewObs.Count);
            foreach (McObjectId objectId in lstFloorPreviewObs)
            {
                var mObj = McObjectManager.GetObject(objectId).Cast<McDbObject>();
                if (mObj != null)
                {
                    // Clones are inserted, so the block or drawing objects they came from stay
                    // unchanged.
                    mObj = (McDbObject)mObj.Clone();
                    lstObjects.Add(mObj);
                }
            }
            if (lstObjects.Count == 0) return;
            // A separate InputJig asks for the insertion point; cancelling inserts nothing.
            InputResult result = new InputJig().GetPoint(RoomDialogResources.SpecifyInsertionPoint_Prompt);
            if (result.Result != InputResult.ResultCode.Cancel)
            {
                // Bounding boxes of the clones; an entry without a DbEntity leaves its slot null.
                BoundBlock[] boundBlocks = new BoundBlock[lstObjects.Count];
                for (int i = 0; i < lstObjects.Count; i++)
                {
                    if (lstObjects[i].Entity.DbEntity != null)
                    {
                        boundBlocks[i] = lstObjects[i].Entity.DbEntity.BoundingBox;
                    }
                }   // for
                BoundBlock block = BoundBlock.Merge(boundBlocks, false);   // BoundBlock of all objects
                Vector3d delta = new Vector3d(0, 0, 0);
                // The shift moves the group's center onto the picked point. For example, a center
                // at (100,50) and a pick at (400,300) give a delta of (300,250).
                if (block != null) delta = result.RawPoint - block.Center;
                foreach (var item in lstObjects)
                {
                    // Each clone is shifted, added to the current drawing and updated.
                    item.Entity.DbEntity.Transform(Matrix3d.Displacement(delta));
                    item.AddToCurrentDocument();
                    item.Update();
                }
            }
            Helpers.ShowForm(this, true);
        }
        /// <summary>
        /// Установка изменений записи с разрезем в блок документа по мере закрытия формы 
        /// </summary>
        private void SetChangedInBaseDoc()
        {
            try
            {
                // Runs only when a section name is set.
                if (!string.IsNullOrEmpty(currNameSection)) // выбрали разрез пола
                {
                    // Geometry is copied only when the user picked new objects from the drawing.
                    if (SectionWasModify && lstFloorPreviewObs != null && lstFloorPreviewObs.Count != 0)
                    {
                        if (BaseDocument == null)
                            BaseDocument = McDocumentsManager.OpenDocument(Pelvira.AplicationServices.McContext.GetDataPath(Pelvira.AplicationServices.McContext.DataPathType.BASE_FLOORING_DWG), true, true);
                        if (BaseDocument != null)
                        {
                            // Existing blocks are never overwritten. If "Floor" exists, the names
                            // "Floor_0", "Floor_1" and so on are tried until one is free, and
                            // currNameSection takes that name.
                            if (BaseDocument.GetBlock(currNameSection) != McObjectId.Null)
                            {
                                int i = 0;
                                while (true)
                                {
                                    if (BaseDocument.GetBlock(currNameSection + "_" + i.ToString()) == McObjectId.Null)
                                    {
                                        currNameSection = currNameSection + "_" + i.ToString();
                                        break;
                                    }
                                    i++;
                                }
                            }
                            // The picked objects go into a new block of that name in the base
                            // drawing.
                            McDocumentsManager.GetActiveSheet().CopyObjects(lstFloorPreviewObs, BaseDocument, currNameSection);
                            // The preview cache is rebuilt so the new block has a preview and
                            // becomes the current key.
                            ClearPictures(PicturesFromBaseDocument);
                            PicturesFromBaseDocument = getPicturesSectionFloorsFromDoc(BaseDocument);
                            KeyPictures = currNameSection;
                            SectionWasModify = false;
                            // Tells OnClosingEvent to save the base drawing.
                            DocumentWasModified = true;
                        }
                    }
                    // Every selected object gets the custom property mc_flooring_emf set to the
                    // section name, even when no geometry was copied.
                    for (int i = 0; i < m_objects.Count; i++)
                        m_objects[i].GetObject().Cast<McPropertySource>().GetProperties(McProperties.PropertyType.Custom)["mc_flooring_emf"] = currNameSection;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        

        
        /// <summary>
        /// Renders the preview directly from the block's objects in BaseDocument rather than from
        /// the cache, and keeps those ids in lstFloorPreviewObs. A missing block clears the image;
        /// nothing happens while BaseDocument is not open.
        /// </summary>
        private void setToImagesByNameBlok(string name)
        {
            try
            {
                if (BaseDocument != null)
                {
                    McObjectId idBlock = BaseDocument.GetBlock(name);
                    if (idBlock != McObjectId.Null)
                    {
                        ObjectFilter obf = new ObjectFilter(false);
                        obf.AddDocId(idBlock);
                        obf.AllObjects = true;

                        lstFloorPreviewObs = obf.GetObjects();
                        if (lstFloorPreviewObs.Count == 0)
                        {
                            pictureBox2.Image = null;
                            return;
                        }
                        Pelvira.AplicationServices.McEmfParams param = new McEmfParams();
                        param.BgrColor = System.Drawing.Color.White;
                        param.SquareEmf = true;
                        param.UseColor = true;
                        param.UseWidth = true;
                        pictureBox2.Image = McNativeGate.CreateEmf(lstFloorPreviewObs, param);
                        this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
                    }
                    else
                    {
                        if (pictureBox2.Image != null)
                            pictureBox2.Image.Dispose();
                        pictureBox2.Image = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Измение замещаемой картинки (вход - строка, не null)
        /// </summary>
        /// <param name="name"></param>
        private void setToImagesByNameBlokFromBasePcts(string name)
        {
            // The old image is disposed, because the picture box only ever holds a clone.
            if (pictureBox2.Image != null)
            {
                pictureBox2.Image.Dispose();
                pictureBox2.Image = null;
            }
            if (PicturesFromBaseDocument != null && PicturesFromBaseDocument.ContainsKey(name))
            {
                KeyPictures = name;
                // A clone is shown so that disposing the picture box image never disposes the
                // cached metafile, which ClearPictures owns.
                pictureBox2.Image = PicturesFromBaseDocument[name]?.Clone() as Image;
                this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            }
            else KeyPictures = null;
            // Resets the picked-geometry state, so save and insert reload geometry from the block
            // named in KeyPictures.
            SectionWasModify = false;
            if (lstFloorPreviewObs != null)
                lstFloorPreviewObs.Clear();
        }
        /// <summary>
        /// получить примитивы blk по имени блока
        /// </summary>
        /// <param name="nameBlock"></param>
        /// <returns></returns>
        private List<McObjectId> getGeomElemsFromBlock(string nameBlock)
        {
            // Returns null when BaseDocument is not open or the block does not exist; callers
            // check for null.
            List<McObjectId> result = null;
            if (BaseDocument != null)
            {
                McObjectId idBlock = BaseDocument.GetBlock(nameBlock);
                if (idBlock != McObjectId.Null)
                {
                    ObjectFilter obf = new ObjectFilter(false);
                    obf.AddDocId(idBlock);
                    obf.AllObjects = true;

                    result = obf.GetObjects();
                }
            }
            return result;
        }
        /// <summary>
        /// Формирование словаря для замены картинок-превьюшек 
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Metafile> getPicturesSectionFloorsFromDoc(McDocument doc)
        {
            try
            {
                // Each block's name comes from GetDocument(item).Name. Blocks with no objects get
                // no entry, and the first block with a given name wins. Any exception returns
                // null, which callers treat as no previews.
                List<McObjectId> lst = doc.GetBlocks();
                var pict = new Dictionary<string, Metafile>(lst.Count);
                foreach (var item in lst)
                {
                    var tmpDoc = McDocumentsManager.GetDocument(item);
                    if (tmpDoc != null)
                    {
                        string s = tmpDoc.Name;
                        if (!pict.ContainsKey(s))
                        {
                            ObjectFilter obf = new ObjectFilter(false);
                            obf.AddDocId(item);
                            obf.AllObjects = true;
                            List<McObjectId> lstMcGs = obf.GetObjects();
                            if (lstMcGs != null && lstMcGs.Count != 0)
                            {
                                Pelvira.AplicationServices.McEmfParams param = new McEmfParams();
                                param.BgrColor = System.Drawing.Color.White;
                                param.SquareEmf = true;
                                param.UseColor = true;
                                param.UseWidth = true;                               
                                pict.Add(s, McNativeGate.CreateEmf(lstMcGs, param));
                            }
                        }

                    }
                }
                return pict;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Сброс памяти 
        /// </summary>
        /// <param name="clPcts"></param>
        public static void ClearPictures(Dictionary<string, Metafile> clPcts)
        {
            // Disposes each metafile and empties the dictionary; a null dictionary is accepted.
            if (clPcts != null)
            {
                foreach (var item in clPcts.Values)
                    if (item != null)
                        item.Dispose();
                clPcts.Clear();
            }
        }
        /// <summary>
        /// Перехват событий между формами с последующим перерасчетом значений свойств в объекте 
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // 0x53 is WM_HELP: it opens help for the current tab and is marked handled without the
            // base call. 0x0010 is WM_CLOSE: focus goes back to the owner once before normal
            // handling.
            switch (m.Msg)
            {
                //HELP
                case 0x53:
                    Help_Click(null, null);
                    m.Result = new IntPtr(1);
                    return;
                case 0x0010:
                    if (OwnerEx != null)
                    {
                        SetFocus(OwnerEx.Handle);
                        OwnerEx = null;
                    }
                    break;
            }
            base.WndProc(ref m);
        }
        #endregion

        private void splitContainer1_Panel2_SizeChanged_1(object sender, EventArgs e)
        {
            // The two columns share the panel width minus 16 px of margins. For example, a width
            // of 416 gives columns of 200, the preview at x = 211, and a height of the panel
            // height minus 31.
            var width = (this._paramsTabSplitContainer.Panel2.Width - 10 - 6) / 2;
            this.checkedListBox1.Width = width;
            this._paramsTabMarkPreviewPanel.Width =  width;
            this._paramsTabMarkPreviewPanel.Height = this.checkedListBox1.Height = this._paramsTabSplitContainer.Panel2.Height - 25 - 6;
            this._paramsTabMarkPreviewPanel.Location = 
                new System.Drawing.Point(5 + width + 6, 25);
            this.label2.Location = new System.Drawing.Point(this._paramsTabMarkPreviewPanel.Location.X, this.label2.Location.Y);
        }

        private void hatchButtonClick(object e, EventArgs arg)
        {
            // The first room is the reference for the hatch shown in the editor.
            var firstRoom = m_objects[0].GetObject().Cast<McRoom>();
            EntityGeometry hatch = firstRoom.HatchEntRoom;
            var hatchVisibility = firstRoom.DisplayHatch;
            // Visibility becomes false when any room differs from the first.
            for (int i = 1; i < m_objects.Count; i++)
            {
                McRoom room = m_objects[i].GetObject().Cast<McRoom>();
                if (hatchVisibility != room.DisplayHatch)
                {
                    hatchVisibility = false;  //Неопределённое состояние
                    break;
                }
            }
            var isSame = true;
            // The hatch counts as common only if every room's HatchEntRoom compares equal to the
            // first room's with !=.
            for (int i = 1; i < m_objects.Count; i++)
            {
                var guest = m_objects[i].GetObject().Cast<McRoom>().HatchEntRoom;
                if (hatch != guest)
                {
                    isSame = false;
                    break;
                }
            }
            // For mixed hatches or no hatch, the editor starts from a hidden hatch with spacing
            // 100 and line type and weight of -1.
            if (!isSame || hatch == null)   //Группа объектов или объект без штриховки -- дефолтное состояние
            {
                hatch = new EntityGeometry(new Pelvira.Geometry.Hatch() { Spacing = 100 });
                hatch.Visible = false;
                hatch.LineType = -1;
                hatch.Weight = -1;
            }
            else hatch.Visible = hatchVisibility;
            // The form is disabled while the hatch editor is open.
            this.Enabled = false;
            var result = Pelvira.Geometry.UI.HatchPropertiesEditor.ShowDialog(hatch, this);
            this.Enabled = true;
            if (result)
            {
                for (int i = 0; i < m_objects.Count; i++)
                {
                    McRoom room = m_objects[i].GetObject().Cast<McRoom>();
                    // A visible hatch assigns the same EntityGeometry instance to every room and
                    // turns on its border; an invisible one removes the hatch.
                    if (hatch.Visible)
                    {
                        room.HatchEntRoom = hatch;
                        room.ShowBorder = true;
                    }
                    else room.HatchEntRoom = null;
                }
                this.button2.Enabled = true;
                // Apply is enabled and the grid refreshed so it shows the rooms' new state.
                this._paramsTabPropertyGrid.Refresh();
            }
        }
        #region rooms update
        private Dictionary<McObjectId, Dictionary<McObjectId, long>> loadMarkersFromObjects(ICollection<McRoom> objs)
        {

            // For each room, maps marker id to base uid by walking both lists together and
            // stopping at the shorter one. Markers whose objects are gone are skipped, and the map
            // is keyed by room ID.
            Dictionary<McObjectId, Dictionary<McObjectId, long>> result = 
                new Dictionary<McObjectId, Dictionary<McObjectId, long>>(objs.Count);
            foreach (var item in objs)
            {
                Dictionary<McObjectId, long> dopDict = new Dictionary<McObjectId, long>(item.MarkersFromBase.Count);
                var first = item.MarkersFromBase.GetEnumerator();
                var second = item.MarkersUIDS.GetEnumerator();
                while (first.MoveNext() && second.MoveNext())//Помечаем для списка объекты, которые не были удалены вручную
                {
                    if (first.Current.GetObject() != null)
                    {
                        dopDict.Add(first.Current, second.Current);
                    }
                }
                result.Add(item.ID, dopDict);
            }
            return result;
        }

        /// <summary>
        /// Единообразие картины во всех выделенных помещениях 
        /// </summary>
        /// <param name="baseUIDS"></param>
        void getAvailableItemsForOverride(List<Element> baseUIDS)
        {
            // Removes from baseUIDS every element whose ID is missing from any room's marker uids;
            // backward iteration keeps RemoveAt from skipping items. For example, rooms holding
            // {1,2} and {2,3} leave only element 2, and the loop stops early once the list is
            // empty.
            foreach (var item in markersCollection)
            {
                for (int i = baseUIDS.Count - 1; i >= 0; i--)
                {
                    if (!item.Value.ContainsValue(baseUIDS[i].ID))
                    {
                        baseUIDS.RemoveAt(i);
                    }
                }
                if (baseUIDS.Count == 0)
                    break;
            }
        }
        #endregion
        #region markers events
        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the list box changes its state, so NewValue is copied into
            // the binding item. Checks are ignored until RoomForm_Shown has built rooms.
            if (rooms != null)
            {
                bindingMarkersToCheckedListBox[e.Index].CheckState = e.NewValue;
                this.button2.Enabled = true;
            }
        }
        /// <summary>
        /// Превью выбранного маркера 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The previous preview is disposed before a new one is made.
            if (_paramsTabMarkPreviewPictureBox.Image != null)
            {
                _paramsTabMarkPreviewPictureBox.Image.Dispose();
                _paramsTabMarkPreviewPictureBox.Image = null;
            }
            // The preview always uses the first selected room.
            McRoom room = rooms[0];
            MarkerListItem item = (MarkerListItem)checkedListBox1.SelectedItem;
            if (item.MarkerIsStandard)
            {
                // A standard marker is drawn by the room itself at 500 × 350.
                _paramsTabMarkPreviewPictureBox.Image = room.GetMarkerImage(item.StandardMarkerType, 500, 350);
                return;
            }
            McAnnotation annotation = ConvertElementToAnnotation(item.Element);
            if (annotation == null)
                return;
            McDbEntity annotationEntity = annotation.Cast<McDbEntity>();
            if (annotationEntity == null)
                return;
            McDbEntity roomEntity = room.Cast<McDbEntity>();
            if (roomEntity == null)
                return;
            // The temporary annotation takes the room's scales so the preview matches the size it
            // will have on that room.
            annotationEntity.DScale = roomEntity.DScale;
            annotationEntity.Scale = roomEntity.Scale;
            Point3d center = room.Loops[0].External.boundBlock().Center;
            BoundBlock textBounds = annotation.TextBounds;
            // It is placed up and to the right of the room center by the size of its text box.
            Point3d location = center + new Vector3d(textBounds.SizeByX, textBounds.SizeByY, 0);
            annotation.Place(center, room.ID, location);
            McEmfParams param = new McEmfParams();
            param.BgrColor = System.Drawing.Color.White;
            param.SquareEmf = true;
            param.UseColor = true;
            param.UseWidth = true;
            _paramsTabMarkPreviewPictureBox.Image = McNativeGate.CreateEmf(new List<McObjectId>() { annotation.ID }, param);
            _paramsTabMarkPreviewPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // The temporary annotation is erased once its metafile has been rendered.
            annotationEntity.Erase();
        }
        /// <summary>
        /// Перестроение контура помещения 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverrideArea_Click(object sender, EventArgs e)
        {
            // Contour rebuilding works on one room only.
            if (rooms.Count > 1)
                return;
            Helpers.HideForm(this);
            // Fittings and flooring are applied first, so their pending edits are in the room
            // before it is rebuilt.
            _garnitureControl.OnEvent((int)EconstType.mgAPPLY, null, null);
            _flooringControl.OnEvent((int)EconstType.mgAPPLY, null, null);
            // Only after a successful rebuild are the pages reloaded from the objects.
            if (rooms[0].RebuildContour())
            {
                _garnitureControl.SetObjects(m_objects);
                _flooringControl.SetObjects(m_objects);
            }
            Helpers.ShowForm(this, true);
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter never reaches the base dialog-key handling. It is reported as handled only
            // while the OK button has focus; otherwise false passes it on as ordinary input.
            if ((keyData & Keys.KeyCode) == Keys.Enter)
                return button5.Focused || button5.ContainsFocus;
            return base.ProcessDialogKey(keyData);
        }
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Uses the same tab index → page mapping as Help_Click and Options_Click.
            if (tabControl1.SelectedIndex > 0)
            {
                if (GetPageByTabIndex(tabControl1.SelectedIndex) is IMgdDialog mgdPage)
                    mgdPage.OnEvent((int)EconstType.mgACTIVATE, null, this);
            }
        }
        /// <summary>
        /// Turns a tab index (≥ 1) into its page in Pages; tab 0 has no page.
        /// </summary>
        private Control GetPageByTabIndex(int tabIndex)
        {
            // Without the flooring tab, tabs from index 2 show the pages that follow it in Pages.
            if (tabIndex >= 2 && !tabControl1.TabPages.Contains(tabPage3))
                return Pages[tabIndex];
            // With the flooring tab present, tab 1 maps to Pages[0], tab 2 to Pages[1] and tab 3
            // to Pages[2]. Without it, tab 1 maps to Pages[0] and tab 2 to Pages[2].
            return Pages[tabIndex - 1];
        }
        #endregion
        #region designer
        protected override void Dispose(bool disposing)
        {
            // Room objects are detached from the grid before the controls are disposed.
            if (disposing)
                _paramsTabPropertyGrid.SelectedObjects = null;
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates and lays out all controls through McCompResMan, so texts and sizes follow the
        /// application culture, and wires most of the control and form handlers. The constructor
        /// calls it before any other control access.
        /// </summary>
        private void McInitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            McCompResMan resources = new McCompResMan(typeof(RoomForm));
            this._flooringTabSplitContainer = new System.Windows.Forms.SplitContainer();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton7 = new System.Windows.Forms.ToolStripButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._floorTypeComboBox = new System.Windows.Forms.ComboBox();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.Help = new System.Windows.Forms.ToolStripButton();
            this.Options = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.Hatch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.OverrideArea = new System.Windows.Forms.ToolStripButton();
            this.button5 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this._paramsTabSplitContainer = new System.Windows.Forms.SplitContainer();
            this._paramsTabPropertyGrid = new Renlelia.GUI.Controls.McsPropertyGrid.Base.McsPropertyGrid();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._paramsTabMarkPreviewPanel = new System.Windows.Forms.Panel();
            this._paramsTabMarkPreviewPictureBox = new System.Windows.Forms.PictureBox();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._flooringTabSplitContainer)).BeginInit();
            this._flooringTabSplitContainer.Panel1.SuspendLayout();
            this._flooringTabSplitContainer.Panel2.SuspendLayout();
            this._flooringTabSplitContainer.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.toolStrip4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._paramsTabSplitContainer)).BeginInit();
            this._paramsTabSplitContainer.Panel1.SuspendLayout();
            this._paramsTabSplitContainer.Panel2.SuspendLayout();
            this._paramsTabSplitContainer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._paramsTabMarkPreviewPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._paramsTabMarkPreviewPictureBox)).BeginInit();
            this.tabPage3.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _flooringTabSplitContainer
            // 
            resources.ApplyResources(this._flooringTabSplitContainer, "_flooringTabSplitContainer");
            this._flooringTabSplitContainer.Name = "_flooringTabSplitContainer";
            this._flooringTabSplitContainer.Panel1.Controls.Add(this.tableLayoutPanel2);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.groupBox2, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.toolStrip2);
            this.groupBox2.Controls.Add(this.panel3);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // toolStrip2
            // 
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton3,
            this.toolStripSeparator1,
            this.toolStripButton4,
            this.toolStripSeparator3,
            this.toolStripButton7});
            this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton7
            // 
            this.toolStripButton7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton7, "toolStripButton7");
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Click += new System.EventHandler(this.toolStripButton7_Click);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.pictureBox2);
            this.panel3.Name = "panel3";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._floorTypeComboBox);
            this.groupBox1.Controls.Add(this.toolStrip4);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _floorTypeComboBox
            // 
            resources.ApplyResources(this._floorTypeComboBox, "_floorTypeComboBox");
            this._floorTypeComboBox.FormattingEnabled = true;
            this._floorTypeComboBox.Name = "_floorTypeComboBox";
            // 
            // toolStrip4
            // 
            resources.ApplyResources(this.toolStrip4, "toolStrip4");
            this.toolStrip4.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip4.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripSeparator2,
            this.toolStripButton2});
            this.toolStrip4.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip4.Name = "toolStrip4";
            this.toolStrip4.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Controls.Add(this.button5);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.OnApplyButtonClickEvent);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnCancelButtonClickEvent);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Help,
            this.Options,
            this.toolStripSeparator4,
            this.Hatch,
            this.toolStripSeparator5,
            this.OverrideArea});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // Help
            // 
            this.Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Help, "Help");
            this.Help.Name = "Help";
            this.Help.Click += new System.EventHandler(this.Help_Click);
            // 
            // Options
            // 
            this.Options.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Options, "Options");
            this.Options.Name = "Options";
            this.Options.Click += new System.EventHandler(this.Options_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // Hatch
            // 
            this.Hatch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.Hatch, "Hatch");
            this.Hatch.Name = "Hatch";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // OverrideArea
            // 
            this.OverrideArea.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.OverrideArea, "OverrideArea");
            this.OverrideArea.Name = "OverrideArea";
            this.OverrideArea.Click += new System.EventHandler(this.OverrideArea_Click);
            // 
            // button5
            // 
            resources.ApplyResources(this.button5, "button5");
            this.button5.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.OnOkButtonClickEvent);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.HotTrack = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this._paramsTabSplitContainer);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // _paramsTabSplitContainer
            // 
            resources.ApplyResources(this._paramsTabSplitContainer, "_paramsTabSplitContainer");
            this._paramsTabSplitContainer.Name = "_paramsTabSplitContainer";
            this._paramsTabSplitContainer.Panel1.Controls.Add(this._paramsTabPropertyGrid);
            this._paramsTabSplitContainer.Panel2.Controls.Add(this.tableLayoutPanel1);
            this._paramsTabSplitContainer.Panel2.SizeChanged += new System.EventHandler(this.splitContainer1_Panel2_SizeChanged_1);
            // 
            // _paramsTabPropertyGrid
            // 
            this._paramsTabPropertyGrid.ActiveRowColor = System.Drawing.SystemColors.MenuBar;
            this._paramsTabPropertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this._paramsTabPropertyGrid.CategoryTitleColor = System.Drawing.SystemColors.MenuBar;
            this._paramsTabPropertyGrid.DescriptionPanelBorderColor = System.Drawing.SystemColors.Control;
            this._paramsTabPropertyGrid.DescriptionPanelColor = System.Drawing.SystemColors.Control;
            this._paramsTabPropertyGrid.DisplayCategories = true;
            resources.ApplyResources(this._paramsTabPropertyGrid, "_paramsTabPropertyGrid");
            this._paramsTabPropertyGrid.HelpVisible = false;
            this._paramsTabPropertyGrid.MainPanelBorderColor = System.Drawing.SystemColors.Window;
            this._paramsTabPropertyGrid.MainPanelColor = System.Drawing.SystemColors.Window;
            this._paramsTabPropertyGrid.Name = "_paramsTabPropertyGrid";
            this._paramsTabPropertyGrid.Precision = 2;
            this._paramsTabPropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._paramsTabPropertyGrid.SelectedObject = null;
            this._paramsTabPropertyGrid.TimerIntervalOnTextChanged = 400;
            this._paramsTabPropertyGrid.ToolBarColor = System.Drawing.SystemColors.Control;
            this._paramsTabPropertyGrid.ToolbarVisible = false;
            this._paramsTabPropertyGrid.UseOnlyTargetProperties = true;
            this._paramsTabPropertyGrid.PropertiesValueChanged += new Renlelia.GUI.Controls.McsPropertyGrid.Base.PropertiesValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged_1);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._paramsTabMarkPreviewPanel, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.checkedListBox1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _paramsTabMarkPreviewPanel
            // 
            this._paramsTabMarkPreviewPanel.BackColor = System.Drawing.Color.White;
            this._paramsTabMarkPreviewPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._paramsTabMarkPreviewPanel.Controls.Add(this._paramsTabMarkPreviewPictureBox);
            resources.ApplyResources(this._paramsTabMarkPreviewPanel, "_paramsTabMarkPreviewPanel");
            this._paramsTabMarkPreviewPanel.Name = "_paramsTabMarkPreviewPanel";
            // 
            // _paramsTabMarkPreviewPictureBox
            // 
            this._paramsTabMarkPreviewPictureBox.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this._paramsTabMarkPreviewPictureBox, "_paramsTabMarkPreviewPictureBox");
            this._paramsTabMarkPreviewPictureBox.Name = "_paramsTabMarkPreviewPictureBox";
            this._paramsTabMarkPreviewPictureBox.TabStop = false;
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.CheckOnClick = true;
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
            this.checkedListBox1.SelectedIndexChanged += new System.EventHandler(this.checkedListBox1_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this._flooringTabSplitContainer);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControl1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // dataGridViewTextBoxColumn3
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // RoomForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosingEvent);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosedEvent);
            this.Load += new System.EventHandler(this.RoomForm_Load);
            this.Shown += new System.EventHandler(this.RoomForm_Shown);
            this._flooringTabSplitContainer.Panel1.ResumeLayout(false);
            this._flooringTabSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._flooringTabSplitContainer)).EndInit();
            this._flooringTabSplitContainer.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this._paramsTabSplitContainer.Panel1.ResumeLayout(false);
            this._paramsTabSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._paramsTabSplitContainer)).EndInit();
            this._paramsTabSplitContainer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this._paramsTabMarkPreviewPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._paramsTabMarkPreviewPictureBox)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        #region nested types
        /// <summary>
        /// Элемент списка маркеров (стандартный маркер или маркер из базы)
        /// </summary>
        public sealed class MarkerListItem
        {
            /// <summary>
            /// Mutable check state; Indeterminate means only some of the edited rooms have this
            /// marker.
            /// </summary>
            public CheckState CheckState { get; set; }
            /// <summary>
            /// Null for standard markers; set only by the custom-marker constructor.
            /// </summary>
            public Pelvira.DataServices.Element Element { get; private set; }
            /// <summary>
            /// True only when built from a standard marker type.
            /// </summary>
            public bool MarkerIsStandard { get; private set; }
            public string Name { get; private set; }
            public McRoomDrawType StandardMarkerType { get; private set; }
            /// <summary>
            /// Standard marker item, named through GetStandardMarkerName.
            /// </summary>
            public MarkerListItem(McRoomDrawType standardMarkerType)
            {
                MarkerIsStandard = true;
                CheckState = CheckState.Unchecked;
                Name = RoomForm.GetStandardMarkerName(standardMarkerType);
                StandardMarkerType = standardMarkerType;
            }
            /// <summary>
            /// Custom marker item; its type is Custom and its name comes from the element.
            /// </summary>
            public MarkerListItem(Pelvira.DataServices.Element element)
            {
                CheckState = CheckState.Unchecked;
                Element = element;
                Name = element.Name;
                StandardMarkerType = McRoomDrawType.Custom;
            }
            /// <summary>
            /// Standard items compare by type. Custom items are equal only when they hold the same
            /// Element instance, not merely the same ID.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is MarkerListItem other)
                {
                    if (MarkerIsStandard)
                        return StandardMarkerType == other.StandardMarkerType;
                    return ReferenceEquals(Element, other.Element);
                }
                return false;
            }
            /// <summary>
            /// Hashes the same member that Equals compares, so equal items hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                if (MarkerIsStandard)
                    return StandardMarkerType.GetHashCode();
                return Element.GetHashCode();
            }
            /// <summary>
            /// The checked list box shows this text.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }
        /// <summary>
        /// Менеджер ресурсов с учетом языка приложения 
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            /// <summary>
            /// Read from McContext on every lookup, so a culture change applies to later lookups.
            /// </summary>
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
            /// <summary>
            /// Tries the application culture first; if that throws, falls back to the base lookup.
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
            /// Hides the base GetStream with the same culture-then-fallback lookup.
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
            /// <summary>
            /// Same culture-then-fallback lookup for strings.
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
            /// Ignores the culture argument and applies resources in the application culture, then
            /// in the invariant culture; if both fail, the control keeps its current values.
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
        #endregion
    }
    #endregion
}
