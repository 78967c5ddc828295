/*
 * Builds an owner-drawn property editor for one object or for several objects at once. Setting
 * SelectedObject or SelectedObjects calls Initialize, which clears the old rows and reads each
 * object's descriptors through TypeDescriptor. It then sorts and filters them and adds a row with
 * a fitting editor to a per-category McsVirtualControlsGrid. Nested object values become composite
 * rows, and their members are added recursively up to MandatoryNestedLevel. Categories share
 * panelProp's control collection and are stacked by summing their GridHeight, and RedrawGrid
 * paints them all into a fresh bitmap used as panelProp's Image. Mouse handlers drag the column
 * split, open nested rows and pick the active row, and editor changes are written back to every
 * owner and then up through parent rows.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using Pelvira.Controls.McsPropertyGrid.Secondary;


#endregion using directives

#region

namespace Pelvira.Controls.McsPropertyGrid.Base {
	/// <summary>
	/// Property grid control.
	/// </summary>
	public partial class McsPropertyGrid : UserControl {
		#region Fields

		private bool _ignoreBrowsableAttribute;
		private bool _isUITypeEditorsEnabled;
		/// <summary>
		/// Nested values are expanded only while the current level is below this; with the
		/// constructor's value of 1, top-level object values show one level of children and no
		/// deeper.
		/// </summary>
		private uint _mandatoryNestedLevel;
		private object _selectedObject;
		/// <summary>
		/// Always the array that Initialize works on; a single SelectedObject is wrapped into a
		/// one-element array here.
		/// </summary>
		private object[] _selectedObjects;
		// object which gives us properties
		private List<string> _targetPropertiesNames;
		// list of names of needed parameters
		// List of categories with properties grids
		private List<McsVirtualControlsGrid> _categories;
		// This panel shows cursor when we move split line
		private Panel _splitPanel;
		/// <summary>
		/// True from a mouse down within 3 px of the split line until the next mouse up, leave or
		/// enter on panelProp.
		/// </summary>
		private bool _splitStarted;
		private bool _displayCategories;
		/// <summary>
		/// X position of the split between names and values, in panelProp pixels.
		/// </summary>
		private int _leftSide;
		private bool _multiselect;

		private Pen _drawPen;
		private Pen _drawPenMiddleLine;

		/// <summary>
		/// Clicks with 0 &lt; X &lt; 11 (X &lt; _extendingZone + 1) open or close nested rows.
		/// </summary>
		private int _extendingZone = 10;

		private int _lastCoordX;
		/// <summary>
		/// panelProp width at the last ResizeGrid, used to move the split by a share of the width
		/// change.
		/// </summary>
		private int _lastPanelSizeX;
		/// <summary>
		/// panelProp width at the last Panel1 paint; a difference triggers ResizeGrid and a redraw.
		/// </summary>
		private int _lastPanelWidth;
		/// <summary>
		/// Deepest nesting level reached while adding rows; FindChildsForParents walks levels 0
		/// through this value.
		/// </summary>
		private int _maxNestedLevel;
		/// <summary>
		/// Running index handed to each new row; it grows only when AddRow returns a row.
		/// </summary>
		private int _rowCount;
		/// <summary>
		/// Fallback category for properties whose category comes back null.
		/// </summary>
		private string _standartCategoryName = "Misc";
		/// <summary>
		/// Name of the single untitled category used when DisplayCategories is false.
		/// </summary>
		private string _OneCategoryName = "";
		/// <summary>
		/// Share of panel width given to the left column and to each width change; e.g. width 314
		/// gives (int)(314 * 0.47058824) = 147.
		/// </summary>
		private float _widthConvertCoef;

		/// <summary>
		/// SplitGrid refuses any left column narrower than this.
		/// </summary>
		private int _minimumLeftSize = 30;

		private bool _categoriesEnabledButtonVisible;

		private Brush _activeRowBrush = Brushes.LightSteelBlue;
		private Color _activeRowColor = Color.LightSteelBlue;

		private bool _useOnlyTargetProperties;

		private Brush _extendedZoneBrush = Brushes.Lavender;
		private Color _titleColor = Color.Lavender;


		/// <summary>
		/// Compared with comboBoxSorting.Text; any text equal to neither sign is treated as a user
		/// sorting rule.
		/// </summary>
		private string _sortingSignDefault = "default (abc)";
		private string _noSortingSign = "no sorting";

		private IContainer components;
		private ToolStrip toolStrip1;
		private ToolStripButton CategoryBtn;
		private RichTextBox richTextBoxDescription;
		private SplitContainer splitContainer_MainForm;
		private PictureBox panelProp;
		private ToolStripLabel toolStripLabel1;
		private ToolStripComboBox comboBoxSorting;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		public static int _standartControlHeight = 20;
		#endregion

		#region Protected Functions

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(McsPropertyGrid));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.CategoryBtn = new System.Windows.Forms.ToolStripButton();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.comboBoxSorting = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.splitContainer_MainForm = new System.Windows.Forms.SplitContainer();
			this.panelProp = new System.Windows.Forms.PictureBox();
			this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.splitContainer_MainForm.Panel1.SuspendLayout();
			this.splitContainer_MainForm.Panel2.SuspendLayout();
			this.splitContainer_MainForm.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelProp)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CategoryBtn,
            this.toolStripLabel1,
            this.comboBoxSorting,
            this.toolStripButton1,
            this.toolStripButton2});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(322, 25);
			this.toolStrip1.TabIndex = 9;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// CategoryBtn
			// 
			this.CategoryBtn.Checked = true;
			this.CategoryBtn.CheckState = System.Windows.Forms.CheckState.Checked;
			this.CategoryBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.CategoryBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.CategoryBtn.Name = "CategoryBtn";
			this.CategoryBtn.Size = new System.Drawing.Size(67, 22);
			this.CategoryBtn.Text = "Categories";
			this.CategoryBtn.Click += new System.EventHandler(this.CategoryBtn_Click);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(54, 22);
			this.toolStripLabel1.Text = "Sort rule:";
			// 
			// comboBoxSorting
			// 
			this.comboBoxSorting.Items.AddRange(new object[] {
            "abc",
            "default"});
			this.comboBoxSorting.Name = "comboBoxSorting";
			this.comboBoxSorting.Size = new System.Drawing.Size(100, 25);
			this.comboBoxSorting.Text = "default";
			this.comboBoxSorting.SelectedIndexChanged += new System.EventHandler(this.comboBoxSorting_SelectedIndexChanged);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(47, 22);
			this.toolStripButton1.Text = "Reload";
			this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// splitContainer_MainForm
			// 
			this.splitContainer_MainForm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer_MainForm.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer_MainForm.Location = new System.Drawing.Point(0, 28);
			this.splitContainer_MainForm.Margin = new System.Windows.Forms.Padding(0);
			this.splitContainer_MainForm.Name = "splitContainer_MainForm";
			this.splitContainer_MainForm.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer_MainForm.Panel1
			// 
			this.splitContainer_MainForm.Panel1.AutoScroll = true;
			this.splitContainer_MainForm.Panel1.BackColor = System.Drawing.SystemColors.Window;
			this.splitContainer_MainForm.Panel1.Controls.Add(this.panelProp);
			this.splitContainer_MainForm.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer_MainForm_Panel1_Paint);
			// 
			// splitContainer_MainForm.Panel2
			// 
			this.splitContainer_MainForm.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer_MainForm.Panel2.Controls.Add(this.richTextBoxDescription);
			this.splitContainer_MainForm.Size = new System.Drawing.Size(322, 243);
			this.splitContainer_MainForm.SplitterDistance = 195;
			this.splitContainer_MainForm.SplitterWidth = 2;
			this.splitContainer_MainForm.TabIndex = 12;
			// 
			// panelProp
			// 
			this.panelProp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelProp.Location = new System.Drawing.Point(0, 0);
			this.panelProp.Margin = new System.Windows.Forms.Padding(0);
			this.panelProp.Name = "panelProp";
			this.panelProp.Size = new System.Drawing.Size(314, 183);
			this.panelProp.TabIndex = 0;
			this.panelProp.TabStop = false;
			this.panelProp.MouseLeave += new System.EventHandler(this.panelProp_MouseLeave);
			this.panelProp.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelProp_MouseMove);
			this.panelProp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelProp_MouseDown);
			this.panelProp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelProp_MouseUp);
			this.panelProp.MouseEnter += new System.EventHandler(this.panelProp_MouseEnter);
			// 
			// richTextBoxDescription
			// 
			this.richTextBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.richTextBoxDescription.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBoxDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBoxDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.richTextBoxDescription.Location = new System.Drawing.Point(3, 3);
			this.richTextBoxDescription.Name = "richTextBoxDescription";
			this.richTextBoxDescription.ReadOnly = true;
			this.richTextBoxDescription.Size = new System.Drawing.Size(314, 38);
			this.richTextBoxDescription.TabIndex = 1;
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton2.Text = "toolStripButton2";
			// 
			// McsPropertyGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.splitContainer_MainForm);
			this.Controls.Add(this.toolStrip1);
			this.DoubleBuffered = true;
			this.Name = "McsPropertyGrid";
			this.Size = new System.Drawing.Size(322, 271);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.splitContainer_MainForm.Panel1.ResumeLayout(false);
			this.splitContainer_MainForm.Panel2.ResumeLayout(false);
			this.splitContainer_MainForm.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelProp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion



		#region Init

		/// <summary>
		/// Sets the selected object to edit properties of
		/// </summary>
		[Category("Data")]
		public object SelectedObject {
			get { return _selectedObject; }
			set {
				// Assigning null only stores it and rebuilds nothing, so the rows of the previous
				// object stay on screen.
				_selectedObject = value;
                if (_selectedObject != null)
                {
                    // Single selection turns multiselect off before the rebuild, so
                    // IsPropertyCommon looks at one owner only.
                    _multiselect = false;
                    _selectedObjects = null;
                    _selectedObjects = new object[1];
                    _selectedObjects[0] = _selectedObject;
                    Initialize(ref _selectedObjects);
                }
			}
		}

		[Category("Data")]
		public object[] SelectedObjects {
			get { return _selectedObjects; }
			set {
				// A null or empty array is stored but triggers no rebuild; otherwise the first
				// element becomes _selectedObject so redraw checks and the SelectedObject getter
				// see it.
				_selectedObjects = value;
			    if (_selectedObjects != null && _selectedObjects.Length > 0)
			    {
			        _multiselect = true;
			        _selectedObject = _selectedObjects[0];
			        Initialize(ref _selectedObjects);
			    }
			}
		}

		[Category("Data")]
		public List<string> TargetPropertiesNames {
			// Consulted by IsPropertyMustBeUsed only when UseOnlyTargetProperties is set, and only
			// for top-level properties; the list is kept by reference.
			get { return _targetPropertiesNames; }
			set { _targetPropertiesNames = value; }
		}


		/// <summary>
		/// Determines whether the Browsable attribute attached to a Property has precedence
		/// </summary>
		[Category("Behavior")]
		public bool IgnoreBrowsableAttribute {
			get { return _ignoreBrowsableAttribute; }
			set { _ignoreBrowsableAttribute = value; }
		}

		/// <summary>
		/// Determines whether UITypeEditor editors which have access to outer form (for example - image) are enabled
		/// </summary>
		[Category("Behavior")]
		public bool IsUITypeEditorsEnabled {
			get { return _isUITypeEditorsEnabled; }
			set { _isUITypeEditorsEnabled = value; }
		}

		/// <summary>
		/// Displays or hides Categories
		/// </summary>
		[Category("Behavior")]
		public bool DisplayCategories {
			get { return _displayCategories; }
			set {
				// Only stores the flag and syncs the toolbar button; callers reassign
				// SelectedObject to rebuild rows.
				_displayCategories = value;
				CategoryBtn.Checked = value;
			}
		}

		/// <summary>
		/// Determines the number of nested properties that you will see in the property grid.
		/// </summary>
		[Category("Behavior")]
		public uint MandatoryNestedLevel {
			get { return _mandatoryNestedLevel; }
			set { _mandatoryNestedLevel = value; }
		}

        /// <summary>
        /// Determines rows to be added to the property grid.
        /// </summary>
        [Category("Behavior")]
        public bool UseOnlyTargetProperties 
        {
            get { return _useOnlyTargetProperties; }
            set { _useOnlyTargetProperties = value; }
        }

		/// <summary>
		/// Determines how the grid show rows.
		/// </summary>
		[Category("Behavior")]
		public PropertySort PropertySort {
			get {
				// Derived from two inputs: the categories flag and whether the combo shows the
				// default sign; a custom rule text reports as Categorized or NoSort.
				if (DisplayCategories) {
					if (comboBoxSorting.Text == _sortingSignDefault) {
						return PropertySort.CategorizedAlphabetical;
					}
					return PropertySort.Categorized;
				}
				if (comboBoxSorting.Text == _sortingSignDefault) {
					return PropertySort.Alphabetical;
				}
				return PropertySort.NoSort;
			}
			set {
				// Each branch sets both SelectedItem and Text so that the combo's text, which
				// drives sorting, matches the sign.
				if (value == PropertySort.NoSort) {
					DisplayCategories = false;
					comboBoxSorting.SelectedItem = _noSortingSign;
					comboBoxSorting.Text = _noSortingSign;
				}
				if (value == PropertySort.Categorized) {
					DisplayCategories = true;
					comboBoxSorting.SelectedItem = _noSortingSign;
					comboBoxSorting.Text = _noSortingSign;
				}
				if (value == PropertySort.Alphabetical) {
					DisplayCategories = false;
					comboBoxSorting.SelectedItem = _sortingSignDefault;
					comboBoxSorting.Text = _sortingSignDefault;
				}
				if (value == PropertySort.CategorizedAlphabetical) {
					DisplayCategories = true;
					comboBoxSorting.SelectedItem = _sortingSignDefault;
					comboBoxSorting.Text = _sortingSignDefault;
				}
				// Rebuilds the rows under the new sort; while _selectedObject is null this does
				// nothing.
				SelectedObject = _selectedObject;
			}
		}

		/// <summary>
		/// Sets the length of left column. If header or minimal value is less than 0
		/// </summary>
		[Category("Appearance")]
		public int LeftColumnSize {
			get { return _leftSide; }
			set {
				// Non-positive values are ignored and SplitGrid rejects values under 30 or when no
				// categories exist; the grid is redrawn in every case.
				if (value > 0) {
					if (SplitGrid(value)) {
						_leftSide = value;
					}
				}
				RedrawGrid(true);
			}
		}

		/// <summary>
		/// Displays or hides Toobar
		/// </summary>
		[Category("Appearance")]
		public bool ToolbarVisible {
			get { return toolStrip1.Visible; }
			set {
				toolStrip1.Visible = value;
				// Moves the grid area right under the toolbar or up to the top, since the split
				// container does not dock.
				if (value) {
					splitContainer_MainForm.Top = toolStrip1.Top + toolStrip1.Height;
				} else {
					splitContainer_MainForm.Top = 0;
				}
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Displays or hides Help window
		/// </summary>
		[Category("Appearance")]
		public bool HelpVisible {
			get
			{
                // The help box lives in Panel2 of the split container, so visibility maps to
                // collapsing that panel.
                return !splitContainer_MainForm.Panel2Collapsed;
			}
			set {
				if (value) {
					splitContainer_MainForm.Panel2Collapsed = false;
				} else {
					splitContainer_MainForm.Panel2Collapsed = true;
				}
			}
		}

		/// <summary>
		/// Displays or hides Categories enabled buttons
		/// </summary>
		[Category("Appearance")]
		public bool CategoriesEnabledButtonVisible {
			get { return _categoriesEnabledButtonVisible; }
			set {
				_categoriesEnabledButtonVisible = value;
				// Applies to categories that already exist; categories created later get the flag
				// through CreateCategory.
				if (_categories != null) {
					for (int i = 0; i < _categories.Count; i++) {
						_categories[i].SetTitleCheckBoxVisible(value);
					}
				}
			}
		}

		/// <summary>
		/// Sets color of active row
		/// </summary>
		[Category("Appearance")]
		public Brush ActiveRowBrush {
			get { return _activeRowBrush; }
			set {
				// A null brush is ignored, yet the grid is still redrawn when an object is
				// selected.
				if (value != null) {
					_activeRowBrush = value;
				}
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Sets extending zone brush
		/// </summary>
		[Category("Appearance")]
		public Brush ExtendedZoneBrush {
			get { return _extendedZoneBrush; }
			set {
				if (value != null) {
					_extendedZoneBrush = value;
				}
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}


		/// <summary>
		/// Sets the table lines pen
		/// </summary>
		[Category("Appearance")]
		public Pen LinePen {
			get { return _drawPen; }
			set {
				// Unlike the other appearance setters, a null pen skips the redraw as well.
				if (value != null) {
					_drawPen = value;
					if (_selectedObject != null) {
						RedrawGrid(true);
					}
				}
			}
		}

		/// <summary>
		/// Sets the middle line (between title and values) pen
		/// </summary>
		[Category("Appearance")]
		public Pen MiddleLinePen {
			get { return _drawPenMiddleLine; }
			set {
				if (value != null) {
					_drawPenMiddleLine = value;
				}
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Sets the category title background color
		/// </summary>
		[Category("Appearance")]
		public Color CategoryTitleColor {
			get { return _titleColor; }
			set {
				_titleColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Main Panel Color
		/// </summary>
		[Category("Appearance")]
		public Color MainPanelColor {
			get { return panelProp.BackColor; }
			set {
				panelProp.BackColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the main panel border color
		/// </summary>
		[Category("Appearance")]
		public Color MainPanelBorderColor {
			get { return splitContainer_MainForm.Panel1.BackColor; }
			set {
				splitContainer_MainForm.Panel1.BackColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the description PANEL BORDER Color
		/// </summary>
		[Category("Appearance")]
		public Color DescriptionPanelBorderColor {
			get { return splitContainer_MainForm.Panel2.BackColor; }
			set {
				splitContainer_MainForm.Panel2.BackColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the description PANEL Color
		/// </summary>
		[Category("Appearance")]
		public Color DescriptionPanelColor {
			get { return richTextBoxDescription.BackColor; }
			set {
				richTextBoxDescription.BackColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		///<summary>
		/// Gets or sets the toolbar Color
		///</summary>
		[Category("Appearance")]
		public Color ToolBarColor {
			get { return toolStrip1.BackColor; }
			set {
				toolStrip1.BackColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the current active row Color
		/// </summary>
		[Category("Appearance")]
		public Color ActiveRowColor {
			get { return _activeRowColor; }
			set {
				_activeRowColor = value;
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Line Color
		/// </summary>
		[Category("Appearance")]
		public Color LineColor {
			get { return _drawPen.Color; }
			set {
				// A new Pen is made on each assignment; the getter reads the color back from
				// _drawPen.
				_drawPen = null;
				_drawPen = new Pen(value);
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Middle Line Color
		/// </summary>
		[Category("Appearance")]
		public Color MiddleLineColor {
			get { return _drawPenMiddleLine.Color; }
			set {
				_drawPenMiddleLine = null;
				_drawPenMiddleLine = new Pen(value);
				if (_selectedObject != null) {
					RedrawGrid(true);
				}
			}
		}

		#endregion Init

		#region Public Functions

		///<summary>
        /// Happens when category is enabled/disabled
		///</summary>
		public delegate void CategoryEnabledChangedEventHandler(object sender, CategoryEventArgs e);

		///<summary>
		/// Happens when category is enabled/disabled
		///</summary>
		public event CategoryEnabledChangedEventHandler CategoryEnabled;

		///<summary>
		/// Calls when the category is enabled/disabled
		///<param name="categoryName">category name</param>
		///<param name="isEnabled">category enabled/disabled</param>
		///</summary>
		public virtual void OnCategoryEnabledChangedEvent(string categoryName, bool isEnabled) {
			// Fills the nested CategoryIndex of the arguments; the event is raised only when
			// someone has subscribed.
			CategoryEventArgs e = new CategoryEventArgs();
			e._categoryIndex._categoryName = categoryName;
			e._categoryIndex._isEnabled = isEnabled;
			if (CategoryEnabled != null) {
                CategoryEnabled(this, e);
			}
		}

		///<summary>
		/// Happens when control value is changed
		///</summary>
		public event PropertyValueChangedEventHandler PropertyValueChanged;

		///<summary>
        /// Calls when a control value is changed
		///<param name="row">the value row</param>
		///<param name="oldValue">old value</param>
		///</summary>
		public virtual void OnPropertyValueChangedEvent(McsVirtualControlsGridRow row, object oldValue) {
			// Raises the public event first, then OnPropertiesValueChanged with the same row and
			// old value.
			PropertyValueChangedEventArgs e = new PropertyValueChangedEventArgs(row, oldValue);
			if (PropertyValueChanged != null) {
				PropertyValueChanged(this, e);
			}
			OnPropertiesValueChanged(row, oldValue);
		}

		/// <summary>
        /// Checks whether a category is enabled
		/// </summary>
		/// <param name="categoryName">the category name</param>
		/// <returns>1 - enabled, 0 - disabled, -1 - category name not found</returns>
		public int IsCategoryEnabled(string categoryName) {
			// Tri-state result from an exact, case-sensitive name match: -1 when no category has
			// that name.
			int categoryNum = FindCategoryNumber(categoryName);
			if (categoryNum < 0) {
				return -1;
			}
			if (_categories[categoryNum].IsEnabled()) {
				return 1;
			}
			return 0;
		}

		/// <summary>
        /// Enables or disables a category
		/// </summary>
		/// <param name="categoryName">the category name</param>
		/// <param name="isEnabled">enabled/disabled</param>
		/// <returns>true if done, false if category name not found</returns>
		public bool SetCategoryEnabled(string categoryName, bool isEnabled) {
			// Calls SetEnabled on the category and then raises CategoryEnabled with the requested
			// state.
			int categoryNum = FindCategoryNumber(categoryName);
			if (categoryNum < 0) {
				return false;
			}
			_categories[categoryNum].SetEnabled(isEnabled);
			OnCategoryEnabledChangedEvent(categoryName, isEnabled);
			return true;
		}

		/// <summary>
		/// Returns a list of categories
		/// </summary>
		public List<CategoryIndex> GetCategoryIndexes() {
			// Snapshot of names and enabled flags in display order; later changes to the grid do
			// not update it.
			List<CategoryIndex> indexes = new List<CategoryIndex>();
			for (int i = 0; i < _categories.Count; i++) {
				CategoryIndex ix = new CategoryIndex();
				ix._categoryName = _categories[i].GetCategoryName();
				ix._isEnabled = _categories[i].IsEnabled();
				indexes.Add(ix);
			}
			return indexes;
		}

		#endregion Public Functions

		#region Private Functions

		/// <summary>
		/// Constructor
		/// </summary>
		public McsPropertyGrid() {
			// Must run first, since the property setters below touch CategoryBtn, comboBoxSorting,
			// toolStrip1 and the split container.
			InitializeComponent();

			// Created before the setters below, which read _categories when redrawing or resizing.
			_categories = new List<McsVirtualControlsGrid>();

			_splitStarted = false;

			_leftSide = 10;

			_drawPen = Pens.WhiteSmoke;
			_drawPenMiddleLine = Pens.LightGray;

			_lastCoordX = 0;
			_lastPanelSizeX = splitContainer_MainForm.Panel1.Width;
			_lastPanelWidth = splitContainer_MainForm.Panel1.Width;
			_maxNestedLevel = 0;
			_rowCount = 0;
			_widthConvertCoef = 0.47058824F;

			MandatoryNestedLevel = 1;
			IsUITypeEditorsEnabled = true;
			IgnoreBrowsableAttribute = false;
			SetStyle(ControlStyles.ResizeRedraw, true);
			DisplayCategories = true;
			// Replaces the designer's combo items with the two signs; index 0 selects default
			// alphabetical sorting.
			comboBoxSorting.Items.Clear();
			comboBoxSorting.Items.Add(_sortingSignDefault);
			comboBoxSorting.Items.Add(_noSortingSign);
			comboBoxSorting.SelectedIndex = 0;
            UseOnlyTargetProperties = false;
			ToolbarVisible = true;
            // Sets the categories flag and combo text; _selectedObject is still null here, so no
            // rows are built.
            PropertySort = PropertySort.CategorizedAlphabetical;

			_multiselect = false;
			HelpVisible = true;

			// Gray 3 px strip shown while the split line is dragged; it is added to panelProp only
			// when needed.
			_splitPanel = new Panel();
			_splitPanel.BackColor = Color.Gray;
			_splitPanel.Visible = false;

			CategoriesEnabledButtonVisible = false;
		}

		/// <summary>
		/// Reads the value across all owners, sets up the editor with it, and adds a row to the
		/// category from GetCategoryNumber, which may create that category. It then restacks: it
		/// sums heights up to and including this category and moves each later one below. Example:
		/// heights 60 (after the add), 60 and 20 give Y = 60 and 120 for categories 1 and 2. With
		/// categories hidden the row goes to category 0, whose name is empty. The real name is then
		/// usually not found (-1), so the first loop is skipped and every category is restacked
		/// from 0.
		/// </summary>
		private McsVirtualControlsGridRow AddProperty(PropertyDescriptor[] properties, ref object[] propertyOwners, ref IMcsPropertyEditor editor, int nestedLevel, McsVirtualControlsGridRow parentRow, bool hasChilds, string categoryName, int editorIndex) {
			object value = McsTypeConverterManager.GetValue(properties, propertyOwners);
			object owner = propertyOwners[0];
			// set values of variables in the editor which we create instead of the typeeditor.
			editor.InitializeControlVariable(value, McsTypeConverterManager.GetType((properties[0]), owner));

			editor.BackColor = panelProp.BackColor;

			string realCategoryName = categoryName;
			McsVirtualControlsGridRow res = _categories[GetCategoryNumber(categoryName)].AddRow(properties, editor, panelProp.Controls, parentRow,
				nestedLevel, hasChilds, ref propertyOwners, editor.BackColor, _rowCount, editorIndex);


			// built a new category heignt
			int curH = 0;
			for (int i = 0; i <= (FindCategoryNumber(realCategoryName)); i++) {
				curH = curH + _categories[i].GridHeight();
			}

			// move the next categories
			for (int i = (FindCategoryNumber(realCategoryName) + 1); i < _categories.Count; i++) {
				_categories[i].SetY(curH);
				curH = curH + _categories[i].GridHeight();
			}

			// Editor and row events are hooked only for rows AddRow actually created; a null row
			// gets no handlers.
			if (res != null) {
				_rowCount++;
				// call all events when there is a need in it
				editor.TargetPropertyChanged += TargetPropertyChanged;
				res.MouseDown += RowMouseDown;
			}
			return res;
		}

		private McsVirtualControlsGridRow AddEnum(PropertyDescriptor[] properties, ref object[] propertyOwners, ref IMcsPropertyEditor editor, int nestedLevel, McsVirtualControlsGridRow parentRow, bool hasChilds, string categoryName, int editorIndex) {
			// Uses the owner and descriptor at editorIndex to list the enum's values into the
			// editor's combo box, then adds the row as usual.
			object owner = propertyOwners[editorIndex];
			// Creates an arrey for values of enumeration
			Array actualValues = Enum.GetValues((McsTypeConverterManager.GetType((properties[editorIndex]), owner)));
			// set values of variables in the editor which we create instead of the typeeditor.
			editor.InitializeIfComboBox(actualValues);
			return AddProperty(properties, ref propertyOwners, ref editor, nestedLevel, parentRow, hasChilds, categoryName, editorIndex);
		}

		/// <summary>
		/// The first category that claims the Y coordinate wins; every category after it has its
		/// last-active flag cleared.
		/// </summary>
		private McsVirtualControlsGridRow SetActiveRowByCoordinate(int coordY) {
			if (_categories == null) {
				return null;
			}
			if (_categories.Count == 0) {
				return null;
			}
			McsVirtualControlsGridRow returnRow = null;
			for (int i = 0; i < _categories.Count; i++) {
				returnRow = _categories[i].SetActiveRowByCoordinate(coordY);
				if (returnRow != null) {
					for (int j = i + 1; j < _categories.Count; j++) {
						_categories[j].SetLastActiveFalse();
					}
					return returnRow;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first non-empty descriptor array for the control; if none is found, the
		/// result from the last category is returned as is.
		/// </summary>
		private PropertyDescriptor[] GetProperties(Control control) {
			PropertyDescriptor[] res = null;
			for (int i = 0; i < _categories.Count; i++) {
				res = _categories[i].GetProperties(control);
				if ((res != null) && (res.Length > 0)) {
					return res;
				}
			}
			return res;
		}

		private McsVirtualControlsGridRow GetRow(Control control) {
			McsVirtualControlsGridRow row = null;
			for (int i = 0; i < _categories.Count; i++) {
				row = _categories[i].GetRow(control);
				if (row != null) {
					return row;
				}
			}
			return null;
		}

		private object GetPropertyOwners(Control control) {
			object[] res = null;
			for (int i = 0; i < _categories.Count; i++) {
				res = _categories[i].GetPropertyOwners(control);
				if (res != null) {
					return res;
				}
			}
			return res;
		}

		/// <summary>
		/// Writes newVal to every owner unless the property is read-only. For each owner actually
		/// modified it raises the change event with that owner's old value. It then recurses into
		/// the parent row with the first owner as the new value. This writes a changed member back
		/// into its container. Example: editing X of a Point property sets X on the Point owner,
		/// then the parent row assigns that Point to the outer object. Recursion stops when the
		/// parent row is null.
		/// </summary>
		private void SetPropertyValue(McsVirtualControlsGridRow row, object newVal) {
			if (row == null) {
				return;
			}
			PropertyDescriptor[] properties = row.GetProperties();
			object[] oldOwners = row.GetPropertyOwners();
			// if property exists
			if ((properties != null) && (oldOwners != null) && (properties.Length > 0) && (oldOwners.Length > 0)) {
				if (!McsPropertyManager.IsReadOnly(ref properties)) {
					// get the value from an object
					object[] oldValues = McsTypeConverterManager.GetValues(properties, oldOwners);
					// change property value
					bool[] modified = McsTypeConverterManager.SetVavues(properties, oldOwners, newVal);
					// for each owner
					for (int i = 0; i < oldOwners.Length; i++) {
						// if value has been modified
						if (modified[i]) {
							OnPropertyValueChangedEvent(row.GetRowWithActiveProperty(i), oldValues[i]);
						}
					}
				}
			}
			// we need the value of object, because the value of structure does not change without " =" yet
			object newOwner = oldOwners[0];
			SetPropertyValue(row.GetParentRow(), newOwner);
		}

		private void SetPropertyValue(IMcsPropertyEditor editor) {
			// The editor is matched to its row through its target control; the editor's
			// TargetProperty is the value to write.
			McsVirtualControlsGridRow row = GetRow(editor.GetTargetControl());
			if (GetRow(editor.GetTargetControl()) == null) {
				return;
			}
			object newOwner = editor.TargetProperty;

			int curNestedLevel = row.GetNestedLevel();
			SetPropertyValue(row, newOwner);
		}

		private void RefreshControls() {
			for (int catNum = 0; catNum < _categories.Count; catNum++) {
				_categories[catNum].RefreshControls();
			}
		}

		/// <summary>
		/// Checks run in order: hidden by IsPropertyInvisible, design-time only, not browsable
		/// unless IgnoreBrowsableAttribute. The target-name list then applies only at level 0, so
		/// nested members always pass. With UseOnlyTargetProperties set and a null list, no
		/// top-level property is shown.
		/// </summary>
		private bool IsPropertyMustBeUsed(PropertyDescriptor property, int nestedLevel) {
			if (IsPropertyInvisible(property, nestedLevel)) {
				return false;
			}
			if (property.DesignTimeOnly == false) {
				if ((property.IsBrowsable) || (IgnoreBrowsableAttribute)) {
				    if (!UseOnlyTargetProperties)
					{
						return true;
					}
					if (nestedLevel > 0) {
						return true;
					}
					if (_targetPropertiesNames == null) {
						return false;
					}
					for (int i = 0; i < _targetPropertiesNames.Count; i++) {
						if (property.Name == _targetPropertiesNames[i]) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// First exact, case-sensitive match, or -1.
		/// </summary>
		private int FindCategoryNumber(string categoryName) {
			for (int i = 0; i < _categories.Count; i++) {
				if (_categories[i].GetCategoryName() == categoryName) {
					return i;
				}
			}
			return -1;
		}

		private void CreateCategory(string categoryName, bool isNoTitle) {
			// A new category starts at Y equal to the current total height, i.e. below all
			// existing ones.
			_categories.Add(new McsVirtualControlsGrid(categoryName, 0, FullGridHeight(), panelProp.Width,
			                                           panelProp.Controls, _titleColor, isNoTitle, _categoriesEnabledButtonVisible));
			// Clicking a category header toggles it through gridControls_MouseDown.
			_categories[_categories.Count - 1].MouseDown += gridControls_MouseDown;
		}
		private int GetCategoryNumber(string categoryName) {
			// if categories don not have to be displayed
			if (!DisplayCategories) {
				if (_categories.Count == 0) {
					CreateCategory(_OneCategoryName, true);
				}
				return 0;
			}
			// if there is a category already
			int i = FindCategoryNumber(categoryName);
			if (i > -1) {
				return i;
			}
			// in the rest of cases. Create a new category and return its index.
			CreateCategory(categoryName, false);
			return _categories.Count - 1;
		}

		private string GetCategoryName(List<PropertyDescriptor> propertyes) {
			// McsPropertyManager picks the category from the descriptors; null falls back to
			// "Misc".
			string name = McsPropertyManager.GetCategory(propertyes);
			if (name == null) {
				return _standartCategoryName;
			}
			return name;
		}

		private void RedrawGrid(bool fillColor) {
			// The previous bitmap is detached and disposed before a new one of the panel's current
			// size replaces it.
			Image oldImage = panelProp.Image;
			panelProp.Image = null;
			if (oldImage != null) {
				oldImage.Dispose();
			}
			panelProp.Image = new Bitmap(panelProp.Width, panelProp.Height);
			System.Drawing.Graphics buffer = System.Drawing.Graphics.FromImage(panelProp.Image);
			// Without fillColor the new bitmap stays transparent under the grid lines.
			if (fillColor) {
				buffer.Clear(panelProp.BackColor);
			}
			if (_categories != null) {
				for (int i = 0; i < _categories.Count; i++) {
					_categories[i].DrawGrid(buffer, _drawPen, false, _drawPenMiddleLine, _extendedZoneBrush, _activeRowBrush, _activeRowColor);
				}
			}
			buffer.Dispose();
		}

		private int FullGridHeight() {
			int res = 0;
			for (int i = 0; i < _categories.Count; i++) {
				res = res + _categories[i].GridHeight();
			}
			return res;
		}

		private bool ResizeGrid() {
			if (_categories == null) {
				return false;
			}
			// Moves the split by a share of the width change; e.g. _leftSide 147 and width 314
			// growing to 414 gives 147 + (int)(100 * 0.4706) = 194.
			int newLeftSize = _leftSide + ((int)((panelProp.Width - _lastPanelSizeX) * _widthConvertCoef));
			// Recorded even when SplitGrid rejects the new size, so the next resize measures from
			// this width.
			_lastPanelSizeX = panelProp.Width;
			if (SplitGrid(newLeftSize)) {
				_leftSide = newLeftSize;
				return true;
			}
			return false;
		}

		// This function draw vertical split line
		private void DrawSplitLine(int x, int y) {
			// Added only while hidden, because ClearProperties clears panelProp's controls, which
			// also removes this panel.
			if (!_splitPanel.Visible) {
				panelProp.Controls.Add(_splitPanel);
			}
			_splitPanel.Height = panelProp.Height;
			_splitPanel.Width = 3;
			_splitPanel.Left = x;
			_splitPanel.Top = 0;
			_splitPanel.Visible = true;
			// Kept above the row editors so the dragged line is not hidden behind them.
			_splitPanel.BringToFront();
			_lastCoordX = x;
		}

		// Set same width of left column for all grids
		private bool SplitGrid(int leftSide) {
			if (_categories == null) {
				return false;
			}
			if (_categories.Count == 0) {
				return false;
			}
			// Rejected sizes leave every category's current split unchanged; callers then keep
			// their old _leftSide.
			if (leftSide < _minimumLeftSize) {
				return false;
			}
			for (int i = 0; i < _categories.Count; i++) {
				_categories[i].SplitRows(leftSide, panelProp.Width);
			}
			return true;
		}

		// open or close child rows if parent row was clicked
		private bool SetNestedOpened(int y) {
			// Only the first category that reacts to Y toggles its nested rows; then all
			// categories are restacked from 0, since the heights may have changed.
			int curH = 0;
			bool nowOpened = false;
			for (int i = 0; i < _categories.Count; i++) {
				if (_categories[i].SetNestedOpened(y)) {
					nowOpened = true;
					break;
				}
			}
			// move categories with rows a there is a need in it after opening/closing
			if (nowOpened) {
				for (int i = 0; i < _categories.Count; i++) {
					_categories[i].SetY(curH);
					curH = curH + _categories[i].GridHeight();
				}
			}
			return nowOpened;
		}

		private void SetActiveRow(int rowIndex) {
			for (int i = 0; i < _categories.Count; i++) {
				_categories[i].SetActiveRow(rowIndex);
			}
		}

		private void ClearProperties() {
			// Old categories are dropped with the list; the controls they placed on panelProp are
			// disposed below.
			_categories = null;
			_categories = new List<McsVirtualControlsGrid>();
			// The rows' labels and editors are released; the split line panel is kept for reuse.
			for (int i = panelProp.Controls.Count - 1; i >= 0; i--)
				if (panelProp.Controls[i] != _splitPanel)
					panelProp.Controls[i].Dispose();
			// This also removes the split panel from panelProp, which is why DrawSplitLine re-adds
			// it.
			panelProp.Controls.Clear();
		}

		private void InitializeNested(ref object[] propertyOwners, ref PropertyDescriptor[] properties, string categoryName, int nestedLevel, McsVirtualControlsGridRow parentRow, int editorIndex) {
			// The property's value on each owner becomes an owner of the next level.
			object[] innerOwners = McsTypeConverterManager.GetValues(properties, propertyOwners);
			if ((innerOwners != null) && (innerOwners.Length > 0)) {
				PropertyDescriptorCollection[] objInfo = new PropertyDescriptorCollection[innerOwners.Length];
				for (int i = 0; i < innerOwners.Length; i++) {
					objInfo[i] = TypeDescriptor.GetProperties(innerOwners[i]);
				}
				// A composite row is made only when the first inner owner exposes any properties;
				// its children are then added one level deeper.
				if (objInfo[0].Count > 0) {
					IMcsPropertyEditor editor = new CompositeMcsPropertyEditor();
					McsVirtualControlsGridRow newRow = AddProperty(properties, ref propertyOwners, ref editor, nestedLevel,
						parentRow, true, categoryName, editorIndex);
					if (newRow != null) {
						nestedLevel++;
						if (_maxNestedLevel < nestedLevel) {
							_maxNestedLevel = nestedLevel;
						}
						// recursively fill the grid with nested properties
						InitializeFromMemberInfoArray(ref innerOwners, categoryName, ref objInfo, nestedLevel, newRow);
					}
				}
			}
		}

		private void InitializeWithStandartMcsEditors(PropertyDescriptor[] properties, ref object[] propertyOwners, string categoryName, int nestedLevel, McsVirtualControlsGridRow parentRow, int editorIndex) {
			object owner = propertyOwners[editorIndex];
			// The type comes from McsTypeConverterManager for this owner, and its full name picks
			// the editor, e.g. "System.Int32".
			string editorTypeName = McsTypeConverterManager.GetType((properties[editorIndex]), owner).ToString();
			IMcsPropertyEditor newEditor = null;

			// the property does not have a special editor
			switch (editorTypeName) {
				case "System.Boolean":
					newEditor = new BoolMcsPropertyEditor();
					break;
				case "System.String":
					newEditor = new StringMcsPropertyEditor();
					break;
				// All integer types listed share the Long editor; Single, Double and Decimal share
				// the Double editor.
				case "System.Int32":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.Int16":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.Int64":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.UInt32":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.UInt16":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.UInt64":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.Byte":
					newEditor = new LongMcsPropertyEditor();
					break;
				case "System.Single":
					newEditor = new DoubleMcsPropertyEditor();
					break;
				case "System.Double":
					newEditor = new DoubleMcsPropertyEditor();
					break;
				case "System.Decimal":
					newEditor = new DoubleMcsPropertyEditor();
					break;
				case "System.Drawing.Color":
					newEditor = new ColorMcsPropertyEditor();
					break;
				case "System.Drawing.Font":
					newEditor = new FontMcsPropertyEditor();
					break;
				default:
					// Enum types get their row here through AddEnum with an enum editor.
					if ((McsTypeConverterManager.GetType((properties[editorIndex]), owner)).IsEnum) {
						IMcsPropertyEditor editora = new EnumMcsPropertyEditor();
						AddEnum(properties, ref propertyOwners, ref editora, nestedLevel, parentRow, false, categoryName, editorIndex);
					}
					// Types in NotNestedPropertiesTypes are shown as strings; other types are
					// expanded as nested rows while below MandatoryNestedLevel, and past that
					// level get no row.
					if (NotNestedPropertiesTypes.Contains(McsTypeConverterManager.GetType((properties[editorIndex]), owner))) {
						newEditor = new StringMcsPropertyEditor();
					} else if (nestedLevel < MandatoryNestedLevel) {
						InitializeNested(ref propertyOwners, ref properties, categoryName, nestedLevel, parentRow, editorIndex);
					}
					break;
			}
			if (newEditor != null) {
				AddProperty(properties, ref propertyOwners, ref newEditor, nestedLevel, parentRow, false, categoryName, editorIndex);
			}
		}

		private void InitializeFromMemberInfoArray(ref object[] propertyOwners, string categoryName, ref PropertyDescriptorCollection[] objInfo, int nestedLevel, McsVirtualControlsGridRow parentRow) {
			// Only the first owner's descriptor collection is sorted, and the loop below reads
			// only that one.
			if (comboBoxSorting.Text == _sortingSignDefault) {
				objInfo[0] = objInfo[0].Sort();
			}
			else if (comboBoxSorting.Text != _noSortingSign) {
				// A custom rule is split on comma, period, semicolon and space; e.g. "Name, Size"
				// yields "Name", "" and "Size" for the rule builder.
				string[] inputRule = comboBoxSorting.Text.Split(',', '.', ';', ' ');
				objInfo[0] = objInfo[0].Sort(McsPropertySortingRuleBuilder.BuildSortingRule(objInfo[0], inputRule));
			}
			// for emery property we need to check can we use it and make a row;
			for (int propertyNum = 0; propertyNum < objInfo[0].Count; propertyNum++) {
				if (IsPropertyMustBeUsed(objInfo[0][propertyNum], nestedLevel)) {
					List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
					PropertyDescriptor current = objInfo[0][propertyNum];
					object owner0 = propertyOwners[0];
					// For multiselect, IsPropertyCommon decides whether the property is shared and
					// fills the matching descriptors into properties.
					if (McsPropertyManager.IsPropertyCommon(_multiselect, current, owner0, propertyOwners, ref properties, nestedLevel)) {
						string realCategoryName = categoryName;
						// Only top-level rows take their own category; nested rows stay in their
						// parent's category.
						if (nestedLevel == 0) {
							realCategoryName = GetCategoryName(properties);
						}
						// Editor lookup order: an editor attribute whose type derives from the
						// base type of BoolMcsPropertyEditor, then a UITypeEditor if enabled, then
						// the standard editor by value type.
						object edi1 = McsPropertyManager.GetEditor(properties, new BoolMcsPropertyEditor().GetType().BaseType);
						int i1 = McsPropertyManager.GetEditorIndex(properties, new BoolMcsPropertyEditor().GetType().BaseType);
						object edi2 = McsPropertyManager.GetEditor(properties, new UITypeEditor().GetType());
						int i2 = McsPropertyManager.GetEditorIndex(properties, new UITypeEditor().GetType());
						IMcsPropertyEditor editor;
						// if a class writer, created for a property has already been created, use it.
						if (edi1 is IMcsPropertyEditor) {
							editor = (IMcsPropertyEditor)edi1;
							PropertyDescriptor property = properties[i1];
							object owner = propertyOwners[i1];
							if ((McsTypeConverterManager.GetType(property, owner)).IsEnum) {
								AddEnum(properties.ToArray(), ref propertyOwners, ref editor, nestedLevel, parentRow, false, realCategoryName, i1);
							} else {
								AddProperty(properties.ToArray(), ref propertyOwners, ref editor, nestedLevel, parentRow, false, realCategoryName, i1);
							}
						}
							// if UITypeEditor exists
						else if ((edi2 is UITypeEditor) && (IsUITypeEditorsEnabled)) {
							UITypeEditor uiTypeEditor = (UITypeEditor)edi2;
							// The UITypeEditor wrapper receives the hosting form, which FindForm
							// returns as null while the control is not on a form.
							Form curForm = FindForm();
							editor = new UITypeMcsPropertyEditor(uiTypeEditor, properties[i2], propertyOwners, curForm);
							AddProperty(properties.ToArray(), ref propertyOwners, ref editor, nestedLevel, parentRow, false, realCategoryName, i2);
						}
							// and at least
						else {
							InitializeWithStandartMcsEditors(properties.ToArray(), ref propertyOwners, realCategoryName, nestedLevel, parentRow, i1);
						}
					}
				}
			}
		}

		// fins out the properties only for head (0) level
		private void Initialize(ref object[] propertyOwners) {
			// Steps run in order: clear, shrink, collect descriptors, add rows, link children to
			// parents, then size, split and paint.
			ClearProperties();
			// The height is set again from FullGridHeight() once all rows exist; until then it is 1, as
			// a paint in between redraws the grid (a bitmap of the panel's size).
			panelProp.Height = 1;
			PropertyDescriptorCollection[] objInfo = new PropertyDescriptorCollection[propertyOwners.Length];
			for (int i = 0; i < propertyOwners.Length; i++) {
				object objOne = propertyOwners[i];
				objInfo[i] = TypeDescriptor.GetProperties(objOne);
			}
			InitializeFromMemberInfoArray(ref propertyOwners, _standartCategoryName, ref objInfo, 0, null);
			FindChildsForParents();
			// One pixel more than the summed category heights.
			panelProp.Height = FullGridHeight() + 1;

			// The split is reset to 47% of the width on every rebuild, e.g. 147 for width 314;
			// ResizeGrid then applies it to all categories.
			_leftSide = (int)(panelProp.Width * _widthConvertCoef);

			// We have a grid and should organise it
			if (_categories != null) {
				ResizeGrid();
				RedrawGrid(true);
			}
		}

		private void FindChildsForParents() {
			for (int i = 0; i < _categories.Count; i++) {
				// Each level from 0 through _maxNestedLevel is linked in turn, per category.
				for (int j = 0; j <= _maxNestedLevel; j++) {
					_categories[i].FindChildsForParents(j);
				}
			}
		}

		/// <summary>
		/// Outs the description of the curret row
		/// </summary>
		public void DescriptionOut(McsVirtualControlsGridRow row) {
			// Shows the first descriptor's name and type along with the description
			// McsPropertyManager builds from all descriptors.
			PropertyDescriptor[] properties = row.GetProperties();
			richTextBoxDescription.Text = "Property name: " + properties[0].Name + "\n" +
				McsPropertyManager.Description(ref properties) + "\nType: " + properties[0].PropertyType;
		}

		#endregion Private Functions

		#region  Events

		private void TargetPropertyChanged(object sender, EventArgs e) {
			IMcsPropertyEditor editor = (IMcsPropertyEditor)sender;
			// After the write, every category refreshes its editors, since one change can alter
			// other displayed values.
			SetPropertyValue(editor);
			RefreshControls();
			RedrawGrid(true);
		}


		private void splitContainer_MainForm_Panel1_Paint(object sender, PaintEventArgs e) {
			// Only a change of panelProp width since the last paint moves the split and repaints.
			if (_lastPanelWidth != panelProp.Width) {
				ResizeGrid();
				RedrawGrid(true);
			}
			_lastPanelWidth = panelProp.Width;
		}

		private void gridControls_MouseDown(object sender, EventArgs e) {
			McsVirtualControlsGrid currentCategory = (McsVirtualControlsGrid)sender;
			int currenactCategoryNumber = FindCategoryNumber(currentCategory.GetCategoryName());
			if (currenactCategoryNumber > -1) {
				// Toggles the category's visibility, then updates panel height and restacks every
				// category from Y = 0.
				currentCategory.SetVisible(!currentCategory.IsVisible());
				panelProp.Height = FullGridHeight() + 1;
				int curY = 0;
				for (int catNum = 0; catNum < _categories.Count; catNum++) {
					_categories[catNum].SetY(curY);
					curY += _categories[catNum].GridHeight();
				}
				RedrawGrid(true);
			}
		}

		private void panelProp_MouseMove(object sender, MouseEventArgs e) {
			// change cursor if it is near the split line
			if ((e.X > (_leftSide - 3)) && (e.X < (_leftSide + 3))) {
				this.Cursor = Cursors.VSplit;
			} else {
				this.Cursor = Cursors.Default;
			}
			// if we are splitting, we draw the cursor-line
			if ((_splitStarted) && (e.X > 0) && (e.X < panelProp.Width) && (e.Y > 0) && (e.Y < panelProp.Height)) {
				DrawSplitLine(e.X, e.Y);
			}
		}


		private void panelProp_MouseDown(object sender, MouseEventArgs e) {
			// check if we did not catch split line
			if ((e.X > (_leftSide - 3)) && (e.X < (_leftSide + 3))) {
				_splitStarted = true;
			}
			_lastCoordX = e.X;
			// check if we did not open/close nested levels
			if ((e.X > 0) && (e.X < (_extendingZone + 1))) {
				SetNestedOpened(e.Y);
				SplitGrid(_leftSide);
				RedrawGrid(true);
			}
			// Set current active row and display active row color in a grid
			McsVirtualControlsGridRow row = SetActiveRowByCoordinate(e.Y);
			if (row != null) {
				RedrawGrid(true);
				DescriptionOut(row);
				OnPropertyMouseClick(row, e);
			}
			// Height is refreshed after every click, since opening or closing rows changes the
			// total.
			panelProp.Height = FullGridHeight() + 1;
		}

		private void panelProp_MouseUp(object sender, MouseEventArgs e) {
			if (_splitStarted) {
				// The split moves to the release X only when dragging started and SplitGrid
				// accepts it (at least 30 px).
				if (SplitGrid(e.X)) {
					_leftSide = e.X;
				}
			}
			_splitPanel.Visible = false;
			RedrawGrid(true);
			_splitStarted = false;
			OnPropertyMouseUp(e);
		}

		// this functions works on mouse down when we clicked on an active row
		private void RowMouseDown(object sender, EventArgs e) {
			// Raised by a row itself, for example through its editor control; the active row is
			// set by index across all categories.
			McsVirtualControlsGridRow row = (McsVirtualControlsGridRow)sender;
			_selectedRow = row;
			// set new active row
			if (_categories != null) {
				if (_categories.Count > 0) {
					SetActiveRow(row.GetIndex());
				}
			}
			RedrawGrid(true);
			DescriptionOut(row);
		}

		private void panelProp_MouseLeave(object sender, EventArgs e) {
			// Leaving, entering or losing focus cancels a split drag that may have started.
			_splitStarted = false;
		}

		private void panelProp_Leave(object sender, EventArgs e) {
			_splitStarted = false;
		}

		private void panelProp_MouseEnter(object sender, EventArgs e) {
			_splitStarted = false;
		}

		#endregion Event Handlers

		#region IO Events

		#endregion IO Events

		private void CategoryBtn_Click(object sender, EventArgs e) {
			// Toggling categories needs a full rebuild, because rows are placed into categories as
			// they are added.
			DisplayCategories = !DisplayCategories;
			SelectedObject = _selectedObject;
		}

		private void toolStripButton1_Click(object sender, EventArgs e) {
			// Text equal to an existing item just rebuilds the rows. New text is added as a
			// sorting-rule item and selected. Selecting it raises SelectedIndexChanged, which also
			// rebuilds.
			string inputText = comboBoxSorting.Text;
			// if it is a standart function
			for (int i = 0; i < comboBoxSorting.Items.Count; i++) {
				if (comboBoxSorting.Items[i].ToString() == inputText) {
					SelectedObject = _selectedObject;
					return;
				}
			}
			// if it is user's function - add it to the combobox
			comboBoxSorting.Items.Add(inputText);
			comboBoxSorting.SelectedIndex = comboBoxSorting.Items.Count - 1;
			SelectedObject = _selectedObject;
		}

		private void comboBoxSorting_SelectedIndexChanged(object sender, EventArgs e) {
			// Any change of sort choice rebuilds the rows under the new order.
			SelectedObject = _selectedObject;
		}
	}
	#endregion
}
