namespace Renlelia {

	partial class McsDBFilterCtl {

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.SplitContainer splitContainer_Main;
		private System.Windows.Forms.SplitContainer splitContainer_PropAndOther;
		private Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid propertyGrid_FilterMain;
		private System.Windows.Forms.ToolStripButton toolStripButton_MainFielter;
		private System.Windows.Forms.ToolStripButton toolStripButton_Pic;
		private System.Windows.Forms.ToolStripButton toolStripButton_Desc;
		private System.Windows.Forms.SplitContainer splitContainer_DescImg;
		private System.Windows.Forms.PictureBox pictureBox_Preview;
		private System.Windows.Forms.SplitContainer splitContainer_ListViews;
		private System.Windows.Forms.ToolStripButton toolStripButton_SecondaryFilter;
		private System.Windows.Forms.WebBrowser webBrowser_Desc;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
		private System.Windows.Forms.ListView listViewElements;
		private System.Windows.Forms.ToolStripButton toolStripButtonCache;
		private System.Windows.Forms.ToolStripButton toolStripButtonProject;
		private System.Windows.Forms.ToolStripButton toolStripButtonShema;
		private System.Windows.Forms.SplitContainer splitContainer_ShemaFilter;
		private Renlelia.McsDbFilterCtr.WeightParamCtrl weightParamCtrl;
		private System.Windows.Forms.ListView listView_FilterSecondary;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private Renlelia.GUI.Controls.McToolStrip toolStrip_TechTypeBar;
		private Renlelia.GUI.Controls.McToolStrip toolStrip_AdditionalButtons;

