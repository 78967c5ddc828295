/*
 * Lays out one category of a property grid: a bold title label, optionally preceded by an enable
 * check box, above a vertical stack of McsVirtualControlsGridRow objects whose label and editor
 * controls go into a parent control collection. Row positions come from walking _rows in list
 * order and summing heights of visible rows below the title, which AddRow, SetY, SetNestedOpened,
 * FindRowIndex and GridHeight all do. Rows are looked up by the rowIndex given to AddRow, not list
 * position, and nesting follows each row's parent reference. Level 0 rows show with the category;
 * nested rows appear when SetNestedOpened opens their parent.
 */
namespace Pelvira.Controls.McsPropertyGrid.Secondary {
    using Pelvira.Controls.McsPropertyGrid.Base;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class McsVirtualControlsGrid {
        //Fields
        private int _titleHeight = 20;
        /// <summary>
        /// Title band height (20, or 0 when isNoTitle) and this check box width offset the title
        /// label and the first row.
        /// </summary>
        private int _titleCheckBoxWidth = 15;
        private int _startX;
        private int _startY;
        /// <summary>
        /// Width of the label column handed to new rows; SplitRows changes it.
        /// </summary>
        private int _leftPartWidth;
        private int _rowsWidth;
        private List<McsVirtualControlsGridRow> _rows;
        private string _categoryName;
        /// <summary>
        /// The row's own index as given to AddRow, not its list position; -1 means no active row.
        /// </summary>
        private int _activeRowIndex;
        private Label _titleControl;
        private CheckBox _titleCheckBox;
        private bool _isVisible;
        /// <summary>
        /// Mirrors the title check box's Checked state.
        /// </summary>
        private bool _isCategoryEnabled;


        public McsVirtualControlsGrid(string category, int startX, int startY, int width, Control.ControlCollection parentControlCollection, Color titleBackColor, bool isNoTitle, bool isTitleCheckBoxVisible) {
            if (isNoTitle) {
                this._titleHeight = 0;
            }
            this._startX = startX;
            this._startY = startY;
            this._leftPartWidth = 100;
            this._activeRowIndex = -1;
            this._categoryName = category;
            this._rowsWidth = width;
            this._titleControl = new Label();
            this._titleCheckBox = new CheckBox();
            // Checked is set before CheckedChanged is hooked, so this first value does not go
            // through the handler.
            this._titleCheckBox.Checked = true;
            this._titleCheckBox.Left = startX + 1;
            this._titleCheckBox.Top = startY + 1;
            this._titleCheckBox.BackColor = titleBackColor;
            this._titleCheckBox.Text = "";
            this._titleCheckBox.Width = this._titleCheckBoxWidth;
            this._titleCheckBox.Height = this._titleHeight - 2;
            this._isCategoryEnabled = true;
            this._titleControl.Text = category;
            this._titleControl.Font = new Font(this._titleControl.Font, FontStyle.Bold);
            this._titleControl.ForeColor = Color.Black;
            this._titleControl.BackColor = titleBackColor;
            this._titleControl.Top = startY + 1;
            this._titleControl.Height = this._titleHeight - 2;
            // Called after _startX and _rowsWidth are set because it sizes and places the title
            // label from them.
            this.SetTitleCheckBoxVisible(isTitleCheckBoxVisible);
            this._titleControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this._titleControl.MouseDown += new MouseEventHandler(this.title_MouseDown);
            this._titleCheckBox.MouseDown += new MouseEventHandler(this.title_CheckBoxMouseDown);
            this._titleCheckBox.CheckedChanged += new EventHandler(this.title_CheckBoxCheckedChanged);
            parentControlCollection.Add(this._titleControl);
            parentControlCollection.Add(this._titleCheckBox);
            this._titleControl.Show();
            this._rows = new List<McsVirtualControlsGridRow>();
            this._isVisible = true;
        }

        private int FindRowIndex(int coordY) {
            // Rows are walked from the bottom of the title band and the first visible row whose
            // bottom passes coordY wins: with _startY 0, a 20-pixel title and 17-pixel rows,
            // coordY 30 gives the first row (bottom 37) and 40 the second (bottom 54). Points in
            // the title band also fall on the first visible row, and points below the last row
            // give -1.
            int bottom = this._startY + this._titleHeight;
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].IsVisible()) {
                    bottom += this._rows[index].GetHeight();
                    if (bottom > coordY) {
                        return this._rows[index].GetIndex();
                    }
                }
            }
            return -1;
        }

        private McsVirtualControlsGridRow GetRowByIndex(int rowIndex) {
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].GetIndex() == rowIndex) {
                    return this._rows[index];
                }
            }
            return null;
        }
        /// <summary>
        /// Each call appends matches to parent._childs, so calling it twice for the same parent
        /// adds every child twice.
        /// </summary>
        private void FindChildsForParent(McsVirtualControlsGridRow parent) {
            for (int index = 0; index < this._rows.Count; index++) {
                if (ReferenceEquals(parent, this._rows[index].GetParentRow())) {
                    parent._childs.Add(this._rows[index]);
                }
            }
        }

        /// <summary>
        /// Links children only for rows at the given nesting level.
        /// </summary>
        public void FindChildsForParents(int level) {
            for (int index = 0; index < this._rows.Count; index++) {
                if (level == this._rows[index].GetNestedLevel()) {
                    this.FindChildsForParent(this._rows[index]);
                }
            }
        }

        /// <summary>
        /// This and the two lookups below find the row whose editor control equals the given
        /// control, returning null for a null control or no match.
        /// </summary>
        public PropertyDescriptor[] GetProperties(Control control) {
            if (control == null) {
                return null;
            }
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].GetControl().Equals(control)) {
                    return this._rows[index].GetProperties();
                }
            }
            return null;
        }
        public McsVirtualControlsGridRow GetRow(Control control) {
            if (control == null) {
                return null;
            }
            for (int i = 0; i < this._rows.Count; i++) {
                if (this._rows[i].GetControl().Equals(control)) {
                    return this._rows[i];
                }
            }
            return null;
        }

        public object[] GetPropertyOwners(Control control) {
            if (control == null) {
                return null;
            }
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].GetControl().Equals(control)) {
                    return this._rows[index].GetPropertyOwners();
                }
            }
            return null;
        }

        public McsVirtualControlsGridRow AddRow(PropertyDescriptor[] properties, IMcsPropertyEditor editor, Control.ControlCollection parentControlCollection, McsVirtualControlsGridRow parentRow, int nestedLevel, bool hasChilds, ref object[] propertyOwner, Color rowColor, int rowIndex, int editorIndex) {
            // Rows without properties or without an editor are refused with null, and nothing is
            // added to the parent collection.
            if (properties == null) {
                return null;
            }
            if (properties.Length == 0) {
                return null;
            }
            if (editor == null) {
                return null;
            }
            Label controlLabel = new Label();
            // Height is taken before the new row is added, so the row starts just below the rows
            // visible now; hidden rows take no space.
            int gridHeight = this.GridHeight();
            this._rows.Add(new McsVirtualControlsGridRow(this._startX, this._startY + gridHeight, this._leftPartWidth, this._rowsWidth - this._leftPartWidth, editor, controlLabel, properties, parentRow, nestedLevel, hasChilds, propertyOwner, rowColor, rowIndex, editorIndex));
            parentControlCollection.Add(editor.GetTargetControl());
            parentControlCollection.Add(controlLabel);            
            // Only top-level rows are made visible here; nested rows wait for SetNestedOpened on
            // their parent.
            if (nestedLevel == 0) {
                this._rows[this._rows.Count - 1].SetVisible(true);
            }
            return this._rows[this._rows.Count - 1];
        }

        public int GridHeight() {
            // Title band plus the heights of visible rows: a 20-pixel title and three visible
            // 17-pixel rows give 71.
            int height = this._titleHeight;
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].IsVisible()) {
                    height += this._rows[index].GetHeight();
                }
            }
            return height;
        }

        public void SetY(int y) {
            this._startY = y;
            // Visible rows are restacked from the new top, keeping their X; hidden rows keep their
            // old position and are placed again when shown.
            int height = this._titleHeight;
            this._titleControl.Top = y + 1;
            this._titleCheckBox.Top = y + 1;
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].IsVisible()) {
                    this._rows[index].SetXY(this._rows[index].GetX(), y + height);
                    height += this._rows[index].GetHeight();
                }
            }
        }

        public bool IsVisible() {
            return this._isVisible;
        }

        public void SetVisible(bool isVisible) {
            this._isVisible = isVisible;
            // Showing restores only level 0 rows; hiding hides every row, nested ones included.
            if (this._isVisible) {
                for (int index = 0; index < this._rows.Count; index++) {
                    if (this._rows[index].GetNestedLevel() == 0) {
                        this._rows[index].SetVisible(true);
                    }
                }
            }
            else {
                for (int index = 0; index < this._rows.Count; index++) {
                    this._rows[index].SetVisible(false);
                }
            }
        }

        public bool SetNestedOpened(int coordY) {
            // Same walk as FindRowIndex, with controlY kept relative to _startY.
            int controlY = this._titleHeight;
            for (int i = 0; i < this._rows.Count; i++) {
                if (this._rows[i].IsVisible()) {
                    controlY += this._rows[i].GetHeight();
                    if (controlY + this._startY > coordY) {
                        // Only a row with children toggles; a childless row or a point below every
                        // row gives false.
                        if (this._rows[i].HasChilds()) {
                            bool makeVisible = true;
                            // Closing hides the direct children and opening shows them; rows
                            // nested deeper are set only through their own parent.
                            if (this._rows[i].IsOpened()) {
                                this._rows[i].SetOpened(false);
                                makeVisible = false;
                            }
                            else {
                                this._rows[i].SetOpened(true);
                            }
                            McsVirtualControlsGridRow parent = this._rows[i];
                            // Once a row is toggled, every later visible row is moved down from
                            // the toggled row's bottom, so the rest of the category closes up or
                            // makes room.
                            for (int j = i + 1; j < this._rows.Count; j++) {
                                if (ReferenceEquals(parent, this._rows[j].GetParentRow())) {
                                    this._rows[j].SetVisible(makeVisible);
                                }
                                if (this._rows[j].IsVisible()) {
                                    this._rows[j].SetXY(this._rows[j].GetX(), this._startY + controlY);
                                    controlY += this._rows[j].GetHeight();
                                }
                            }
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        public bool SetGridWidth(int newGridWidth) {
            // Negative widths are refused and leave everything unchanged.
            if (newGridWidth < 0) {
                return false;
            }
            // Only _rowsWidth and the title width change here; rows are resized through SplitRows.
            this._rowsWidth = newGridWidth;
            // The title loses 2 pixels of border, plus the check box width when that box is shown.
            if (this._titleCheckBox.Visible) {
                this._titleControl.Width = (newGridWidth - 2) - this._titleCheckBoxWidth;
            }
            else {
                this._titleControl.Width = newGridWidth - 2;
            }
            return true;
        }

        public void SplitRows(int leftPartNewValue, int gridwidth) {
            // Grid width is updated first so that the right part of each row, gridwidth minus
            // leftPartNewValue, matches it.
            if (this._rowsWidth != gridwidth) {
                this.SetGridWidth(gridwidth);
            }
            // Hidden rows keep their old split; _leftPartWidth is updated after the loop and
            // affects rows added later.
            for (int index = 0; index < this._rows.Count; index++) {
                if (this._rows[index].IsVisible()) {
                    this._rows[index].Split(leftPartNewValue, gridwidth - leftPartNewValue);
                }
            }
            this._leftPartWidth = leftPartNewValue;
        }

        /// <summary>
        /// Returns the newly active row, or null when coordY hits no visible row.
        /// </summary>
        public McsVirtualControlsGridRow SetActiveRowByCoordinate(int coordY) {
            int rowIndex = this.FindRowIndex(coordY);
            if (this.SetActiveRow(rowIndex)) {
                return this.GetRowByIndex(rowIndex);
            }
            return null;
        }

        public bool SetActiveRow(int rowIndex) {
            // The previous active row is cleared before validation, so an invalid index leaves no
            // row active.
            this.SetLastActiveFalse();
            if (rowIndex < 0) {
                return false;
            }
            McsVirtualControlsGridRow row = this.GetRowByIndex(rowIndex);
            if (row == null) {
                return false;
            }
            this._activeRowIndex = rowIndex;
            row.SetActive(true);
            return true;
        }

        public void SetLastActiveFalse() {
            McsVirtualControlsGridRow row = this.GetRowByIndex(this._activeRowIndex);
            if (row != null) {
                row.SetActive(false);
            }
            this._activeRowIndex = -1;
        }

        public void RefreshControls() {
            // Reloads each editor with the current value read from the row's properties and
            // owners, taking the type from the first property and first owner, so each row needs
            // at least one owner.
            for (int i = 0; i < this._rows.Count; i++) {
                PropertyDescriptor[] properties = this._rows[i].GetProperties();
                object[] propertyOwners = this._rows[i].GetPropertyOwners();
                object ownerCopy = propertyOwners[0];
                this._rows[i].GetEditor().InitializeControlVariable(McsTypeConverterManager.GetValue(properties, propertyOwners), McsTypeConverterManager.GetType(properties[0], ownerCopy));
            }
        }

        public void SetTitleCheckBoxVisible(bool isVisible) {
            this._titleCheckBox.Visible = isVisible;
            // With the box shown the title starts after it: at _startX 0 and width 300 it sits at
            // Left 15 and is 283 wide; without the box it is 298 wide at Left 0.
            if (isVisible) {
                this._titleControl.Width = (this._rowsWidth - 2) - this._titleCheckBoxWidth;
                this._titleControl.Left = this._startX + this._titleCheckBoxWidth;
            }
            else {
                this._titleControl.Width = this._rowsWidth - 2;
                this._titleControl.Left = this._startX;
            }
        }

        public bool IsTitleCheckBoxVisible() {
            return this._titleCheckBox.Visible;
        }

        //EVENT HANDLERS
        #region Events

        public event MouseDownEventHandler MouseDown;
        public delegate void MouseDownEventHandler(object sender, EventArgs e);

        public virtual void OnMouseDownEvent() {
            if (this.MouseDown != null) {
                this.MouseDown(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Mouse details are dropped; subscribers receive EventArgs.Empty with the grid as sender.
        /// </summary>
        private void title_MouseDown(object sender, MouseEventArgs e) {
            this.OnMouseDownEvent();
        }

        /// <summary>
        /// MouseDown comes before the click toggles Checked, so this reapplies the current state;
        /// the toggled state reaches _isCategoryEnabled through title_CheckBoxCheckedChanged.
        /// </summary>
        private void title_CheckBoxMouseDown(object sender, MouseEventArgs e) {
            this.SetEnabled(this._titleCheckBox.Checked);
        }

        private void title_CheckBoxCheckedChanged(object sender, EventArgs e) {
            this._isCategoryEnabled = this._titleCheckBox.Checked;
        }


        //CategoryName field accessors
        public string GetCategoryName() {
            return this._categoryName;
        }

        public bool IsEnabled() {
            return this._isCategoryEnabled;
        }

        public void SetEnabled(bool isEnabled) {
            this._isCategoryEnabled = isEnabled;
            // Setting Checked raises CheckedChanged only on a change, and that handler writes the
            // same value back.
            this._titleCheckBox.Checked = isEnabled;
        }

        //Drawing
        public void DrawGrid(System.Drawing.Graphics e, System.Drawing.Pen pen, bool drawUpLefRight, System.Drawing.Pen penMiddleLine, System.Drawing.Brush extendingZoneBackBrush, System.Drawing.Brush activeRowBrush, System.Drawing.Color activeRowColor) {
            // Draws the title separator at _startY plus the title height, then the outer frame
            // down to the current GridHeight, then each visible row; with _startY 10 and a
            // 20-pixel title the separator is at Y 30.
            int gridHeight = this.GridHeight();
            e.DrawLine(pen, this._startX, this._startY + this._titleHeight, this._startX + this._rowsWidth, this._startY + this._titleHeight);
            e.DrawLine(pen, this._startX, this._startY, this._startX + this._rowsWidth, this._startY);//Top left + right
            e.DrawLine(pen, this._startX, this._startY, this._startX, this._startY + gridHeight);//Left
            e.DrawLine(pen, this._startX + this._rowsWidth, this._startY, this._startX + this._rowsWidth, this._startY + gridHeight);//Right
            e.DrawLine(pen, this._startX, this._startY + gridHeight, this._startX + this._rowsWidth, this._startY + gridHeight);//Bottom left + right
            for (int i = 0; i < this._rows.Count; i++) {
                if (this._rows[i].IsVisible()) {
                    this._rows[i].DrawRow(e, pen, drawUpLefRight, penMiddleLine, extendingZoneBackBrush, activeRowBrush, activeRowColor);
                }
            }
        }

    }
}
