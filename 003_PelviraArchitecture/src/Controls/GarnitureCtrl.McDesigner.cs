/*
 * Builds the same controls, resource assignments and event wiring as the designer's
 * InitializeComponent, but loads every resource through McCompResMan. Captions, sizes and images
 * therefore follow the culture returned by McContext.GetCulture rather than the thread's UI
 * culture. The GarnitureCtrl constructor calls this method instead of InitializeComponent, so any
 * layout change made in the designer file has to be copied here as well.
 */
using System;
using System.Globalization;
using System.IO;

using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Controls
{
    partial class GarnitureCtrl
    {
        /// <summary>
        /// Инициализация компонентов с ресурсами в культуре приложения
        /// </summary>
        private void McInitializeComponent()
        {
            components = new System.ComponentModel.Container();
            McCompResMan resources = new McCompResMan(typeof(GarnitureCtrl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridView1 = new Pelvira.Architecture.Controls.DataGridViewNoEnter();
            this.columnElement = new Pelvira.Architecture.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_elementTypeSource = new System.Windows.Forms.BindingSource(this.components);
            this.columnGarniture = new Pelvira.Architecture.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.columnHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columntThickness = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnCalculation = new Pelvira.Architecture.Controls.DataGridViewMultilineComboBox.DataGridViewMultilineComboBoxColumn();
            this.m_calculateSource = new System.Windows.Forms.BindingSource(this.components);
            this.columnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_objectsSource = new System.Windows.Forms.BindingSource(this.components);
            this.listView_wallGroups = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_wallGroupToolStrip = new Renlelia.GUI.Controls.McToolStrip();
            this.toolStripButton_NewWallGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DeleteGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_GetFromDrawing = new System.Windows.Forms.ToolStripButton();
            this.label_painter_holder = new System.Windows.Forms.Label();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.m_toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSaveAsDefault = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_showWalls = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_elementTypeSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_calculateSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).BeginInit();
            this.m_wallGroupToolStrip.SuspendLayout();
            this.m_toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView_wallGroups);
            this.splitContainer1.Panel2.Controls.Add(this.m_wallGroupToolStrip);
            this.splitContainer1.Panel2.Controls.Add(this.label_painter_holder);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnElement,
            this.columnGarniture,
            this.columnHeight,
            this.columntThickness,
            this.columnArea,
            this.columnCalculation,
            this.columnDescription});
            this.dataGridView1.DataSource = this.m_objectsSource;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 30;
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridView1_RowsRemoved);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            // 
            // columnElement
            // 
            this.columnElement.DataPropertyName = "ElementType";
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnElement.DefaultCellStyle = dataGridViewCellStyle2;
            this.columnElement.DropDownListMinimumWidth = 100;
            this.columnElement.FillWeight = 130F;
            resources.ApplyResources(this.columnElement, "columnElement");
            this.columnElement.ListDataSource = this.m_elementTypeSource;
            this.columnElement.Name = "columnElement";
            this.m_elementTypeSource.AllowNew = true;
            // 
            // columnGarniture
            // 
            this.columnGarniture.DataPropertyName = "Garniture";
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnGarniture.DefaultCellStyle = dataGridViewCellStyle3;
            this.columnGarniture.DropDownListMinimumWidth = 150;
            this.columnGarniture.FillWeight = 150F;
            resources.ApplyResources(this.columnGarniture, "columnGarniture");
            this.columnGarniture.Name = "columnGarniture";
            // 
            // columnHeight
            // 
            this.columnHeight.DataPropertyName = "Height";
            resources.ApplyResources(this.columnHeight, "columnHeight");
            this.columnHeight.Name = "columnHeight";
            // 
            // columntThickness
            // 
            this.columntThickness.DataPropertyName = "Thickness";
            resources.ApplyResources(this.columntThickness, "columntThickness");
            this.columntThickness.Name = "columntThickness";
            // 
            // columnArea
            // 
            this.columnArea.DataPropertyName = "FormatedValue";
            resources.ApplyResources(this.columnArea, "columnArea");
            this.columnArea.Name = "columnArea";
            this.columnArea.ReadOnly = true;
            // 
            // columnCalculation
            // 
            this.columnCalculation.DataPropertyName = "CalculateBy";
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.columnCalculation.DefaultCellStyle = dataGridViewCellStyle4;
            this.columnCalculation.DropDownListMinimumWidth = 100;
            this.columnCalculation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.columnCalculation, "columnCalculation");
            this.columnCalculation.ListDataSource = this.m_calculateSource;
            this.columnCalculation.ListItemDisplayMember = "DispValue";
            this.columnCalculation.ListItemValueMember = "Value";
            this.columnCalculation.Name = "columnCalculation";
            this.m_calculateSource.AllowNew = false;
            // 
            // columnDescription
            // 
            this.columnDescription.DataPropertyName = "Description";
            resources.ApplyResources(this.columnDescription, "columnDescription");
            this.columnDescription.Name = "columnDescription";
            // 
            // m_objectsSource
            // 
            this.m_objectsSource.AddingNew += new System.ComponentModel.AddingNewEventHandler(this.ObjectsSource_AddingNew);
            // 
            // listView_wallGroups
            // 
            resources.ApplyResources(this.listView_wallGroups, "listView_wallGroups");
            this.listView_wallGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView_wallGroups.FullRowSelect = true;
            this.listView_wallGroups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView_wallGroups.HideSelection = false;
            this.listView_wallGroups.LabelEdit = true;
            this.listView_wallGroups.MultiSelect = false;
            this.listView_wallGroups.Name = "listView_wallGroups";
            this.listView_wallGroups.UseCompatibleStateImageBehavior = false;
            this.listView_wallGroups.View = System.Windows.Forms.View.Details;
            this.listView_wallGroups.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
            this.listView_wallGroups.SelectedIndexChanged += new System.EventHandler(this.listView_wallGroups_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // m_wallGroupToolStrip
            // 
            resources.ApplyResources(this.m_wallGroupToolStrip, "m_wallGroupToolStrip");
            this.m_wallGroupToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_wallGroupToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_NewWallGroup,
            this.toolStripButton_DeleteGroup,
            this.toolStripButton_GetFromDrawing});
            this.m_wallGroupToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.m_wallGroupToolStrip.Location = new System.Drawing.Point(226, 3);
            this.m_wallGroupToolStrip.Name = "m_wallGroupToolStrip";
            // 
            // toolStripButton_NewWallGroup
            // 
            this.toolStripButton_NewWallGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_NewWallGroup, "toolStripButton_NewWallGroup");
            this.toolStripButton_NewWallGroup.Name = "toolStripButton_NewWallGroup";
            this.toolStripButton_NewWallGroup.Click += new System.EventHandler(this.toolStripButton_NewWallGroup_Click);
            // 
            // toolStripButton_DeleteGroup
            // 
            this.toolStripButton_DeleteGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_DeleteGroup, "toolStripButton_DeleteGroup");
            this.toolStripButton_DeleteGroup.Name = "toolStripButton_DeleteGroup";
            this.toolStripButton_DeleteGroup.Click += new System.EventHandler(this.toolStripButton_DeleteGroup_Click);
            // 
            // toolStripButton_GetFromDrawing
            // 
            this.toolStripButton_GetFromDrawing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_GetFromDrawing, "toolStripButton_GetFromDrawing");
            this.toolStripButton_GetFromDrawing.Name = "toolStripButton_GetFromDrawing";
            this.toolStripButton_GetFromDrawing.Click += new System.EventHandler(this.toolStripButton_GetFromDrawing_Click);
            // 
            // label_painter_holder
            // 
            resources.ApplyResources(this.label_painter_holder, "label_painter_holder");
            this.label_painter_holder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_painter_holder.Name = "label_painter_holder";
            this.label_painter_holder.MouseLeave += new System.EventHandler(this.label_painter_holder_MouseLeave);
            this.label_painter_holder.Resize += new System.EventHandler(this.label_painter_holder_Resize);
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // m_toolStrip1
            // 
            this.m_toolStrip1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_toolStrip1, "m_toolStrip1");
            this.m_toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripSeparator2,
            this.toolStripSaveAsDefault,
            this.toolStripSeparator3,
            this.toolStripButton_showWalls});
            this.m_toolStrip1.Location = new System.Drawing.Point(0, 260);
            this.m_toolStrip1.Name = "m_toolStrip1";
            this.m_toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip1.Stretch = true;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripSaveAsDefault
            // 
            this.toolStripSaveAsDefault.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripSaveAsDefault, "toolStripSaveAsDefault");
            this.toolStripSaveAsDefault.Name = "toolStripSaveAsDefault";
            this.toolStripSaveAsDefault.Click += new System.EventHandler(this.toolStripSaveAsDefault_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_showWalls
            // 
            this.toolStripButton_showWalls.CheckOnClick = true;
            this.toolStripButton_showWalls.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_showWalls, "toolStripButton_showWalls");
            this.toolStripButton_showWalls.Name = "toolStripButton_showWalls";
            this.toolStripButton_showWalls.Click += new System.EventHandler(this.toolStripButton_showWalls_Click);
            // 
            // GarnitureCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_toolStrip1);
            this.Name = "GarnitureCtrl";
            this.Load += new System.EventHandler(this.GarnitureCtrl_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_elementTypeSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_calculateSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_objectsSource)).EndInit();
            this.m_wallGroupToolStrip.ResumeLayout(false);
            this.m_wallGroupToolStrip.PerformLayout();
            this.m_toolStrip1.ResumeLayout(false);
            this.m_toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Менеджер ресурсов, берущий культуру приложения
        /// </summary>
        private class McCompResMan : System.ComponentModel.ComponentResourceManager
        {
            private CultureInfo Culture
            {
                get { return McContext.GetCulture(); }
            }

            public McCompResMan(Type t)
                : base(t)
            {
            }

            /// <summary>
            /// Each lookup first tries the application culture. Any exception from that attempt is
            /// swallowed, and the lookup is repeated with the manager's default culture.
            /// </summary>
            public override object GetObject(string name)
            {
                try
                {
                    return base.GetObject(name, Culture);
                }
                catch
                {
                }
                return base.GetObject(name);
            }

            public new UnmanagedMemoryStream GetStream(string name)
            {
                try
                {
                    return base.GetStream(name, Culture);
                }
                catch
                {
                }
                return base.GetStream(name);
            }

            public override string GetString(string name)
            {
                try
                {
                    return base.GetString(name, Culture);
                }
                catch
                {
                }
                return base.GetString(name);
            }

            /// <summary>
            /// The culture argument is ignored. Resources are applied in the application culture,
            /// then retried with the invariant culture if that throws. If both attempts fail, the
            /// control keeps whatever properties it already had.
            /// </summary>
            public override void ApplyResources(object value, string objectName, CultureInfo culture)
            {
                try
                {
                    base.ApplyResources(value, objectName, Culture);
                }
                catch
                {
                    try
                    {
                        base.ApplyResources(value, objectName, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
