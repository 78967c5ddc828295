/*
 * Shows checkboxes for room explication options, bound to a settings object that is loaded the
 * first time it is read. Each checkbox change is written straight into that object, and the object
 * is saved whenever the form closes. The constructor builds the controls with a culture-aware
 * resource manager, then reads the room-count label's localized text as a format string before
 * UpdateControls fills every control. NumberOfRooms refreshes that label and enables OK only for a
 * positive count. Subscribing to RoomsSelected adds a toolbar button that hides the form while
 * rooms are picked and raises the event with their ids; removing the last handler takes the button
 * away again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cad = Pelvira.DatabaseServices.StandardObjects;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols;
using Pelvira.WinForms;
using HelpAndTips;
using Pelvira.Architecture.Commands;

namespace Pelvira.Architecture.Controls
{
    public class RoomsExplicationSettingsForm : Form
    {
        #region Fields

        /// <summary>
        /// Built once in the constructor from the user work data folder plus a RoomExpl suffix and
        /// this form.
        /// </summary>
        private RealModify _realModify;

        /// <summary>
        /// Backing store for ExplicationSettings; it stays null until the first read, which loads
        /// it or creates a default.
        /// </summary>
        private RoomsExplicationSettings _settings;
        private ToolStripSeparator _toolButtonsSeparator;
        private ToolStripButton _specifyRoomsToolButton;
        /// <summary>
        /// Starts at 0, so the OK button stays disabled until a positive count is assigned.
        /// </summary>
        private int _numberOfRooms;
        /// <summary>
        /// Delegate behind the custom RoomsSelected accessors; whether it is null decides whether
        /// the select-rooms button exists.
        /// </summary>
        private EventHandler<RoomsSelectedEventArgs> _roomsSelected;
        private System.ComponentModel.IContainer components;
        private CheckBox _displayStoreyHeadingsCheckBox;
        private CheckBox _displayApartmentHeadingsCheckBox;
        private CheckBox _displayCategoryCheckBox;
        private CheckBox _displayApartmentAreaCheckBox;
        private CheckBox _excludeWallFinishingCheckBox;
        /// <summary>
        /// Holds the label's localized design-time text, used as a composite format with the count
        /// as {0}; for example, a text like "Rooms: {0}" with 5 rooms shows "Rooms: 5".
        /// </summary>
        private readonly string _numberOfRoomsFormat = String.Empty;
        private ToolStrip _toolStrip;
        private ToolStripButton _helpToolButton;
        private ToolStripButton _optionsToolButton;
        private Button _okButton;
        private Button _cancelButton;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Label _numberOfRoomsLabel;

        #endregion

        #region Constructors

        public RoomsExplicationSettingsForm()
        {
            // Every control field is null until this runs, so it must come first; it resolves
            // resources through McCompResMan with the application culture.
            McInitializeComponent();

            this.Icon = Pelvira.AplicationServices.McContext.MainIcon;
            ImageList imageList = McContext.GetImageList(true);
            _toolStrip.ImageList = imageList;
            _toolStrip.Renderer = new Renlelia.GUI.Controls.ToolStripSystemRendererWithoutLine();

            // Indices refer to the shared image list assigned to the tool strip just above.
            _helpToolButton.ImageIndex = 0;
            _optionsToolButton.ImageIndex = 72;
            // Must be read after the controls get their localized text and before UpdateControls,
            // which formats the label with it.
            _numberOfRoomsFormat = _numberOfRoomsLabel.Text;

            string dataPath = McContext.GetDataPath(McContext.DataPathType.MCS_F_USER_WORK);
            _realModify = new RealModify(dataPath + @"\RoomExpl", this);

            // This is the first read of ExplicationSettings, so it triggers loading the saved
            // settings.
            UpdateControls();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter never returns null: it tries Load once while the field is empty and falls
        /// back to a new instance with no flags. Setting null makes the next read load again.
        /// </summary>
        internal RoomsExplicationSettings ExplicationSettings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = RoomsExplicationSettings.Load();
                }
                if (_settings == null)
                {
                    _settings = new RoomsExplicationSettings(RoomsExplicationFlags.None);
                }
                return _settings;
            }
            set
            {
                _settings = value;
                // Assigning Checked raises CheckBox_CheckedChanged for boxes whose state changes,
                // which writes the same values back into the new settings object.
                UpdateControls();
            }
        }

        public int NumberOfRooms
        {
            get { return _numberOfRooms; }
            set
            {
                // Only a changed value updates the label and button; the initial 0 has already
                // been formatted by UpdateControls.
                if (_numberOfRooms != value)
                {
                    _numberOfRooms = value;
                    _numberOfRoomsLabel.Text = String.Format(_numberOfRoomsFormat, _numberOfRooms);
                    // Any count of 0 or below leaves OK disabled; 1 or more enables it.
                    _okButton.Enabled = _numberOfRooms > 0;
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler<RoomsSelectedEventArgs> RoomsSelected
        {
            add
            {
                _roomsSelected += value;
                // The button is created only once; later subscribers find _specifyRoomsToolButton
                // already set and reuse it.
                if (_roomsSelected != null && _specifyRoomsToolButton == null)
                {
                    _toolButtonsSeparator = new ToolStripSeparator();
                    _toolStrip.Items.Add(_toolButtonsSeparator);

                    _specifyRoomsToolButton = new ToolStripButton
                                              {
                                                  DisplayStyle = ToolStripItemDisplayStyle.Image,
                                                  ImageTransparentColor = Color.Magenta,
                                                  ImageIndex = 163,
                                                  ToolTipText = RoomsExplicationResources.SpecifyRoomsToolButton_ToolTip
                                              };
                    _specifyRoomsToolButton.Click += SelectRoomsToolButton_Click;
                    _toolStrip.Items.Add(_specifyRoomsToolButton);
                }
            }
            remove
            {
                _roomsSelected -= value;
                // Only after the last handler is gone are both items removed and the fields
                // nulled, so a later subscription builds them afresh.
                if (_roomsSelected == null)
                {
                    if (_toolButtonsSeparator != null)
                    {
                        _toolStrip.Items.Remove(_toolButtonsSeparator);
                        _toolButtonsSeparator = null;
                    }
                    if (_specifyRoomsToolButton != null)
                    {
                        _toolStrip.Items.Remove(_specifyRoomsToolButton);
                        _specifyRoomsToolButton = null;
                    }
                }
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Runs on every close, including Cancel, and saves whatever the checkboxes have already
        /// written into the settings object.
        /// </summary>
        private void OnClosed(object sender, FormClosedEventArgs e)
        {
            ExplicationSettings.Save();
        }

        #endregion

        #region Methods

        private void UpdateControls()
        {
            var settings = ExplicationSettings;

            _displayApartmentAreaCheckBox.Checked = settings.DisplayApartmentArea;
            _displayApartmentHeadingsCheckBox.Checked = settings.DisplayApartmentHeadings;
            _displayCategoryCheckBox.Checked = settings.DisplayCategory;
            _displayStoreyHeadingsCheckBox.Checked = settings.DisplayStoreyHeadings;
            _excludeWallFinishingCheckBox.Checked = settings.ExcludeWallFinishing;

            // Must follow the headings checkbox assignment so the area checkbox's enabled state
            // matches it.
            UpdateEnableState();

            // Repeated here because the NumberOfRooms setter skips unchanged values and would
            // never format the initial 0.
            _numberOfRoomsLabel.Text = String.Format(_numberOfRoomsFormat, _numberOfRooms);
            _okButton.Enabled = _numberOfRooms > 0;
        }

        /// <summary>
        /// The area checkbox is usable only while apartment headings are checked; its own Checked
        /// value is kept either way.
        /// </summary>
        private void UpdateEnableState()
        {
            _displayApartmentAreaCheckBox.Enabled = _displayApartmentHeadingsCheckBox.Checked;
        }

        /// <summary>
        /// WM_HELP, sent for F1 or caption help, is sent to the same help call as the toolbar
        /// button. A result of 1 marks it handled, and base processing is skipped.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const Int32 WM_HELP = 0x0053;
            if (m.Msg == WM_HELP)
            {
                HelpToolButton_Click(null, null);
                m.Result = new IntPtr(1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Shared handler for all five checkboxes. It identifies the sender by reference and copies
        /// its state into the matching setting. Senders that are not checkboxes are ignored.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            if (checkBox == _displayApartmentAreaCheckBox)
            {
                this.ExplicationSettings.DisplayApartmentArea = this._displayApartmentAreaCheckBox.Checked;
            }
            else if (checkBox == _displayApartmentHeadingsCheckBox)
            {
                this.ExplicationSettings.DisplayApartmentHeadings = this._displayApartmentHeadingsCheckBox.Checked;
                // The apartment headings state gates the area checkbox, so its enabled state is
                // recomputed here.
                UpdateEnableState();
            }
            else if (checkBox == _displayCategoryCheckBox)
            {
                this.ExplicationSettings.DisplayCategory = this._displayCategoryCheckBox.Checked;
            }
            else if (checkBox == _displayStoreyHeadingsCheckBox)
            {
                this.ExplicationSettings.DisplayStoreyHeadings = this._displayStoreyHeadingsCheckBox.Checked;
            }
            else if (checkBox == _excludeWallFinishingCheckBox)
            {
                this.ExplicationSettings.ExcludeWallFinishing = this._excludeWallFinishingCheckBox.Checked;
            }
        }

        private void HelpToolButton_Click(object sender, EventArgs e)
        {
            McContext.CallHelp("MCS_HELP_SPDS_ROOMEXPLIC_DLG", this.Handle);
        }

        private void OptionsToolButton_Click(object sender, EventArgs e)
        {
            McParamManager.CallOptions("17000", this);
        }

        /// <summary>
        /// Hides the form so the user can pick objects, then shows it again. The event is raised
        /// only when a subscriber exists and the selection returned at least one id; a null or
        /// empty result raises nothing.
        /// </summary>
        private void SelectRoomsToolButton_Click(object sender, EventArgs e)
        {
            this.HideForm();
            McObjectId[] roomIds = McObjectManager.SelectObjects(RoomsExplicationResources.SelectRooms_Prompt, false,
                                                                 Pelvira.DatabaseServices.StandardObjects.McRoom.TypeID);
            this.ShowForm();
            if (this._roomsSelected != null && roomIds != null && roomIds.Length > 0)
            {
                this._roomsSelected(this, new RoomsSelectedEventArgs(roomIds));
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the same layout as McInitializeComponent but with the standard resource manager;
        /// a layout change needs making in both to keep them alike.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomsExplicationSettingsForm));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._displayStoreyHeadingsCheckBox = new System.Windows.Forms.CheckBox();
            this._displayApartmentAreaCheckBox = new System.Windows.Forms.CheckBox();
            this._excludeWallFinishingCheckBox = new System.Windows.Forms.CheckBox();
            this._displayApartmentHeadingsCheckBox = new System.Windows.Forms.CheckBox();
            this._displayCategoryCheckBox = new System.Windows.Forms.CheckBox();
            this._numberOfRoomsLabel = new System.Windows.Forms.Label();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._helpToolButton = new System.Windows.Forms.ToolStripButton();
            this._optionsToolButton = new System.Windows.Forms.ToolStripButton();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.GroupBox optionsGroupBox;
            optionsGroupBox = new System.Windows.Forms.GroupBox();
            optionsGroupBox.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._toolStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsGroupBox
            // 
            resources.ApplyResources(optionsGroupBox, "optionsGroupBox");
            this.tableLayoutPanel1.SetColumnSpan(optionsGroupBox, 3);
            optionsGroupBox.Controls.Add(this.tableLayoutPanel2);
            optionsGroupBox.Name = "optionsGroupBox";
            optionsGroupBox.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._displayStoreyHeadingsCheckBox, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._displayApartmentAreaCheckBox, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this._excludeWallFinishingCheckBox, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._displayApartmentHeadingsCheckBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._displayCategoryCheckBox, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _displayStoreyHeadingsCheckBox
            // 
            resources.ApplyResources(this._displayStoreyHeadingsCheckBox, "_displayStoreyHeadingsCheckBox");
            this._displayStoreyHeadingsCheckBox.Name = "_displayStoreyHeadingsCheckBox";
            this._displayStoreyHeadingsCheckBox.UseVisualStyleBackColor = true;
            this._displayStoreyHeadingsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _displayApartmentAreaCheckBox
            // 
            resources.ApplyResources(this._displayApartmentAreaCheckBox, "_displayApartmentAreaCheckBox");
            this._displayApartmentAreaCheckBox.Name = "_displayApartmentAreaCheckBox";
            this._displayApartmentAreaCheckBox.UseVisualStyleBackColor = true;
            this._displayApartmentAreaCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _excludeWallFinishingCheckBox
            // 
            resources.ApplyResources(this._excludeWallFinishingCheckBox, "_excludeWallFinishingCheckBox");
            this.tableLayoutPanel2.SetColumnSpan(this._excludeWallFinishingCheckBox, 2);
            this._excludeWallFinishingCheckBox.Name = "_excludeWallFinishingCheckBox";
            this._excludeWallFinishingCheckBox.UseVisualStyleBackColor = true;
            this._excludeWallFinishingCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _displayApartmentHeadingsCheckBox
            // 
            resources.ApplyResources(this._displayApartmentHeadingsCheckBox, "_displayApartmentHeadingsCheckBox");
            this._displayApartmentHeadingsCheckBox.Name = "_displayApartmentHeadingsCheckBox";
            this._displayApartmentHeadingsCheckBox.UseVisualStyleBackColor = true;
            this._displayApartmentHeadingsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _displayCategoryCheckBox
            // 
            resources.ApplyResources(this._displayCategoryCheckBox, "_displayCategoryCheckBox");
            this._displayCategoryCheckBox.Name = "_displayCategoryCheckBox";
            this._displayCategoryCheckBox.UseVisualStyleBackColor = true;
            this._displayCategoryCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _numberOfRoomsLabel
            // 
            resources.ApplyResources(this._numberOfRoomsLabel, "_numberOfRoomsLabel");
            this.tableLayoutPanel1.SetColumnSpan(this._numberOfRoomsLabel, 3);
            this._numberOfRoomsLabel.Name = "_numberOfRoomsLabel";
            // 
            // _toolStrip
            // 
            this._toolStrip.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._helpToolButton,
            this._optionsToolButton});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // _helpToolButton
            // 
            this._helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._helpToolButton, "_helpToolButton");
            this._helpToolButton.Name = "_helpToolButton";
            this._helpToolButton.Click += new System.EventHandler(this.HelpToolButton_Click);
            // 
            // _optionsToolButton
            // 
            this._optionsToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._optionsToolButton, "_optionsToolButton");
            this._optionsToolButton.Name = "_optionsToolButton";
            this._optionsToolButton.Click += new System.EventHandler(this.OptionsToolButton_Click);
            // 
            // _okButton
            // 
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._cancelButton, 2, 2);
            this.tableLayoutPanel1.Controls.Add(optionsGroupBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._okButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._toolStrip, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._numberOfRoomsLabel, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // RoomsExplicationSettingsForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomsExplicationSettingsForm";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
            optionsGroupBox.ResumeLayout(false);
            optionsGroupBox.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Same layout steps as InitializeComponent, but resources come from McCompResMan, so text
        /// and sizes follow McContext's culture rather than the thread's UI culture.
        /// </summary>
        private void McInitializeComponent()
        {
            System.Windows.Forms.GroupBox optionsGroupBox;
            McCompResMan resources = new McCompResMan(typeof(RoomsExplicationSettingsForm));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._displayStoreyHeadingsCheckBox = new System.Windows.Forms.CheckBox();
            this._displayApartmentAreaCheckBox = new System.Windows.Forms.CheckBox();
            this._excludeWallFinishingCheckBox = new System.Windows.Forms.CheckBox();
            this._displayApartmentHeadingsCheckBox = new System.Windows.Forms.CheckBox();
            this._displayCategoryCheckBox = new System.Windows.Forms.CheckBox();
            this._numberOfRoomsLabel = new System.Windows.Forms.Label();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._helpToolButton = new System.Windows.Forms.ToolStripButton();
            this._optionsToolButton = new System.Windows.Forms.ToolStripButton();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            optionsGroupBox = new System.Windows.Forms.GroupBox();
            optionsGroupBox.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._toolStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsGroupBox
            // 
            resources.ApplyResources(optionsGroupBox, "optionsGroupBox");
            this.tableLayoutPanel1.SetColumnSpan(optionsGroupBox, 3);
            optionsGroupBox.Controls.Add(this.tableLayoutPanel2);
            optionsGroupBox.Name = "optionsGroupBox";
            optionsGroupBox.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._displayStoreyHeadingsCheckBox, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._displayApartmentAreaCheckBox, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this._excludeWallFinishingCheckBox, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._displayApartmentHeadingsCheckBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._displayCategoryCheckBox, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _displayStoreyHeadingsCheckBox
            // 
            resources.ApplyResources(this._displayStoreyHeadingsCheckBox, "_displayStoreyHeadingsCheckBox");
            this._displayStoreyHeadingsCheckBox.Name = "_displayStoreyHeadingsCheckBox";
            this._displayStoreyHeadingsCheckBox.UseVisualStyleBackColor = true;
            this._displayStoreyHeadingsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _displayApartmentAreaCheckBox
            // 
            resources.ApplyResources(this._displayApartmentAreaCheckBox, "_displayApartmentAreaCheckBox");
            this._displayApartmentAreaCheckBox.Name = "_displayApartmentAreaCheckBox";
            this._displayApartmentAreaCheckBox.UseVisualStyleBackColor = true;
            this._displayApartmentAreaCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _excludeWallFinishingCheckBox
            // 
            resources.ApplyResources(this._excludeWallFinishingCheckBox, "_excludeWallFinishingCheckBox");
            this.tableLayoutPanel2.SetColumnSpan(this._excludeWallFinishingCheckBox, 2);
            this._excludeWallFinishingCheckBox.Name = "_excludeWallFinishingCheckBox";
            this._excludeWallFinishingCheckBox.UseVisualStyleBackColor = true;
            this._excludeWallFinishingCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _displayApartmentHeadingsCheckBox
            // 
            resources.ApplyResources(this._displayApartmentHeadingsCheckBox, "_displayApartmentHeadingsCheckBox");
            this._displayApartmentHeadingsCheckBox.Name = "_displayApartmentHeadingsCheckBox";
            this._displayApartmentHeadingsCheckBox.UseVisualStyleBackColor = true;
            this._displayApartmentHeadingsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _displayCategoryCheckBox
            // 
            resources.ApplyResources(this._displayCategoryCheckBox, "_displayCategoryCheckBox");
            this._displayCategoryCheckBox.Name = "_displayCategoryCheckBox";
            this._displayCategoryCheckBox.UseVisualStyleBackColor = true;
            this._displayCategoryCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // _numberOfRoomsLabel
            // 
            resources.ApplyResources(this._numberOfRoomsLabel, "_numberOfRoomsLabel");
            this.tableLayoutPanel1.SetColumnSpan(this._numberOfRoomsLabel, 3);
            this._numberOfRoomsLabel.Name = "_numberOfRoomsLabel";
            // 
            // _toolStrip
            // 
            this._toolStrip.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._helpToolButton,
            this._optionsToolButton});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // _helpToolButton
            // 
            this._helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._helpToolButton, "_helpToolButton");
            this._helpToolButton.Name = "_helpToolButton";
            this._helpToolButton.Click += new System.EventHandler(this.HelpToolButton_Click);
            // 
            // _optionsToolButton
            // 
            this._optionsToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._optionsToolButton, "_optionsToolButton");
            this._optionsToolButton.Name = "_optionsToolButton";
            this._optionsToolButton.Click += new System.EventHandler(this.OptionsToolButton_Click);
            // 
            // _okButton
            // 
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._cancelButton, 2, 2);
            this.tableLayoutPanel1.Controls.Add(optionsGroupBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._okButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._toolStrip, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._numberOfRoomsLabel, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // RoomsExplicationSettingsForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomsExplicationSettingsForm";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
            optionsGroupBox.ResumeLayout(false);
            optionsGroupBox.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Internal class for multi-local resource manager.
        /// Update resource operation with current culture.
        /// </summary>
        private class McCompResMan : System.ComponentModel.ComponentResourceManager
        {
            /// <summary>
            /// Current culture.
            /// </summary>
            System.Globalization.CultureInfo Culture
            {
                // Read on every lookup, so a culture change in McContext affects the next resource
                // request.
                get { return McContext.GetCulture(); }
            }

            /// <summary>
            /// Class construction by type and base resource.
            /// </summary>
            /// <param name="t">Object type.</param>
            public McCompResMan(System.Type t) : base(t) { }

            /// <summary>
            /// Provides the resource object for the found resource matching the specified name.
            /// </summary>
            /// <param name="name">Value of the resource to be retrieved.</param>
            public override object GetObject(string name)
            {
                // Tries the application culture first; any exception falls back to the base
                // lookup, which uses the thread's current UI culture.
                try
                {
                    return base.GetObject(name, this.Culture);
                }
                catch { }
                return base.GetObject(name);
            }

            /// <summary>
            /// Provides the resource stream for the found resource matching the specified name.
            /// </summary>
            /// <param name="name">Value of the resource to be retrieved.</param>
            public new System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                // Declared with new rather than override, so only calls made through an
                // McCompResMan reference reach this version.
                try
                {
                    return base.GetStream(name, this.Culture);
                }
                catch { }
                return base.GetStream(name);
            }

            /// <summary>
            /// Provides the resource string for the found resource matching the specified name.
            /// </summary>
            /// <param name="name">Value of the resource to be retrieved.</param>
            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, this.Culture);
                }
                catch { }
                return base.GetString(name);
            }

            /// <summary>
            /// Applies the resources from the given resource set to the provided object.
            /// </summary>
            /// <param name="value">The object whose properties should be updated.</param>
            /// <param name="objectName">The name of the object to retrieve resources for.</param>
            /// <param name="culture">CultureInfo object that dictates what resources are selected for the object.</param>
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                // The culture argument is ignored. The two-argument ApplyResources used by the
                // layout code passes null here. The application culture is tried first, then the
                // invariant culture; if both fail, the object keeps its existing property values.
                try
                {
                    base.ApplyResources(value, objectName, this.Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch { }
                }
            }
        }
    }

    /// <summary>
    /// Carries the ids picked through the select-rooms button to RoomsSelected subscribers.
    /// </summary>
    public class RoomsSelectedEventArgs : EventArgs
    {
        private McObjectId[] _roomIds;

        public McObjectId[] RoomIds
        {
            get
            {
                return _roomIds;
            }
        }

        public RoomsSelectedEventArgs(McObjectId[] roomIds)
        {
            // A null argument becomes an empty array, so RoomIds is never null; a non-null array
            // is stored as the same reference.
            _roomIds = roomIds != null ? roomIds : new McObjectId[0];
        }
    }
}
