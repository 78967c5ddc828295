/*
 * Provides the in-cell editor for the grid: a multiline text box with a drop-down button painted
 * at the control's right edge. A press on the button, Ctrl+Down in the text box, or a pending
 * press noted when editing starts opens a ToolStripDropDown that hosts LocalListBox under the
 * cell. Choosing an item writes its text back, plus its value member into strValue when
 * data-source mode applies. The grid must set EditingControlDataGridView before
 * ApplyCellStyleToEditingControl or the button is used, because both use m_dgv. While
 * IsInititalization is set, text changes do not mark the cell dirty.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace Renlelia.GUI.Controls
{
    public class DataGridViewMultilineTextBoxWithButtonEditingControl : UserControl, IDataGridViewEditingControl
    {
        /// <summary>
        /// Width in pixels of the button area; ButtonRect also leaves one pixel to its right.
        /// </summary>
        const Int32 ButtonWidth = 16;

        #region Components

        private System.ComponentModel.IContainer components;
        public TextBox textBox1;

        /// <summary>
        /// Besides the designer components, drops the references to the drop-down, its host and the
        /// grid.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing) {
                m_tsdd = null;
                m_tbh = null;
                m_dgv = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box is anchored on all four sides, so it resizes with the control.
        /// AcceptsReturn lets Enter insert a line break, and EditingControlWantsInputKey keeps
        /// Return for the box. The mouse handlers wired at the end drive the button's hover and
        /// press states.
        /// </summary>
        private void InitializeComponent() {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.textBox1.AcceptsReturn = true;
            this.textBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.textBox1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(10, 17);
            this.textBox1.TabIndex = 0;
            this.textBox1.WordWrap = false;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.KeyDown += new KeyEventHandler(textBox1_KeyDown);
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.textBox1);
            this.Name = "DataGridViewMultilineTextBoxWithButtonEditingControl";
            this.Size = new System.Drawing.Size(27, 17);

            this.MouseLeave += new EventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_MouseLeave);
            this.MouseMove += new MouseEventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_MouseMove);
            this.MouseClick += new MouseEventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_MouseClick);
            this.MouseDown += new MouseEventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_MouseDown);
            this.Enter += new EventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_Enter);
            this.SizeChanged += new EventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_SizeChanged);
            this.MouseEnter += new EventHandler(DataGridViewMultilineTextBoxWithButtonEditingControl_MouseEnter);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Logic

        /// <summary>
        /// True while no drop-down is open. OnClcikButton clears it and waits until the Closing
        /// handler sets it again.
        /// </summary>
        private Boolean m_dropDownClosed = true;
        /// <summary>
        /// One list box serves every drop-down; each button press wraps it in a new host.
        /// </summary>
        public LocalListBox m_listBox = new LocalListBox();

        public DataGridViewMultilineTextBoxWithButtonEditingControl() {
            this.InitializeComponent();
            // The list box starts as a child of this control. ApplyCellStyleToEditingControl later
            // moves it into the grid's parent.
            this.Controls.Add(m_listBox);
            m_listBox.FormattingEnabled = true;
            m_listBox.IntegralHeight = false;
            m_listBox.Font = textBox1.Font;
            // Turned off so the anchors, not the font, set the text box height.
            textBox1.AutoSize = false;
        }

        /// <summary>
        /// Stores the raw cell value in strValue, which data-source mode returns, and shows the
        /// formatted text.
        /// </summary>
        public void SetupControls(String Value, String FormatedValue) {
            strValue = Value;
            textBox1.Text = FormatedValue;
        }

        /// <summary>
        /// With visual styles, the themed button is drawn only while it is pressed or hovered;
        /// otherwise only a small arrow is drawn. Without visual styles, the classic combo button
        /// is drawn, pushed while pressed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            Rectangle rectButton = ButtonRect();
            ComboBoxState state;
            Point center;
            Point[] pTriangle;
            if (ComboBoxRenderer.IsSupported) {
                state = ComboBoxState.Normal;
                if (m_MouseDownInButton) {
                    state = ComboBoxState.Hot;
                    ComboBoxRenderer.DrawDropDownButton(e.Graphics, rectButton, state);
                } else if (m_IsOverButton) {
                    state = ComboBoxState.Hot;
                    ComboBoxRenderer.DrawDropDownButton(e.Graphics, rectButton, state);
                } else {
                    // Example: a 16 by 17 button gives center (left+8, top+9) after the odd-height
                    // adjustment. The triangle then has a 7-pixel top edge at top+7 and a tip at
                    // top+11.
                    center = new Point(rectButton.Left + rectButton.Width / 2, rectButton.Top + rectButton.Height / 2);
                    center.X += rectButton.Width % 2;
                    center.Y += rectButton.Height % 2;
                    pTriangle = new Point[]{
                    new Point(center.X - 3, center.Y - 2),
                    new Point(center.X + 4, center.Y - 2),
                    new Point(center.X, center.Y + 2)};
                    e.Graphics.FillPolygon(SystemBrushes.ControlText, pTriangle);
                }
            } else {
                ButtonState state2 = ButtonState.Flat;
                if (m_MouseDownInButton) {
                    state2 = ButtonState.Flat | ButtonState.Pushed;
                }
                ControlPaint.DrawComboButton(e.Graphics, ButtonRect(), state2);
            }
        }

        /// <summary>
        /// Example: a 100 by 20 client area gives the rectangle (83, 0, 16, 19).
        /// </summary>
        private Rectangle ButtonRect() {
            Rectangle rect = this.ClientRectangle;
            return new Rectangle(rect.Right - ButtonWidth - 1, rect.Top, ButtonWidth, rect.Height - 1);
        }

        /// <summary>
        /// Reads the mouse's screen position instead of event coordinates, so it also works from
        /// Enter and ApplyCellStyleToEditingControl, where no mouse arguments exist.
        /// </summary>
        public Boolean CheckInButton() {
            Boolean result = false;
            Rectangle rect = ButtonRect();
            Point point = this.PointToClient(Control.MousePosition);
            if (rect.Contains(point)) {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Dirty notification lets the grid know the cell has an uncommitted edit.
        /// </summary>
        private void OnValueChanged() {
            if (IsInititalization) {
                return;
            }
            m_valueChanged = true;
            DataGridView dgv = this.EditingControlDataGridView;
            if (dgv != null) {
                dgv.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Opens the drop-down and blocks until it closes. A call made while an earlier drop-down
        /// is still open can happen because the wait loop pumps messages; such a call does not end
        /// the edit afterwards, and only the outer call does.
        /// </summary>
        private void OnClcikButton() {
            Boolean fNeedEndEdit = true;
            if (m_dropDownClosed == false) fNeedEndEdit = false;
            m_dropDownClosed = false;
            Point ptCurr = m_dgv.CurrentCellAddress;
            Int32 iHeight = m_dgv.Rows[m_dgv.CurrentCell.RowIndex].Height;
            // The cell's display rectangle gives the list width and the point, its bottom-left
            // corner, where the drop-down opens.
            Rectangle rect = m_dgv.GetCellDisplayRectangle(ptCurr.X, ptCurr.Y, true);
            m_tsdd = new ToolStripDropDown();
            m_tsdd.Opened += new EventHandler(_tsdd_Opened);
            m_tsdd.AutoSize = true;
            // FindString matches the first item whose text starts with the current text,
            // case-insensitively, and that item is preselected.
            if (this.textBox1.Text != String.Empty) {
                Int32 index = m_listBox.FindString(this.textBox1.Text);
                if (index != -1) {
                    m_listBox.SetSelected(index, true);
                }
            }
            // After the drop-down has closed, releases are ignored. A release inside the list's
            // bounds takes the selected item: in data-source mode strValue gets its value member
            // and the box gets its text, otherwise only the text is set. Every release then closes
            // the drop-down.
            m_listBox.MouseUp += new MouseEventHandler(
                delegate(Object sender, MouseEventArgs e) {
                    if (m_dropDownClosed == true) {
                        return;
                    }
                    if (m_listBox.Bounds.Contains(e.Location)) {
                        if (IsDSCombo) {
                            this.strValue = m_listBox.GetValue();
                            this.textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                        } else {
                            this.textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                        }
                        m_dropCanceled = false;
                    }
                    m_tsdd.Close();
                }
            );
            // Enter takes the selected item the same way a mouse release does; other keys go to
            // the list as usual.
            m_listBox.KeyDown += new KeyEventHandler(
                delegate(Object sender, KeyEventArgs e) {
                    if (e.KeyCode == Keys.Return) {
                        if (IsDSCombo) {
                            this.strValue = m_listBox.GetValue();
                            this.textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                        } else {
                            this.textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                        }
                        m_dropCanceled = false;
                        m_tsdd.Close();
                    }
                }
            );
            // Assumes a cancel until a pick clears it.
            m_dropCanceled = true;
            m_tbh = new ToolStripControlHost(m_listBox, "listbox");
            m_tbh.Padding = new Padding(0);
            m_tbh.AutoSize = false;
            // The host is as wide as the cell and a fixed 200 pixels high.
            m_tbh.Size = new System.Drawing.Size(rect.Width, 200);
            // Closing on lost focus ends the wait loop when the user clicks elsewhere.
            m_tbh.LostFocus += new EventHandler(
                delegate(Object sender, EventArgs e) {
                    m_tsdd.Close();
                }
            );
            m_tsdd.Items.Add(m_tbh);
            m_tsdd.Padding = new Padding(0);
            m_tsdd.Closing += new ToolStripDropDownClosingEventHandler(_tsdd_Closing);
            m_tsdd.Show(m_dgv, new Point(rect.Left, rect.Bottom));
            // DoEvents keeps the UI running so the list handlers and the Closing event can fire;
            // _tsdd_Closing sets the flag that ends the loop.
            while (m_dropDownClosed == false) {
                Application.DoEvents();
            }
            m_listBox.Hide();
            m_MouseDownInButton = false;
            if (fNeedEndEdit && m_dgv != null) {
                // Posted with BeginInvoke so EndEdit runs after the current mouse or key handler
                // returns. A pick and a cancel both end the edit.
                m_dgv.BeginInvoke(new MethodInvoker(
                delegate() {
                    if (m_dropCanceled == true) {
                        m_dgv.EndEdit();
                    } else {
                        m_dgv.EndEdit();
                    }
                }));
            }
        }

        private void _tsdd_Closing(object sender, ToolStripDropDownClosingEventArgs e) {
            m_dropDownClosed = true;
        }

        /// <summary>
        /// Shows the list and focuses its host, so keys reach the list and a focus loss closes the
        /// drop-down.
        /// </summary>
        void _tsdd_Opened(object sender, EventArgs e) {
            m_listBox.Show();
            m_tbh.Focus();
        }

        /// <summary>
        /// Data-source mode needs a list data source, a non-empty ValueMember and a read-only text
        /// box. In that mode the edited value is strValue, not the displayed text.
        /// </summary>
        private Boolean IsDSCombo {
            get {
                return m_listBox.DataSource != null && !String.IsNullOrEmpty(m_listBox.ValueMember) && textBox1.ReadOnly == true;
            }
        }
        #endregion

        #region Implements IDataGridViewEditingControl


        /// <summary>
        /// This method only ever turns word wrap on. It moves the list box into the grid's parent
        /// and clears the changed flag. The minimum height is set to the current height, so the
        /// editor cannot shrink below it. If editing starts with the mouse over the button, or with
        /// a read-only box, the press is noted so the Enter handler opens the drop-down.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle) {
            if (dataGridViewCellStyle.WrapMode == DataGridViewTriState.True) {
                textBox1.WordWrap = true;
            }
            if (m_dgv.Parent.Contains(m_listBox) == false) {
                m_dgv.Parent.Controls.Add(m_listBox);
            }
            m_valueChanged = false;
            textBox1.Font = dataGridViewCellStyle.Font;
            Size sz = this.Size;
            sz.Height = this.Size.Height;
            sz.Width = this.MinimumSize.Width;
            this.MinimumSize = sz;
            if (CheckInButton() || textBox1.ReadOnly == true) m_MouseDownInButton = true;
        }


        public DataGridView EditingControlDataGridView { get { return m_dgv; } set { m_dgv = value; } }

        private DataGridView m_dgv;

        public Object EditingControlFormattedValue {
            // The getter also writes the cleaned text back into the box, which fires TextChanged.
            // Example: "a\r\nb\r\n" becomes "a\nb".
            get {
                if (IsDSCombo) {
                    return strValue;
                } else {
                    textBox1.Text = textBox1.Text.Replace("\r", "");
                    textBox1.Text = textBox1.Text.TrimEnd(new char[] { '\n' });
                    return textBox1.Text;
                }
            }
            set {
                // Looks up the value member by the display text; if no item's text matches,
                // strValue becomes empty.
                if (IsDSCombo) {
                    textBox1.Text = (String)value;
                    strValue = m_listBox.GetValue(textBox1.Text);
                } else {
                    textBox1.Text = (String)value;
                }
            }
        }

        public Int32 EditingControlRowIndex { get { return m_row; } set { m_row = value; } }

        private int m_row;

        public Boolean EditingControlValueChanged { get { return m_valueChanged; } set { m_valueChanged = value; } }

        bool m_valueChanged = false;
        public Boolean IsInititalization;

        /// <summary>
        /// Returning true keeps the key in the text box; otherwise the key goes to the grid when
        /// the grid wants it. Return is always kept so line breaks can be typed.
        /// </summary>
        public Boolean EditingControlWantsInputKey(Keys keyData, Boolean dataGridViewWantsInputKey) {
            switch (keyData & Keys.KeyCode) {
                case Keys.Prior:
                case Keys.Next:
                    if (m_valueChanged) {
                        return true;
                    }
                    break;
                case Keys.End:
                case Keys.Home:
                    if (this.textBox1.SelectionLength != this.textBox1.Text.Length) {
                        return true;
                    }
                    break;
                case Keys.Left:
                    if ((this.textBox1.RightToLeft == RightToLeft.No) && (!this.textBox1.SelectionLength.Equals(0) || !this.textBox1.SelectionStart.Equals(0)) || (this.textBox1.RightToLeft == RightToLeft.Yes && (!this.textBox1.SelectionLength.Equals(0) || !this.textBox1.SelectionStart.Equals(this.textBox1.Text.Length)))) {
                        return true;
                    }
                    break;
                case Keys.Up:
                    // Kept when the caret is past the first line. Example: in "ab\r\ncd" the first
                    // break is at 2, so a caret at 4 keeps Up and a caret at 1 lets the grid move.
                    if (this.textBox1.Text.IndexOf("\r\n") >= 0 && (this.textBox1.SelectionStart) + this.textBox1.SelectionLength >= this.textBox1.Text.IndexOf("\r\n")) {
                        return true;
                    }
                    break;
                case Keys.Right:
                    if ((this.textBox1.RightToLeft == RightToLeft.No) && (!(this.textBox1.SelectionLength.Equals(0)) || !(this.textBox1.SelectionStart.Equals(this.textBox1.Text.Length)))
                        || (this.textBox1.RightToLeft == RightToLeft.Yes) && (!(this.textBox1.SelectionLength.Equals(0)) || !(this.textBox1.SelectionStart.Equals(0)))) {
                        return true;
                    }
                    break;
                case Keys.Down:
                    // Ctrl+Down stays with the text box, whose KeyDown handler opens the
                    // drop-down. Plain Down is kept while a line break follows the caret.
                    if ((keyData & Keys.Control) == Keys.Control) {
                        return true;
                    }
                    int cursorPosition = this.textBox1.SelectionStart + this.textBox1.SelectionLength;
                    if (this.textBox1.Text.IndexOf("\r\n", cursorPosition) != -1) {
                        return true;
                    }
                    break;
                case Keys.Delete:
                    if (this.textBox1.SelectionLength > 0 || this.textBox1.SelectionStart < this.textBox1.Text.Length) {
                        return true;
                    }
                    break;
                case Keys.Return:
                    return true;
            }
            return !dataGridViewWantsInputKey;
        }


        public Cursor EditingPanelCursor { get { return this.Cursor; } }


        /// <summary>
        /// For clipboard content, \n is removed and trailing \r is trimmed. Example: "a\r\nb\r\n"
        /// becomes "a\rb". Other contexts use the property, which also rewrites the box.
        /// </summary>
        public Object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) {
            if (context == DataGridViewDataErrorContexts.ClipboardContent) {
                if (IsDSCombo) {
                    return strValue;
                } else {
                    String res = textBox1.Text.Replace("\n", "");
                    res = res.TrimEnd(new char[] { '\r' });
                    return res;
                }
            }
            return this.EditingControlFormattedValue;
        }


        /// <summary>
        /// Selects all the text, or puts the caret after the last character.
        /// </summary>
        public void PrepareEditingControlForEdit(Boolean selectAll) {
            if (selectAll) {
                this.textBox1.SelectAll();
            } else {
                textBox1.SelectionStart = this.textBox1.Text.Length;
            }
        }

        /// <summary>
        /// Makes the grid reposition the editor after value changes.
        /// </summary>
        public Boolean RepositionEditingControlOnValueChange { get { return true; } }

        #endregion

        #region textBox1 code

        Boolean m_IsOverButton = false;
        /// <summary>
        /// Means the button is pressed. ApplyCellStyleToEditingControl also sets it to request that
        /// the Enter handler open the drop-down.
        /// </summary>
        public Boolean m_MouseDownInButton = false;
        ToolStripDropDown m_tsdd;
        Boolean m_dropCanceled = false;
        ToolStripControlHost m_tbh;
        /// <summary>
        /// The value member of the chosen item in data-source mode, or the raw value from
        /// SetupControls.
        /// </summary>
        String strValue;

        /// <summary>
        /// Programmatic text sets also mark the cell dirty unless IsInititalization is set.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e) {
            this.OnValueChanged();
        }

        #endregion

        #region Control Code
        private void DataGridViewMultilineTextBoxWithButtonEditingControl_SizeChanged(object sender, EventArgs e) {
        }

        private void button1_MouseEnter(object sender, EventArgs e) {
            m_IsOverButton = true;
            this.Invalidate();
        }

        private void button1_MouseLeave(object sender, EventArgs e) {
            m_IsOverButton = false;
            this.Invalidate();
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseClick(object sender, MouseEventArgs e) { }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseEnter(object sender, EventArgs e) { }

        /// <summary>
        /// Clears both button states and repaints only the button area.
        /// </summary>
        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseLeave(object sender, EventArgs e) {
            if (m_MouseDownInButton) {
                m_MouseDownInButton = false;
                this.Invalidate(ButtonRect());
            }
            if (m_IsOverButton) {
                m_IsOverButton = false;
                this.Invalidate(ButtonRect());
            }
        }

        /// <summary>
        /// Repaints only when the hover state actually changes.
        /// </summary>
        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseMove(object sender, MouseEventArgs e) {
            Boolean tmp = CheckInButton();
            if (m_IsOverButton != tmp) {
                m_IsOverButton = tmp;
                this.Invalidate(ButtonRect());
            }
        }

        /// <summary>
        /// OnClcikButton does not return until the drop-down has closed.
        /// </summary>
        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseDown(object sender, MouseEventArgs e) {
            m_MouseDownInButton = false;
            if (CheckInButton()) {
                m_MouseDownInButton = true;
                this.Invalidate(ButtonRect());
                OnClcikButton();
            }
        }

        /// <summary>
        /// Opens the drop-down after focus entry finishes. Setting m_IsOverButton makes the button
        /// paint hot in the meantime.
        /// </summary>
        private void DataGridViewMultilineTextBoxWithButtonEditingControl_Enter(object sender, EventArgs e) {
            if (m_MouseDownInButton) {
                m_MouseDownInButton = false;
                m_IsOverButton = true;
                this.BeginInvoke(new MethodInvoker(
                    delegate() {
                        OnClcikButton();
                    }
                ));
            }
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Down) {
                if (e.Control == true) {
                    OnClcikButton();
                }
            }
        }
        #endregion

        #region Nested type: LocalListBox
        /// <summary>
        /// Owner-drawn list with variable item heights and alternating row shading, plus lookups
        /// between display and value members.
        /// </summary>
        public class LocalListBox : ListBox
        {
            /// <summary>
            /// Odd rows are drawn 20 per channel darker than the window colour; a channel below 20
            /// is limited to 0.
            /// </summary>
            private SolidBrush m_brush = new SolidBrush(Color.FromArgb(Math.Max(0, SystemColors.Window.R - 20), Math.Max(0, SystemColors.Window.G - 20), Math.Max(0, SystemColors.Window.B - 20)));

            public LocalListBox() {
                DrawMode = DrawMode.OwnerDrawVariable;
            }

            /// <summary>
            /// Measures each item's text wrapped at the list width, so a long entry spans several
            /// lines; the offset adds nothing.
            /// </summary>
            protected override void OnMeasureItem(MeasureItemEventArgs e) {
                if (e.Index > -1) {
                    String strTxt = this.GetItemText(this.Items[e.Index]);
                    SizeF measuringSize;
                    //Groesse des Textes ausrechnen
                    measuringSize = e.Graphics.MeasureString(strTxt, this.Font, this.Width);
                    Int32 offset = 0;
                    e.ItemHeight = (Int32)measuringSize.Height + offset;
                    e.ItemWidth = this.Width;
                }
                base.OnMeasureItem(e);
            }

            protected override void OnDrawItem(DrawItemEventArgs e) {
                if (e.Index > -1) {
                    // Integer division tests parity. Example: index 3 gives (3/2)*2 = 2, which is
                    // not 3, so the row is odd.
                    Boolean fEven = (e.Index / 2) * 2 == e.Index;
                    String strTxt = this.GetItemText(this.Items[e.Index]);
                    //Normaler Cursor
                    if (!((e.State & DrawItemState.Focus) == DrawItemState.Focus)) {
                        if (fEven) {
                            e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                        } else {
                            e.Graphics.FillRectangle(this.m_brush, e.Bounds);
                        }
                        e.Graphics.DrawString(strTxt, this.Font, SystemBrushes.WindowText, e.Bounds);
                    } else {
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                        e.Graphics.DrawString(strTxt, this.Font, SystemBrushes.HighlightText, e.Bounds);
                    }
                }
                base.OnDrawItem(e);
            }

            /// <summary>
            /// Reads the ValueMember of the selected item as text, or returns empty when nothing is
            /// selected.
            /// </summary>
            public String GetValue() {
                if (this.SelectedItem != null) {
                    return this.FilterItemOnProperty(this.SelectedItem, this.ValueMember).ToString();
                } else {
                    return String.Empty;
                }
            }

            /// <summary>
            /// Returns the ValueMember of the first item whose DisplayMember text equals the given
            /// text exactly, or empty if no item matches.
            /// </summary>
            public String GetValue(String FormatedValue) {
                foreach (Object obj in this.Items) {
                    if (FormatedValue == this.FilterItemOnProperty(obj, this.DisplayMember).ToString()) {
                        return this.FilterItemOnProperty(obj, this.ValueMember).ToString();
                    }

                }
                return String.Empty;
            }

            /// <summary>
            /// Returns the displayed text of the first item whose ValueMember text equals the given
            /// value, or empty if no item matches.
            /// </summary>
            public String GetDisplayValue(String Value) {
                foreach (Object obj in this.Items) {
                    if (Value == this.FilterItemOnProperty(obj, this.ValueMember).ToString()) {
                        return this.GetItemText(obj);
                    }
                }
                return String.Empty;
            }
        }
        #endregion
    }
}
