/*
 * Picks a block of cells from a running Excel instance, shows a picture of it, and on Accept
 * copies its cell values into an ExcelImportDataSource. When the control loads, and again on each
 * Refresh click, reload attaches to Excel through COM and takes the current selection, or, when a
 * single cell is selected, the sheet from A1 to its last used cell. It copies that range so the
 * clipboard yields a bitmap preview, then puts back what the clipboard held before. SourceRange
 * and prewiev are the state shared by reload, the group box paint handler and Accept, and Accept
 * depends on an earlier successful reload. Every explicit IControl member shown forwards to the
 * inherited Control member of the same name.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Renlelia.DataSources.Features;

namespace Renlelia.DataSources
{
    /// <summary>
    /// Combines the preview panel with Accept and Cancel. The Control surface is also reachable
    /// through IControl, and each IControl member below is implemented explicitly by calling the
    /// matching base member.
    /// </summary>
    public class ExcelImportDataSourceConfigurator : UserControl, IConfigurationControl, IControl
    {
        /// <summary>
        /// Target that Accept fills. reload never touches it, so the data source stays unchanged
        /// until Accept runs.
        /// </summary>
        private ExcelImportDataSource dsource;
        /// <summary>
        /// Bitmap taken from the clipboard after SourceRange is copied. It is null before loading,
        /// after a failed reload, or when the clipboard offered no bitmap, and in those cases the
        /// paint handler draws nothing.
        /// </summary>
        private Bitmap prewiev;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button refreshButton;

        /// <summary>
        /// Excel COM range chosen by the latest successful reload. Accept reads the cell values
        /// through this range when Accept runs, not when the preview was taken.
        /// </summary>
        public Range SourceRange { get; private set; }

        /// <summary>
        /// Builds the child controls first. The Excel lookup waits for the Load event, so
        /// constructing the control does not need Excel to be running.
        /// </summary>
        public ExcelImportDataSourceConfigurator(ExcelImportDataSource dsource)
        {
            InitializeComponent();
            this.dsource = dsource;
        }

        /// <summary>
        /// Runs the first reload when the control loads. If it fails, its message has already been
        /// shown, and the hosting form is closed instead of showing an empty preview.
        /// </summary>
        private void ExcelImportDataSourceConfiguratorForm_Load(object sender, EventArgs e)
        {
            if (!reload())
                base.ParentForm.Close();
        }
        /// <summary>
        /// Draws the preview centred in the group box, shrunk to fit but never enlarged. scale
        /// starts at 1, and only the minimum with the width ratio and the height ratio (height less
        /// 50 pixels) can lower it. Example: a 592 by 273 box with a 1184 by 200 bitmap gives a
        /// width ratio of 0.5 and a height ratio of 223/200 = 1.115. That yields scale 0.5 and a
        /// 592 by 100 image drawn at x 0, y 86.5.
        /// </summary>
        private void groupBox1_Paint(object sender, PaintEventArgs e)
        {
            if (prewiev != null)
            {
                float scale = 1;
                scale = Math.Min(groupBox1.Width / (float)prewiev.Width, scale);
                // The 50 pixels are left out of the fit height only. The centring on the next line
                // uses the full group box height.
                scale = Math.Min((groupBox1.Height - 50) / (float)prewiev.Height, scale);
                e.Graphics.DrawImage(prewiev, (groupBox1.Width - prewiev.Width * scale) / 2, (groupBox1.Height - prewiev.Height * scale) / 2, prewiev.Width * scale, prewiev.Height * scale);
            }
        }
        /// <summary>
        /// Returns true when a range was picked and copied. Any exception in these steps, including
        /// Excel not running, shows a message box and returns false. prewiev is cleared first, so a
        /// failure leaves no stale picture on screen.
        /// </summary>
        private bool reload()
        {
            try{
                prewiev = null;
                // Keeps the user's current clipboard contents so they can be put back after the
                // copy below overwrites them.
                var objData = Clipboard.GetDataObject();
                // Attaches to an already running Excel through the running object table. If none
                // is registered, this call throws and control goes straight to the catch block.
                var excel = Marshal.GetActiveObject("Excel.Application") as Microsoft.Office.Interop.Excel._Application;
                var range = excel.Selection as Microsoft.Office.Interop.Excel.Range;
                // A one-cell selection counts as no selection. B2 alone gives 1 * 1 = 1 and takes
                // the whole-sheet branch, while B2:C3 gives 2 * 2 = 4 and is used as it stands.
                if (range.Rows.Count * range.Columns.Count <= 1)
                {
                    // Finds the last used cell of the active sheet. Only its row and column are
                    // used below.
                    range = excel.Cells.Worksheet.Cells.SpecialCells(XlCellType.xlCellTypeLastCell, XlSpecialCellsValue.xlTextValues);
                    // Spans from A1 to that last cell, so leading blank rows and columns are
                    // included. For example, a last cell at row 10, column 4 gives A1:D10.
                    SourceRange = excel.Cells.Range[excel.Cells[1, 1], excel.Cells[range.Row, range.Column]];
                }
                else
                {
                    SourceRange = range;
                }
                // Copying places the range on the clipboard, and the preview picture is read from
                // there.
                SourceRange.Copy(Type.Missing);
                Clipboard.GetDataObject().GetFormats();
                // The as cast leaves prewiev null when no bitmap format is offered, which the
                // paint handler treats as nothing to draw.
                prewiev = Clipboard.GetData(DataFormats.Bitmap) as Bitmap;
                // Puts back the object saved above, so the copy only borrows the clipboard for the
                // length of this call.
                Clipboard.SetDataObject(objData);
                return true;
            }
            catch
            {
                // The same message is shown for every failure caught here, whatever the exception
                // was.
                System.Windows.Forms.MessageBox.Show("Необходимо открыть Microsoft Excel перед импортом таблицы.");
                return false;
            }
        }
        /// <summary>
        /// Repeats reload so a new selection in Excel can be picked up without reopening the form.
        /// The result is not checked, so after a failure the control stays open with an empty
        /// preview. Refresh then invalidates and repaints at once, which runs groupBox1_Paint with
        /// the new bitmap.
        /// </summary>
        private void refreshButton_Click(object sender, EventArgs e)
        {
            this.reload();
            this.Refresh();
        }

        /// <summary>
        /// Hands SourceRange to the data source, resizes it with Reset to the range's row and
        /// column counts, then fills each item's BackValue. It needs a prior successful reload,
        /// since SourceRange is assigned only there.
        /// </summary>
        public void Accept()
        {
            var r = SourceRange;
            dsource._SourceRange = r;
            var rows = r.Rows.Count;
            var columns = r.Columns.Count;
            dsource.Reset(rows, columns);
            // Records and Items are zero-based while Excel range indexing is one-based, hence i +
            // 1 and j + 1. Record 0, item 0 reads r[1, 1], the top-left cell of the range even
            // when the range does not start at A1. A null cell value becomes an empty string
            // before conversion.
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < columns; j++)                
                    dsource.Records[i].Items[j].BackValue = Pelvira.Util.ObjectToString((r[i + 1, j + 1] as Range).Value  ?? "");                
        }
        /// <summary>
        /// Nothing to undo here, because nothing is written to dsource before Accept.
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Disposes the components container only on explicit disposal (disposing true), then lets
        /// the base class release the control and its children.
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
        /// Creates and places the group box and the refresh button, and wires the Paint, Click and
        /// Load handlers. Layout is suspended while properties are set and resumed without an
        /// immediate layout pass. The group box is anchored on all four sides, so resizing the
        /// control changes the box size and with it the preview scale, while the button stays at
        /// the bottom left.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.refreshButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(592, 273);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Prewiev";
            this.groupBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBox1_Paint);
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.refreshButton.Location = new System.Drawing.Point(12, 291);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(75, 23);
            this.refreshButton.TabIndex = 3;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // ExcelImportDataSourceConfigurator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.groupBox1);
            this.Name = "ExcelImportDataSourceConfigurator";
            this.Size = new System.Drawing.Size(616, 326);
            this.Load += new System.EventHandler(this.ExcelImportDataSourceConfiguratorForm_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each IControl property from here gets or sets the inherited Control property of the same
        /// name. Values, side effects and change events are therefore those of the UserControl
        /// itself.
        /// </summary>
        string IControl.AccessibleDefaultActionDescription
        {
            get { return base.AccessibleDefaultActionDescription; }
            set { base.AccessibleDefaultActionDescription = value; }
        }

        string IControl.AccessibleDescription
        {
            get { return base.AccessibleDescription; }
            set { base.AccessibleDescription = value; }
        }

        string IControl.AccessibleName
        {
            get { return base.AccessibleName; }
            set { base.AccessibleName = value; }
        }

        AccessibleRole IControl.AccessibleRole
        {
            get { return base.AccessibleRole; }
            set { base.AccessibleRole = value; }
        }

        int IControl.Bottom
        {
            get { return base.Bottom; }
        }

        /// <summary>
        /// Only a setter is implemented, which by the language means IControl declares Bounds as
        /// set-only. Setting it moves and resizes the control in one step.
        /// </summary>
        Rectangle IControl.Bounds
        {
            set { base.Bounds = value; }
        }

        bool IControl.CanFocus
        {
            get { return base.CanFocus; }
        }

        bool IControl.CanSelect
        {
            get { return base.CanSelect; }
        }

        bool IControl.Capture
        {
            get { return base.Capture; }
            set { base.Capture = value; }
        }

        bool IControl.CausesValidation
        {
            get { return base.CausesValidation; }
            set { base.CausesValidation = value; }
        }

        Rectangle IControl.ClientRectangle
        {
            get { return base.ClientRectangle; }
        }

        Size IControl.ClientSize
        {
            get { return base.ClientSize; }
            set { base.ClientSize = value; }
        }

        /// <summary>
        /// CompanyName, ProductName and ProductVersion come from the base Control, which reads them
        /// from the assembly holding the control.
        /// </summary>
        string IControl.CompanyName
        {
            get { return base.CompanyName; }
        }

        bool IControl.ContainsFocus
        {
            get { return base.ContainsFocus; }
        }

        /// <summary>
        /// Returns the inherited child collection itself, the one that holds groupBox1 and
        /// refreshButton, so changes through it affect the control directly.
        /// </summary>
        Control.ControlCollection IControl.Controls
        {
            get { return base.Controls; }
        }

        bool IControl.Created
        {
            get { return base.Created; }
        }

        bool IControl.Disposing
        {
            get { return base.Disposing; }
        }

        bool IControl.Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }

        bool IControl.HasChildren
        {
            get { return base.HasChildren; }
        }

        int IControl.Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        ImeMode IControl.ImeMode
        {
            get { return base.ImeMode; }
            set { base.ImeMode = value; }
        }

        bool IControl.IsAccessible
        {
            get { return base.IsAccessible; }
            set { base.IsAccessible = value; }
        }

        bool IControl.IsDisposed
        {
            get { return base.IsDisposed; }
        }

        bool IControl.IsHandleCreated
        {
            get { return base.IsHandleCreated; }
        }

        bool IControl.IsMirrored
        {
            get { return base.IsMirrored; }
        }

        int IControl.Left
        {
            get { return base.Left; }
            set { base.Left = value; }
        }

        Point IControl.Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        Padding IControl.Margin
        {
            get { return base.Margin; }
            set { base.Margin = value; }
        }

        string IControl.Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        Padding IControl.Padding
        {
            get { return base.Padding; }
            set { base.Padding = value; }
        }

        /// <summary>
        /// Setting Parent reparents the control exactly as the base setter does, removing it from
        /// any previous container.
        /// </summary>
        Control IControl.Parent
        {
            get { return base.Parent; }
            set { base.Parent = value; }
        }

        Size IControl.PreferredSize
        {
            get { return base.PreferredSize; }
        }

        string IControl.ProductName
        {
            get { return base.ProductName; }
        }

        string IControl.ProductVersion
        {
            get { return base.ProductVersion; }
        }

        bool IControl.RecreatingHandle
        {
            get { return base.RecreatingHandle; }
        }

        System.Drawing.Region IControl.Region
        {
            get { return base.Region; }
            set { base.Region = value; }
        }

        int IControl.Right
        {
            get { return base.Right; }
        }

        Size IControl.Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        int IControl.TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        bool IControl.TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

        object IControl.Tag
        {
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        int IControl.Top
        {
            get { return base.Top; }
            set { base.Top = value; }
        }

        Control IControl.TopLevelControl
        {
            get { return base.TopLevelControl; }
        }

        bool IControl.UseWaitCursor
        {
            get { return base.UseWaitCursor; }
            set { base.UseWaitCursor = value; }
        }

        bool IControl.Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        int IControl.Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }

        /// <summary>
        /// Event accessors from here add and remove handlers on the base event. A handler
        /// subscribed through IControl is the same subscription as one added directly, and it can
        /// be removed either way.
        /// </summary>
        event EventHandler IControl.AutoSizeChanged
        {
            add { base.AutoSizeChanged += value; }
            remove { base.AutoSizeChanged -= value; }
        }

        event EventHandler IControl.BackColorChanged
        {
            add { base.BackColorChanged += value; }
            remove { base.BackColorChanged -= value; }
        }

        event EventHandler IControl.BackgroundImageChanged
        {
            add { base.BackgroundImageChanged += value; }
            remove { base.BackgroundImageChanged -= value; }
        }

        event EventHandler IControl.BackgroundImageLayoutChanged
        {
            add { base.BackgroundImageLayoutChanged += value; }
            remove { base.BackgroundImageLayoutChanged -= value; }
        }

        event EventHandler IControl.BindingContextChanged
        {
            add { base.BindingContextChanged += value; }
            remove { base.BindingContextChanged -= value; }
        }

        event EventHandler IControl.CausesValidationChanged
        {
            add { base.CausesValidationChanged += value; }
            remove { base.CausesValidationChanged -= value; }
        }

        event UICuesEventHandler IControl.ChangeUICues
        {
            add { base.ChangeUICues += value; }
            remove { base.ChangeUICues -= value; }
        }

        event EventHandler IControl.Click
        {
            add { base.Click += value; }
            remove { base.Click -= value; }
        }

        event EventHandler IControl.ClientSizeChanged
        {
            add { base.ClientSizeChanged += value; }
            remove { base.ClientSizeChanged -= value; }
        }

        event EventHandler IControl.ContextMenuChanged
        {
            add { base.ContextMenuChanged += value; }
            remove { base.ContextMenuChanged -= value; }
        }

        event EventHandler IControl.ContextMenuStripChanged
        {
            add { base.ContextMenuStripChanged += value; }
            remove { base.ContextMenuStripChanged -= value; }
        }

        event ControlEventHandler IControl.ControlAdded
        {
            add { base.ControlAdded += value; }
            remove { base.ControlAdded -= value; }
        }

        event ControlEventHandler IControl.ControlRemoved
        {
            add { base.ControlRemoved += value; }
            remove { base.ControlRemoved -= value; }
        }

        event EventHandler IControl.CursorChanged
        {
            add { base.CursorChanged += value; }
            remove { base.CursorChanged -= value; }
        }

        event EventHandler IControl.DockChanged
        {
            add { base.DockChanged += value; }
            remove { base.DockChanged -= value; }
        }

        event EventHandler IControl.DoubleClick
        {
            add { base.DoubleClick += value; }
            remove { base.DoubleClick -= value; }
        }

        event DragEventHandler IControl.DragDrop
        {
            add { base.DragDrop += value; }
            remove { base.DragDrop -= value; }
        }

        event DragEventHandler IControl.DragEnter
        {
            add { base.DragEnter += value; }
            remove { base.DragEnter -= value; }
        }

        event EventHandler IControl.DragLeave
        {
            add { base.DragLeave += value; }
            remove { base.DragLeave -= value; }
        }

        event DragEventHandler IControl.DragOver
        {
            add { base.DragOver += value; }
            remove { base.DragOver -= value; }
        }

        event EventHandler IControl.EnabledChanged
        {
            add { base.EnabledChanged += value; }
            remove { base.EnabledChanged -= value; }
        }

        event EventHandler IControl.Enter
        {
            add { base.Enter += value; }
            remove { base.Enter -= value; }
        }

        event EventHandler IControl.FontChanged
        {
            add { base.FontChanged += value; }
            remove { base.FontChanged -= value; }
        }

        event EventHandler IControl.ForeColorChanged
        {
            add { base.ForeColorChanged += value; }
            remove { base.ForeColorChanged -= value; }
        }

        event GiveFeedbackEventHandler IControl.GiveFeedback
        {
            add { base.GiveFeedback += value; }
            remove { base.GiveFeedback -= value; }
        }

        event EventHandler IControl.GotFocus
        {
            add { base.GotFocus += value; }
            remove { base.GotFocus -= value; }
        }

        event EventHandler IControl.HandleCreated
        {
            add { base.HandleCreated += value; }
            remove { base.HandleCreated -= value; }
        }

        event EventHandler IControl.HandleDestroyed
        {
            add { base.HandleDestroyed += value; }
            remove { base.HandleDestroyed -= value; }
        }

        event HelpEventHandler IControl.HelpRequested
        {
            add { base.HelpRequested += value; }
            remove { base.HelpRequested -= value; }
        }

        event EventHandler IControl.ImeModeChanged
        {
            add { base.ImeModeChanged += value; }
            remove { base.ImeModeChanged -= value; }
        }

        event InvalidateEventHandler IControl.Invalidated
        {
            add { base.Invalidated += value; }
            remove { base.Invalidated -= value; }
        }

        event KeyEventHandler IControl.KeyDown
        {
            add { base.KeyDown += value; }
            remove { base.KeyDown -= value; }
        }

        event KeyPressEventHandler IControl.KeyPress
        {
            add { base.KeyPress += value; }
            remove { base.KeyPress -= value; }
        }

        event KeyEventHandler IControl.KeyUp
        {
            add { base.KeyUp += value; }
            remove { base.KeyUp -= value; }
        }

        event LayoutEventHandler IControl.Layout
        {
            add { base.Layout += value; }
            remove { base.Layout -= value; }
        }

        event EventHandler IControl.Leave
        {
            add { base.Leave += value; }
            remove { base.Leave -= value; }
        }

        event EventHandler IControl.LocationChanged
        {
            add { base.LocationChanged += value; }
            remove { base.LocationChanged -= value; }
        }

        event EventHandler IControl.LostFocus
        {
            add { base.LostFocus += value; }
            remove { base.LostFocus -= value; }
        }

        event EventHandler IControl.MarginChanged
        {
            add { base.MarginChanged += value; }
            remove { base.MarginChanged -= value; }
        }

        event EventHandler IControl.MouseCaptureChanged
        {
            add { base.MouseCaptureChanged += value; }
            remove { base.MouseCaptureChanged -= value; }
        }

        event MouseEventHandler IControl.MouseClick
        {
            add { base.MouseClick += value; }
            remove { base.MouseClick -= value; }
        }

        event MouseEventHandler IControl.MouseDoubleClick
        {
            add { base.MouseDoubleClick += value; }
            remove { base.MouseDoubleClick -= value; }
        }

        event MouseEventHandler IControl.MouseDown
        {
            add { base.MouseDown += value; }
            remove { base.MouseDown -= value; }
        }

        event EventHandler IControl.MouseEnter
        {
            add { base.MouseEnter += value; }
            remove { base.MouseEnter -= value; }
        }

        event EventHandler IControl.MouseHover
        {
            add { base.MouseHover += value; }
            remove { base.MouseHover -= value; }
        }

        event EventHandler IControl.MouseLeave
        {
            add { base.MouseLeave += value; }
            remove { base.MouseLeave -= value; }
        }

        event MouseEventHandler IControl.MouseMove
        {
            add { base.MouseMove += value; }
            remove { base.MouseMove -= value; }
        }

        event MouseEventHandler IControl.MouseUp
        {
            add { base.MouseUp += value; }
            remove { base.MouseUp -= value; }
        }

        event MouseEventHandler IControl.MouseWheel
        {
            add { base.MouseWheel += value; }
            remove { base.MouseWheel -= value; }
        }

        event EventHandler IControl.Move
        {
            add { base.Move += value; }
            remove { base.Move -= value; }
        }

        event EventHandler IControl.PaddingChanged
        {
            add { base.PaddingChanged += value; }
            remove { base.PaddingChanged -= value; }
        }

        /// <summary>
        /// Handlers attached here run for the UserControl's own surface, not for groupBox1, whose
        /// Paint event is handled by groupBox1_Paint.
        /// </summary>
        event PaintEventHandler IControl.Paint
        {
            add { base.Paint += value; }
            remove { base.Paint -= value; }
        }

        event EventHandler IControl.ParentChanged
        {
            add { base.ParentChanged += value; }
            remove { base.ParentChanged -= value; }
        }

        event QueryAccessibilityHelpEventHandler IControl.QueryAccessibilityHelp
        {
            add { base.QueryAccessibilityHelp += value; }
            remove { base.QueryAccessibilityHelp -= value; }
        }

        event QueryContinueDragEventHandler IControl.QueryContinueDrag
        {
            add { base.QueryContinueDrag += value; }
            remove { base.QueryContinueDrag -= value; }
        }

        event EventHandler IControl.RegionChanged
        {
            add { base.RegionChanged += value; }
            remove { base.RegionChanged -= value; }
        }

        event EventHandler IControl.Resize
        {
            add { base.Resize += value; }
            remove { base.Resize -= value; }
        }

        event EventHandler IControl.RightToLeftChanged
        {
            add { base.RightToLeftChanged += value; }
            remove { base.RightToLeftChanged -= value; }
        }

        event EventHandler IControl.SizeChanged
        {
            add { base.SizeChanged += value; }
            remove { base.SizeChanged -= value; }
        }

        event EventHandler IControl.StyleChanged
        {
            add { base.StyleChanged += value; }
            remove { base.StyleChanged -= value; }
        }

        event EventHandler IControl.SystemColorsChanged
        {
            add { base.SystemColorsChanged += value; }
            remove { base.SystemColorsChanged -= value; }
        }

        event EventHandler IControl.TabIndexChanged
        {
            add { base.TabIndexChanged += value; }
            remove { base.TabIndexChanged -= value; }
        }

        event EventHandler IControl.TabStopChanged
        {
            add { base.TabStopChanged += value; }
            remove { base.TabStopChanged -= value; }
        }

        event EventHandler IControl.TextChanged
        {
            add { base.TextChanged += value; }
            remove { base.TextChanged -= value; }
        }

        event EventHandler IControl.Validated
        {
            add { base.Validated += value; }
            remove { base.Validated -= value; }
        }

        event System.ComponentModel.CancelEventHandler IControl.Validating
        {
            add { base.Validating += value; }
            remove { base.Validating -= value; }
        }

        event EventHandler IControl.VisibleChanged
        {
            add { base.VisibleChanged += value; }
            remove { base.VisibleChanged -= value; }
        }

        /// <summary>
        /// Methods from here call the base method with the same arguments. BeginInvoke queues the
        /// delegate to the thread that owns the control handle and returns at once.
        /// </summary>
        IAsyncResult IControl.BeginInvoke(Delegate method)
        {
            return base.BeginInvoke(method);
        }

        void IControl.BringToFront()
        {
            base.BringToFront();
        }

        bool IControl.Contains(Control ctl)
        {
            return base.Contains(ctl);
        }

        void IControl.CreateControl()
        {
            base.CreateControl();
        }

        System.Drawing.Graphics IControl.CreateGraphics()
        {
            return base.CreateGraphics();
        }

        DragDropEffects IControl.DoDragDrop(object data, DragDropEffects allowedEffects)
        {
            return base.DoDragDrop(data, allowedEffects);
        }

        /// <summary>
        /// Renders the control into the caller's bitmap within targetBounds. This is separate from
        /// the clipboard bitmap kept in prewiev.
        /// </summary>
        void IControl.DrawToBitmap(Bitmap bitmap, Rectangle targetBounds)
        {
            base.DrawToBitmap(bitmap, targetBounds);
        }

        Form IControl.FindForm()
        {
            return base.FindForm();
        }

        bool IControl.Focus()
        {
            return base.Focus();
        }

        Control IControl.GetChildAtPoint(Point pt)
        {
            return base.GetChildAtPoint(pt);
        }

        Control IControl.GetChildAtPoint(Point pt, GetChildAtPointSkip skipValue)
        {
            return base.GetChildAtPoint(pt, skipValue);
        }

        IContainerControl IControl.GetContainerControl()
        {
            return base.GetContainerControl();
        }

        Control IControl.GetNextControl(Control ctl, bool forward)
        {
            return base.GetNextControl(ctl, forward);
        }

        void IControl.Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// The Invalidate overloads only mark areas for repainting; painting happens later, or at
        /// once when Update is called. The bool argument extends the invalidation to child controls
        /// such as groupBox1.
        /// </summary>
        void IControl.Invalidate()
        {
            base.Invalidate();
        }

        void IControl.Invalidate(bool invalidateChildren)
        {
            base.Invalidate(invalidateChildren);
        }

        void IControl.Invalidate(Rectangle rc)
        {
            base.Invalidate(rc);
        }

        void IControl.Invalidate(System.Drawing.Region region)
        {
            base.Invalidate(region);
        }

        void IControl.Invalidate(Rectangle rc, bool invalidateChildren)
        {
            base.Invalidate(rc, invalidateChildren);
        }

        void IControl.Invalidate(System.Drawing.Region region, bool invalidateChildren)
        {
            base.Invalidate(region, invalidateChildren);
        }

        /// <summary>
        /// Unlike BeginInvoke, this waits until the delegate has run on the owning thread and
        /// returns its result.
        /// </summary>
        object IControl.Invoke(Delegate method)
        {
            return base.Invoke(method);
        }

        void IControl.PerformLayout()
        {
            base.PerformLayout();
        }

        void IControl.PerformLayout(Control affectedControl, string affectedProperty)
        {
            base.PerformLayout(affectedControl, affectedProperty);
        }

        Point IControl.PointToClient(Point p)
        {
            return base.PointToClient(p);
        }

        Point IControl.PointToScreen(Point p)
        {
            return base.PointToScreen(p);
        }

        Rectangle IControl.RectangleToClient(Rectangle r)
        {
            return base.RectangleToClient(r);
        }

        Rectangle IControl.RectangleToScreen(Rectangle r)
        {
            return base.RectangleToScreen(r);
        }

        void IControl.ResetBindings()
        {
            base.ResetBindings();
        }

        void IControl.ResetImeMode()
        {
            base.ResetImeMode();
        }

        /// <summary>
        /// With no argument, this resumes and performs any pending layout, unlike the
        /// ResumeLayout(false) call in InitializeComponent.
        /// </summary>
        void IControl.ResumeLayout()
        {
            base.ResumeLayout();
        }

        void IControl.ResumeLayout(bool performLayout)
        {
            base.ResumeLayout(performLayout);
        }

        /// <summary>
        /// The Scale overloads resize the control and its children by the given factors, which also
        /// changes the group box size used for the preview.
        /// </summary>
        void IControl.Scale(float ratio)
        {
            base.Scale(ratio);
        }

        void IControl.Scale(SizeF factor)
        {
            base.Scale(factor);
        }

        void IControl.Scale(float dx, float dy)
        {
            base.Scale(dx, dy);
        }

        void IControl.Select()
        {
            base.Select();
        }

        bool IControl.SelectNextControl(Control ctl, bool forward, bool tabStopOnly, bool nested, bool wrap)
        {
            return base.SelectNextControl(ctl, forward, tabStopOnly, nested, wrap);
        }

        void IControl.SendToBack()
        {
            base.SendToBack();
        }

        void IControl.SetBounds(int x, int y, int width, int height)
        {
            base.SetBounds(x, y, width, height);
        }

        /// <summary>
        /// Only the parts of the bounds flagged in specified are applied; the other arguments are
        /// ignored.
        /// </summary>
        void IControl.SetBounds(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBounds(x, y, width, height, specified);
        }

        void IControl.Show()
        {
            base.Show();
        }

        void IControl.SuspendLayout()
        {
            base.SuspendLayout();
        }

        /// <summary>
        /// Paints any invalidated area immediately. Refresh, used in refreshButton_Click,
        /// invalidates first and then does the same.
        /// </summary>
        void IControl.Update()
        {
            base.Update();
        }
    }
}