		#region Component Designer generated code

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(McsDBFilterCtl));
			this.toolStrip_TechTypeBar = new Renlelia.GUI.Controls.McToolStrip();
			this.splitContainer_Main = new System.Windows.Forms.SplitContainer();
			this.splitContainer_ListViews = new System.Windows.Forms.SplitContainer();
			this.listViewElements = new System.Windows.Forms.ListView();
			this.splitContainer_ShemaFilter = new System.Windows.Forms.SplitContainer();
			this.listView_FilterSecondary = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.weightParamCtrl = new Renlelia.McsDbFilterCtr.WeightParamCtrl();
			this.splitContainer_PropAndOther = new System.Windows.Forms.SplitContainer();
			this.propertyGrid_FilterMain = new Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid();
			this.splitContainer_DescImg = new System.Windows.Forms.SplitContainer();
			this.pictureBox_Preview = new System.Windows.Forms.PictureBox();
			this.webBrowser_Desc = new System.Windows.Forms.WebBrowser();
			this.toolStrip_AdditionalButtons = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButton_SecondaryFilter = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonShema = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_MainFielter = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_Pic = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_Desc = new System.Windows.Forms.ToolStripButton();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripButtonCache = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonProject = new System.Windows.Forms.ToolStripButton();
			this.splitContainer_Main.Panel1.SuspendLayout();
			this.splitContainer_Main.Panel2.SuspendLayout();
			this.splitContainer_Main.SuspendLayout();
			this.splitContainer_ListViews.Panel1.SuspendLayout();
			this.splitContainer_ListViews.Panel2.SuspendLayout();
			this.splitContainer_ListViews.SuspendLayout();
			this.splitContainer_ShemaFilter.Panel1.SuspendLayout();
			this.splitContainer_ShemaFilter.Panel2.SuspendLayout();
			this.splitContainer_ShemaFilter.SuspendLayout();
			this.splitContainer_PropAndOther.Panel1.SuspendLayout();
			this.splitContainer_PropAndOther.Panel2.SuspendLayout();
			this.splitContainer_PropAndOther.SuspendLayout();
			this.splitContainer_DescImg.Panel1.SuspendLayout();
			this.splitContainer_DescImg.Panel2.SuspendLayout();
			this.splitContainer_DescImg.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_Preview)).BeginInit();
			this.toolStrip_AdditionalButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip_TechTypeBar
			// 
			resources.ApplyResources(this.toolStrip_TechTypeBar, "toolStrip_TechTypeBar");
			this.toolStrip_TechTypeBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip_TechTypeBar.Location = new System.Drawing.Point(6, 0);
			this.toolStrip_TechTypeBar.Name = "toolStrip_TechTypeBar";
			// 
			// splitContainer_Main
			// 
			resources.ApplyResources(this.splitContainer_Main, "splitContainer_Main");
			this.splitContainer_Main.Name = "splitContainer_Main";
			this.splitContainer_Main.Panel1.Controls.Add(this.splitContainer_ListViews);
			this.splitContainer_Main.Panel2.Controls.Add(this.splitContainer_PropAndOther);
			// 
			// splitContainer_ListViews
			// 
			resources.ApplyResources(this.splitContainer_ListViews, "splitContainer_ListViews");
			this.splitContainer_ListViews.Name = "splitContainer_ListViews";
			this.splitContainer_ListViews.Panel1.Controls.Add(this.listViewElements);
			this.splitContainer_ListViews.Panel2.Controls.Add(this.splitContainer_ShemaFilter);
			// 
			// listViewElements
			// 
			resources.ApplyResources(this.listViewElements, "listViewElements");
			this.listViewElements.FullRowSelect = true;
			this.listViewElements.GridLines = true;
			this.listViewElements.HideSelection = false;
			this.listViewElements.Name = "listViewElements";
			this.listViewElements.UseCompatibleStateImageBehavior = false;
			this.listViewElements.View = System.Windows.Forms.View.Details;
			this.listViewElements.SelectedIndexChanged += new System.EventHandler(this.listViewElements_SelectedIndexChanged);
			this.listViewElements.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewElements_MouseUp);
			this.listViewElements.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listViewElements_ItemDrag);
			// 
			// splitContainer_ShemaFilter
			// 
			resources.ApplyResources(this.splitContainer_ShemaFilter, "splitContainer_ShemaFilter");
			this.splitContainer_ShemaFilter.Name = "splitContainer_ShemaFilter";
			this.splitContainer_ShemaFilter.Panel1.Controls.Add(this.listView_FilterSecondary);
			this.splitContainer_ShemaFilter.Panel2.Controls.Add(this.weightParamCtrl);
			// 
			// listView_FilterSecondary
			// 
			this.listView_FilterSecondary.CheckBoxes = true;
			this.listView_FilterSecondary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			resources.ApplyResources(this.listView_FilterSecondary, "listView_FilterSecondary");
			this.listView_FilterSecondary.FullRowSelect = true;
			this.listView_FilterSecondary.GridLines = true;
			this.listView_FilterSecondary.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView_FilterSecondary.Name = "listView_FilterSecondary";
			this.listView_FilterSecondary.UseCompatibleStateImageBehavior = false;
			this.listView_FilterSecondary.View = System.Windows.Forms.View.Details;
			this.listView_FilterSecondary.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_FilterSecondary_ItemChecked);
			this.listView_FilterSecondary.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_FilterSecondary_MouseDown);
			this.listView_FilterSecondary.MouseLeave += new System.EventHandler(this.listView_FilterSecondary_MouseLeave);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// weightParamCtrl
			// 
			this.weightParamCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.weightParamCtrl, "weightParamCtrl");
			this.weightParamCtrl.Image = null;
			this.weightParamCtrl.ImageSourceName = null;
			this.weightParamCtrl.Name = "weightParamCtrl";
			this.weightParamCtrl.SelectedObject = null;
			this.weightParamCtrl.TabStop = false;
			this.weightParamCtrl.TargetPropertiesNames = null;
			// 
			// splitContainer_PropAndOther
			// 
			resources.ApplyResources(this.splitContainer_PropAndOther, "splitContainer_PropAndOther");
			this.splitContainer_PropAndOther.Name = "splitContainer_PropAndOther";
			this.splitContainer_PropAndOther.Panel1.Controls.Add(this.propertyGrid_FilterMain);
			this.splitContainer_PropAndOther.Panel2.Controls.Add(this.splitContainer_DescImg);
			// 
			// propertyGrid_FilterMain
			// 
			this.propertyGrid_FilterMain.ActiveRowColor = System.Drawing.SystemColors.MenuBar;
			resources.ApplyResources(this.propertyGrid_FilterMain, "propertyGrid_FilterMain");
			this.propertyGrid_FilterMain.BackColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.CategoryTitleColor = System.Drawing.SystemColors.MenuBar;
			this.propertyGrid_FilterMain.DescriptionPanelBorderColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.DescriptionPanelColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.DisplayCategories = true;
			this.propertyGrid_FilterMain.HelpVisible = false;
			this.propertyGrid_FilterMain.MainPanelBorderColor = System.Drawing.SystemColors.Window;
			this.propertyGrid_FilterMain.MainPanelColor = System.Drawing.SystemColors.Window;
			this.propertyGrid_FilterMain.Name = "propertyGrid_FilterMain";
			this.propertyGrid_FilterMain.SelectedObject = null;
			this.propertyGrid_FilterMain.TimerIntervalOnTextChanged = 500;
			this.propertyGrid_FilterMain.ToolBarColor = System.Drawing.SystemColors.Control;
			this.propertyGrid_FilterMain.ToolbarVisible = false;
			this.propertyGrid_FilterMain.PropertiesValueChanged += new Renlelia.GUI.Controls.McsPropertyGrid.Base.PropertiesValueChangedEventHandler(this.propertyGrid_FilterMain_PropertyValueChanged);
			// 
			// splitContainer_DescImg
			// 
			resources.ApplyResources(this.splitContainer_DescImg, "splitContainer_DescImg");
			this.splitContainer_DescImg.Name = "splitContainer_DescImg";
			this.splitContainer_DescImg.Panel1.Controls.Add(this.pictureBox_Preview);
			this.splitContainer_DescImg.Panel2.Controls.Add(this.webBrowser_Desc);
			// 
			// pictureBox_Preview
			// 
			resources.ApplyResources(this.pictureBox_Preview, "pictureBox_Preview");
			this.pictureBox_Preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox_Preview.Name = "pictureBox_Preview";
			this.pictureBox_Preview.TabStop = false;
			this.pictureBox_Preview.SizeChanged += new System.EventHandler(this.pictureBox_Preview_SizeChanged);
			// 
			// webBrowser_Desc
			// 
			resources.ApplyResources(this.webBrowser_Desc, "webBrowser_Desc");
			this.webBrowser_Desc.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser_Desc.Name = "webBrowser_Desc";
			this.webBrowser_Desc.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Desc_Navigating);
			// 
			// toolStrip_AdditionalButtons
			// 
			resources.ApplyResources(this.toolStrip_AdditionalButtons, "toolStrip_AdditionalButtons");
			this.toolStrip_AdditionalButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip_AdditionalButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_SecondaryFilter,
            this.toolStripButtonShema,
            this.toolStripButton_MainFielter,
            this.toolStripButton_Pic,
            this.toolStripButton_Desc});
			this.toolStrip_AdditionalButtons.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStrip_AdditionalButtons.Location = new System.Drawing.Point(455, 3);
			this.toolStrip_AdditionalButtons.Name = "toolStrip_AdditionalButtons";
			// 
			// toolStripButton_SecondaryFilter
			// 
			this.toolStripButton_SecondaryFilter.Checked = true;
			this.toolStripButton_SecondaryFilter.CheckOnClick = true;
			this.toolStripButton_SecondaryFilter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButton_SecondaryFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_SecondaryFilter, "toolStripButton_SecondaryFilter");
			this.toolStripButton_SecondaryFilter.Name = "toolStripButton_SecondaryFilter";
			this.toolStripButton_SecondaryFilter.Tag = "SecondaryFilter";
			this.toolStripButton_SecondaryFilter.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButtonShema
			// 
			this.toolStripButtonShema.Checked = true;
			this.toolStripButtonShema.CheckOnClick = true;
			this.toolStripButtonShema.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButtonShema.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonShema, "toolStripButtonShema");
			this.toolStripButtonShema.Name = "toolStripButtonShema";
			this.toolStripButtonShema.Tag = "Weight";
			this.toolStripButtonShema.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton_MainFielter
			// 
			this.toolStripButton_MainFielter.Checked = true;
			this.toolStripButton_MainFielter.CheckOnClick = true;
			this.toolStripButton_MainFielter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButton_MainFielter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_MainFielter, "toolStripButton_MainFielter");
			this.toolStripButton_MainFielter.Name = "toolStripButton_MainFielter";
			this.toolStripButton_MainFielter.Tag = "Filter";
			this.toolStripButton_MainFielter.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton_Pic
			// 
			this.toolStripButton_Pic.CheckOnClick = true;
			this.toolStripButton_Pic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_Pic, "toolStripButton_Pic");
			this.toolStripButton_Pic.Name = "toolStripButton_Pic";
			this.toolStripButton_Pic.Tag = "Preview";
			this.toolStripButton_Pic.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton_Desc
			// 
			this.toolStripButton_Desc.Checked = true;
			this.toolStripButton_Desc.CheckOnClick = true;
			this.toolStripButton_Desc.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButton_Desc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButton_Desc, "toolStripButton_Desc");
			this.toolStripButton_Desc.Name = "toolStripButton_Desc";
			this.toolStripButton_Desc.Tag = "Descrption";
			this.toolStripButton_Desc.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
			this.toolStripButton_Desc.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// toolStripButtonCache
			// 
			this.toolStripButtonCache.Checked = true;
			this.toolStripButtonCache.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButtonCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonCache, "toolStripButtonCache");
			this.toolStripButtonCache.Name = "toolStripButtonCache";
			this.toolStripButtonCache.Click += new System.EventHandler(this.toolStripButton_SourceChange_Click);
			// 
			// toolStripButtonProject
			// 
			this.toolStripButtonProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonProject, "toolStripButtonProject");
			this.toolStripButtonProject.Name = "toolStripButtonProject";
			this.toolStripButtonProject.Click += new System.EventHandler(this.toolStripButton_SourceChange_Click);
			// 
			// McsDBFilterCtl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip_AdditionalButtons);
			this.Controls.Add(this.splitContainer_Main);
			this.Controls.Add(this.toolStrip_TechTypeBar);
			this.Name = "McsDBFilterCtl";
			this.Load += new System.EventHandler(this.DBFilterCtl_Load);
			this.splitContainer_Main.Panel1.ResumeLayout(false);
			this.splitContainer_Main.Panel2.ResumeLayout(false);
			this.splitContainer_Main.ResumeLayout(false);
			this.splitContainer_ListViews.Panel1.ResumeLayout(false);
			this.splitContainer_ListViews.Panel2.ResumeLayout(false);
			this.splitContainer_ListViews.ResumeLayout(false);
			this.splitContainer_ShemaFilter.Panel1.ResumeLayout(false);
			this.splitContainer_ShemaFilter.Panel2.ResumeLayout(false);
			this.splitContainer_ShemaFilter.ResumeLayout(false);
			this.splitContainer_PropAndOther.Panel1.ResumeLayout(false);
			this.splitContainer_PropAndOther.Panel2.ResumeLayout(false);
			this.splitContainer_PropAndOther.ResumeLayout(false);
			this.splitContainer_DescImg.Panel1.ResumeLayout(false);
			this.splitContainer_DescImg.Panel2.ResumeLayout(false);
			this.splitContainer_DescImg.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_Preview)).EndInit();
			this.toolStrip_AdditionalButtons.ResumeLayout(false);
			this.toolStrip_AdditionalButtons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
