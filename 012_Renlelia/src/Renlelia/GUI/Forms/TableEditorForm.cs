/*
 * Hosts a TableEditor control over one table and turns menu, toolbar and text-box actions into
 * edits of the active table element's cells, most of them recorded in the editor's History as an
 * undo delegate paired with a redo delegate. The constructor builds the editor and subscribes to
 * its events. OnLoad starts an undo point on the table, restores toolbar layout and window bounds
 * from shared stored settings, and wires the border drop-down; OnClosing rebuilds the table and
 * writes that layout back. Every cell edit is keyed by the editor's Selection rectangle, whose X
 * and Width count columns and whose Y and Height count rows, while Cells and Rows index row first
 * and Columns index column first. updateButtonsStates reads the active cell back into the buttons
 * after the active cell changes and after some edits, and the two Close menu items either keep or
 * undo everything done since the undo point started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Multicad.GeometryAlgorithms;
using Multicad.GeometryAlgorithms.Graphs;
using Multicad.GraphicsInterface;
using Pelvira.Text;
using Renlelia.GUI.Controls;
using Renlelia.Settings;
using Renlelia.DataSources;
using Renlelia.DataSources.Features;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using MulticadAPI = Pelvira;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using ComboBox = System.Windows.Forms.ComboBox;
using Panel = System.Windows.Forms.Panel;
using ToolTip = System.Windows.Forms.ToolTip;
using Rectangle = System.Drawing.Rectangle;
using MessageBox = System.Windows.Forms.MessageBox;
using SystemColors = System.Drawing.SystemColors;
using HorizontalAlignment = Pelvira.Text.HorizontalAlignment;
using VerticalAlignment = Pelvira.Text.VerticalAlignment;

namespace Renlelia.GUI.Forms
{
    internal partial class TableEditorForm : Form
    {
        private Panel tableEditorPanel;
        private TextBox textBox1;
        private TextBox mnemonicEditBox;
		private Label expressionSymbolLabel;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem headersToolStripMenuItem;
		private ToolStripMenuItem firstHeaderToolStripMenuItem;
		private ToolStripMenuItem middleHeaderToolStripMenuItem;
		private ToolStripMenuItem lastHeaderToolStripMenuItem;
		private ToolStripMenuItem middleFooterToolStripMenuItem;
		private ToolStripMenuItem lastFooterToolStripMenuItem;
		private ToolStrip toolStrip1;
		private ToolStripButton saveToolStripButton;
		private ToolStripSeparator toolStripSeparator;
		private ToolStripButton cutToolStripButton;
		private ToolStripButton copyToolStripButton;
		private ToolStripButton pasteToolStripButton;
		private ToolStripContainer toolStripContainer1;
		private ToolStrip toolStrip3;
		private ToolStripButton leftAlignButton;
		private ToolStrip toolStrip4;
		private ToolStripButton topAlignButton;
		private ToolStripButton centerVAlignButton;
		private ToolStripButton bottomAlignButton;
		private ToolStripButton centerHAlignButton;
		private ToolStripButton rightAlignButton;
		private ToolStrip toolStrip5;
		private ToolStripButton leftBorderButton;
		private ToolStripButton bottomBorderButton;
		private ToolStripButton topBorderButton;
		private ToolStripButton rightBorderButton;
		private ToolStrip toolStrip6;
		private ToolStripButton mergeButton;
		private Panel panel1;
		private ToolStripSeparator toolStripDelimiter;
		private ToolStripMenuItem firstFooterToolStripMenuItem;
		private ToolStripMenuItem editorToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem closeWithoutSaveToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStrip toolStrip8;
        private ToolStripButton upStripButton;
        private ToolStripButton downStripButton;
        private ToolStripButton leftStripButton;
        private ToolStripButton rightStripButton;
        private ToolStripMenuItem rowsToolStripMenuItem;
        private ToolStripMenuItem fromDownToUpToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem undoToolStripMenuItem;
        private ToolStripMenuItem redoToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem meterLineToolStripMenuItem;
        private ToolStripMenuItem showFormulesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem sortSetsToolStripMenuItem;
        private ToolStripMenuItem splitPageToolStripMenuItem;
        private ToolStripMenuItem saveToFileToolStripMenuItem;
        private ToolStripMenuItem saveToBaseToolStripMenuItem;
        private ToolStrip toolStrip9;
        private ToolStripDropDownButton borderColorToolStripButton;
        private ToolStripButton splitButton;
        private ToolStripButton allBordersButton;
        private ToolStripButton noneBordersButton;
        private ToolStrip toolStrip2;
        private ToolStripButton undoButton;
        private ToolStripButton forwardButton;
        private ToolStrip inscribeToolStrip;
        private ToolStripSplitButton horizontalInscribeButton;
        private ToolStripMenuItem какЕстьToolStripMenuItem;
        private ToolStripMenuItem переноситьПоСловамToolStripMenuItem;
        private ToolStripMenuItem сжиматьПоГоризонталиToolStripMenuItem;
        private ToolStripSplitButton verticalInscribeButton;
        private ToolStripMenuItem какЕстьToolStripMenuItem1;
        private ToolStripMenuItem уменьшатьВысотуТекстаToolStripMenuItem;
        private ToolStripMenuItem добавлятьСтрокиToolStripMenuItem;
        private ToolStripMenuItem увеличитьВысотуСтрокиToolStripMenuItem;
        private McEntityComboBox borderWidthComboBox;
        private ToolStripControlHost toolStripComboBoxHost;
        private ToolStripDropDownButton contentAlignToolStripDropDownButton;
        private ToolStripDropDownButton borderSelectorDropDownButton;
        private ToolStripLabel toolStripLabel1;
        private ToolStrip toolStrip7;
        private ToolStripButton recalcTable;
        private ToolStrip toolStrip10;
        private ToolStripDropDownButton fillColorToolStripButton;
        private ToolStripLabel toolStripLabel2;
        private ToolStripLabel toolStripLabel3;
        private ToolStripDropDownButton toolStripTextColorButton;
        private ToolStripMenuItem groupingToolStripMenuItem;
        private ToolStripMenuItem applySortRulesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem reportToolStripMenuItem;
        private ToolStrip sortToolStrip;
        private ToolStripButton ascendingToolStripButton;
        private ToolStripButton descendingToolStripButton;
        private ToolStripButton sumToolStripButton;

        /// <summary>
        /// Creates the width combo box and hosts it in toolStrip9, then builds the TableEditor
        /// docked over tableEditorPanel. The ActiveCellChanged handler is called once by hand right
        /// after subscribing, so the buttons match the first active cell before the user does
        /// anything; the color menus are still empty at that point, so any color button image set
        /// now is a drawn swatch. UndoCalled and RedoCalled both go to History_Activate, which
        /// keeps the toolbar undo and redo buttons enabled only while History has something to undo
        /// or redo.
        /// </summary>
        public TableEditorForm(Renlelia.Entities.Table table)
        {
            InitializeComponent();

            // The assignment inside the argument creates borderWidthComboBox and hands that same
            // instance to the host; the border handlers later read its items as ints and scale
            // them by 0.01.
            toolStripComboBoxHost = new ToolStripControlHost(borderWidthComboBox = new McEntityComboBox())
            {
                Width = 300
            };
            borderWidthComboBox.Mode = McEntityComboBox.ComboBoxMode.Thickness;
            toolStrip9.Items.Add(toolStripComboBoxHost);
            // The border handlers in OnLoad index Items with SelectedIndex directly, so a valid
            // index must be selected before they can run.
            borderWidthComboBox.SelectedIndex = 0;
            this.table = table;
            // The split button mirrors the body's split mode: checked for any mode other than
            // None. splitButtonClick keeps it in step afterwards.
            splitButton.CheckState = table.Body.SplitMode == Renlelia.Entities.Table.SplitMode.None ? CheckState.Unchecked : CheckState.Checked;
            tableEditor = new Renlelia.GUI.Controls.TableEditor(table) { Dock = DockStyle.Fill };
            tableEditorPanel.Controls.Add(tableEditor);
            // Overrides the DarkGray background the panel gets in InitializeComponent.
            tableEditorPanel.BackColor = Color.Transparent;
            tableEditor.ActiveCellChanged += tableEditor_ActiveCellChanged;
            this.tableEditor_ActiveCellChanged(null, EventArgs.Empty);
            tableEditor.CellEditor.VisibleChanged += CellEditor_VisibleChanged;
            tableEditor.CellEditor.TextChanged += CellEditor_TextChanged;
            tableEditor.ActiveTableElementChanged += tableEditor_ActiveTableElementChanged;
            tableEditor.History.RedoCalled += History_Activate;
            tableEditor.History.UndoCalled += History_Activate;
        }

        /// <summary>
        /// The table being edited, the one the TableEditor was built from; used directly for split
        /// mode, blocks, sorting, data sources, saving and the undo point.
        /// </summary>
        private Renlelia.Entities.Table table;
        private Renlelia.GUI.Controls.TableEditor tableEditor;
        /// <summary>
        /// Static, so every instance of the form reads and writes the same stored window size,
        /// location and toolbar positions.
        /// </summary>
        private static readonly Renlelia.Settings.McRegStorage settings = new Renlelia.Settings.McRegStorage();
        /// <summary>
        /// Started in OnLoad on the table. Stopped in OnClosed or by the Close menu items; Close
        /// without save uses it to undo every change made while the form was open.
        /// </summary>
        private McUndoPoint undoPoint;
        /// <summary>
        /// Set by both Close menu items so that OnClosed leaves stopping the undo point to them.
        /// </summary>
        private bool closingFromMenu;

        /// <summary>
        /// Copies the inline cell editor's text into the formula box as the user types. The sender
        /// is cast to RichEdit; any exception, a failed cast included, is swallowed so a failure
        /// here does not reach the editor.
        /// </summary>
        private void CellEditor_TextChanged(object sender, EventArgs e)
        {
            try
            {
                textBox1.Text = ((Renlelia.RichEdit)sender).Text;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets the text weight of every selected cell to the selected item times 0.01, so an item
        /// of 50 gives 0.5. The loop variable r walks columns (X to Right) and c walks rows (Y to
        /// Bottom), so Cells[c, r] is still row first. The change is not recorded in History.
        /// </summary>
        private void textWidthComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Rectangle sel = tableEditor.Selection;
            for (int r = sel.X; r < sel.Right; r++)
                for (int c = sel.Y; c < sel.Bottom; c++)
					tableEditor.ActiveTableElement.Cells[c, r].Format.TextWeight = (int)borderWidthComboBox.SelectedItem * 0.01;
        }

        /// <summary>
        /// Runs after each Undo or Redo through History's events. Setting Enabled fires the
        /// EnabledChanged handlers from initImages, which swap the button images; Refresh repaints
        /// the form together with the editor inside it.
        /// </summary>
        private void History_Activate(object sender, EventArgs e)
        {
            undoButton.Enabled = tableEditor.History.UndoCount > 0;
            forwardButton.Enabled = tableEditor.History.RedoCount > 0;

            this.Refresh();
        }

        /// <summary>
        /// Subscribed in the constructor and also called directly by the formula box's undo and
        /// redo delegates; its body is empty.
        /// </summary>
        private void tableEditor_ActiveTableElementChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Maps the first character of a stored toolbar location to a panel of toolStripContainer1.
        /// 'l', 'r' and 'b' pick the left, right and bottom panels. Every other character picks the
        /// top panel, including 't', the space used for defaults, and the 'n' that
        /// getToolStripPanelId returns for a strip outside any panel.
        /// </summary>
        private Control getToolstripPanelById(char id)
        {
            switch (id)
            {
                case 'l': return toolStripContainer1.LeftToolStripPanel;
                case 'r': return toolStripContainer1.RightToolStripPanel;
                case 'b': return toolStripContainer1.BottomToolStripPanel;
                default: return toolStripContainer1.TopToolStripPanel;
            };
        }

        /// <summary>
        /// Order matters here. base.OnLoad raises Load, so TableEditorForm_Load fills the three
        /// color menus and sets borderColorToolStripButton.Tag before the border drop-down handlers
        /// below can read them. The undo point is started on the table before the table is opened
        /// for modification, and so before any edit can happen.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            undoPoint = new McUndoPoint();
            undoPoint.Start(this.table);
            this.table.TryModify();

            initImages();

            // Layout stays suspended while the toolbars are reparented and moved and the window is
            // resized, then resumes once.
            this.SuspendLayout();
            loadToolStrips();

            // Выставляем размеры окна
            var str = settings["size"] as string ?? "900, 645";
            // Stored values look like "900, 645". ParsePoint turns that into a point whose X and Y
            // become width and height. The default applies when the key is missing, and OnClosing
            // writes the same "W, H" form back.
            this.Size = new Size(Pelvira.Util.ParsePoint(str));
            // The saved location uses the same "X, Y" form; with nothing stored the window opens
            // at 138, 138.
            str = settings["location"] as string ?? "138, 138";
            this.Location = Pelvira.Util.ParsePoint(str);
            this.ResumeLayout();
            // Re-syncs the buttons now that the toolbars are placed and the color menus exist.
            tableEditor_ActiveCellChanged(this, EventArgs.Empty);

            // The alignment drop-down reports both alignments at once through AlignmentChanged,
            // and cac_AlignmentChanged applies them to the selection.
            ContentAlignmentToolStripDropDown cac = new ContentAlignmentToolStripDropDown();
            this.contentAlignToolStripDropDownButton.DropDown = cac;
            cac.AlignmentChanged += cac_AlignmentChanged;

            // The border drop-down has nine buttons, each wired below to one border helper. Every
            // handler reads the width combo's current item as an int and scales a positive value
            // by 0.01 (25 becomes 0.25), leaving zero or a negative value unscaled. It casts
            // borderColorToolStripButton.Tag to Color, applies the border, writes any exception to
            // the console and repaints the editor either way. None of these changes go through
            // History.
            BorderEditorToolStripDropDown bsdd = new BorderEditorToolStripDropDown();
            borderSelectorDropDownButton.DropDown = bsdd;
            // Button 0: outer frame plus all inner lines, so every border in the selection.
            bsdd.Buttons[0].Click += (s, ea)=>
                {
                    try
                    {
                        double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                        if (width > 0)
                            width *= 0.01;

                        // Outer and inner touch disjoint edges: outer sets left, right, top and
                        // bottom borders only on the edge cells, and inner sets bottoms above the
                        // last row and rights left of the last column. The order of the two calls
                        // therefore does not change the result.
                        applyBorderStyle_outer((Color)borderColorToolStripButton.Tag, width);
                        applyBorderStyle_inner((Color)borderColorToolStripButton.Tag, width);
                    }
                    catch (Exception x)
                    {
                        Console.WriteLine(x);
                    }
                    tableEditor.Refresh();
                };
            // Button 1: inner lines only, both vertical and horizontal.
            bsdd.Buttons[1].Click += (s, ea) =>
                {
                    try
                    {
                        double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                        if (width > 0)
                            width *= 0.01;

                        applyBorderStyle_inner((Color)borderColorToolStripButton.Tag, width);
                    }
                    catch (Exception x)
                    {
                        Console.WriteLine(x);
                    }
                    tableEditor.Refresh();
                };
            // Button 2: outer frame only.
            bsdd.Buttons[2].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width > 0)
                        width *= 0.01;

                    applyBorderStyle_outer((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
            // Button 3: left edge of the selection.
            bsdd.Buttons[3].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width > 0)
                        width *= 0.01;

                    applyBorderStyle_left((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
            // Button 4: inner vertical lines only.
            bsdd.Buttons[4].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width > 0)
                        width *= 0.01;

                    applyBorderStyle_vertical((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
            // Button 5: right edge of the selection.
            bsdd.Buttons[5].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width > 0)
                        width *= 0.01;

                    applyBorderStyle_rigth((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
            // Button 6: top edge of the selection.
            bsdd.Buttons[6].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width > 0)
                        width *= 0.01;

                    applyBorderStyle_top((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
            // Button 7: inner horizontal lines only.
            bsdd.Buttons[7].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width > 0)
                        width *= 0.01;

                    applyBorderStyle_horizontal((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
            // Button 8: bottom edge of the selection.
            bsdd.Buttons[8].Click += (s, ea) =>
            {
                try
                {
                    double width = (int)borderWidthComboBox.Items[borderWidthComboBox.SelectedIndex];
                    if (width >0)
                        width *= 0.01;

                    applyBorderStyle_bottom((Color)borderColorToolStripButton.Tag, width);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
                tableEditor.Refresh();
            };
        }

        /// <summary>
        /// Restores the ten listed toolbars; toolStrip3 and toolStrip4 are not in the list and keep
        /// their state from InitializeComponent. Each strip is first moved to the origin and
        /// hidden, then given its saved panel, with its saved point parked in Tag. A stored value
        /// such as "t 46, 0" means the top panel at (46, 0). With nothing stored, the strip at
        /// index i gets a space followed by "i+1,0", so the third strip defaults to the top panel
        /// at (3, 0).
        /// </summary>
        void loadToolStrips()
        {
            this.toolStripContainer1.Width = 10000;

            var toolStrips = new List<ToolStrip>()
            {
                this.toolStrip1,
                this.toolStrip2,
                this.toolStrip5,
                this.toolStrip6,
                this.toolStrip8,
                this.toolStrip7,
                this.toolStrip9,
                this.toolStrip10,
                this.sortToolStrip,
                this.inscribeToolStrip
            };

            foreach (var x in toolStrips)
            {
                x.Location = new Point();
                x.Hide();
            }

            for (int i = 0; i < toolStrips.Count; i++)
            {
                var str = settings[toolStrips[i].Name + ".Location"] as string;
                if (str == null)
                    str = " " + (i + 1) + ",0";

                toolStrips[i].Parent = getToolstripPanelById(str[0]);
                toolStrips[i].Tag = Pelvira.Util.ParsePoint(str.Substring(1));
            }

            // Sorted by saved X and then reversed, the strips are shown from rightmost to
            // leftmost, and the backward loop then positions them leftmost first. Saved X values
            // 92, 3 and 46 sort to 3, 46, 92 and reverse to 92, 46, 3; the strips are shown in
            // that order and placed at 3, then 46, then 92.
            sortToolStrips(toolStrips);
            toolStrips.Reverse();

            for (int i = 0; i < toolStrips.Count; i++) toolStrips[i].Show();

            for (int i = toolStrips.Count; i-- > 0; )
                toolStrips[i].Location = (Point)toolStrips[i].Tag;

        }

        /// <summary>
        /// Orders strips by the X of the point stored in Tag, ascending. Y is ignored, and strips
        /// with equal X may come out in either order because List.Sort is not stable.
        /// </summary>
        static void sortToolStrips(List<ToolStrip> toolStrips)
        {
            toolStrips.Sort((ts0, ts1) => ((Point)ts0.Tag).X - ((Point)ts1.Tag).X);
        }

        /// <summary>
        /// Draws a frame around the selection. Every cell in the first column gets a left border,
        /// every cell in the last column (Right - 1, since Right is exclusive) a right border, and
        /// the first and last rows get top and bottom borders. For a selection at X=1, Y=2 that is
        /// 3 columns by 2 rows, left borders go on Cells[2,1] and [3,1] and right borders on [2,3]
        /// and [3,3].
        /// </summary>
        private void applyBorderStyle_outer(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int r = sel.Top; r < sel.Bottom; r++)
            {
                tableEditor.ActiveTableElement.Cells[r, sel.Left].Format.LeftBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[r, sel.Left].Format.LeftBorderColor = color;
                tableEditor.ActiveTableElement.Cells[r, sel.Right - 1].Format.RightBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[r, sel.Right - 1].Format.RightBorderColor = color;
            }
            for (int c = sel.Left; c < sel.Right; c++)
            {
                tableEditor.ActiveTableElement.Cells[sel.Top, c].Format.TopBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[sel.Top, c].Format.TopBorderColor = color;
                tableEditor.ActiveTableElement.Cells[sel.Bottom - 1, c].Format.BottomBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[sel.Bottom - 1, c].Format.BottomBorderColor = color;
            }
        }

        /// <summary>
        /// Sets the left border of each selected row's first cell and leaves the other columns
        /// untouched.
        /// </summary>
        private void applyBorderStyle_left(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int r = sel.Top; r < sel.Bottom; r++)
            {
                tableEditor.ActiveTableElement.Cells[r, sel.Left].Format.LeftBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[r, sel.Left].Format.LeftBorderColor = color;
            }
        }

        /// <summary>
        /// Sets the right border of each selected row's last cell, at column Right - 1.
        /// </summary>
        private void applyBorderStyle_rigth(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int r = sel.Top; r < sel.Bottom; r++)
            {
                tableEditor.ActiveTableElement.Cells[r, sel.Right - 1].Format.RightBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[r, sel.Right - 1].Format.RightBorderColor = color;
            }
        }

        /// <summary>
        /// Sets the top border of every cell in the selection's first row.
        /// </summary>
        private void applyBorderStyle_top(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int c = sel.Left; c < sel.Right; c++)
            {
                tableEditor.ActiveTableElement.Cells[sel.Top, c].Format.TopBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[sel.Top, c].Format.TopBorderColor = color;
            }
        }

        /// <summary>
        /// Sets the bottom border of every cell in the selection's last row, Bottom - 1.
        /// </summary>
        private void applyBorderStyle_bottom(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int c = sel.Left; c < sel.Right; c++)
            {
                tableEditor.ActiveTableElement.Cells[sel.Bottom - 1, c].Format.BottomBorderWeight = width;
                tableEditor.ActiveTableElement.Cells[sel.Bottom - 1, c].Format.BottomBorderColor = color;
            }
        }

        /// <summary>
        /// Draws only the lines between selected cells. Every cell except those in the last row
        /// gets a bottom border, and every cell except those in the last column gets a right
        /// border, so the outer frame is left as it was. A single-cell selection changes nothing.
        /// In a 2 by 2 selection the two top cells get bottoms and the two left cells get rights.
        /// </summary>
        private void applyBorderStyle_inner(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int r = sel.Top; r < sel.Bottom; r++)
            {
                for (int c = sel.Left; c < sel.Right; c++)
                {
                    if (r < sel.Bottom - 1)
                    {
                        tableEditor.ActiveTableElement.Cells[r, c].Format.BottomBorderWeight = width;
                        tableEditor.ActiveTableElement.Cells[r, c].Format.BottomBorderColor = color;
                    }
                    if (c < sel.Right - 1)
                    {
                        tableEditor.ActiveTableElement.Cells[r, c].Format.RightBorderWeight = width;
                        tableEditor.ActiveTableElement.Cells[r, c].Format.RightBorderColor = color;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the right borders of all cells except the last column, which gives the vertical
        /// lines inside the selection; a one-column selection changes nothing.
        /// </summary>
        private void applyBorderStyle_vertical(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int r = sel.Top; r < sel.Bottom; r++)
            {
                for (int c = sel.Left; c < sel.Right; c++)
                {
                    if (c < sel.Right - 1)
                    {
                        tableEditor.ActiveTableElement.Cells[r, c].Format.RightBorderWeight = width;
                        tableEditor.ActiveTableElement.Cells[r, c].Format.RightBorderColor = color;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the bottom borders of all cells except the last row, which gives the horizontal
        /// lines inside the selection; a one-row selection changes nothing.
        /// </summary>
        private void applyBorderStyle_horizontal(Color color, double width)
        {
            Rectangle sel = this.tableEditor.Selection;
            for (int r = sel.Top; r < sel.Bottom; r++)
            {
                for (int c = sel.Left; c < sel.Right; c++)
                {
                    if (r < sel.Bottom - 1)
                    {
                        tableEditor.ActiveTableElement.Cells[r, c].Format.BottomBorderWeight = width;
                        tableEditor.ActiveTableElement.Cells[r, c].Format.BottomBorderColor = color;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the drop-down's vertical and horizontal alignment to every selected cell,
        /// outside History. As in the other loops, r walks columns and c walks rows, so Cells[c, r]
        /// is row first. Afterwards the align buttons and the drop-down icon are reset from the
        /// active cell, not from the whole selection.
        /// </summary>
        private void cac_AlignmentChanged(object sender, EventArgs e)
        {
            VerticalAlignment va = ((ContentAlignmentToolStripDropDown)sender).VerticalAlignment;
            HorizontalAlignment ha = ((ContentAlignmentToolStripDropDown)sender).HorizontalAlignment;
            Rectangle sel = this.tableEditor.Selection;

            try
            {
                for (int r = sel.X; r < sel.Right; r++)
                {
                    for (int c = sel.Y; c < sel.Bottom; c++)
                    {
                        tableEditor.ActiveTableElement.Cells[c, r].Format.VerticalAlignment = va;
                        tableEditor.ActiveTableElement.Cells[c, r].Format.HorizontalAlignment = ha;
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x);
            }

            this.tableEditor.Refresh();
            this.validateAlignButtons(this.tableEditor.ActiveCell);
        }

        /// <summary>
        /// The table is rebuilt and the layout saved before the base call, so both happen even when
        /// a Closing handler cancels. Each toolbar location is saved as a panel letter, a space and
        /// "X, Y", e.g. "t 46, 0", which loadToolStrips splits on its first character. Size and
        /// location are saved in the "a, b" form OnLoad parses.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            table.Rebuild();
            foreach (var x in new List<ToolStrip>()
            {
                this.toolStrip1,
                this.toolStrip2,
                this.toolStrip5,
                this.toolStrip6,
                this.toolStrip7,
                this.toolStrip8,
                this.toolStrip9,
                this.toolStrip10,
                this.sortToolStrip,
                this.inscribeToolStrip
            })
            {
                settings[x.Name + ".Location"] = this.getToolStripPanelId(x) + " " + x.Location.X + ", " + x.Location.Y;
            }
            settings["size"] = Size.Width + ", " + Size.Height;
            settings["location"] = Location.X + ", " + Location.Y;
            base.OnClosing(e);
        }

        /// <summary>
        /// Stops the undo point, without undoing, unless a Close menu item set closingFromMenu. A
        /// close from the window's own close box therefore keeps the edits, as the Close menu item
        /// does.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (!closingFromMenu)
                undoPoint.Stop();
            base.Dispose();
        }

		/// <summary>
		/// Assigns icons from the application's shared image lists by index. Undo and redo start
		/// with the disabled-list image because InitializeComponent creates both buttons disabled.
		/// Their EnabledChanged handlers swap to the normal or disabled list at the same index
		/// whenever History_Activate changes Enabled.
		/// </summary>
		private void initImages()
		{
			expressionSymbolLabel.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[431];
			leftAlignButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[37];
			centerHAlignButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[38];
			rightAlignButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[39];
			topAlignButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[361];
			centerVAlignButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[362];
			bottomAlignButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[363];
			leftBorderButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[416];
			topBorderButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[419];
			rightBorderButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[417];
			bottomBorderButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[420];
			noneBordersButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[413];
			allBordersButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[415];
			mergeButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[427];
			splitButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[435];
			upStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[258];
			downStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[259];
			leftStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[256];
			rightStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[257];
            verticalInscribeButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[547];
            horizontalInscribeButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[547];
            переноситьПоСловамToolStripMenuItem.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[548];
            сжиматьПоГоризонталиToolStripMenuItem.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[549];
            увеличитьВысотуСтрокиToolStripMenuItem.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[550];
            уменьшатьВысотуТекстаToolStripMenuItem.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[551];
            добавлятьСтрокиToolStripMenuItem.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[552];
            какЕстьToolStripMenuItem.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[547];
            какЕстьToolStripMenuItem1.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[547];
            ascendingToolStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[688];
            descendingToolStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[689];
            sumToolStripButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[432];
            this.recalcTable.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[260];
            this.forwardButton.Image = Pelvira.AplicationServices.McContext.CommonImageListDisabled.Images[354];
            this.forwardButton.EnabledChanged += (s, e) =>
                {
                    if (this.forwardButton.Enabled)
                        this.forwardButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[354];
                    else
                        this.forwardButton.Image = Pelvira.AplicationServices.McContext.CommonImageListDisabled.Images[354];
                };
            this.undoButton.Image = Pelvira.AplicationServices.McContext.CommonImageListDisabled.Images[353];
            this.undoButton.EnabledChanged += (s, e) =>
                {
                    if (this.undoButton.Enabled)
                        this.undoButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[353];
                    else
                        this.undoButton.Image = Pelvira.AplicationServices.McContext.CommonImageListDisabled.Images[353];
                };
            this.borderSelectorDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[414];
		}

        /// <summary>
        /// Hides the formula symbol while the inline cell editor is open and shows it again when
        /// the editor closes.
        /// </summary>
        private void CellEditor_VisibleChanged(object sender, EventArgs e)
        {
            expressionSymbolLabel.Visible = !tableEditor.CellEditor.Visible;
        }

        /// <summary>
        /// Every active-cell change refreshes the toolbar state, and so do the explicit calls from
        /// the constructor and OnLoad.
        /// </summary>
        private void tableEditor_ActiveCellChanged(object sender, EventArgs e)
        {
            updateButtonsStates();
        }

        /// <summary>
        /// Pulls the active cell's state into the controls. The formula box is disabled first and
        /// re-enabled only for an active cell whose content is not read-only, so with no active
        /// cell it stays disabled and keeps its old text. Border buttons show checked when the
        /// weight is a number: NaN stands for no border here, and the toggle handlers switch a
        /// border on by writing 0. The merge button is checked whenever the selection covers more
        /// than one cell; 2 columns by 3 rows gives 6, so it is checked.
        /// </summary>
        private void updateButtonsStates()
        {
            this.textBox1.Enabled = false;
            if (tableEditor.ActiveCell != null)
            {
                var cell = tableEditor.ActiveCell;
                // The stored value may be RTF. When it parses, the box shows its plain text;
                // otherwise the raw value is shown, the same rule toPlain uses.
                var node = Pelvira.Text.RTF.Node.Parse(tableEditor.ActiveCell.Content.BackValue, true);
                this.textBox1.Text = node != null ? node.PlainText : tableEditor.ActiveCell.Content.BackValue;
                this.mnemonicEditBox.Text = cell.Mnemonic;
                this.textBox1.Enabled = !cell.Content.IsReadOnly;
                this.validateAlignButtons(cell);
                leftBorderButton.CheckState = double.IsNaN(cell.Format.LeftBorderWeight) ? CheckState.Unchecked : CheckState.Checked;
                topBorderButton.CheckState = double.IsNaN(cell.Format.TopBorderWeight) ? CheckState.Unchecked : CheckState.Checked;
                bottomBorderButton.CheckState = double.IsNaN(cell.Format.BottomBorderWeight) ? CheckState.Unchecked : CheckState.Checked;
                rightBorderButton.CheckState = double.IsNaN(cell.Format.RightBorderWeight) ? CheckState.Unchecked : CheckState.Checked;

                Rectangle sel = tableEditor.Selection;
                CheckState st = (sel.Width * sel.Height) > 1 ? CheckState.Checked : CheckState.Unchecked;
                mergeButton.CheckState = st;

                // text color button
                Color tc = Color.Empty;
                // tc takes the first selected cell's text color, and a later cell with a different
                // color resets it to Empty and leaves the inner loop. Columns[r][c] is column
                // first, matching r over X and c over Y.
                for (int r = sel.X; r < sel.Right; r++)
                    for (int c = sel.Y; c < sel.Bottom; c++)
                        if (tc == Color.Empty)
                            tc = this.tableEditor.ActiveTableElement.Columns[r][c].Format.TextColor;
                        else if (tc != this.tableEditor.ActiveTableElement.Columns[r][c].Format.TextColor)
                        {
                            tc = Color.Empty;
                            break;
                        }
                // The button takes the icon of the menu entry whose Tag equals tc. Tag.Equals
                // needs every entry to carry a Tag, which loadTextColorMenu gives them all. Before
                // the menu is loaded the list is empty, so a swatch is drawn instead.
                this.toolStripTextColorButton.Image = null;
                for (int i = 0; i < toolStripTextColorButton.DropDownItems.Count; i++)
                    if ((toolStripTextColorButton.DropDownItems[i].Tag).Equals(tc))
                    {
                        this.toolStripTextColorButton.Image = this.toolStripTextColorButton.DropDownItems[i].Image;
                        break;
                    }
                if (this.toolStripTextColorButton.Image == null)
                {
                    // Fallback swatch: a 20 by 20 bitmap cleared to the color and framed in black.
                    // The frame is drawn at Width - 1 and Height - 1 so its right and bottom edges
                    // fall inside the bitmap. The Graphics is disposed and the bitmap is kept as
                    // the button image.
                    Bitmap i = new Bitmap(20, 20);
                    Graphics g = Graphics.FromImage(i);
                    g.Clear(tc);
                    g.DrawRectangle(Pens.Black, 0, 0, i.Width - 1, i.Height - 1);
                    g.Dispose();
                    this.toolStripTextColorButton.Image = i;
                }

                // fill color button
                Color fc = Color.Empty;
                // The same search for the fill color, matched against the fill menu. That menu's
                // None entry is tagged Color.Empty, so once the menu is loaded an Empty result
                // shows the None icon.
                for (int r = sel.X; r < sel.Right; r++)
                    for (int c = sel.Y; c < sel.Bottom; c++)
                        if (fc == Color.Empty)
                            fc = this.tableEditor.ActiveTableElement.Columns[r][c].Format.FillColor;
                        else if (fc != this.tableEditor.ActiveTableElement.Columns[r][c].Format.FillColor)
                        {
                            fc = Color.Empty;
                            break;
                        }
                this.fillColorToolStripButton.Image = null;
                for (int i = 0; i < fillColorToolStripButton.DropDownItems.Count; i++)
                    if ((fillColorToolStripButton.DropDownItems[i].Tag).Equals(fc))
                    {
                        this.fillColorToolStripButton.Image = this.fillColorToolStripButton.DropDownItems[i].Image;
                        break;
                    }
                if (this.fillColorToolStripButton.Image == null)
                {
                    Bitmap i = new Bitmap(20, 20);
                    Graphics g = Graphics.FromImage(i);
                    g.Clear(fc);
                    g.DrawRectangle(Pens.Black, 0, 0, i.Width - 1, i.Height - 1);
                    g.Dispose();
                    this.fillColorToolStripButton.Image = i;
                }

                // borders width button
                double bw = double.NaN;
                for (int r = sel.X; r < sel.Right; r++)
                    for (int c = sel.Y; c < sel.Bottom; c++)
                        if (double.IsNaN(bw))
                            bw = cell.Format.TextWeight;
                        else if (bw != this.tableEditor.ActiveTableElement.Columns[r][c].Format.TextWeight)
                        {
                            bw = double.NaN;
                            break;
                        }
            }
        }
        /// <summary>
        /// Checks exactly one vertical and one horizontal align button from the cell's format and
        /// builds a code for the drop-down icon. Vertical Bottom adds 0, Center 1 and Top 2;
        /// horizontal Left adds 0, Center 4 and Right 8. Each of the nine combinations selects one
        /// image; Top with Right, for example, gives 2 | 8 = 10. An alignment value outside these
        /// cases leaves its buttons as they were and adds nothing.
        /// </summary>
        private void validateAlignButtons(Renlelia.Entities.Table.Cell cell)
        {
            int x = 0;
            switch (cell.Format.VerticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    this.bottomAlignButton.CheckState = CheckState.Checked;
                    this.centerVAlignButton.CheckState = CheckState.Unchecked;
                    this.topAlignButton.CheckState = CheckState.Unchecked;
                    break;
                case VerticalAlignment.Center:
                    this.bottomAlignButton.CheckState = CheckState.Unchecked;
                    this.centerVAlignButton.CheckState = CheckState.Checked;
                    this.topAlignButton.CheckState = CheckState.Unchecked;
                    x |= 1;
                    break;
                case VerticalAlignment.Top:
                    this.bottomAlignButton.CheckState = CheckState.Unchecked;
                    this.centerVAlignButton.CheckState = CheckState.Unchecked;
                    this.topAlignButton.CheckState = CheckState.Checked;
                    x |= 2;
                    break;
            }
            switch (cell.Format.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    this.leftAlignButton.CheckState = CheckState.Checked;
                    this.centerHAlignButton.CheckState = CheckState.Unchecked;
                    this.rightAlignButton.CheckState = CheckState.Unchecked;
                    break;
                case HorizontalAlignment.Center:
                    this.leftAlignButton.CheckState = CheckState.Unchecked;
                    this.centerHAlignButton.CheckState = CheckState.Checked;
                    this.rightAlignButton.CheckState = CheckState.Unchecked;
                    x |= 4;
                    break;
                case HorizontalAlignment.Right:
                    this.leftAlignButton.CheckState = CheckState.Unchecked;
                    this.centerHAlignButton.CheckState = CheckState.Unchecked;
                    this.rightAlignButton.CheckState = CheckState.Checked;
                    x |= 8;
                    break;
            }

            switch (x)
            {
                case 0: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[424]; break;
                case 1: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[37]; break;
                case 2: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[422]; break;
                case 4: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[363]; break;
                case 8: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[425]; break;
                case 5: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[38]; break;
                case 6: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[361]; break;
                case 9: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[39]; break;
                case 10: contentAlignToolStripDropDownButton.Image = Pelvira.AplicationServices.McContext.CommonImageList.Images[423]; break;
            }
        }

        /// <summary>
        /// The inverse of getToolstripPanelById, used when saving. It returns the letter of the
        /// panel holding the strip, or 'n' when the parent is none of the four; 'n' loads back onto
        /// the top panel.
        /// </summary>
        private char getToolStripPanelId(ToolStrip toolStrip)
        {
            if (toolStrip.Parent == this.toolStripContainer1.TopToolStripPanel) return 't';
            if (toolStrip.Parent == this.toolStripContainer1.LeftToolStripPanel) return 'l';
            if (toolStrip.Parent == this.toolStripContainer1.RightToolStripPanel) return 'r';
            if (toolStrip.Parent == this.toolStripContainer1.BottomToolStripPanel) return 'b';
            return 'n';
        }

        /// <summary>
        /// Enter with no modifier writes the formula box's text into every selected cell as one
        /// undoable step; Enter with a modifier and all other keys pass through. Handled and
        /// SuppressKeyPress keep the Enter key from also being processed by the box.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && e.Modifiers == Keys.None)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;

                // The selection and the table element are captured now, so undo and redo later
                // touch these same cells even if the user has moved to another element.
                Rectangle selectoion = tableEditor.Selection;
                Renlelia.Entities.Table.TableElement ate
                    = tableEditor.ActiveTableElement;
                // oldValues is column first, offset from the selection corner: with X=1 and Y=2,
                // the cell at row 2, column 2 is stored at [1, 0]. The redo delegate fills it each
                // time it runs, so undo restores exactly what that redo overwrote.
                string[,] oldValues = new string[selectoion.Width, selectoion.Height];
                string newValue = textBox1.Text;
                // History.Add takes the undo delegate first and the redo delegate second. Nothing
                // else here writes the cells, so the new text reaches them only through the redo
                // delegate.
                tableEditor.History.Add(
                delegate
                {
                    for (int c = selectoion.X; c < selectoion.Right; c++)
                        for (int r = selectoion.Y; r < selectoion.Bottom; r++)
                        {
                            // Read-only cells are skipped in both directions: their value is
                            // recorded but never replaced, so undo has nothing to put back for
                            // them.
                            if (!ate.Cells[r, c].Content.IsReadOnly)
                                ate.Cells[r, c].Content.BackValue = oldValues[c - selectoion.X, r - selectoion.Y];
                        }
                    this.tableEditor_ActiveTableElementChanged(this, e);
                    this.tableEditor.Refresh();
                },
                delegate
                {
                    for (int c = selectoion.X; c < selectoion.Right; c++)
                        for (int r = selectoion.Y; r < selectoion.Bottom; r++)
                        {
                            oldValues[c - selectoion.X, r - selectoion.Y] = ate.Cells[r, c].Content.BackValue;
                            if (!ate.Cells[r, c].Content.IsReadOnly)
                                ate.Cells[r, c].Content.BackValue = newValue;
                        }
                    this.tableEditor_ActiveTableElementChanged(this, e);
                    this.tableEditor.Refresh();
                },
                true);
            }
        }

        /// <summary>
        /// Enter renames the active cell through History. The delegates act on the cell edited
        /// here, whichever cell is active when undo runs.
        /// </summary>
        private void mnemonicEditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // SuppressKeyPress keeps Enter out of the box. The cell and both names are
                // captured before History.Add, so undo and redo rename this cell and also put the
                // matching name back into the box.
                e.SuppressKeyPress = true;
                try
                {
                    var cell = tableEditor.ActiveCell;
                    string oldValue = cell.Mnemonic;
                    string newValue = mnemonicEditBox.Text;
                    tableEditor.History.Add(
                    delegate
                    {
                        cell.Mnemonic = oldValue;
                        mnemonicEditBox.Text = oldValue;
                    },
                    delegate
                    {
                        cell.Mnemonic = newValue;
                        mnemonicEditBox.Text = newValue;
                    },
                    true);

                }
                catch (Exception x)
                {
                    // An exception raised while recording the rename, such as reading Mnemonic
                    // with no active cell, is shown in a message box instead of escaping the key
                    // handler.
                    MessageBox.Show(this, x.Message);
                }
            }
        }

        /// <summary>
        /// Wired to the formula symbol label. The dialog starts from the formula box's text, and on
        /// OK its result is written back into the box only; the cells change when the user then
        /// presses Enter in the box.
        /// </summary>
        private void label2_Click(object sender, EventArgs e)
        {
            TableExpressionMaster form = new TableExpressionMaster();
            form.Expression = textBox1.Text;
            if (form.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = form.Expression;
            }
        }

        /// <summary>
        /// Returns the plain text of an RTF value, or the input unchanged when it does not parse.
        /// </summary>
        private static string toPlain(string rtf)
        {
            Pelvira.Text.RTF.Node root = Pelvira.Text.RTF.Node.Parse(rtf, true);
            return root != null ? root.PlainText : rtf;
        }

        /// <summary>
        /// Records a change of the active cell's stored value in History. It does nothing with no
        /// active cell or when the value is unchanged, so an identical edit adds no undo step. Both
        /// delegates hold the cell itself and repaint the editor.
        /// </summary>
        private void changeCellValue(string newValue)
        {
            Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
            if (cell != null)
            {
                string oldValue = cell.Content.BackValue;
                if (newValue != oldValue)
                {
                    tableEditor.History.Add(
                        () =>
                            {
                                cell.Content.BackValue = oldValue;
                                tableEditor.Refresh();
                            },
                        () =>
                            {
                                cell.Content.BackValue = newValue;
                                tableEditor.Refresh();
                            },
                        true);
                }
            }
        }

        /// <summary>
        /// True only when there is an active cell whose stored value is non-empty and starts with
        /// '='; a null or empty value gives false.
        /// </summary>
        private bool isFunc
        {
            get
            {
                Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
                return cell != null &&
                       cell.Content.BackValue != null &&
                       cell.Content.BackValue.Length > 0 &&
                       cell.Content.BackValue[0] == '=';
            }
        }

        /// <summary>
        /// Edits the body's split mode and parameter in a modal dialog prefilled from the table,
        /// with the parameter passed as an int. On OK both mode and parameter are stored, whichever
        /// mode was chosen. The button's check state then follows the body's mode whether or not
        /// the dialog was confirmed: checked for ByHeight and ByLinesCount, unchecked for None. The
        /// Split page menu item uses this same handler.
        /// </summary>
        private void splitButtonClick(object sender, EventArgs e)
        {
            SplitModeForm dlg = new SplitModeForm();
            dlg.SplitMode = table.Body.SplitMode;
            dlg.Parameter = (int)table.Body.SplitParameter;
            DialogResult dr= dlg.ShowDialog(this);
            if (dr== DialogResult.OK)
            {
                table.Body.SplitMode = dlg.SplitMode;
            }
            switch (table.Body.SplitMode)
            {
                case Renlelia.Entities.Table.SplitMode.ByHeight:
                case Renlelia.Entities.Table.SplitMode.ByLinesCount:
                    {
                        if (dr == DialogResult.OK)
                            table.Body.SplitParameter = dlg.Parameter;
                        splitButton.CheckState = CheckState.Checked;
                        break;
                    }
                case Renlelia.Entities.Table.SplitMode.None:
                    {
                        if (dr == DialogResult.OK)
                            table.Body.SplitParameter = dlg.Parameter;
                        splitButton.CheckState = CheckState.Unchecked;
                        break;
                    }

            }
            dlg.Dispose();
        }

        /// <summary>
        /// Sets the three horizontal buttons at once, then records one History step for the whole
        /// selection; with no active cell nothing happens. oldValues is filled now and newValues is
        /// all Left. The delegates look up tableEditor.ActiveTableElement when they run, so undo
        /// and redo write into whichever element is active at that moment.
        /// </summary>
        private void leftAlignButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                rightAlignButton.CheckState = CheckState.Unchecked;
                leftAlignButton.CheckState = CheckState.Checked;
                centerHAlignButton.CheckState = CheckState.Unchecked;
                Rectangle sel = tableEditor.Selection;
                // Both arrays are row first from the selection corner: with X=2 and Y=1, the cell
                // at row 3, column 4 lands at [2, 2].
                HorizontalAlignment[,] oldValues = new HorizontalAlignment[sel.Height, sel.Width];
                HorizontalAlignment[,] newValues = new HorizontalAlignment[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                    {
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment;
                        newValues[r - sel.Y, c - sel.X] = HorizontalAlignment.Left;
                    }
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment = newValues[r - sel.Y, c - sel.X];
                },
                true);

                tableEditor.Refresh();
            }
        }

        /// <summary>
        /// The same steps as leftAlignButton_Click with Center: button states first, then old
        /// values captured now and a History step whose delegates resolve the active element when
        /// they run.
        /// </summary>
        private void centerHAlignButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                rightAlignButton.CheckState = CheckState.Unchecked;
                leftAlignButton.CheckState = CheckState.Unchecked;
                centerHAlignButton.CheckState = CheckState.Checked;
                Rectangle sel = tableEditor.Selection;
                HorizontalAlignment[,] oldValues = new HorizontalAlignment[sel.Height, sel.Width];
                HorizontalAlignment[,] newValues = new HorizontalAlignment[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                    {
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment;
                        newValues[r - sel.Y, c - sel.X] = HorizontalAlignment.Center;
                    }
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment = newValues[r - sel.Y, c - sel.X];
                },
                true);

                tableEditor.Refresh();
            }
        }

        /// <summary>
        /// The same steps as leftAlignButton_Click with Right.
        /// </summary>
        private void rightAlignButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                rightAlignButton.CheckState = CheckState.Checked;
                leftAlignButton.CheckState = CheckState.Unchecked;
                centerHAlignButton.CheckState = CheckState.Unchecked;
                Rectangle sel = tableEditor.Selection;
                HorizontalAlignment[,] oldValues = new HorizontalAlignment[sel.Height, sel.Width];
                HorizontalAlignment[,] newValues = new HorizontalAlignment[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                    {
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment;
                        newValues[r - sel.Y, c - sel.X] = HorizontalAlignment.Right;
                    }
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalAlignment = newValues[r - sel.Y, c - sel.X];
                },
                true);

                tableEditor.Refresh();
            }
        }

        /// <summary>
        /// The vertical counterpart of the horizontal handlers. The three vertical buttons are set,
        /// the old vertical alignments are captured row first, and one History step writes Top to
        /// the selection.
        /// </summary>
        private void topAlignButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                topAlignButton.CheckState = CheckState.Checked;
                bottomAlignButton.CheckState = CheckState.Unchecked;
                centerVAlignButton.CheckState = CheckState.Unchecked;
                Rectangle sel = tableEditor.Selection;
                VerticalAlignment[,] oldValues = new VerticalAlignment[sel.Height, sel.Width];
                VerticalAlignment[,] newValues = new VerticalAlignment[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                    {
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment;
                        newValues[r - sel.Y, c - sel.X] = VerticalAlignment.Top;
                    }
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment = newValues[r - sel.Y, c - sel.X];
                },
                true);

                tableEditor.Refresh();
            }
        }

        /// <summary>
        /// The same as topAlignButton_Click with Center.
        /// </summary>
        private void centerVAlignButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                topAlignButton.CheckState = CheckState.Unchecked;
                bottomAlignButton.CheckState = CheckState.Unchecked;
                centerVAlignButton.CheckState = CheckState.Checked;
                Rectangle sel = tableEditor.Selection;
                VerticalAlignment[,] oldValues = new VerticalAlignment[sel.Height, sel.Width];
                VerticalAlignment[,] newValues = new VerticalAlignment[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                    {
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment;
                        newValues[r - sel.Y, c - sel.X] = VerticalAlignment.Center;
                    }
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment = newValues[r - sel.Y, c - sel.X];
                },
                true);

                tableEditor.Refresh();
            }
        }

        /// <summary>
        /// The same as topAlignButton_Click with Bottom.
        /// </summary>
        private void bottomAlignButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                topAlignButton.CheckState = CheckState.Unchecked;
                bottomAlignButton.CheckState = CheckState.Checked;
                centerVAlignButton.CheckState = CheckState.Unchecked;
                Rectangle sel = tableEditor.Selection;
                VerticalAlignment[,] oldValues = new VerticalAlignment[sel.Height, sel.Width];
                VerticalAlignment[,] newValues = new VerticalAlignment[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                    {
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment;
                        newValues[r - sel.Y, c - sel.X] = VerticalAlignment.Bottom;
                    }
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalAlignment = newValues[r - sel.Y, c - sel.X];
                },
                true);

                tableEditor.Refresh();
            }
        }

		/// <summary>
		/// Toggles the left border of the selection's first column, deciding from the active cell:
		/// NaN (no border) switches it on with weight 0, and any number switches it off by writing
		/// NaN. These writes are not recorded in History. updateButtonsStates runs afterwards, even
		/// with no active cell, so the buttons end up matching the active cell's format.
		/// </summary>
		private void leftBorderButton_Click(object sender, EventArgs e)
		{
			if (tableEditor.ActiveCell != null)
			{
				Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
				Rectangle sel = tableEditor.Selection;
				if (double.IsNaN(cell.Format.LeftBorderWeight))
				{
					for (int i = sel.Top; i < sel.Bottom; i++)
						tableEditor.ActiveTableElement.Rows[i][sel.Left].Format.LeftBorderWeight = 0;
					leftBorderButton.CheckState = CheckState.Checked;
				}
				else
				{
					for (int i = cell.RowIndex; i < sel.Bottom; i++)
						tableEditor.ActiveTableElement.Rows[i][sel.Left].Format.LeftBorderWeight = double.NaN;
					leftBorderButton.CheckState = CheckState.Unchecked;
				}
			}
			updateButtonsStates();
		}

		/// <summary>
		/// Toggles the top border across the selection's first row, deciding from the active cell.
		/// On writes 0 and off writes NaN, outside History.
		/// </summary>
		private void topBorderButton_Click(object sender, EventArgs e)
		{
			if (tableEditor.ActiveCell != null)
			{
                Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
                Rectangle sel = tableEditor.Selection;
				if (double.IsNaN(cell.Format.TopBorderWeight))
				{
					for (int i = sel.Left; i < sel.Right; i++)
						tableEditor.ActiveTableElement.Rows[sel.Top][i].Format.TopBorderWeight = 0;
					topBorderButton.CheckState = CheckState.Checked;
				}
				else
				{
					for (int i = sel.Left; i < sel.Right; i++)
						tableEditor.ActiveTableElement.Rows[sel.Top][i].Format.TopBorderWeight = double.NaN;
					topBorderButton.CheckState = CheckState.Unchecked;
				}
			}
			updateButtonsStates();
		}

		/// <summary>
		/// Toggles the bottom border of the selection's last row. The decision comes from that
		/// row's first selected cell, Rows[Bottom - 1][X], rather than from the active cell.
		/// </summary>
		private void bottomBorderButton_Click(object sender, EventArgs e)
		{
			if (tableEditor.ActiveCell != null)
			{
				Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
				Rectangle sel = tableEditor.Selection;
				if (double.IsNaN(tableEditor.ActiveTableElement.Rows[sel.Bottom - 1][sel.X].Format.BottomBorderWeight))
				{
					for (int i = cell.ColumnIndex; i < sel.Right; i++)
						tableEditor.ActiveTableElement.Rows[sel.Bottom - 1][i].Format.BottomBorderWeight = 0;
					bottomBorderButton.CheckState = CheckState.Checked;
				}
				else
				{
					for (int i = cell.ColumnIndex; i < sel.Right; i++)
						tableEditor.ActiveTableElement.Rows[sel.Bottom - 1][i].Format.BottomBorderWeight = double.NaN;
					bottomBorderButton.CheckState = CheckState.Unchecked;
				}
			}
			updateButtonsStates();
		}

		/// <summary>
		/// Toggles the right border of the selection's last column. The decision comes from the top
		/// cell of that column, Rows[Y][Right - 1].
		/// </summary>
		private void rightBorderButton_Click(object sender, EventArgs e)
		{
			if (tableEditor.ActiveCell != null)
			{
				Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
                Rectangle sel = tableEditor.Selection;
				if (double.IsNaN(tableEditor.ActiveTableElement.Rows[sel.Y][sel.Right - 1].Format.RightBorderWeight))
				{
					for (int i = cell.RowIndex; i < sel.Bottom; i++)
						tableEditor.ActiveTableElement.Rows[i][sel.Right - 1].Format.RightBorderWeight = 0;
					rightBorderButton.CheckState = CheckState.Checked;
				}
				else
				{
					for (int i = cell.RowIndex; i < sel.Bottom; i++)
						tableEditor.ActiveTableElement.Rows[i][sel.Right - 1].Format.RightBorderWeight = double.NaN;
					rightBorderButton.CheckState = CheckState.Unchecked;
				}
			}
			updateButtonsStates();
		}

        /// <summary>
        /// Adds or removes the first header. A new header is created by ResetFirstHeader with 1 and
        /// the body's column count, and each of its columns then copies the width of the matching
        /// body column so the block lines up with the body. Either way the editor reloads to show
        /// the new structure. Not recorded in History.
        /// </summary>
        private void firstHeaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.Table.FirstHeader == null)
            {
                tableEditor.Table.ResetFirstHeader(1, tableEditor.Table.Body.Columns.Count);
                for (int i = 0; i < tableEditor.Table.Body.Columns.Count; i++)
                {
                    tableEditor.Table.FirstHeader.Columns[i].Width = tableEditor.Table.Body.Columns[i].Width;
                }
                tableEditor.Reload();
            }
            else
            {
                tableEditor.Table.RemoveFirstHeader();
                tableEditor.Reload();
            }
        }

        /// <summary>
        /// Runs when the Blocks menu is clicked and sets each item's check mark from whether that
        /// block exists. Report is checked when any body data source is a SelectionSetDataSource,
        /// the same test reportToolStripMenuItem_Click makes.
        /// </summary>
        private void headersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            firstHeaderToolStripMenuItem.Checked = table.FirstHeader != null;
            middleHeaderToolStripMenuItem.Checked = table.MiddleHeader != null;
            lastHeaderToolStripMenuItem.Checked = table.LastHeader != null;
            firstFooterToolStripMenuItem.Checked = table.FirstFooter != null;
            middleFooterToolStripMenuItem.Checked = table.MiddleFooter != null;
            lastFooterToolStripMenuItem.Checked = table.LastFooter != null;
            // FirstOrDefault with a type test gives null only when no source matches, so != null
            // means at least one SelectionSetDataSource is attached.
            reportToolStripMenuItem.Checked = table.Body.DataSources.FirstOrDefault(x => x is SelectionSetDataSource) != null; 
        }

        /// <summary>
        /// The same toggle as the first header, for the middle header.
        /// </summary>
        private void middleHeaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.Table.MiddleHeader == null)
            {
                tableEditor.Table.ResetMiddleHeader(1, tableEditor.Table.Body.Columns.Count);
                for (int i = 0; i < tableEditor.Table.Body.Columns.Count; i++)
                {
                    tableEditor.Table.MiddleHeader.Columns[i].Width = tableEditor.Table.Body.Columns[i].Width;
                }
                tableEditor.Reload();
            }
            else
            {
                tableEditor.Table.RemoveMiddleHeader();
                tableEditor.Reload();
            }
        }

        /// <summary>
        /// The same toggle as the first header, for the last header.
        /// </summary>
        private void lastHeaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.Table.LastHeader == null)
            {
                tableEditor.Table.ResetLastHeader(1, tableEditor.Table.Body.Columns.Count);
                for (int i = 0; i < tableEditor.Table.Body.Columns.Count; i++)
                {
                    tableEditor.Table.LastHeader.Columns[i].Width = tableEditor.Table.Body.Columns[i].Width;
                }
                tableEditor.Reload();
            }
            else
            {
                tableEditor.Table.RemoveLastHeader();
                tableEditor.Reload();
            }
        }

        /// <summary>
        /// Merges the selection when the button is unchecked and unmerges it when checked, as one
        /// History step. direction fixes the choice at click time. mergeUnmerge(invert) does the
        /// opposite of direction when invert is true, so redo (false) performs the chosen action
        /// and undo (true) the reverse. The merge branch uses the element captured now, while the
        /// unmerge branch reads tableEditor.ActiveTableElement when it runs.
        /// </summary>
        private void mergeButton_Click(object sender, EventArgs e)
        {
            Rectangle sel = tableEditor.Selection;
            bool direction = mergeButton.CheckState != CheckState.Checked;
            Renlelia.Entities.Table.TableElement tableElement = tableEditor.ActiveTableElement;
            Action<bool> mergeUnmerge = (bool invert)
                =>
                {
                    if (direction ^ invert)
                    {
                        // MergeCells receives the selection's row (Y), column (X), width and
                        // height, in that order.
                        tableElement.MergeCells(sel.Y, sel.X, sel.Width, sel.Height);
                        tableEditor.Refresh();
                    }
                    else
                    {
                        for (int column = sel.X; column < sel.Right; column++)
                        {
                            for (int row = sel.Y; row < sel.Bottom; row++)
                            {
                                // Unmerging gives each cell its own group ID from its column and
                                // row: with m = max(column, row), the ID is m*m + m - column +
                                // row. IDs for a given m lie between m*m and m*m + 2m, so no two
                                // cells share one. Cell (0,0) gives 0, (1,0) gives 1, (1,1) 2,
                                // (0,1) 3 and (2,0) 4.
                                int m = Math.Max(column, row);
                                int uid = m * m + m;
                                this.tableEditor.ActiveTableElement.Columns[column][row].UnionGroupID = uid - column + row;
                            }
                        }

                        tableEditor.Refresh();
                    }
                };
            tableEditor.History.Add(
            delegate
            {
                mergeUnmerge(true);
            },
            delegate
            {
                mergeUnmerge(false);
            },
            true);

            // The button's new state records the action just taken: checked after a merge,
            // unchecked after an unmerge.
            mergeButton.CheckState = direction ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// The same toggle as the first header, for the first footer.
        /// </summary>
        private void firstFooterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.Table.FirstFooter == null)
            {
                tableEditor.Table.ResetFirstFooter(1, tableEditor.Table.Body.Columns.Count);
                for (int i = 0; i < tableEditor.Table.Body.Columns.Count; i++)
                {
                    tableEditor.Table.FirstFooter.Columns[i].Width = tableEditor.Table.Body.Columns[i].Width;
                }
                this.tableEditor.Reload();
            }
            else
            {
                tableEditor.Table.RemoveFirstFooter();
                tableEditor.Reload();
            }
        }

        /// <summary>
        /// The same toggle as the first header, for the middle footer.
        /// </summary>
        private void middleFooterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.Table.MiddleFooter == null)
            {
                tableEditor.Table.ResetMiddleFooter(1, tableEditor.Table.Body.Columns.Count);
                for (int i = 0; i < tableEditor.Table.Body.Columns.Count; i++)
                {
                    tableEditor.Table.MiddleFooter.Columns[i].Width = tableEditor.Table.Body.Columns[i].Width;
                }
                tableEditor.Reload();
            }
            else
            {
                tableEditor.Table.RemoveMiddleFooter();
                tableEditor.Reload();
            }
        }

        /// <summary>
        /// The same toggle as the first header, for the last footer.
        /// </summary>
        private void lastFooterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.Table.LastFooter == null)
            {
                tableEditor.Table.ResetLastFooter(1, tableEditor.Table.Body.Columns.Count);
                for (int i = 0; i < tableEditor.Table.Body.Columns.Count; i++)
                {
                    tableEditor.Table.LastFooter.Columns[i].Width = tableEditor.Table.Body.Columns[i].Width;
                }
                tableEditor.Reload();
            }
            else
            {
                tableEditor.Table.RemoveLastFooter();
                tableEditor.Reload();
            }
        }

        /// <summary>
        /// Picks any text color for the active cell through the system color dialog, seeded with
        /// the cell's current color. It requires an active cell, and the change bypasses History.
        /// </summary>
        private void произвольныйToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            cd.Color = tableEditor.ActiveCell.Format.TextColor;
            if (cd.ShowDialog() == DialogResult.OK)
            {
                tableEditor.ActiveCell.Format.TextColor = cd.Color;
            }
        }

        /// <summary>
        /// Expects the clicked item's Tag to hold a DataSourceFeature. An available feature is
        /// handed to the editor; an unavailable one only plays the system beep.
        /// </summary>
        private void featureButtonClick(object sender, EventArgs e)
        {
            DataSourceFeature feature = (sender as ToolStripItem).Tag as DataSourceFeature;
            if (feature.IsAvailible)
            {
                tableEditor.ActivateFeature(feature);
            }
            else
                SystemSounds.Beep.Play();
        }

        private void loadDataSourceFeatures(Renlelia.Entities.Table.TableElement element)
        {
        }

        /// <summary>
        /// closingFromMenu keeps OnClosed from stopping the undo point; it is stopped here without
        /// undoing, so the edits stay.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closingFromMenu = true;
            this.Close();
            this.undoPoint.Stop();
        }

        /// <summary>
        /// closingFromMenu keeps OnClosed from stopping the undo point and leaves it to this
        /// handler, which undoes every change recorded since OnLoad started the point and then
        /// stops it.
        /// </summary>
        private void closeWithoutSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closingFromMenu = true;
            this.Close();
            undoPoint.GetModifiedObjects();
            undoPoint.Undo();
            undoPoint.Stop();
        }

        /// <summary>
        /// The four move buttons hand the current selection to TableEditor, which moves the
        /// selected rows up or down or the selected columns left or right.
        /// </summary>
        private void upStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.MoveSelectedRowsUp();
        }

        private void selectionGetsetTestButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.Selection = tableEditor.Selection;
        }

        private void throwButton_Click(object sender, EventArgs e)
        {
            throw new Exception();
        }

        private void downStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.MoveSelectedRowsDown();
        }

        private void leftStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.MoveSelectedColumnsLeft();
        }

        private void rightStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.MoveSelectedColumnsRight();
        }

        /// <summary>
        /// One statement flips the menu check and stores the new value in the table.
        /// rowsToolStripMenuItem_MouseDown resets the check from the table each time the menu is
        /// pressed.
        /// </summary>
        private void fromDownToUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.table.FromDownToUp = this.fromDownToUpToolStripMenuItem.Checked = !this.fromDownToUpToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Unlike the toolbar undo and redo buttons, the menu items repaint the editor themselves;
        /// both paths also trigger History_Activate through History's events.
        /// </summary>
        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tableEditor.History.Undo(); tableEditor.Refresh();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tableEditor.History.Redo(); tableEditor.Refresh();
        }

        /// <summary>
        /// Flips the check and the editor's setting together, as does the formula toggle below.
        /// viewToolStripMenuItem_MouseDown syncs both checks from the editor before the menu opens.
        /// </summary>
        private void meterLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tableEditor.MeterLineShow = meterLineToolStripMenuItem.Checked=!meterLineToolStripMenuItem.Checked;
        }

        private void showFormulesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tableEditor.ShowFormules = showFormulesToolStripMenuItem.Checked = !showFormulesToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Loads sort sets from a separate storage section named "SortSets", whose keys run "0",
        /// "1" and so on up to its Count. Each stored string is parsed into the manager dialog. On
        /// OK each set is written back under its list index using ToString(true).
        /// </summary>
        private void sortSetsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Renlelia.Settings.McRegStorage regStorage =new Renlelia.Settings.McRegStorage("SortSets");
            SortSetManager dlg=new SortSetManager();
            for (int i = 0; i < regStorage.Count; i++)
            {
                dlg.Sets.Add(Renlelia.Types.SortSet.Parse((regStorage[i.ToString()]).ToString()));
            }
            if (dlg.ShowDialog()==DialogResult.OK)
            {
                for (int i = 0; i < dlg.Sets.Count; i++)
                {
                    regStorage[i.ToString()] = dlg.Sets[i].ToString(true);
                }
            }
        }

        /// <summary>
        /// Syncs the Rows menu checks from the table and from splitButton, which splitButtonClick
        /// keeps in step with the split mode.
        /// </summary>
        private void rowsToolStripMenuItem_MouseDown(object sender, MouseEventArgs e)
        {
            this.fromDownToUpToolStripMenuItem.Checked = this.table.FromDownToUp;
            this.splitPageToolStripMenuItem.Checked = this.splitButton.Checked;
        }

        /// <summary>
        /// Also wired to the toolbar save button. Saves the table to the chosen file; a failure is
        /// shown in an error box and the form stays open.
        /// </summary>
        private void saveToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Multicad table|*.mtable";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    this.table.SaveToFile(dlg.FileName);
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void saveToBaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.tableEditor.Table.SaveToBase();
        }

        private void toolStripComboBox1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Red);
        }

        /// <summary>
        /// The Load handler hooked up in InitializeComponent. It runs inside base.OnLoad, so all
        /// three color menus exist before OnLoad wires the border drop-down, which reads
        /// borderColorToolStripButton.Tag.
        /// </summary>
        private void TableEditorForm_Load(object sender, EventArgs e)
        {
            this.loadTextColorMenu();
            this.loadFillColorMenu();
            this.loadBorderColorMenu();
        }

        /// <summary>
        /// Builds seven 20 by 20 swatches, each cleared to its color and framed in black, with the
        /// color stored in the item's Tag. The Graphics is disposed before each new bitmap, and the
        /// bitmap itself becomes the item image. The By Block, By Layer and By Object entries reuse
        /// the last, black bitmap, which also becomes the button's image. The button's Tag starts
        /// as Colors.ByObject, the color the border handlers use until an entry is picked.
        /// </summary>
        private void loadBorderColorMenu()
        {
            Bitmap bitmap = new Bitmap(20, 20);
            Graphics g;
            g = Graphics.FromImage(bitmap); g.Clear(Color.Red);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Red", bitmap) { Tag = Color.Red });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Yellow);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Yellow", bitmap) { Tag = Color.Yellow });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Green);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Green", bitmap) { Tag = Color.Green });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Cyan);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Cyan", bitmap) { Tag = Color.Cyan });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Blue);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Blue", bitmap) { Tag = Color.Blue });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Magenta);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Magenta", bitmap) { Tag = Color.Magenta });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Black);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Black", bitmap) { Tag = Color.Black });
            g.Dispose();
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("By Block", bitmap) { Tag = Pelvira.Constants.Colors.ByBlock });
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("By Layer", bitmap) { Tag = Pelvira.Constants.Colors.ByLayer });
            this.borderColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("By Object", bitmap) { Tag = Pelvira.Constants.Colors.ByObject });
            for (int i = 0; i < borderColorToolStripButton.DropDownItems.Count; i++)
                borderColorToolStripButton.DropDownItems[i].Click += this.borderColorChanged;
            this.borderColorToolStripButton.Image = bitmap;
            this.borderColorToolStripButton.Tag = Pelvira.Constants.Colors.ByObject;
        }

        /// <summary>
        /// Only stores the picked color and icon on the button; cells change when a border button
        /// in the border drop-down is pressed.
        /// </summary>
        private void borderColorChanged(object sender, EventArgs e)
        {
            this.borderColorToolStripButton.Tag = (sender as ToolStripMenuItem).Tag;
            this.borderColorToolStripButton.Image = (sender as ToolStripMenuItem).Image;
        }

        /// <summary>
        /// The same construction as loadBorderColorMenu, but with a None entry first (a
        /// Control-colored swatch tagged Color.Empty) and no Magenta. The button starts with a
        /// plain white bitmap, and its Tag holds that bitmap; fillColorChanged reads the color from
        /// the clicked entry, not from the button.
        /// </summary>
        private void loadFillColorMenu()
        {
            Bitmap bitmap = new Bitmap(20, 20);
            Graphics g;
            g = Graphics.FromImage(bitmap); g.Clear(SystemColors.Control);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("None", bitmap) { Tag = Color.Empty });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Red);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Red", bitmap) { Tag = Color.Red });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Yellow);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Yellow", bitmap) { Tag = Color.Yellow });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Green);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Green", bitmap) { Tag = Color.Green });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Cyan);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Cyan", bitmap) { Tag = Color.Cyan });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Blue);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Blue", bitmap) { Tag = Color.Blue });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Black);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("Black", bitmap) { Tag = Color.Black });
            g.Dispose();
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("By Block", bitmap) { Tag = Pelvira.Constants.Colors.ByBlock });
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("By Layer", bitmap) { Tag = Pelvira.Constants.Colors.ByLayer });
            this.fillColorToolStripButton.DropDownItems.Add(new ToolStripMenuItem("By Object", bitmap) { Tag = Pelvira.Constants.Colors.ByObject });
            for (int i = 0; i < this.fillColorToolStripButton.DropDownItems.Count; i++)
                this.fillColorToolStripButton.DropDownItems[i].Click += this.fillColorChanged;
            bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.White);
            this.fillColorToolStripButton.Image = bitmap;
            g.Dispose();
            this.fillColorToolStripButton.Tag = bitmap;
        }

        /// <summary>
        /// Applies the clicked entry's color to every selected cell as one History step. The old
        /// colors are captured now, column first from the selection corner, before History.Add.
        /// Redo unboxes the entry's Tag as a Color, so every entry must carry a Color. The entry's
        /// icon then becomes the button's image.
        /// </summary>
        private void fillColorChanged(object sender, EventArgs e)
        {
            Rectangle sel = tableEditor.Selection;
            Color[,] colors = new Color[sel.Width, sel.Height];
            for (int c = sel.Left; c < sel.Right; c++)
                for (int r = sel.Top; r < sel.Bottom; r++)
                    colors[c - sel.Left, r - sel.Top] = tableEditor.ActiveTableElement.Cells[r, c].Format.FillColor;
            tableEditor.History.Add(
            delegate
            {
                for (int c = sel.Left; c < sel.Right; c++)
                    for (int r = sel.Top; r < sel.Bottom; r++)
                        tableEditor.ActiveTableElement.Cells[r, c].Format.FillColor = colors[c - sel.Left, r - sel.Top];
            },
            delegate
            {
                for (int c = sel.Left; c < sel.Right; c++)
                    for (int r = sel.Top; r < sel.Bottom; r++)
                        tableEditor.ActiveTableElement.Cells[r, c].Format.FillColor
                            = (((ToolStripMenuItem)sender).Tag as Color?).Value;
            },
            true);

            this.fillColorToolStripButton.Image = ((ToolStripMenuItem)sender).Image;
			this.tableEditor.Refresh();
        }

        /// <summary>
        /// The same layout as the fill menu, except that the first entry, Default, takes its color
        /// from an integer application parameter read through McParamManager and converted with
        /// Color.FromArgb; the swatch and the Tag use that same value.
        /// </summary>
        private void loadTextColorMenu()
        {
            Bitmap bitmap = new Bitmap(20, 20);
            Graphics g;
            g = Graphics.FromImage(bitmap); g.Clear(Color.FromArgb(MulticadAPI.AplicationServices.McParamManager.GetInt32Param(17007)));
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Default", bitmap) { Tag = Color.FromArgb(MulticadAPI.AplicationServices.McParamManager.GetInt32Param(17007)) });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Red);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Red", bitmap) { Tag = Color.Red });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Yellow);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Yellow", bitmap) { Tag = Color.Yellow });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Green);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Green", bitmap) { Tag = Color.Green });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Cyan);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Cyan", bitmap) { Tag = Color.Cyan });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Blue);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Blue", bitmap) { Tag = Color.Blue });
            g.Dispose(); bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.Black);
            g.DrawRectangle(Pens.Black, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("Black", bitmap) { Tag = Color.Black });
            g.Dispose();
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("By Block", bitmap) { Tag = Pelvira.Constants.Colors.ByBlock });
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("By Layer", bitmap) { Tag = Pelvira.Constants.Colors.ByLayer });
            this.toolStripTextColorButton.DropDownItems.Add(new ToolStripMenuItem("By Object", bitmap) { Tag = Pelvira.Constants.Colors.ByObject });
            for (int i = 0; i < this.toolStripTextColorButton.DropDownItems.Count; i++)
                this.toolStripTextColorButton.DropDownItems[i].Click += this.textColorChanging;
            bitmap = new Bitmap(bitmap.Width, bitmap.Height);
            g = Graphics.FromImage(bitmap); g.Clear(Color.White);
            this.toolStripTextColorButton.Image = bitmap;
            g.Dispose();
            this.toolStripTextColorButton.Tag = bitmap;
        }

        /// <summary>
        /// The text-color counterpart of fillColorChanged, with the same capture of old colors, the
        /// same History step and the same icon update.
        /// </summary>
        private void textColorChanging(object sender, EventArgs e)
        {
            Rectangle sel = tableEditor.Selection;
            Color[,] colors = new Color[sel.Width, sel.Height];
            for (int c = sel.Left; c < sel.Right; c++)
                for (int r = sel.Top; r < sel.Bottom; r++)
                    colors[c - sel.Left, r - sel.Top] = tableEditor.ActiveTableElement.Cells[r, c].Format.TextColor;
            tableEditor.History.Add(
            delegate
            {
                for (int c = sel.Left; c < sel.Right; c++)
                    for (int r = sel.Top; r < sel.Bottom; r++)
                        tableEditor.ActiveTableElement.Cells[r, c].Format.TextColor = colors[c - sel.Left, r - sel.Top];
            },
            delegate
            {
                for (int c = sel.Left; c < sel.Right; c++)
                    for (int r = sel.Top; r < sel.Bottom; r++)
                        tableEditor.ActiveTableElement.Cells[r, c].Format.TextColor
                                = (((ToolStripMenuItem)sender).Tag as Color?).Value;
            },
            true);

            this.toolStripTextColorButton.Image = ((ToolStripMenuItem)sender).Image;
            this.tableEditor.Refresh();
        }

        /// <summary>
        /// Sets all four border weights of every selected cell to 0, a present border, as one
        /// History step. values is one larger than the selection in each direction so a cell's
        /// right and bottom weights fit at offset +1. For a 2 by 2 selection the array is 3 by 3 by
        /// 2, and the last cell's right weight goes to [2, 2, 0]. The redo delegate fills values as
        /// it runs, and both delegates end by re-syncing the buttons.
        /// </summary>
        private void allBordersButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
                Rectangle sel = tableEditor.Selection;
                double[, ,] values = new double[sel.Width + 1, sel.Height + 1, 2];
                tableEditor.History.Add(
                delegate
                {
                    for (int c = sel.Left; c < sel.Right; c++)
                        for (int r = sel.Top; r < sel.Bottom; r++)
                        {
                            tableEditor.ActiveTableElement.Columns[c][r].Format.LeftBorderWeight = values[c - sel.Left, r - sel.Top, 0];
                            tableEditor.ActiveTableElement.Columns[c][r].Format.TopBorderWeight = values[c - sel.Left, r - sel.Top, 1];
                            if (r == sel.Bottom - 1)
                                tableEditor.ActiveTableElement.Columns[c][r].Format.RightBorderWeight = values[c - sel.Left + 1, r - sel.Top + 1, 0];
                            if (c == sel.Right - 1)
                                tableEditor.ActiveTableElement.Columns[c][r].Format.BottomBorderWeight = values[c - sel.Left + 1, r - sel.Top + 1, 1];
                        }
                    this.updateButtonsStates();
                },
                delegate
                {
                    for (int c = sel.Left; c < sel.Right; c++)
                        for (int r = sel.Top; r < sel.Bottom; r++)
                        {
                            values[c - sel.Left, r - sel.Top, 0] = tableEditor.ActiveTableElement.Columns[c][r].Format.LeftBorderWeight;
                            values[c - sel.Left, r - sel.Top, 1] = tableEditor.ActiveTableElement.Columns[c][r].Format.TopBorderWeight;
                            values[c - sel.Left + 1, r - sel.Top + 1, 0] = tableEditor.ActiveTableElement.Columns[c][r].Format.RightBorderWeight;
                            values[c - sel.Left + 1, r - sel.Top + 1, 1] = tableEditor.ActiveTableElement.Columns[c][r].Format.BottomBorderWeight;

                            tableEditor.ActiveTableElement.Columns[c][r].Format.LeftBorderWeight = 0;
                            tableEditor.ActiveTableElement.Columns[c][r].Format.TopBorderWeight = 0;
                            tableEditor.ActiveTableElement.Columns[c][r].Format.RightBorderWeight = 0;
                            tableEditor.ActiveTableElement.Columns[c][r].Format.BottomBorderWeight = 0;
                        }
                    this.updateButtonsStates();
                },
                true);

                this.Refresh();
            }
        }

        /// <summary>
        /// The mirror of allBordersButton_Click: it writes NaN, meaning no border, to all four
        /// weights, with the same saved-weight array and delegate layout.
        /// </summary>
        private void noneBordersButton_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                Renlelia.Entities.Table.Cell cell = tableEditor.ActiveCell;
                Rectangle sel = tableEditor.Selection;
                double[, ,] values = new double[sel.Width + 1, sel.Height + 1, 2];
                tableEditor.History.Add(
                delegate
                {
                    for (int c = sel.Left; c < sel.Right; c++)
                        for (int r = sel.Top; r < sel.Bottom; r++)
                        {
                            tableEditor.ActiveTableElement.Columns[c][r].Format.LeftBorderWeight = values[c - sel.Left, r - sel.Top, 0];
                            tableEditor.ActiveTableElement.Columns[c][r].Format.TopBorderWeight = values[c - sel.Left, r - sel.Top, 1];
                            if (r == sel.Bottom - 1)
                                tableEditor.ActiveTableElement.Columns[c][r].Format.RightBorderWeight = values[c - sel.Left + 1, r - sel.Top + 1, 0];
                            if (c == sel.Right - 1)
                                tableEditor.ActiveTableElement.Columns[c][r].Format.BottomBorderWeight = values[c - sel.Left + 1, r - sel.Top + 1, 1];
                        }
                    this.updateButtonsStates();
                },
                delegate
                {
                    for (int c = sel.Left; c < sel.Right; c++)
                        for (int r = sel.Top; r < sel.Bottom; r++)
                        {
                            values[c - sel.Left, r - sel.Top, 0] = tableEditor.ActiveTableElement.Columns[c][r].Format.LeftBorderWeight;
                            values[c - sel.Left, r - sel.Top, 1] = tableEditor.ActiveTableElement.Columns[c][r].Format.TopBorderWeight;
                            values[c - sel.Left + 1, r - sel.Top + 1, 0] = tableEditor.ActiveTableElement.Columns[c][r].Format.RightBorderWeight;
                            values[c - sel.Left + 1, r - sel.Top + 1, 1] = tableEditor.ActiveTableElement.Columns[c][r].Format.BottomBorderWeight;

                            tableEditor.ActiveTableElement.Columns[c][r].Format.LeftBorderWeight = double.NaN;
                            tableEditor.ActiveTableElement.Columns[c][r].Format.TopBorderWeight = double.NaN;
                            tableEditor.ActiveTableElement.Columns[c][r].Format.RightBorderWeight = double.NaN;
                            tableEditor.ActiveTableElement.Columns[c][r].Format.BottomBorderWeight = double.NaN;
                        }
                    this.updateButtonsStates();
                },
                true);

                this.Refresh();
            }
        }

        /// <summary>
        /// Enables Undo and Redo each time the Edit menu opens, based on History's undo and redo
        /// counts.
        /// </summary>
        private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            undoToolStripMenuItem.Enabled = tableEditor.History.UndoCount > 0;
            redoToolStripMenuItem.Enabled = tableEditor.History.RedoCount > 0;
        }

        /// <summary>
        /// The toolbar redo and undo do not repaint here; History's RedoCalled and UndoCalled
        /// events reach History_Activate, which refreshes the form.
        /// </summary>
        private void forwardButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.History.Redo();
        }

        private void undoButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.History.Undo();
        }

        /// <summary>
        /// Shared by the horizontal inscribe menu entries. The redo delegate parses the clicked
        /// entry's Tag string as an int and casts it to HorizontalInscribe, so the Tag values "0",
        /// "1" and "3" from InitializeComponent select those enum values. Old values are captured
        /// now, row first, for undo.
        /// </summary>
        private void horizontalInscribeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                Rectangle sel = tableEditor.Selection;
                Renlelia.Entities.Table.HorizontalInscribe[,] oldValues = new Renlelia.Entities.Table.HorizontalInscribe[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalInscribe;
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalInscribe = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.HorizontalInscribe = (Renlelia.Entities.Table.HorizontalInscribe)int.Parse((sender as ToolStripItem).Tag.ToString());
                },
                true);
                this.tableEditor.Refresh();
            }
        }

        /// <summary>
        /// The vertical counterpart, used by the four entries tagged "0" to "3", with the same
        /// capture and History step.
        /// </summary>
        private void verticalInscribeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tableEditor.ActiveCell != null)
            {
                Rectangle sel = tableEditor.Selection;
                Renlelia.Entities.Table.VerticalInscribe[,] oldValues = new Renlelia.Entities.Table.VerticalInscribe[sel.Height, sel.Width];
                for (int r = sel.Y; r < sel.Bottom; r++)
                    for (int c = sel.X; c < sel.Right; c++)
                        oldValues[r - sel.Y, c - sel.X] = tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalInscribe;
                tableEditor.History.Add(
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalInscribe = oldValues[r - sel.Y, c - sel.X];
                },
                delegate
                {
                    for (int r = sel.Y; r < sel.Bottom; r++)
                        for (int c = sel.X; c < sel.Right; c++)
                            tableEditor.ActiveTableElement.Rows[r][c].Format.VerticalInscribe = (Renlelia.Entities.Table.VerticalInscribe)int.Parse((sender as ToolStripItem).Tag.ToString());
                },
                true);
                this.tableEditor.Refresh();
            }
        }

        /// <summary>
        /// Marks the computed value of every cell in the active element as invalid, over all rows
        /// and all columns, then repaints.
        /// </summary>
        private void recalcTable_Click(object sender, EventArgs e)
        {
            for (int r = 0; r < this.tableEditor.ActiveTableElement.Rows.Count; r++)
                for (int c = 0; c < this.tableEditor.ActiveTableElement.Columns.Count; c++)
                    this.tableEditor.ActiveTableElement.Rows[r][c].Content.InvalidateFrontValue();
            this.tableEditor.Refresh();
        }

        /// <summary>
        /// Edits the body's sort rules in a WPF dialog. Each existing rule becomes one pass:
        /// Ascending maps to Sort and Descending to SortDesc, and only the rule's key column is
        /// selected.
        /// </summary>
        private void groupingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TablePostprocessManager dlg = new TablePostprocessManager();
            dlg.ColumnsCount = this.table.Body.Columns.Count;
            for (int i = 0; i < this.table.Body.SortRules.Count; i++)
            {
                TablePostprocessManager.TablePostPassModel m
                    = new TablePostprocessManager.TablePostPassModel(dlg.ViewModel);
                m.Operation = this.table.Body.SortRules[i].Order == Renlelia.Entities.Table.SortOrder.Ascending ? Renlelia.Entities.TablePostOperation.Sort : Renlelia.Entities.TablePostOperation.SortDesc;
                m.SelectedColumns[this.table.Body.SortRules[i].KeyIndex] = true;
                dlg.ViewModel.Passes.Add(m);
            }
            Window form = new Window()
            {
                MinHeight = 350,
                MinWidth = 600,
                Height = 350,
                Width = 600,
                Content = dlg
            };
            // Window.ShowDialog returns a nullable bool; null counts as cancel.
            bool? dr = form.ShowDialog();
            if (dr ?? false)
            {
                var models = dlg.ViewModel.Passes;
                // On OK the rules are rebuilt from the passes. Each pass keeps only its first
                // selected column, and passes with no column selected are dropped. Sort gives
                // Ascending and any other operation gives Descending, so a pass with columns
                // [false, true, true] and SortDesc becomes a Descending rule on column 1. Rules
                // are only stored here; applySortRulesToolStripMenuItem_Click does the sorting.
                this.table.Body.SortRules.Clear();
                for (int i = 0; i < models.Count; i++)
                {
                    int index = -1;
                    for (int j = 0; j < models[i].SelectedColumns.Count; j++)
                        if (models[i].SelectedColumns[j])
                        {
                            index = j;
                            break;
                        }
                    if (index != -1)
                        this.table.Body.SortRules.Add(new Renlelia.Entities.Table.SortRule(models[i].Operation == Renlelia.Entities.TablePostOperation.Sort?Renlelia.Entities.Table.SortOrder.Ascending:Renlelia.Entities.Table.SortOrder.Descending, index));
                }
            }
        }

        private void viewToolStripMenuItem_MouseDown(object sender, MouseEventArgs e)
        {
            this.meterLineToolStripMenuItem.Checked=this.tableEditor.MeterLineShow;
            this.showFormulesToolStripMenuItem.Checked = this.tableEditor.ShowFormules;
        }

        /// <summary>
        /// Sorts the body by its stored rules, then reloads the row avatars and repaints; with no
        /// rules nothing happens.
        /// </summary>
        private void applySortRulesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.table.Body.SortRules.Count != 0)
            {
                this.table.Body.Sort();
                this.tableEditor.ReloadRowsAvatars();
                this.tableEditor.Refresh();
            }
        }

        /// <summary>
        /// Switches report mode, the state in which the body has a SelectionSetDataSource attached.
        /// The loop has an empty body: its increment sets enabled as soon as a
        /// SelectionSetDataSource is found, and the condition then stops it.
        /// </summary>
        private void reportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool enabled = false;
            for (int i = 0; !enabled && i < table.Body.DataSources.Count; enabled |= table.Body.DataSources[i] is SelectionSetDataSource, i++) ;
            if (enabled)
            {
                // Yes only detaches the last SelectionSetDataSource. No first turns that source's
                // rows into static copies and then detaches it. Any other result leaves the table
                // as it is.
                DialogResult dr = new ReportDisableDialog().ShowDialog();
                switch (dr)
                {
                    case DialogResult.Yes:
                        {
                            for (int i = table.Body.DataSources.Count; i-- > 0; )
                                if (table.Body.DataSources[i] is SelectionSetDataSource)
                                {
                                    table.Body.DeattachDataSource(i);
                                    break;
                                }
                            break;
                        }
                    case DialogResult.No:
                        {
                            SimpleDataSource clone = null;
                            // Finds the first SimpleDataSource, since the loop stops once clone is
                            // non-null. With none found, a new one is attached with the arguments
                            // 0 and the body's column count.
                            for (int i = 0; clone == null && i < table.Body.DataSources.Count; clone = table.Body.DataSources[i] as SimpleDataSource, i++) ;
                            if (clone == null)
                                table.Body.AttachDataSource(clone = new SimpleDataSource(0, table.Body.Columns.Count));

                            // Rows are walked from the bottom so inserting next to row i never
                            // shifts a row still waiting to be visited. A row is copied when it
                            // comes from a SelectionSetDataSource and does not have both
                            // DoNotPrint and DoNotMove set; a row with only one of the two flags
                            // is still copied.
                            for (int i = table.Body.Rows.Count; i-- > 0; )
                            {
                                if (
                                    table.Body.Rows[i].DataSourceRecord.Owner is SelectionSetDataSource
                                    && (table.Body.Rows[i].Options & (Renlelia.Entities.Table.RowOptions.DoNotPrint | Renlelia.Entities.Table.RowOptions.DoNotMove)) != (Renlelia.Entities.Table.RowOptions.DoNotPrint | Renlelia.Entities.Table.RowOptions.DoNotMove)
                                    )
                                {
                                    clone.InsertRow(i + 1);
                                    for (int j = 0; j < table.Body.Columns.Count; j++)
                                    {
                                        // The copy is written into the body's last row, Rows[Count
                                        // - 1], which the code treats as the row InsertRow just
                                        // added.
                                        Renlelia.Entities.Table.Cell toCell = table.Body.Rows[table.Body.Rows.Count - 1][j];
                                        Renlelia.Entities.Table.Cell fromCell = table.Body.Rows[i][j];
                                        // FrontValue is copied into BackValue, so the copy keeps
                                        // the value as displayed rather than what the source cell
                                        // stored; the format fields follow one by one.
                                        toCell.Content.BackValue = fromCell.Content.FrontValue;
                                        toCell.Format.BottomBorderColor = fromCell.Format.BottomBorderColor;
                                        toCell.Format.BottomBorderWeight = fromCell.Format.BottomBorderWeight;
                                        toCell.Format.ContentOrientation = fromCell.Format.ContentOrientation;
                                        toCell.Format.FillColor = fromCell.Format.FillColor;
                                        toCell.Format.HorizontalAlignment = fromCell.Format.HorizontalAlignment;
                                        toCell.Format.HorizontalIndent = fromCell.Format.HorizontalIndent;
                                        toCell.Format.HorizontalInscribe = fromCell.Format.HorizontalInscribe;
                                        toCell.Format.LeftBorderColor = fromCell.Format.LeftBorderColor;
                                        toCell.Format.LeftBorderWeight = fromCell.Format.LeftBorderWeight;
                                        toCell.Format.Oblique = fromCell.Format.Oblique;
                                        toCell.Format.RightBorderColor = fromCell.Format.RightBorderColor;
                                        toCell.Format.RightBorderWeight = fromCell.Format.RightBorderWeight;
                                        toCell.Format.Scale = fromCell.Format.Scale;
                                        toCell.Format.TextColor = fromCell.Format.TextColor;
                                        toCell.Format.TextSize = fromCell.Format.TextSize;
                                        toCell.Format.TextWeight = fromCell.Format.TextWeight;
                                        toCell.Format.TextWidth = fromCell.Format.TextWidth;
                                        toCell.Format.TopBorderColor = fromCell.Format.TopBorderColor;
                                        toCell.Format.TopBorderWeight = fromCell.Format.TopBorderWeight;
                                        toCell.Format.ValueFormat = fromCell.Format.ValueFormat;
                                        toCell.Format.VerticalAlignment = fromCell.Format.VerticalAlignment;
                                        toCell.Format.VerticalIndent = fromCell.Format.VerticalIndent;
                                        toCell.Format.VerticalInscribe = fromCell.Format.VerticalInscribe;
                                    }
                                    // Moves the new last row up one place at a time until it takes
                                    // index i, pushing the source row to i + 1. With 10 rows and i
                                    // = 4 the swaps run from (9, 8) down to (5, 4).
                                    for (int j = table.Body.Rows.Count; j-- > i + 1; )
                                        table.Body.Rows.Exchange(j, j - 1);
                                }
                            }
                            // With the copies in place, the last SelectionSetDataSource is
                            // detached.
                            for (int i = table.Body.DataSources.Count; i-- > 0; )
                                if (table.Body.DataSources[i] is SelectionSetDataSource)
                                {
                                    table.Body.DeattachDataSource(i);
                                    break;
                                }

                            break;
                        }
                    default:
                        break;
                }
            }
            else
            {
                // No report yet: a SelectionSetDataSourceConfigurator is shown docked in a modal
                // 400 by 500 form built here, with an OK button anchored to its bottom-right
                // corner.
                SelectionSetDataSourceConfigurator configurator = new SelectionSetDataSourceConfigurator(new SelectionSetDataSource(), false)
                {
                    Parent = new Form()
                    {
                        Size = new Size(400, 500),
                        MinimumSize = new Size(400, 300),
                        TopMost = true,
                        ShowInTaskbar = false,
                        StartPosition = FormStartPosition.CenterParent,
                        MinimizeBox = false,
                        CancelButton = new Button()
                    },
                    Dock = DockStyle.Fill
                };
                Form parentForm = configurator.Parent as Form;
                // DialogResult.OK on the button closes the modal form with OK. Making it the
                // AcceptButton lets Enter do the same, and BringToFront keeps it above the docked
                // configurator.
                Button okButton = new Button
                {
                    Text = "OK",
                    Parent = configurator.Parent,
                    Location = new Point(configurator.Parent.ClientSize.Width - 170, configurator.Parent.ClientSize.Height - 31),
                    Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                    DialogResult = DialogResult.OK
                };
                IButtonControl ac;
                parentForm.AcceptButton = ac = okButton;
                (ac as Button).BringToFront();
                if ((configurator.Parent as Form).ShowDialog() == DialogResult.OK)
                {
                    configurator.Accept();
                    SelectionSetDataSource dataSource = configurator.DataSource;
                    // The source is attached, and the editor reloaded, only when its template size
                    // is positive and it has at least one record; otherwise the configured source
                    // is not used.
                    if (dataSource.TemplateSize > 0 && dataSource.Records.Count > 0)
                    {
                        table.Body.AttachDataSource(dataSource);
                        tableEditor.Reload();
                    }
                }
            }
            this.Refresh();
        }

        /// <summary>
        /// The sort and sum buttons act on the current selection through TableEditor.
        /// </summary>
        private void ascendingToolStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.SortSelectionAscending();
        }

        private void descendingToolStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.SortSelectionDescending();
        }

        private void sumToolStripButton_Click(object sender, EventArgs e)
        {
            this.tableEditor.Autosum();
        }
    }
}
