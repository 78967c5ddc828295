/*
 * Shows a dialog where the user picks how rooms are identified in a floor explication (by number,
 * name or type) and sees how many rooms are chosen. Settings load lazily through
 * ExplicationSettings. UpdateControls copies them into the radio buttons, and the radio buttons
 * write the user's choice back into the same object. NumberOfRooms sets both the count label and
 * whether OK is enabled. Subscribing to RoomsSelected adds a tool button that hides the dialog,
 * asks for room objects and raises the event with them.
 */
using System;
using System.Windows.Forms;
using Renlelia.GUI.Controls;
using Renlelia.Resources;
using Pelvira.Architecture.Commands;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.WinForms;

namespace Pelvira.Architecture.Controls
{
  public class FloorsExplicationSettingsForm : Form
  {
    #region Fields...

    /// <summary>
    /// Holds the label's localized designer text, which is later used as the format string for
    /// string.Format with the room count as its only argument.
    /// </summary>
    private readonly string _numberOfRoomsFormat = string.Empty;

    private RealModify _realModify;
    private FloorsExplicationSettings _settings;
    private ToolStripSeparator _toolButtonsSeparator;
    private ToolStripButton _specifyRoomsToolButton;
    private int _numberOfRooms;
    private EventHandler<RoomsSelectedEventArgs> _roomsSelected;

    #endregion

    /// <summary>
    /// Конструктор класса FloorsExplicationSettingsForm.
    /// </summary>
    public FloorsExplicationSettingsForm()
    {
      // Called instead of InitializeComponent so that resources are resolved through McCompResMan
      // with the application culture.
      McInitializeComponent();

      Icon = McContext.MainIcon;

      var im = McContext.GetImageList(true);
      _toolStrip.ImageList = im;
      _toolStrip.Renderer = new ToolStripSystemRendererWithoutLine();

      _helpToolButton.ImageIndex = 0;
      _optionsToolButton.ImageIndex = 72;

      // Must run after the components are initialized and before any count is formatted, so it
      // captures the raw localized text rather than an already formatted one.
      _numberOfRoomsFormat = _numberOfRoomsLabel.Text;

      var prefix = McContext.GetDataPath(McContext.DataPathType.McRegistry);

      _realModify = new RealModify(prefix + @"\RoomFloorsExpl", this);

      // Reading ExplicationSettings here loads the settings at once; with the count still 0, OK
      // starts disabled.
      UpdateControls();
    }

    /// <summary>
    /// Настроки экспликации.
    /// </summary>
    internal FloorsExplicationSettings ExplicationSettings
    {
      get
      {
        // Load may yield null; the second check then falls back to default settings, so the getter
        // never returns null.
        if (_settings == null)
          _settings = FloorsExplicationSettings.Load();
        if (_settings == null)
          _settings = new FloorsExplicationSettings();

        return _settings;
      }
      set
      {
        // Assigning null here makes the next read load the settings again.
        _settings = value;
        UpdateControls();
      }
    }

    /// <summary>
    /// Количество помещений, выбранных пользователем.
    /// </summary>
    public int NumberOfRooms
    {
      get { return _numberOfRooms; }
      set
      {
        // Only a real change updates the UI; assigning 0 at start does nothing, because
        // UpdateControls has already formatted 0.
        if (_numberOfRooms != value)
        {
          _numberOfRooms = value;
          _numberOfRoomsLabel.Text = string.Format(_numberOfRoomsFormat, _numberOfRooms);
          _okButton.Enabled = _numberOfRooms > 0;
        }
      }
    }

    /// <summary>
    /// Событие, когда выбрали помещения для экспликации.
    /// </summary>
    public event EventHandler<RoomsSelectedEventArgs> RoomsSelected
    {
      add
      {
        _roomsSelected += value;
        // The button and separator are built once, on the first subscription, and later
        // subscribers share them.
        if (_roomsSelected != null && _specifyRoomsToolButton == null)
        {
          _toolButtonsSeparator = new ToolStripSeparator();
          _toolStrip.Items.Add(_toolButtonsSeparator);
          _specifyRoomsToolButton =
            new ToolStripButton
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
        // When the last handler is removed, both items are taken off the strip.
        if (_roomsSelected == null)
        {
          if (_toolButtonsSeparator != null)
            _toolStrip.Items.Remove(_toolButtonsSeparator);

          if (_specifyRoomsToolButton != null)
            _toolStrip.Items.Remove(_specifyRoomsToolButton);
        }
      }
    }

    private void UpdateControls()
    {
      // Any other value leaves the radio buttons as they are, keeping the designer default of room
      // numbers.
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
        default:
          break;
      }

      _numberOfRoomsLabel.Text = string.Format(_numberOfRoomsFormat, _numberOfRooms);

      _okButton.Enabled = _numberOfRooms > 0;
    }

    /// <summary>
    /// The sender tells which button fired, and the matching type is stored on the shared settings
    /// object.
    /// </summary>
    private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      if (sender == _displayRoomNumbersRadioButton)
        ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomNumber;

      else if (sender == _displayRoomNamesRadioButton)
        ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomName;

      else if (sender == _displayRoomTypesRadioButton)
        ExplicationSettings.RoomIdentificationType = RoomIdentificationType.RoomType;
    }

    private void HelpToolButton_Click(object sender, System.EventArgs e)
    {
      McContext.CallHelp("MCS_HELP_SPDS_FLOOREXPLIC_DLG", Handle);
    }

    private void OptionsToolButton_Click(object sender, System.EventArgs e)
    {
      McParamManager.CallOptions(
        "18048",
        this);
    }

