/*
 * A Windows Forms dialog where the user chooses how rooms are identified in a floor explication
 * (number, name or type), sees a room count, and can optionally pick rooms for a subscriber. The
 * constructor builds the controls through McInitializeComponent, keeps the label's text as a
 * format string and then syncs the controls with the settings. The settings are loaded lazily on
 * first read of ExplicationSettings, and the radio buttons write straight back into that object.
 * The room-picking tool button exists only while RoomsSelected has a handler, and OK is enabled
 * only while NumberOfRooms is above zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Pelvira.Architecture.Commands;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.WinForms;

namespace Pelvira.Architecture.Controls
{
	public class FloorsExplicationSettingsForm : Form
	{
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public FloorsExplicationSettingsForm()
		{
			McInitializeComponent();

			this.Icon = McContext.MainIcon;

			//Tool strip
			ImageList commonImageList = McContext.CommonImageList;
			_toolStrip.ImageList = commonImageList;

			_toolStrip.Renderer = new Renlelia.GUI.Controls.ToolStripSystemRendererWithoutLine();
            _helpToolButton.ImageIndex = 0;
            _optionsToolButton.ImageIndex = 72;

            // The label's text from resources becomes the format for the room count. It must be
            // read after McInitializeComponent and before UpdateControls, or the label would be
            // formatted from an empty string and show nothing.
            _numberOfRoomsFormat = _numberOfRoomsLabel.Text;

            // Связь с ПМ
            string path = McContext.GetDataPath(McContext.DataPathType.McUserData);
			_realModify = new RealModify(path + @"\RoomFloorsExpl", this);

			// The first read of ExplicationSettings here triggers the settings load. Checking a
			// radio button also raises RadioButton_CheckedChanged, which stores the same value
			// back.
			UpdateControls();
		}

		private readonly string _numberOfRoomsFormat = string.Empty;

		#region Properties

		/// <summary>
		/// The getter tries FloorsExplicationSettings.Load and falls back to a new default object
		/// when Load returns null. Assigning null through the setter makes the next read load
		/// again.
		/// </summary>
		internal FloorsExplicationSettings ExplicationSettings
		{
			get
			{
				if (_settings == null)
				{
					_settings = FloorsExplicationSettings.Load();
				}

				if (_settings == null)
				{
					_settings = new FloorsExplicationSettings();
				}
				
				return _settings;
			}
			set
			{
				_settings = value;

				UpdateControls();
			}
		}

		/// <summary>
		/// The setter acts only on a real change. For example, going from 5 to 0 rewrites the label
		/// with 0 and disables OK, while setting 5 again when the count is already 5 does nothing.
		/// </summary>
		public Int32 NumberOfRooms
		{
			get { return _numberOfRooms; }
			set
			{
				if (_numberOfRooms != value)
				{
					_numberOfRooms = value;

					_numberOfRoomsLabel.Text = string.Format(_numberOfRoomsFormat, _numberOfRooms);

					_okButton.Enabled = (_numberOfRooms > 0);
				}
			}
		}

		/// <summary>
		/// Custom accessors tie the toolbar to subscribers. The first handler adds a separator and
		/// a picking button that uses image 163 of the common image list. Removing the last handler
		/// takes both items away again.
		/// </summary>
		public event EventHandler<RoomsSelectedEventArgs> RoomsSelected
		{
			add
			{
				_roomsSelected += value;

				// The null test on the button keeps later subscribers from adding duplicate items.
				if (_roomsSelected != null && _specifyRoomsToolButton == null)
				{
					_toolButtonsSeparator = new ToolStripSeparator();
					_toolStrip.Items.Add(_toolButtonsSeparator);

					_specifyRoomsToolButton = new ToolStripButton
					{
						DisplayStyle = ToolStripItemDisplayStyle.Image,
						ImageTransparentColor = System.Drawing.Color.Magenta,
						ImageIndex = 163,
						ToolTipText = FloorsExplicationResources.SpecifyRoomsToolButton_ToolTip,
					};

					_specifyRoomsToolButton.Click += SelectRoomsToolButton_Click;

					_toolStrip.Items.Add(_specifyRoomsToolButton);
				}
			}
			remove
			{
				_roomsSelected -= value;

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

		#region Methods

		private void UpdateControls()
		{
			// A RoomIdentificationType outside the three cases leaves the radio buttons as they
			// are.
			switch (ExplicationSettings.RoomIdentificationType)
			{
				case RoomIdentificationType.RoomNumber:
					_displayRoomNumbersRadioButton.Checked = true;
					break;
				case RoomIdentificationType.RoomName:
					_displayRoomNamesRadioButton.Checked = true;
					break;
				case RoomIdentificationType.RoomType:
					_displayRoomTypesRadioButton.Checked = true;
					break;
			}

			_numberOfRoomsLabel.Text = string.Format(_numberOfRoomsFormat, _numberOfRooms);

			_okButton.Enabled = (_numberOfRooms > 0);
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (sender == _displayRoomNumbersRadioButton)
			{
				ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomNumber;
			}
			else if (sender == _displayRoomNamesRadioButton)
			{
				ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomName;
			}
			else if (sender == _displayRoomTypesRadioButton)
			{
				ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomType;
			}
		}

		private void HelpToolButton_Click(object sender, EventArgs e)
		{
			McContext.CallHelp("MCS_HELP_SPDS_FLOOREXPLIC_DLG", this.Handle);
		}

		private void OptionsToolButton_Click(object sender, EventArgs e)
		{
			McParamManager.CallOptions("18048", this);
		}

		/// <summary>
		/// The form is hidden while McObjectManager.SelectObjects runs and is shown again
		/// afterwards. Handlers run only when there are subscribers and at least one room id came
		/// back.
		/// </summary>
		private void SelectRoomsToolButton_Click(object sender, EventArgs e)
		{
			Pelvira.WinForms.Helpers.HideForm(this);

			McObjectId[] roomIds = McObjectManager.SelectObjects(FloorsExplicationResources.SelectRooms_Prompt, false, McRoom.TypeID);

			Pelvira.WinForms.Helpers.ShowForm(this);

			if (_roomsSelected != null && roomIds != null && roomIds.Length > 0)
			{
				_roomsSelected(this, new RoomsSelectedEventArgs(roomIds));
			}
		}

		/// <summary>
		/// WM_HELP is routed to the same help call as the toolbar button. A result of 1 marks the
		/// message handled, and base.WndProc is skipped for it.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			const int WM_HELP = 0x0053;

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

		#endregion

		#region Overrides

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorsExplicationSettingsForm));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._displayRoomNumbersRadioButton = new System.Windows.Forms.RadioButton();
            this._displayRoomNamesRadioButton = new System.Windows.Forms.RadioButton();
            this._displayRoomTypesRadioButton = new System.Windows.Forms.RadioButton();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._helpToolButton = new System.Windows.Forms.ToolStripButton();
            this._optionsToolButton = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._numberOfRoomsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox optionsGroupBox = new System.Windows.Forms.GroupBox();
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
            this.tableLayoutPanel2.Controls.Add(this._displayRoomNumbersRadioButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._displayRoomNamesRadioButton, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._displayRoomTypesRadioButton, 0, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _displayRoomNumbersRadioButton
            // 
            resources.ApplyResources(this._displayRoomNumbersRadioButton, "_displayRoomNumbersRadioButton");
            this._displayRoomNumbersRadioButton.Checked = true;
            this._displayRoomNumbersRadioButton.Name = "_displayRoomNumbersRadioButton";
            this._displayRoomNumbersRadioButton.TabStop = true;
            this._displayRoomNumbersRadioButton.UseVisualStyleBackColor = true;
            this._displayRoomNumbersRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // _displayRoomNamesRadioButton
            // 
            resources.ApplyResources(this._displayRoomNamesRadioButton, "_displayRoomNamesRadioButton");
            this._displayRoomNamesRadioButton.Name = "_displayRoomNamesRadioButton";
            this._displayRoomNamesRadioButton.UseVisualStyleBackColor = true;
            this._displayRoomNamesRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // _displayRoomTypesRadioButton
            // 
            resources.ApplyResources(this._displayRoomTypesRadioButton, "_displayRoomTypesRadioButton");
            this._displayRoomTypesRadioButton.Name = "_displayRoomTypesRadioButton";
            this._displayRoomTypesRadioButton.UseVisualStyleBackColor = true;
            this._displayRoomTypesRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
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
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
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
            this._optionsToolButton.Name = "_optionsToolButton";
            resources.ApplyResources(this._optionsToolButton, "_optionsToolButton");
            this._optionsToolButton.Click += new System.EventHandler(this.OptionsToolButton_Click);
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
            // _numberOfRoomsLabel
            // 
            resources.ApplyResources(this._numberOfRoomsLabel, "_numberOfRoomsLabel");
            this.tableLayoutPanel1.SetColumnSpan(this._numberOfRoomsLabel, 3);
            this._numberOfRoomsLabel.Name = "_numberOfRoomsLabel";
            // 
            // FloorsExplicationSettingsForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FloorsExplicationSettingsForm";
            this.ShowInTaskbar = false;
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
        /// Each lookup first tries the culture from McContext.GetCulture and, on any exception,
        /// falls back to the lookup without a culture. ApplyResources ignores its culture argument
        /// and then tries the invariant culture. Its last failure is swallowed, so a missing
        /// resource leaves the control's property values unchanged.
        /// </summary>
        private class McCompResMan : System.ComponentModel.ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            { get { return Pelvira.AplicationServices.McContext.GetCulture(); } }
            public McCompResMan(Type t)
                : base(t)
            {
            }

            public override object GetObject(string name)
            {
                try { return base.GetObject(name, Culture); }
                catch { return base.GetObject(name); }
            }

            public System.IO.UnmanagedMemoryStream GetStream(string name)
            {
                try { return base.GetStream(name, Culture); }
                catch { return base.GetStream(name); }
            }
            public override string GetString(string name)
            {
                try { return base.GetString(name, Culture); }
                catch { return base.GetString(name); }
            }
            public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture)
            {
                try { base.ApplyResources(value, objectName, Culture); }
                catch
                {
                    try { base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture); }
                    catch { }
                }
            }
        }
        
        /// <summary>
        /// Same layout as InitializeComponent, but resources come through McCompResMan; the
        /// constructor calls this one.
        /// </summary>
        private void McInitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new McCompResMan(typeof(FloorsExplicationSettingsForm));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._displayRoomNumbersRadioButton = new System.Windows.Forms.RadioButton();
            this._displayRoomNamesRadioButton = new System.Windows.Forms.RadioButton();
            this._displayRoomTypesRadioButton = new System.Windows.Forms.RadioButton();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._helpToolButton = new System.Windows.Forms.ToolStripButton();
            this._optionsToolButton = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._numberOfRoomsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox optionsGroupBox = new System.Windows.Forms.GroupBox();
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
            this.tableLayoutPanel2.Controls.Add(this._displayRoomNumbersRadioButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._displayRoomNamesRadioButton, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._displayRoomTypesRadioButton, 0, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _displayRoomNumbersRadioButton
            // 
            resources.ApplyResources(this._displayRoomNumbersRadioButton, "_displayRoomNumbersRadioButton");
            this._displayRoomNumbersRadioButton.Checked = true;
            this._displayRoomNumbersRadioButton.Name = "_displayRoomNumbersRadioButton";
            this._displayRoomNumbersRadioButton.TabStop = true;
            this._displayRoomNumbersRadioButton.UseVisualStyleBackColor = true;
            this._displayRoomNumbersRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // _displayRoomNamesRadioButton
            // 
            resources.ApplyResources(this._displayRoomNamesRadioButton, "_displayRoomNamesRadioButton");
            this._displayRoomNamesRadioButton.Name = "_displayRoomNamesRadioButton";
            this._displayRoomNamesRadioButton.UseVisualStyleBackColor = true;
            this._displayRoomNamesRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // _displayRoomTypesRadioButton
            // 
            resources.ApplyResources(this._displayRoomTypesRadioButton, "_displayRoomTypesRadioButton");
            this._displayRoomTypesRadioButton.Name = "_displayRoomTypesRadioButton";
            this._displayRoomTypesRadioButton.UseVisualStyleBackColor = true;
            this._displayRoomTypesRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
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
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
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
            this._optionsToolButton.Name = "_optionsToolButton";
            resources.ApplyResources(this._optionsToolButton, "_optionsToolButton");
            this._optionsToolButton.Click += new System.EventHandler(this.OptionsToolButton_Click);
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
            // _numberOfRoomsLabel
            // 
            resources.ApplyResources(this._numberOfRoomsLabel, "_numberOfRoomsLabel");
            this.tableLayoutPanel1.SetColumnSpan(this._numberOfRoomsLabel, 3);
            this._numberOfRoomsLabel.Name = "_numberOfRoomsLabel";
            // 
            // FloorsExplicationSettingsForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FloorsExplicationSettingsForm";
            this.ShowInTaskbar = false;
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

        RealModify _realModify = null;

		FloorsExplicationSettings _settings;

		ToolStripSeparator _toolButtonsSeparator = null;
		ToolStripButton _specifyRoomsToolButton = null;

		/// <summary>
		/// Starts at zero, so OK stays disabled until a positive count is assigned.
		/// </summary>
		Int32 _numberOfRooms = 0;

		EventHandler<RoomsSelectedEventArgs> _roomsSelected = null;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.ToolStrip _toolStrip;
		private System.Windows.Forms.ToolStripButton _optionsToolButton;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label _numberOfRoomsLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.RadioButton _displayRoomNumbersRadioButton;
        private System.Windows.Forms.RadioButton _displayRoomNamesRadioButton;
        private System.Windows.Forms.RadioButton _displayRoomTypesRadioButton;
        private System.Windows.Forms.ToolStripButton _helpToolButton;
		#endregion

	}
}
