/*
 * Shows a modal dialog that edits one shared RoomsExplicationSettings object through five check
 * boxes and saves it when the form closes. ExplicationSettings loads that object lazily and falls
 * back to an empty-flags instance. Each check box change writes straight into it, and
 * UpdateControls copies it back into the controls. NumberOfRooms sets the count label and enables
 * OK only for a positive count. Subscribing to RoomsSelected adds a tool button that lets the user
 * pick rooms in the drawing and raises the event with their ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Commands;
using Pelvira.DatabaseServices;
using Pelvira.WinForms;
using Renlelia.GUI.Controls;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Диалоговое окно для настройки формата спецификации помещений
    /// </summary>
    public class RoomsExplicationSettingsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The order matters here. Controls must exist before icons are set, and the label text
        /// must be loaded before it is kept as the count format.
        /// </summary>
        public RoomsExplicationSettingsForm()
        {
            // Reads every resource through McCompResMan, so the texts follow McContext's culture
            // and not the thread's culture.
            McInitializeComponent();

            // Показываем свою иконку вместо стандартной иконки формы
            this.Icon = McContext.MainIcon;

            ImageList imageList = McContext.CommonImageList;

            _toolStrip.ImageList = imageList;
            _toolStrip.Renderer = new ToolStripSystemRendererWithoutLine();

            _helpToolButton.ImageIndex = 0;
            _optionsToolButton.ImageIndex = 72;

            // The localized label text is kept as a format string, with the room count as its only
            // argument; later updates reformat from this copy rather than from the label.
            _numberOfRoomsFormat = _numberOfRoomsLabel.Text;

            String dirPath = McContext.GetDataPath(McContext.DataPathType.UserCommon) + "\\RoomExpl";
            _realModify = new RealModify(dirPath, this);

            // This runs with _numberOfRooms still 0, so the label shows 0 and OK starts disabled.
            // Reading ExplicationSettings here also triggers the first Load.
            UpdateControls();
        }



        /// <summary>
        /// The getter loads on the first read and falls back to new settings with
        /// RoomsExplicationFlags.None when Load returns null. Setting null therefore makes the next
        /// read load again.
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
                // Pushes the new object's flags into the check boxes at once.
                UpdateControls();
            }
        }

        public int NumberOfRooms
        {
            get { return _numberOfRooms; }
            // The setter acts only on a change. For example, setting 3 shows the label with 3 and
            // enables OK; setting 0 afterwards disables OK again.
            set
            {
                if (_numberOfRooms != value)
                {
                    _numberOfRooms = value;
                    _numberOfRoomsLabel.Text = String.Format(_numberOfRoomsFormat, _numberOfRooms);
                    _okButton.Enabled = _numberOfRooms > 0;
                }
            }
        }


        public event EventHandler<RoomsSelectedEventArgs> RoomsSelected
        {
            // Only the first effective subscription builds the separator and button; later adds
            // find _specifyRoomsToolButton already set and skip this.
            add
            {
                _roomsSelected += value;

                // After adding a null handler _roomsSelected may still be null, so nothing is
                // built then.
                if (_roomsSelected != null && _specifyRoomsToolButton == null)
                {
                    _toolButtonsSeparator = new ToolStripSeparator();
                    _toolStrip.Items.Add(_toolButtonsSeparator);

                    _specifyRoomsToolButton = new ToolStripButton() 
                    {
                        DisplayStyle = ToolStripItemDisplayStyle.Image, 
                        ImageTransparentColor = Color.Magenta,
                        ImageIndex = 163, 
                        ToolTipText = RoomsExplicationResources.SpecifyRoomsToolButton_ToolTip
                    };

                    _specifyRoomsToolButton.Click += new EventHandler(SelectRoomsToolButton_Click);
                    _toolStrip.Items.Add(_specifyRoomsToolButton);
                }
            }
            remove
            {
                _roomsSelected -= value;

                // When the last handler is gone, both items are removed and their fields cleared,
                // so a new subscription builds them again.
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

        #region Private Methods

        /// <summary>
        /// Runs on every close, by OK or Cancel alike. The flags already written by
        /// CheckBox_CheckedChanged are saved either way.
        /// </summary>
        private void OnClosed(object sender, FormClosedEventArgs e)
        {
            ExplicationSettings.Save();
        }

        private void UpdateControls()
        {
            RoomsExplicationSettings settings = ExplicationSettings;

            // Setting Checked raises CheckedChanged only when the value differs, and that handler
            // writes the same value back into this object.
            _displayApartmentAreaCheckBox.Checked = settings.DisplayApartmentArea;
            _displayApartmentHeadingsCheckBox.Checked = settings.DisplayApartmentHeadings;
            _displayCategoryCheckBox.Checked = settings.DisplayCategory;
            _displayStoreyHeadingsCheckBox.Checked = settings.DisplayStoreyHeadings;
            _excludeWallFinishingCheckBox.Checked = settings.ExcludeWallFinishing;

            // Must follow the headings box update, because the area box's enabled state is read
            // from it.
            UpdateEnableState();

            _numberOfRoomsLabel.Text = String.Format(_numberOfRoomsFormat, _numberOfRooms);
            _okButton.Enabled = _numberOfRooms > 0;
        }

        private void UpdateEnableState()
        {
            // The area box is disabled while apartment headings are off. Its Checked value and the
            // stored flag stay as they were.
            _displayApartmentAreaCheckBox.Enabled = _displayApartmentHeadingsCheckBox.Checked;
        }

        #endregion

        /// <summary>The window message of F1 (help).</summary>
        private const int WM_HELP = 0x0053;

        /// <summary>
        /// F1 arrives as WM_HELP and opens the help topic. Setting Result to 1 and not calling base
        /// keeps default processing from handling it again.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WM_HELP:
                    {
                        HelpToolButton_Click(null, null);
                        m.Result = new IntPtr(1);
                    }
                    break;

                default:
                    {
                        base.WndProc(ref m);
                    }
                    break;
            }
        }

        /// <summary>
        /// One handler serves all five check boxes and tells them apart by reference. Any other
        /// sender is ignored.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;

            if (checkBox == null)
            {
                return;
            }

            if (checkBox == _displayApartmentAreaCheckBox)
            {
                ExplicationSettings.DisplayApartmentArea = _displayApartmentAreaCheckBox.Checked;
            }
            else if (checkBox == _displayApartmentHeadingsCheckBox)
            {
                ExplicationSettings.DisplayApartmentHeadings = _displayApartmentHeadingsCheckBox.Checked;
                // Toggling headings has to refresh the area box's enabled state.
                UpdateEnableState();
            }
            else if (checkBox == _displayCategoryCheckBox)
            {
                ExplicationSettings.DisplayCategory = _displayCategoryCheckBox.Checked;
            }
            else if (checkBox == _displayStoreyHeadingsCheckBox)
            {
                ExplicationSettings.DisplayStoreyHeadings = _displayStoreyHeadingsCheckBox.Checked;
            }
            else if (checkBox == _excludeWallFinishingCheckBox)
            {
                ExplicationSettings.ExcludeWallFinishing = _excludeWallFinishingCheckBox.Checked;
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
        /// The dialog is hidden so the user can pick McRoom objects in the drawing, then shown
        /// again whatever the outcome.
        /// </summary>
        private void SelectRoomsToolButton_Click(object sender, EventArgs e)
        {
            Helpers.HideForm(this);
            McObjectId[] roomIds = McObjectManager.SelectObjects(RoomsExplicationResources.SelectRooms_Prompt, false, McRoom.TypeID);
            Helpers.ShowForm(this);

            // A cancelled or empty pick, or having no subscribers, raises nothing.
            if (_roomsSelected != null && roomIds != null && roomIds.Length > 0)
            {
                _roomsSelected(this, new RoomsSelectedEventArgs(roomIds));
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a non-null components container is disposed; the controls themselves are left
            // to base.Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is used by the form designer to initialize components of the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomsExplicationSettingsForm));
            System.Windows.Forms.GroupBox optionsGroupBox;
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

        #endregion

        #region McGenerated Code

        /// <summary>
        /// Each lookup first tries McContext.GetCulture(). On any exception it retries the plain
        /// lookup, which uses the thread's UI culture.
        /// </summary>
        private class McCompResMan : ComponentResourceManager
        {
            private CultureInfo Culture
            {
                get { return McContext.GetCulture(); }
            }
            
            public McCompResMan(Type t)
                : base(t)
            {
            }

            public override object GetObject(string name)
            {
                try { return base.GetObject(name, Culture); }
                catch { }
                return base.GetObject(name);
            }

            public UnmanagedMemoryStream GetStream(string name)
            {
                try { return base.GetStream(name, Culture); }
                catch { }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try { return base.GetString(name, Culture); }
                catch { }
                return base.GetString(name);
            }

            //предотвращение перезаписи локализованых значений свойств элементов управления
            public override void ApplyResources(object value, string objectName, CultureInfo culture)
            {
                // The passed culture is ignored in favour of McContext's. If that fails, invariant
                // resources are applied; if that also fails, the control keeps the values set in
                // code.
                try { base.ApplyResources(value, objectName, Culture); }
                catch 
                {
                    // иначе параметры элементов управления обязательно локализованных не будут соответствовать оригинальному размеру
                    try { base.ApplyResources(value, objectName, CultureInfo.InvariantCulture); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Builds the same control tree as InitializeComponent, but resources come through
        /// McCompResMan.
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

        #endregion

        
        private RealModify _realModify;
        private RoomsExplicationSettings _settings;
        private ToolStripSeparator _toolButtonsSeparator;
        /// <summary>
        /// Is null while RoomsSelected has no subscribers.
        /// </summary>
        private ToolStripButton _specifyRoomsToolButton;
        /// <summary>
        /// Is replaced in the constructor by the label's localized text.
        /// </summary>
        private readonly String _numberOfRoomsFormat = String.Empty;
        private int _numberOfRooms;
        /// <summary>
        /// Holds the RoomsSelected handlers; whether it is null decides whether the pick button
        /// exists.
        /// </summary>
        private EventHandler<RoomsSelectedEventArgs> _roomsSelected;
        private System.ComponentModel.IContainer components;
        private CheckBox _displayStoreyHeadingsCheckBox;
        private CheckBox _displayApartmentHeadingsCheckBox;
        private CheckBox _displayCategoryCheckBox;
        private CheckBox _displayApartmentAreaCheckBox;
        private CheckBox _excludeWallFinishingCheckBox;
        private ToolStrip _toolStrip;
        private ToolStripButton _helpToolButton;
        private ToolStripButton _optionsToolButton;
        private Button _okButton;
        private Button _cancelButton;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Label _numberOfRoomsLabel;
    }
}
