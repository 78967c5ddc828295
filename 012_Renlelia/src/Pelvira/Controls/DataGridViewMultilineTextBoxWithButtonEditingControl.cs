/*
 * Edits one DataGridView cell with a multiline text box and a drop-down button painted at the
 * control's right edge. The button opens a ToolStripDropDown that hosts a shared owner-drawn list
 * box. It opens on a mouse-down in the button, on Enter when the edit began with the button
 * pressed, or on Ctrl+Down. OnClcikButton pumps messages until the drop-down closes, then posts
 * EndEdit to the grid. Text changes mark the grid's cell dirty unless IsInititalization is set.
 * The list box can have a DataSource and ValueMember while the box is read-only. In that case the
 * box shows display text, strValue holds the value member, and strValue is what the grid receives
 * as the cell's value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;

namespace Pelvira.Controls
{
    public partial class DataGridViewMultilineTextBoxWithButtonEditingControl : UserControl, IDataGridViewEditingControl
    {
        /// <summary>
        /// Width in pixels of the button strip. With a client width of 100, ButtonRect starts at
        /// 100 - 16 - 1 = 83 and ends before 99.
        /// </summary>
        private const int ButtonWidth = 16;

        private int m_row;
        private DataGridView m_dgv;
        /// <summary>
        /// Set by OnValueChanged and cleared when ApplyCellStyleToEditingControl starts a new edit.
        /// The grid reads it through EditingControlValueChanged, and it decides whether PageUp and
        /// PageDown stay in the control.
        /// </summary>
        private bool m_valueChanged;

        /// <summary>
        /// While true, text changes neither set m_valueChanged nor mark the grid's cell dirty.
        /// </summary>
        public bool IsInititalization = false;
        /// <summary>
        /// Hover state used by OnPaint. MouseMove updates it and MouseLeave clears it.
        /// </summary>
        bool m_IsOverButton;
        /// <summary>
        /// Pressed state of the button. ApplyCellStyleToEditingControl can set it before the
        /// control gets focus, so that the Enter handler opens the list at once.
        /// </summary>
        public bool m_MouseDownInButton;
        /// <summary>
        /// True while no drop-down is open. OnClcikButton clears it, then waits until _tsdd_Closing
        /// sets it again. The list box MouseUp handler ignores clicks while it is true.
        /// </summary>
        bool m_dropDownClosed = true;

        ToolStripDropDown m_tsdd;
        /// <summary>
        /// Set true just before the drop-down is shown. Only a commit by click or by Enter in the
        /// list sets it false.
        /// </summary>
        bool m_dropCanceled = false;
        ToolStripControlHost m_tbh;
        /// <summary>
        /// One list box instance serves every drop-down. Each opening wraps it in a new
        /// ToolStripControlHost instead of creating a new list.
        /// </summary>
        public LocalListBox m_listBox = new LocalListBox();
        /// <summary>
        /// The value-member value of the chosen item in data-bound mode, while textBox1 holds its
        /// display text.
        /// </summary>
        string strValue;

        public DataGridViewMultilineTextBoxWithButtonEditingControl()
        {
            InitializeComponent();
            this.Controls.Add(m_listBox);
            m_listBox.FormattingEnabled = true;
            // Turning off IntegralHeight keeps the list box at the host's full 200-pixel height
            // instead of rounding it down to whole rows.
            m_listBox.IntegralHeight = false;
            m_listBox.Font = textBox1.Font;
            textBox1.AutoSize = false;
        }

        /// <summary>
        /// Value goes only into strValue. Setting the text raises TextChanged, so the cell is
        /// marked dirty unless IsInititalization is true.
        /// </summary>
        public void SetupControls(string Value, string FormatedValue)
        {
            strValue = Value;
            textBox1.Text = FormatedValue;
        }

        /// <summary>
        /// With visual styles, a pressed or hovered button gets a themed hot drop-down button.
        /// Otherwise only a small triangle is drawn, with no button face. Without visual styles, a
        /// flat classic combo button is drawn, pushed while pressed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ButtonRect();
            if (ComboBoxRenderer.IsSupported)
            {
                ComboBoxState n = ComboBoxState.Normal;
                if (m_MouseDownInButton)
                {
                    n = ComboBoxState.Hot;
                    ComboBoxRenderer.DrawDropDownButton(e.Graphics, r, n);
                }
                else if (m_IsOverButton)
                {
                    n = ComboBoxState.Hot;
                    ComboBoxRenderer.DrawDropDownButton(e.Graphics, r, n);
                }
                else
                {
                    // The triangle is centred on the button rectangle, with odd sizes pushing it
                    // one pixel right or down. Take a client area 100 wide and 17 tall: r is (83,
                    // 0, 16, 16), so mid is (91, 8) and the points are (88, 6), (95, 6) and (91,
                    // 10).
                    Point mid = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
                    mid.X += r.Width % 2;
                    mid.Y += r.Height % 2;
                    Point[] dnTri = new Point[]{
                        new Point(mid.X - 3, mid.Y - 2),
                        new Point(mid.X + 4, mid.Y - 2),
                        new Point(mid.X + 0, mid.Y + 2),
                    };

                    e.Graphics.FillPolygon(SystemBrushes.ControlText, dnTri);
                }
            }
            else
            {
                ButtonState st = ButtonState.Flat;
                if (m_MouseDownInButton)
                {
                    st |= ButtonState.Pushed;
                }
                ControlPaint.DrawComboButton(e.Graphics, ButtonRect(), st);
            }
        }

        private Rectangle ButtonRect()
        {
            Rectangle r = this.ClientRectangle;
            // Example: a client rectangle of 100 by 17 gives a button at x 83, y 0, 16 wide and 16
            // high.
            return new Rectangle(r.Right - ButtonWidth - 1, r.Top, ButtonWidth, r.Height - 1);
        }

        /// <summary>
        /// Uses the live cursor position rather than event arguments. That lets it work from the
        /// Enter and ApplyCellStyleToEditingControl paths, which have no mouse event.
        /// </summary>
        public bool CheckInButton()
        {
            bool ret = false;
            Rectangle buttonRect = ButtonRect();
            Point p = this.PointToClient(Control.MousePosition);
            if (buttonRect.Contains(p))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// NotifyCurrentCellDirty tells the grid that the cell holds an uncommitted edit, so
        /// EndEdit pushes the formatted value back to it.
        /// </summary>
        private void OnValueChanged()
        {
            if (IsInititalization)
            {
                return;
            }
            m_valueChanged = true;
            DataGridView dataGridView = this.EditingControlDataGridView;
            if (dataGridView != null)
                dataGridView.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// Opens the list under the current cell and does not return until the list closes. The
        /// list box is hosted at cell width by 200 pixels, and any item matching the current text
        /// is preselected. The method then shows the drop-down and runs Application.DoEvents until
        /// the Closing handler sets m_dropDownClosed. Afterwards it hides the list, clears the
        /// pressed state and, if allowed, posts EndEdit to the grid.
        /// </summary>
        private void OnClcikButton()
        {
            
            // A drop-down may already be open when this is called, for example re-entered through
            // DoEvents. In that case this call leaves the EndEdit step to the call that opened it.
            bool SetDirtyOnCancel = true;            
            if (!m_dropDownClosed)
            {
                SetDirtyOnCancel = false;
            }
            m_dropDownClosed = false;

            Point index = m_dgv.CurrentCellAddress;
            int height = m_dgv.Rows[m_dgv.CurrentCell.RowIndex].Height;
            // With cutOverflow true this is the visible part of the cell. Its bottom-left corner
            // and width place and size the drop-down.
            Rectangle cellRect = m_dgv.GetCellDisplayRectangle(index.X, index.Y, true);

            //create ToolDropDown
            m_tsdd = new ToolStripDropDown();
            m_tsdd.Opened += new EventHandler(_tsdd_Opened);
            m_tsdd.AutoSize = true;

            //set selected item in listbox             
            if (textBox1.Text != string.Empty)
            {
                // FindString matches the first item whose text starts with the given text,
                // ignoring case. Typing "ab" selects the first item beginning with "ab" or "AB".
                // With no match, the list keeps its previous selection.
                int n = m_listBox.FindString(textBox1.Text);
                if (n != -1)
                {
                    m_listBox.SetSelected(n, true);
                }
            }

            // A release inside the list commits the selected item. In data-bound mode the value
            // member goes to strValue and the display text to the box; otherwise only the text is
            // set. Any release while the list is open closes the drop-down.
            m_listBox.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                if (m_dropDownClosed)
                {
                    return;
                }
                if (m_listBox.Bounds.Contains(e.Location))
                {
                    if (IsDSCombo)
                    {
                        strValue = m_listBox.GetValue();
                        textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                    }
                    else
                    {
                        textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                    }
                    m_dropCanceled = false;                    
                }
                m_tsdd.Close();
            };

            // Enter commits the selection the same way as a click and closes the drop-down. Other
            // keys only move the selection inside the list.
            m_listBox.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return)
                {
                    if (IsDSCombo)
                    {
                        strValue = m_listBox.GetValue();
                        textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                    }
                    else
                    {
                        textBox1.Text = m_listBox.GetItemText(m_listBox.SelectedItem);
                    }
                    m_dropCanceled = false;
                    m_tsdd.Close();
                }

            };


            m_dropCanceled = true;
            //host it
            m_tbh = new ToolStripControlHost(m_listBox, "listbox");
            m_tbh.Padding = new Padding(0);
            // AutoSize is off so the host keeps the fixed cell-width by 200 size instead of
            // growing to the list box's preferred size.
            m_tbh.AutoSize = false;
            m_tbh.Size = new Size(cellRect.Width, 200);
            // Closes the drop-down when focus leaves the hosted list box.
            m_tbh.LostFocus += delegate(object sender, EventArgs e)
            {
                m_tsdd.Close();
            };
            m_tsdd.Items.Add(m_tbh);

            m_tsdd.Padding = new Padding(0);
            //the show it            
            m_tsdd.Closing += new ToolStripDropDownClosingEventHandler(_tsdd_Closing);
            
            // The point is in grid coordinates. Once the drop-down opens, _tsdd_Opened shows the
            // list box and focuses its host.
            m_tsdd.Show(m_dgv, new Point(cellRect.Left, cellRect.Bottom));

            // Keeps messages flowing so the drop-down can take clicks and keys while this method
            // waits. The loop ends only when _tsdd_Closing sets the flag.
            while(!m_dropDownClosed){
                Application.DoEvents();
            }

            m_listBox.Hide();
            
            m_MouseDownInButton = false;
            if(SetDirtyOnCancel)
            {
                // EndEdit is posted so that it runs after the current mouse or key handling has
                // finished. The grid then reads EditingControlFormattedValue and commits the text
                // or strValue, whether or not an item was picked.
                m_dgv.BeginInvoke((MethodInvoker)delegate()
                {
                    if (m_dropCanceled)
                    {
                        m_dgv.EndEdit();
                    }
                    else
                    {
                        m_dgv.EndEdit();
                    }
                });
            }
        }

        /// <summary>
        /// Runs on every close, whatever the reason, and is the only place here that sets
        /// m_dropDownClosed back to true.
        /// </summary>
        void _tsdd_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            m_dropDownClosed = true;
        }

        /// <summary>
        /// The list box is hidden after each drop-down, so it is shown again here. Its host takes
        /// focus so that arrow keys and Enter reach the list.
        /// </summary>
        void _tsdd_Opened(object sender, EventArgs e)
        {
            m_listBox.Show();
            m_tbh.Focus();
        }

        private bool IsDSCombo
        {
            get
            {
                // All three conditions are required. Without a ValueMember, or with an editable
                // box, the control works on plain text and strValue is ignored.
                return m_listBox.DataSource != null && !string.IsNullOrEmpty(m_listBox.ValueMember) && textBox1.ReadOnly == true;
            }
        }


        #region IDataGridViewEditingControl Members

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {   
            // WrapMode True turns word wrap on, but no branch here turns it off again.
            if(dataGridViewCellStyle.WrapMode == DataGridViewTriState.True)
            {
                textBox1.WordWrap = true;
            }
            //count actions for draging List into tableeditor, after editing was start
            if (!m_dgv.Parent.Contains(m_listBox))
            {
                m_dgv.Parent.Controls.Add(m_listBox);
            }
            
            // Each new edit starts unchanged, so PageUp and PageDown go to the grid until the text
            // is edited.
            m_valueChanged = false;
            textBox1.Font = dataGridViewCellStyle.Font;            
            // Sets the minimum size to the old minimum width and the current height. A control of
            // 27 by 17 with minimum 0 by 0 gets minimum 0 by 17, so the grid cannot make it
            // shorter.
            Size s = this.Size;
            s.Height = s.Height;
            s.Width = this.MinimumSize.Width; 
            this.MinimumSize = s;
            // If the edit starts with the cursor on the button, the pressed flag is set so the
            // Enter handler opens the list. A read-only box always gets the flag, so entering it
            // opens the list.
            if (CheckInButton() || textBox1.ReadOnly == true)
            {
                m_MouseDownInButton = true;
            }            
        }

        public DataGridView EditingControlDataGridView
        {
            get
            {
                return m_dgv;
            }

            set
            {
                m_dgv = value;
            }
        }

        public object EditingControlFormattedValue
        {
            get
            {
                // Data-bound mode hands the grid strValue, not the shown text. Otherwise all CRs
                // and trailing LFs are removed and the result is written back to the box:
                // "a\r\nb\r\n" becomes "a\nb". That write raises TextChanged when the text
                // differs.
                if (IsDSCombo)
                {
                    return strValue;
                }
                textBox1.Text = textBox1.Text.Replace("\r", "");
                textBox1.Text = textBox1.Text.TrimEnd(new char[] { '\n' });
                return (object)textBox1.Text;
            }
            set
            {
                // In data-bound mode the incoming value is treated as display text, and the value
                // member is looked up from it. If no item's display member equals it, strValue
                // becomes empty.
                if (IsDSCombo)
                {
                    textBox1.Text = (string)value;
                    strValue = m_listBox.GetValue(textBox1.Text);
                    return;
                }
                textBox1.Text = (string)value;
            }
        }

        public int EditingControlRowIndex
        {
            get
            {
                return m_row;
            }
            set
            {
                m_row = value;
            }
        }

        public bool EditingControlValueChanged
        {
            get
            {
                return m_valueChanged;
            }
            set
            {
                m_valueChanged = value;
            }
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Returns true for keys the text box keeps. Enter always stays in the box. Home and
            // End stay unless all text is selected. Left and Right stay unless the caret sits at
            // that edge, with RightToLeft taken into account. Delete stays unless the caret is at
            // the end with nothing selected. Other keys stay only when the grid does not want
            // them.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.End:
                case Keys.Home: if (textBox1.SelectionLength != textBox1.Text.Length)
                    {
                        return true;
                    }
                    break;
                case Keys.Left: if ((this.textBox1.RightToLeft == RightToLeft.No && (this.textBox1.SelectionLength != 0 || this.textBox1.SelectionStart != 0)) || (this.textBox1.RightToLeft == RightToLeft.Yes && (this.textBox1.SelectionLength != 0 || this.textBox1.SelectionStart != this.textBox1.Text.Length)))
                    {
                        return true;
                    }
                    break;
                // Up stays in the box when a CRLF exists and the selection ends at or after the
                // first one. In "ab\r\ncd" the first CRLF is at 2, so a caret at 4 keeps Up, while
                // a caret at 1 lets the grid move up.
                case Keys.Up: int i;
                    if (textBox1.Text.IndexOf("\r\n") >= 0 && (textBox1.SelectionStart + textBox1.SelectionLength) >= textBox1.Text.IndexOf("\r\n"))
                    {
                        return true;
                    }
                    break;
                case Keys.PageDown:
                // After an edit, page keys stay in the box rather than letting the grid leave the
                // cell.
                case Keys.PageUp: if (m_valueChanged)
                    {
                        return true;
                    }
                    break;
                case Keys.Right: if ((this.textBox1.RightToLeft == RightToLeft.No && (this.textBox1.SelectionLength != 0 || this.textBox1.SelectionStart != this.textBox1.Text.Length)) || (this.textBox1.RightToLeft == RightToLeft.Yes && (this.textBox1.SelectionLength != 0 || this.textBox1.SelectionStart != 0)))
                    {
                        return true;
                    }
                    break;
                // Ctrl+Down always stays, so textBox1_KeyDown can open the list. Plain Down stays
                // only if a CRLF follows the end of the selection.
                case Keys.Down: if ((keyData & Keys.Control) != 0)
                    {
                        return true;
                    }

                    i = textBox1.SelectionStart + textBox1.SelectionLength;
                    if (textBox1.Text.IndexOf("\r\n", i) != -1)
                    {
                        return true;
                    }
                    break;
                case Keys.Return: return true;
                case Keys.Delete: if (this.textBox1.SelectionLength > 0 || this.textBox1.SelectionStart < this.textBox1.Text.Length)
                    {
                        return true;
                    }
                    break;
                default:
                    return !dataGridViewWantsInputKey;
            }
            return !dataGridViewWantsInputKey;
        }


        public Cursor EditingPanelCursor
        {
            get { return this.Cursor; }
        }


        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // For the clipboard, all LFs and trailing CRs are removed, so "a\r\nb" is copied as
            // "a\rb". Data-bound mode copies strValue. Other contexts use
            // EditingControlFormattedValue.
            if (context == DataGridViewDataErrorContexts.ClipboardContent)
            {
                if (IsDSCombo)
                {
                    return strValue;
                }
                string s = textBox1.Text.Replace("\n", "");
                s = s.TrimEnd(new char[]{'\r'});
                return (object)s;
            }
            return EditingControlFormattedValue;
        }


        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                textBox1.SelectAll();
            }
            else
            {
                // Without selectAll, the caret goes to the end of the text.
                textBox1.SelectionStart = textBox1.Text.Length;
            }
        }

        public bool RepositionEditingControlOnValueChange
        {
            // Tells the grid to re-place the control when the value changes, for example when
            // wrapped text changes the row's height.
            get { return true; }
        }
        #endregion

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Every text edit, including those made in code, goes through OnValueChanged.
            OnValueChanged();
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_SizeChanged(object sender, EventArgs e)
        {
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseEnter(object sender, EventArgs e)
        {
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the control drops both the pressed and hover looks, repainting only the
            // button area.
            if (m_MouseDownInButton)
            {
                m_MouseDownInButton = false;
                this.Invalidate(ButtonRect());
            }
            if (m_IsOverButton)
            {
                m_IsOverButton = false;
                this.Invalidate(ButtonRect());
            }
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseMove(object sender, MouseEventArgs e)
        {
            bool inButton = CheckInButton();
            // Repaints only when the hover state flips, not on every move.
            if (m_IsOverButton != inButton)
            {
                m_IsOverButton = inButton;
                this.Invalidate(ButtonRect());
            }
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_MouseDown(object sender, MouseEventArgs e)
        {
            // OnClcikButton blocks until the list closes and clears the pressed flag itself, so
            // the pressed look lasts while the list is open.
            m_MouseDownInButton = false;
            if (CheckInButton())
            {
                m_MouseDownInButton = true;
                this.Invalidate(ButtonRect());
                OnClcikButton();
            }
        }

        private void DataGridViewMultilineTextBoxWithButtonEditingControl_Enter(object sender, EventArgs e)
        {
            // A pressed flag set by ApplyCellStyleToEditingControl opens the list. The call is
            // posted so that it runs after focus has finished moving into the control.
            if (m_MouseDownInButton)
            {
                m_MouseDownInButton = false;
                m_IsOverButton = true;
                this.BeginInvoke((MethodInvoker)delegate()
                {
                    OnClcikButton();
                });
            }
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && e.Control)
            {
                OnClcikButton();
            }
        }

        /// <summary>
        /// Owner-drawn list with variable row heights: each item is measured wrapped to the list's
        /// width, and rows alternate between two background shades.
        /// </summary>
        public class LocalListBox : ListBox
        {
            /// <summary>
            /// Each channel is 20 below the window colour, limited to 0; odd rows use this shade.
            /// </summary>
            SolidBrush m_brush = new SolidBrush(Color.FromArgb(Math.Max(0, SystemColors.Window.R - 20), Math.Max(0, SystemColors.Window.G - 20), Math.Max(0, SystemColors.Window.B - 20)));
            public LocalListBox()
                : base()
            {
                this.DrawMode = DrawMode.OwnerDrawVariable;
            }

            protected override void OnMeasureItem(MeasureItemEventArgs e)
            {
                if (e.Index > -1)
                {
                    string sText = this.GetItemText(this.Items[e.Index]);
                    // Passing the width as the layout width makes long text wrap, so a multi-line
                    // entry gets a taller row. The float height is truncated to an int.
                    SizeF szMeasure = e.Graphics.MeasureString(sText, this.Font, this.Width);
                    int lineSpace = 0;
                    e.ItemHeight = (int)szMeasure.Height + lineSpace;
                    e.ItemWidth = this.Width;
                }
                base.OnMeasureItem(e);
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                if (e.Index > -1)
                {
                    // The test is true for even indexes: 4/2*2 is 4, but 3/2*2 is 2. So rows 0, 2,
                    // 4 get the window colour and odd rows get m_brush.
                    bool bIsAlternatingRow = (e.Index / 2 * 2 == e.Index);

                    string sText = this.GetItemText(this.Items[e.Index]);

                    // Only the focused item is drawn in the highlight colours; the test is on
                    // focus, not on selection.
                    if ((e.State & DrawItemState.Focus) == 0)
                    {
                        if (bIsAlternatingRow)
                        {
                            e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(m_brush, e.Bounds);
                        }
                        e.Graphics.DrawString(sText, this.Font, SystemBrushes.WindowText, e.Bounds);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                        e.Graphics.DrawString(sText, this.Font, SystemBrushes.HighlightText, e.Bounds);
                    }
                }
                base.OnDrawItem(e);
            }

            public string GetValue()
            {
                if (this.SelectedItem != null)
                {
                    // Reads the ValueMember property from the selected item. With nothing selected
                    // it returns an empty string.
                    return FilterItemOnProperty(this.SelectedItem, this.ValueMember).ToString();
                }
                return string.Empty;
            }

            public string GetValue(string FormatedValue)
            {
                // Linear scan in which the first item whose display member text equals
                // FormatedValue exactly wins, so duplicate display texts resolve to the first.
                // Returns empty when none matches.
                foreach (var item in Items)
                {
                    if (FormatedValue == FilterItemOnProperty(item, this.DisplayMember).ToString())
                    {
                        return FilterItemOnProperty(item, this.ValueMember).ToString();
                    }
                }
                return string.Empty;
            }

            public string GetDisplayValue(string Value)
            {
                // The reverse of GetValue(string): matches on the value member and returns the
                // item's formatted display text.
                foreach (var item in Items)
                {
                    if (Value == FilterItemOnProperty(item, this.ValueMember).ToString())
                    {
                        return GetItemText(item);
                    }
                }
                return string.Empty;
            }
        }
    }
}
