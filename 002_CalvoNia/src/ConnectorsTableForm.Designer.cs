using System;
using System.Globalization;
using System.Resources;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

using Renlelia.GUI.Controls;

namespace CalvoNia
{
    public partial class ConnectorsTableForm : System.Windows.Forms.Form
    {
        public const string m_DragXmlFormat = "McConnectorsTable_DragXml";

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool GetTextMetrics(System.IntPtr hdc, out Windows.TextMetric lptm);

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.SplitContainer splitContainerTablesPainter;
        private System.Windows.Forms.SplitContainer splitContainerTableTable;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private Renlelia.GUI.Controls.McToolStrip toolStripHelp;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
        private Renlelia.GUI.Controls.McToolStrip toolStripFilter1;
        private System.Windows.Forms.ToolStripButton toolStripFilter1ButtonFilter;
        private Renlelia.GUI.Controls.McToolStrip toolStripFilter2;
        private System.Windows.Forms.ToolStripButton toolStripFilter2ButtonFilter;
        private CalvoNia.CustomControl.ListViewFiltered listView1;
        private CalvoNia.CustomControl.ListViewFiltered listView2;
        private System.Windows.Forms.ToolStripButton toolStripFilter2ButtonRemoveLinks;
        private System.Windows.Forms.ToolStripButton toolStripFilter1ButtonRemoveLinks;
        private System.Windows.Forms.ToolStripButton toolStripFilter1ButtonColums;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripFilter2ButtonColums;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectorsTableForm));
			this.splitContainerTableTable = new System.Windows.Forms.SplitContainer();
			this.listView1 = new CalvoNia.CustomControl.ListViewFiltered();
			this.toolStripFilter1 = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripFilter1ButtonFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripFilter1ButtonColums = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripFilter1ButtonRemoveLinks = new System.Windows.Forms.ToolStripButton();
			this.listView2 = new CalvoNia.CustomControl.ListViewFiltered();
			this.toolStripFilter2 = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripFilter2ButtonFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripFilter2ButtonColums = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripFilter2ButtonRemoveLinks = new System.Windows.Forms.ToolStripButton();
			this.splitContainerTablesPainter = new System.Windows.Forms.SplitContainer();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolStripHelp = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
			this.splitContainerTableTable.Panel1.SuspendLayout();
			this.splitContainerTableTable.Panel2.SuspendLayout();
			this.splitContainerTableTable.SuspendLayout();
			this.toolStripFilter1.SuspendLayout();
			this.toolStripFilter2.SuspendLayout();
			this.splitContainerTablesPainter.Panel1.SuspendLayout();
			this.splitContainerTablesPainter.SuspendLayout();
			this.toolStripHelp.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerTableTable
			// 
			resources.ApplyResources(this.splitContainerTableTable, "splitContainerTableTable");
			this.splitContainerTableTable.Name = "splitContainerTableTable";
			// 
			// splitContainerTableTable.Panel1
			// 
			this.splitContainerTableTable.Panel1.Controls.Add(this.listView1);
			this.splitContainerTableTable.Panel1.Controls.Add(this.toolStripFilter1);
			resources.ApplyResources(this.splitContainerTableTable.Panel1, "splitContainerTableTable.Panel1");
			// 
			// splitContainerTableTable.Panel2
			// 
			this.splitContainerTableTable.Panel2.Controls.Add(this.listView2);
			this.splitContainerTableTable.Panel2.Controls.Add(this.toolStripFilter2);
			// 
			// listView1
			// 
			this.listView1.AllowDrop = true;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HideSelection = false;
			this.listView1.Name = "listView1";
			this.listView1.ShadeColor = System.Drawing.Color.WhiteSmoke;
			this.listView1.ShowItemToolTips = true;
			this.listView1.SortOrder = true;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView1_ColumnWidthChanged);
			this.listView1.DragOver += new System.Windows.Forms.DragEventHandler(this.listView1_DragOver);
			this.listView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseUp);
			this.listView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
			this.listView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseMove);
			this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
			this.listView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView1_ItemDrag);
			// 
			// toolStripFilter1
			// 
			resources.ApplyResources(this.toolStripFilter1, "toolStripFilter1");
			this.toolStripFilter1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripFilter1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFilter1ButtonFilter,
            this.toolStripFilter1ButtonColums,
            this.toolStripSeparator1,
            this.toolStripFilter1ButtonRemoveLinks});
			this.toolStripFilter1.Location = new System.Drawing.Point(3, 0);
			this.toolStripFilter1.Name = "toolStripFilter1";
			// 
			// toolStripFilter1ButtonFilter
			// 
			this.toolStripFilter1ButtonFilter.CheckOnClick = true;
			this.toolStripFilter1ButtonFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter1ButtonFilter, "toolStripFilter1ButtonFilter");
			this.toolStripFilter1ButtonFilter.Name = "toolStripFilter1ButtonFilter";
			this.toolStripFilter1ButtonFilter.Click += new System.EventHandler(this.toolStripFilter1ButtonFilter_Click);
			// 
			// toolStripFilter1ButtonColums
			// 
			this.toolStripFilter1ButtonColums.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter1ButtonColums, "toolStripFilter1ButtonColums");
			this.toolStripFilter1ButtonColums.Name = "toolStripFilter1ButtonColums";
			this.toolStripFilter1ButtonColums.Click += new System.EventHandler(this.toolStripFilter1ButtonColums_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripFilter1ButtonRemoveLinks
			// 
			this.toolStripFilter1ButtonRemoveLinks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter1ButtonRemoveLinks, "toolStripFilter1ButtonRemoveLinks");
			this.toolStripFilter1ButtonRemoveLinks.Name = "toolStripFilter1ButtonRemoveLinks";
			this.toolStripFilter1ButtonRemoveLinks.Click += new System.EventHandler(this.toolStripFilter1ButtonRemoveLinks_Click);
			// 
			// listView2
			// 
			this.listView2.AllowDrop = true;
			resources.ApplyResources(this.listView2, "listView2");
			this.listView2.FullRowSelect = true;
			this.listView2.GridLines = true;
			this.listView2.HideSelection = false;
			this.listView2.Name = "listView2";
			this.listView2.ShadeColor = System.Drawing.Color.WhiteSmoke;
			this.listView2.SortOrder = true;
			this.listView2.UseCompatibleStateImageBehavior = false;
			this.listView2.View = System.Windows.Forms.View.Details;
			this.listView2.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView2_ColumnWidthChanged);
			this.listView2.DragOver += new System.Windows.Forms.DragEventHandler(this.listView2_DragOver);
			this.listView2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView2_MouseUp);
			this.listView2.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView2_DragDrop);
			this.listView2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView2_MouseMove);
			this.listView2.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView2_ItemSelectionChanged);
			this.listView2.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView2_ItemDrag);
			// 
			// toolStripFilter2
			// 
			resources.ApplyResources(this.toolStripFilter2, "toolStripFilter2");
			this.toolStripFilter2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripFilter2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFilter2ButtonFilter,
            this.toolStripFilter2ButtonColums,
            this.toolStripSeparator2,
            this.toolStripFilter2ButtonRemoveLinks});
			this.toolStripFilter2.Location = new System.Drawing.Point(3, 0);
			this.toolStripFilter2.Name = "toolStripFilter2";
			// 
			// toolStripFilter2ButtonFilter
			// 
			this.toolStripFilter2ButtonFilter.CheckOnClick = true;
			this.toolStripFilter2ButtonFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter2ButtonFilter, "toolStripFilter2ButtonFilter");
			this.toolStripFilter2ButtonFilter.Name = "toolStripFilter2ButtonFilter";
			this.toolStripFilter2ButtonFilter.Click += new System.EventHandler(this.toolStripFilter2ButtonFilter_Click);
			// 
			// toolStripFilter2ButtonColums
			// 
			this.toolStripFilter2ButtonColums.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter2ButtonColums, "toolStripFilter2ButtonColums");
			this.toolStripFilter2ButtonColums.Name = "toolStripFilter2ButtonColums";
			this.toolStripFilter2ButtonColums.Click += new System.EventHandler(this.toolStripFilter2ButtonColums_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripFilter2ButtonRemoveLinks
			// 
			this.toolStripFilter2ButtonRemoveLinks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter2ButtonRemoveLinks, "toolStripFilter2ButtonRemoveLinks");
			this.toolStripFilter2ButtonRemoveLinks.Name = "toolStripFilter2ButtonRemoveLinks";
			this.toolStripFilter2ButtonRemoveLinks.Click += new System.EventHandler(this.toolStripFilter2ButtonRemoveLinks_Click);
			// 
			// splitContainerTablesPainter
			// 
			resources.ApplyResources(this.splitContainerTablesPainter, "splitContainerTablesPainter");
			this.splitContainerTablesPainter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainerTablesPainter.Name = "splitContainerTablesPainter";
			// 
			// splitContainerTablesPainter.Panel1
			// 
			this.splitContainerTablesPainter.Panel1.Controls.Add(this.splitContainerTableTable);
			this.splitContainerTablesPainter.Panel2Collapsed = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// toolStripHelp
			// 
			resources.ApplyResources(this.toolStripHelp, "toolStripHelp");
			this.toolStripHelp.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonHelp});
			this.toolStripHelp.Location = new System.Drawing.Point(12, 572);
			this.toolStripHelp.Name = "toolStripHelp";
			// 
			// toolStripButtonHelp
			// 
			this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
			this.toolStripButtonHelp.Name = "toolStripButtonHelp";
			this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
			// 
			// ConnectorsTableForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Controls.Add(this.toolStripHelp);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.splitContainerTablesPainter);
			this.MinimizeBox = false;
			this.Name = "ConnectorsTableForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ConnectorsTableForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConnectorsTableForm_FormClosed);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConnectorsTableForm_HelpRequested);
			this.splitContainerTableTable.Panel1.ResumeLayout(false);
			this.splitContainerTableTable.Panel2.ResumeLayout(false);
			this.splitContainerTableTable.ResumeLayout(false);
			this.toolStripFilter1.ResumeLayout(false);
			this.toolStripFilter1.PerformLayout();
			this.toolStripFilter2.ResumeLayout(false);
			this.toolStripFilter2.PerformLayout();
			this.splitContainerTablesPainter.Panel1.ResumeLayout(false);
			this.splitContainerTablesPainter.ResumeLayout(false);
			this.toolStripHelp.ResumeLayout(false);
			this.toolStripHelp.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion

		#region Ресурсы компонентов, формируемые автоматически

        private void McInitializeComponent()
        {
            McCompResMan resources = new McCompResMan(typeof(ConnectorsTableForm));
			this.splitContainerTableTable = new System.Windows.Forms.SplitContainer();
			this.listView1 = new CalvoNia.CustomControl.ListViewFiltered();
			this.toolStripFilter1 = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripFilter1ButtonFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripFilter1ButtonColums = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripFilter1ButtonRemoveLinks = new System.Windows.Forms.ToolStripButton();
			this.listView2 = new CalvoNia.CustomControl.ListViewFiltered();
			this.toolStripFilter2 = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripFilter2ButtonFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripFilter2ButtonColums = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripFilter2ButtonRemoveLinks = new System.Windows.Forms.ToolStripButton();
			this.splitContainerTablesPainter = new System.Windows.Forms.SplitContainer();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolStripHelp = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
			this.splitContainerTableTable.Panel1.SuspendLayout();
			this.splitContainerTableTable.Panel2.SuspendLayout();
			this.splitContainerTableTable.SuspendLayout();
			this.toolStripFilter1.SuspendLayout();
			this.toolStripFilter2.SuspendLayout();
			this.splitContainerTablesPainter.Panel1.SuspendLayout();
			this.splitContainerTablesPainter.SuspendLayout();
			this.toolStripHelp.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerTableTable
			// 
			resources.ApplyResources(this.splitContainerTableTable, "splitContainerTableTable");
			this.splitContainerTableTable.Name = "splitContainerTableTable";
			// 
			// splitContainerTableTable.Panel1
			// 
			this.splitContainerTableTable.Panel1.Controls.Add(this.listView1);
			this.splitContainerTableTable.Panel1.Controls.Add(this.toolStripFilter1);
			resources.ApplyResources(this.splitContainerTableTable.Panel1, "splitContainerTableTable.Panel1");
			// 
			// splitContainerTableTable.Panel2
			// 
			this.splitContainerTableTable.Panel2.Controls.Add(this.listView2);
			this.splitContainerTableTable.Panel2.Controls.Add(this.toolStripFilter2);
			// 
			// listView1
			// 
			this.listView1.AllowDrop = true;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HideSelection = false;
			this.listView1.Name = "listView1";
			this.listView1.ShadeColor = System.Drawing.Color.WhiteSmoke;
			this.listView1.ShowItemToolTips = true;
			this.listView1.SortOrder = true;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView1_ColumnWidthChanged);
			this.listView1.DragOver += new System.Windows.Forms.DragEventHandler(this.listView1_DragOver);
			this.listView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseUp);
			this.listView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView1_DragDrop);
			this.listView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseMove);
			this.listView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView1_ItemSelectionChanged);
			this.listView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView1_ItemDrag);
			// 
			// toolStripFilter1
			// 
			resources.ApplyResources(this.toolStripFilter1, "toolStripFilter1");
			this.toolStripFilter1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripFilter1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFilter1ButtonFilter,
            this.toolStripFilter1ButtonColums,
            this.toolStripSeparator1,
            this.toolStripFilter1ButtonRemoveLinks});
			this.toolStripFilter1.Location = new System.Drawing.Point(3, 0);
			this.toolStripFilter1.Name = "toolStripFilter1";
			// 
			// toolStripFilter1ButtonFilter
			// 
			this.toolStripFilter1ButtonFilter.CheckOnClick = true;
			this.toolStripFilter1ButtonFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter1ButtonFilter, "toolStripFilter1ButtonFilter");
			this.toolStripFilter1ButtonFilter.Name = "toolStripFilter1ButtonFilter";
			this.toolStripFilter1ButtonFilter.Click += new System.EventHandler(this.toolStripFilter1ButtonFilter_Click);
			// 
			// toolStripFilter1ButtonColums
			// 
			this.toolStripFilter1ButtonColums.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter1ButtonColums, "toolStripFilter1ButtonColums");
			this.toolStripFilter1ButtonColums.Name = "toolStripFilter1ButtonColums";
			this.toolStripFilter1ButtonColums.Click += new System.EventHandler(this.toolStripFilter1ButtonColums_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripFilter1ButtonRemoveLinks
			// 
			this.toolStripFilter1ButtonRemoveLinks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter1ButtonRemoveLinks, "toolStripFilter1ButtonRemoveLinks");
			this.toolStripFilter1ButtonRemoveLinks.Name = "toolStripFilter1ButtonRemoveLinks";
			this.toolStripFilter1ButtonRemoveLinks.Click += new System.EventHandler(this.toolStripFilter1ButtonRemoveLinks_Click);
			// 
			// listView2
			// 
			this.listView2.AllowDrop = true;
			resources.ApplyResources(this.listView2, "listView2");
			this.listView2.FullRowSelect = true;
			this.listView2.GridLines = true;
			this.listView2.HideSelection = false;
			this.listView2.Name = "listView2";
			this.listView2.ShadeColor = System.Drawing.Color.WhiteSmoke;
			this.listView2.SortOrder = true;
			this.listView2.UseCompatibleStateImageBehavior = false;
			this.listView2.View = System.Windows.Forms.View.Details;
			this.listView2.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView2_ColumnWidthChanged);
			this.listView2.DragOver += new System.Windows.Forms.DragEventHandler(this.listView2_DragOver);
			this.listView2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView2_MouseUp);
			this.listView2.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView2_DragDrop);
			this.listView2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView2_MouseMove);
			this.listView2.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView2_ItemSelectionChanged);
			this.listView2.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView2_ItemDrag);
			// 
			// toolStripFilter2
			// 
			resources.ApplyResources(this.toolStripFilter2, "toolStripFilter2");
			this.toolStripFilter2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripFilter2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFilter2ButtonFilter,
            this.toolStripFilter2ButtonColums,
            this.toolStripSeparator2,
            this.toolStripFilter2ButtonRemoveLinks});
			this.toolStripFilter2.Location = new System.Drawing.Point(3, 0);
			this.toolStripFilter2.Name = "toolStripFilter2";
			// 
			// toolStripFilter2ButtonFilter
			// 
			this.toolStripFilter2ButtonFilter.CheckOnClick = true;
			this.toolStripFilter2ButtonFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter2ButtonFilter, "toolStripFilter2ButtonFilter");
			this.toolStripFilter2ButtonFilter.Name = "toolStripFilter2ButtonFilter";
			this.toolStripFilter2ButtonFilter.Click += new System.EventHandler(this.toolStripFilter2ButtonFilter_Click);
			// 
			// toolStripFilter2ButtonColums
			// 
			this.toolStripFilter2ButtonColums.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter2ButtonColums, "toolStripFilter2ButtonColums");
			this.toolStripFilter2ButtonColums.Name = "toolStripFilter2ButtonColums";
			this.toolStripFilter2ButtonColums.Click += new System.EventHandler(this.toolStripFilter2ButtonColums_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripFilter2ButtonRemoveLinks
			// 
			this.toolStripFilter2ButtonRemoveLinks.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripFilter2ButtonRemoveLinks, "toolStripFilter2ButtonRemoveLinks");
			this.toolStripFilter2ButtonRemoveLinks.Name = "toolStripFilter2ButtonRemoveLinks";
			this.toolStripFilter2ButtonRemoveLinks.Click += new System.EventHandler(this.toolStripFilter2ButtonRemoveLinks_Click);
			// 
			// splitContainerTablesPainter
			// 
			resources.ApplyResources(this.splitContainerTablesPainter, "splitContainerTablesPainter");
			this.splitContainerTablesPainter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainerTablesPainter.Name = "splitContainerTablesPainter";
			// 
			// splitContainerTablesPainter.Panel1
			// 
			this.splitContainerTablesPainter.Panel1.Controls.Add(this.splitContainerTableTable);
			this.splitContainerTablesPainter.Panel2Collapsed = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// toolStripHelp
			// 
			resources.ApplyResources(this.toolStripHelp, "toolStripHelp");
			this.toolStripHelp.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonHelp});
			this.toolStripHelp.Location = new System.Drawing.Point(12, 572);
			this.toolStripHelp.Name = "toolStripHelp";
			// 
			// toolStripButtonHelp
			// 
			this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
			this.toolStripButtonHelp.Name = "toolStripButtonHelp";
			this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
			// 
			// ConnectorsTableForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Controls.Add(this.toolStripHelp);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.splitContainerTablesPainter);
			this.MinimizeBox = false;
			this.Name = "ConnectorsTableForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ConnectorsTableForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConnectorsTableForm_FormClosed);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConnectorsTableForm_HelpRequested);
			this.splitContainerTableTable.Panel1.ResumeLayout(false);
			this.splitContainerTableTable.Panel2.ResumeLayout(false);
			this.splitContainerTableTable.ResumeLayout(false);
			this.toolStripFilter1.ResumeLayout(false);
			this.toolStripFilter1.PerformLayout();
			this.toolStripFilter2.ResumeLayout(false);
			this.toolStripFilter2.PerformLayout();
			this.splitContainerTablesPainter.Panel1.ResumeLayout(false);
			this.splitContainerTablesPainter.ResumeLayout(false);
			this.toolStripHelp.ResumeLayout(false);
			this.toolStripHelp.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private class McCompResMan : System.ComponentModel.ComponentResourceManager
		{
			private System.Globalization.CultureInfo Culture { get { return McContext.GetCulture(); } }

			public McCompResMan(System.Type t) : base(t) { }

			public override object GetObject(string name)
			{
				try
				{ return base.GetObject(name, Culture); }
				catch { }
				return base.GetObject(name);
			}
			public System.IO.UnmanagedMemoryStream GetStream(string name)
			{
				try
				{ return base.GetStream(name, Culture); }
				catch { }
				return base.GetStream(name);
			}
			public override string GetString(string name)
			{
				try
				{ return base.GetString(name, Culture); }
				catch { }
				return base.GetString(name);
			}
			public override void ApplyResources(object value, string objectName, CultureInfo culture)
			{
				try
				{ base.ApplyResources(value, objectName, Culture); }
				catch
				{
					try
					{ base.ApplyResources(value, objectName, CultureInfo.InvariantCulture); }
					catch { }
				}
			}
		}
		#endregion
    }
}