    private void SelectRoomsToolButton_Click(object sender, System.EventArgs e)
    {
      // The dialog is hidden while the user selects rooms and shown again before the event is
      // raised.
      Helpers.HideForm(this);

      var rooms = McObjectManager.SelectObjects(
        FloorsExplicationResources.SelectRooms_Prompt, false, McRoom.TypeID);

      Helpers.ShowForm(this);

      // A null or empty selection, or having no subscribers, raises nothing; otherwise the
      // selection is passed on unchanged.
      if (_roomsSelected != null && rooms != null && rooms.Length > 0)
        _roomsSelected(this, new RoomsSelectedEventArgs(rooms));
    }

    protected override void WndProc(ref Message m)
    {
      // A help request (for example F1) opens the same topic as the help button; setting Result to
      // 1 marks the message handled, so base processing is skipped.
      if (m.Msg == NativeMethods.WM_HELP)
      {
        HelpToolButton_Click(null, null);
        m.Result = new System.IntPtr(1);
      }
      else
      {
        base.WndProc(ref m);
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Neither initializer assigns components, so this null check is what keeps Dispose from
      // failing.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorsExplicationSettingsForm));
      System.Windows.Forms.GroupBox _optionsGroupBox;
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
      _optionsGroupBox = new System.Windows.Forms.GroupBox();
      _optionsGroupBox.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this._toolStrip.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _optionsGroupBox
      // 
      resources.ApplyResources(_optionsGroupBox, "optionsGroupBox");
      this.tableLayoutPanel1.SetColumnSpan(_optionsGroupBox, 3);
      _optionsGroupBox.Controls.Add(this.tableLayoutPanel2);
      _optionsGroupBox.Name = "optionsGroupBox";
      _optionsGroupBox.TabStop = false;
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
      this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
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
      this.tableLayoutPanel1.Controls.Add(_optionsGroupBox, 0, 0);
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
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.CancelButton = this._cancelButton;
      this.Controls.Add(this.tableLayoutPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FloorsExplicationSettingsForm";
      this.ShowInTaskbar = false;
      _optionsGroupBox.ResumeLayout(false);
      _optionsGroupBox.PerformLayout();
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

    #region Pelvira Designer generated code

    /// <summary>
    /// Resource manager that looks resources up with the culture from McContext.GetCulture first
    /// and falls back when that lookup throws.
    /// </summary>
    private class McCompResMan: System.ComponentModel.ComponentResourceManager
    {
      private System.Globalization.CultureInfo Culture { get { return McContext.GetCulture(); } }

      public McCompResMan(System.Type t) : base(t) { }

      public override object GetObject(string name)
      {
        // Any exception from the culture-specific lookup is swallowed, and the plain lookup with
        // the current UI culture is used instead.
        try { return base.GetObject(name, Culture); } catch { }
        return base.GetObject(name);
      }
      public System.IO.UnmanagedMemoryStream GetStream(string name)
      {
        try { return base.GetStream(name, Culture); } catch { }
        return base.GetStream(name);
      }
      public override string GetString(string name)
      {
        try { return base.GetString(name, Culture); } catch { }
        return base.GetString(name);
      }
      /// <summary>
      /// The culture argument is ignored. If both the application culture and the invariant culture
      /// fail, the error is swallowed and the control keeps the values set in code.
      /// </summary>
      public override void ApplyResources(
        object value, string objectName, System.Globalization.CultureInfo culture)
      {
        try { base.ApplyResources(value, objectName, Culture); }
        catch
        {
          try
          {
            base.ApplyResources(
              value, objectName, System.Globalization.CultureInfo.InvariantCulture); }
          catch { }
        }
      }
    }
    /// <summary>
    /// Builds the same layout as InitializeComponent, but its resources come from McCompResMan; the
    /// group box stays a local variable, not a field.
    /// </summary>
    private void McInitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = 
        new McCompResMan(typeof(FloorsExplicationSettingsForm));
      System.Windows.Forms.GroupBox mcNameHack_GroupBox;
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
      mcNameHack_GroupBox = new System.Windows.Forms.GroupBox();
      mcNameHack_GroupBox.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this._toolStrip.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _optionsGroupBox
      // 
      resources.ApplyResources(mcNameHack_GroupBox, "optionsGroupBox");
      this.tableLayoutPanel1.SetColumnSpan(mcNameHack_GroupBox, 3);
      mcNameHack_GroupBox.Controls.Add(this.tableLayoutPanel2);
      mcNameHack_GroupBox.Name = "optionsGroupBox";
      mcNameHack_GroupBox.TabStop = false;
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
      this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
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
      this.tableLayoutPanel1.Controls.Add(mcNameHack_GroupBox, 0, 0);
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
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.CancelButton = this._cancelButton;
      this.Controls.Add(this.tableLayoutPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FloorsExplicationSettingsForm";
      this.ShowInTaskbar = false;
      mcNameHack_GroupBox.ResumeLayout(false);
      mcNameHack_GroupBox.PerformLayout();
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

    /// <summary>
    /// Stays null for the form's whole life, since no initializer creates it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.ToolStrip _toolStrip;
    private System.Windows.Forms.ToolStripButton _optionsToolButton;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label _numberOfRoomsLabel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    /// <summary>
    /// The three radio buttons share one panel, so they act as a single group in which only one can
    /// be checked.
    /// </summary>
    private System.Windows.Forms.RadioButton _displayRoomNumbersRadioButton;
    private System.Windows.Forms.RadioButton _displayRoomNamesRadioButton;
    private System.Windows.Forms.RadioButton _displayRoomTypesRadioButton;
    private System.Windows.Forms.ToolStripButton _helpToolButton;
  }
}
