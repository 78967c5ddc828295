/*
 * Lets the user pick one marker placing pattern, or none, for each selected object category, and
 * hands the choices back to the marking dialog that opened it. The constructor builds a two-column
 * grid with one row per category. Each row's combo cell lists every pattern name followed by a
 * no-method entry. Edits in the combo column update a parallel list of chosen patterns. OK passes
 * that list to the owner, and Cancel closes without touching it. Resources are loaded through a
 * nested manager that prefers the application context culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Pelvira;
using Pelvira.AplicationServices;


namespace Renlelia.McsObjectsMarking
{
    public class CustomizeMarkingDialog : Form
    {
        /// <summary>
        /// Label added as the last combo item of every row; selecting it stores null for that row.
        /// </summary>
        static string _noMethod = Renlelia.Properties.Resources.NoMethodsDefined;

        /// <summary>
        /// Patterns are kept in the same order their names are added to each combo, so a combo
        /// item's index is also an index into this list.
        /// </summary>
        private List<IMcsMarkerPlacingPattern> _patternsAll;
        /// <summary>
        /// Holds one entry per grid row once the constructor finishes, with null meaning no method;
        /// this is the list handed to the owner on OK.
        /// </summary>
        private List<IMcsMarkerPlacingPattern> _patternsTypesObjects;
        private McsMarkingDialog _owner;

        private IContainer components;
        private DataGridView dataGridView1;
        private PictureBox pictureBox1;
        private DataGridViewTextBoxColumn ObjTypeColumn;
        private DataGridViewComboBoxColumn MethodColumn;
        private Button button_Cancel;
        private Button buttonOk;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        public CustomizeMarkingDialog(
            List<ObjCategory> selectedObjCategories,
            List<IMcsMarkerPlacingPattern> patternsAll,
            McsMarkingDialog owner
        )
        {
            McInitializeComponent();
            _patternsAll = patternsAll;
            _owner = owner;

            _patternsTypesObjects = new List<IMcsMarkerPlacingPattern>();

            // Rows are created first because AddPatternsToComboBox refuses a row index that is not
            // yet present in the grid.
            for (int i = 0; i < selectedObjCategories.Count; i++)
                dataGridView1.Rows.Add();

            for (int i = 0; i < selectedObjCategories.Count; i++)
            {
                AddPatternsToComboBox(patternsAll, i);
                dataGridView1.Rows[i].Cells[0].Value = selectedObjCategories[i].TypeDescription;
                // The null placeholder matches the default no-method selection; with no patterns
                // the list stays empty, so the change handler ignores every row.
                if (patternsAll.Count > 0)
                    _patternsTypesObjects.Add(null);
            }
        }

        /// <summary>
        /// Fills one row's combo cell with the pattern names plus the no-method label and selects
        /// that label; returns false and leaves the row alone when the list is null or empty or the
        /// row is out of range.
        /// </summary>
        private bool AddPatternsToComboBox(List<IMcsMarkerPlacingPattern> patternsAll, int rowIndex)
        {
            if (patternsAll == null)
                return false;
            if (patternsAll.Count == 0)
                return false;
            if (rowIndex < 0 || rowIndex >= dataGridView1.Rows.Count)
                return false;

            DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)dataGridView1.Rows[rowIndex].Cells[1];
            for (int i = 0; i < cell.Items.Count; i++)
                cell.Items.RemoveAt(0);

            for (int i = 0; i < patternsAll.Count; i++)
                cell.Items.Add(patternsAll[i].Name);
            cell.Items.Add(_noMethod);
            cell.Value = cell.Items[cell.Items.Count - 1];

            return true;
        }

        /// <summary>
        /// Maps a new selection in column 1 back to a pattern and stores it for that row, ignoring
        /// header rows and rows without an entry in the chosen list.
        /// </summary>
        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != 1)
                return;
            if (e.RowIndex < 0)
                return;
            if (e.RowIndex >= _patternsTypesObjects.Count)
                return;
            if (_patternsAll == null)
                return;
            if (_patternsAll.Count < 1)
                return;
            if (_patternsTypesObjects == null)
                return;

            DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (cell.Value.Equals(_noMethod))
            {
                _patternsTypesObjects[e.RowIndex] = null;
                return;
            }
            // Item position equals pattern position: patterns A and B give items A, B, no-method,
            // so choosing B finds index 1 and stores _patternsAll[1]; with duplicate names IndexOf
            // returns the first match.
            _patternsTypesObjects[e.RowIndex] = _patternsAll[cell.Items.IndexOf(cell.Value)];
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The owner receives this list object itself; Cancel skips this step, so the owner
            // keeps its previous choice.
            _owner._patternsTypesObjects = _patternsTypesObjects;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resource manager that looks up resources in the culture from McContext first and, if
        /// that lookup throws, retries with the default lookup.
        /// </summary>
        class McCompResMan : ComponentResourceManager
        {
            private System.Globalization.CultureInfo Culture
            {
                get
                {
                    return Pelvira.AplicationServices.McContext.GetCulture();
                }
            }

            public McCompResMan(Type t)
                : base(t)
            { }
            public override object GetObject(string name)
            {
                try { return base.GetObject(name, Culture); }
                catch
                { }
                return base.GetObject(name);
            }
            public UnmanagedMemoryStream GetStream(string name)
            {
                try { return base.GetStream(name, Culture); }
                catch
                { }
                return base.GetStream(name);
            }
            public override string GetString(string name)
            {
                try { return base.GetString(name, Culture); }
                catch
                { }
                return base.GetString(name);
            }
            /// <summary>
            /// The culture argument is ignored: the context culture is tried first, then the
            /// invariant culture, and a failure of both is swallowed so the control keeps the
            /// values set in code.
            /// </summary>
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
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomizeMarkingDialog));
            this.dataGridView1 = new DataGridView();
            this.ObjTypeColumn = new DataGridViewTextBoxColumn();
            this.MethodColumn = new DataGridViewComboBoxColumn();
            this.pictureBox1 = new PictureBox();
            this.button_Cancel = new Button();
            this.buttonOk = new Button();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.ObjTypeColumn,
            this.MethodColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            // 
            // ObjTypeColumn
            // 
            resources.ApplyResources(this.ObjTypeColumn, "ObjTypeColumn");
            this.ObjTypeColumn.Name = "ObjTypeColumn";
            this.ObjTypeColumn.ReadOnly = true;
            // 
            // MethodColumn
            // 
            resources.ApplyResources(this.MethodColumn, "MethodColumn");
            this.MethodColumn.Name = "MethodColumn";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // CustomizeMarkingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.dataGridView1);
            this.Name = "CustomizeMarkingDialog";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the same controls and layout as InitializeComponent but reads their resources
        /// through McCompResMan, and wires the cell-change and button handlers.
        /// </summary>
        private void McInitializeComponent()
        {
            McCompResMan resources = new McCompResMan(typeof(CustomizeMarkingDialog));
            this.dataGridView1 = new DataGridView();
            this.ObjTypeColumn = new DataGridViewTextBoxColumn();
            this.MethodColumn = new DataGridViewComboBoxColumn();
            this.pictureBox1 = new PictureBox();
            this.button_Cancel = new Button();
            this.buttonOk = new Button();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.ObjTypeColumn,
            this.MethodColumn});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            // 
            // ObjTypeColumn
            // 
            resources.ApplyResources(this.ObjTypeColumn, "ObjTypeColumn");
            this.ObjTypeColumn.Name = "ObjTypeColumn";
            this.ObjTypeColumn.ReadOnly = true;
            // 
            // MethodColumn
            // 
            resources.ApplyResources(this.MethodColumn, "MethodColumn");
            this.MethodColumn.Name = "MethodColumn";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new EventHandler(this.button_Cancel_Click);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // CustomizeMarkingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.dataGridView1);
            this.Name = "CustomizeMarkingDialog";
            this.ShowInTaskbar = false;
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
