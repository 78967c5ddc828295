namespace McKM
{
    partial class DbgSectionEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonAddStdPart = new System.Windows.Forms.Button();
            this.numericUpDownStdPartIndex = new System.Windows.Forms.NumericUpDown();
            this.labelRotate = new System.Windows.Forms.Label();
            this.textBoxRotation = new System.Windows.Forms.TextBox();
            this.contextMenuStripPartParams = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.labelOffsetX = new System.Windows.Forms.Label();
            this.textBoxOffsetX = new System.Windows.Forms.TextBox();
            this.labelOffsetY = new System.Windows.Forms.Label();
            this.textBoxOffsetY = new System.Windows.Forms.TextBox();
            this.toolStripView = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonFront = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonBack = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonLeft = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRight = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonTop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonBottom = new System.Windows.Forms.ToolStripButton();
            this.labelViews = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.labelSwitchStdPart = new System.Windows.Forms.Label();
            this.buttonRemoveStdPart = new System.Windows.Forms.Button();
            this.labelSectionName = new System.Windows.Forms.Label();
            this.comboBoxSectionName = new System.Windows.Forms.ComboBox();
            this.labelSectionID = new System.Windows.Forms.Label();
            this.numericUpDownSectionID = new System.Windows.Forms.NumericUpDown();
            this.buttonNewSection = new System.Windows.Forms.Button();
            this.buttonRemoveSection = new System.Windows.Forms.Button();
            this.groupBoxSection = new System.Windows.Forms.GroupBox();
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxSchematicType = new System.Windows.Forms.ComboBox();
            this.groupBoxStdPart = new System.Windows.Forms.GroupBox();
            this.labelActiveView = new System.Windows.Forms.Label();
            this.toolStripPartView = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonPartFront = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPartBack = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonPartLeft = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPartRight = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonPartTop = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPartBottom = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonPartHidden = new System.Windows.Forms.ToolStripButton();
            this.labelPainter = new System.Windows.Forms.Label();
            this.checkBoxUniqueUID = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStdPartIndex)).BeginInit();
            this.toolStripView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSectionID)).BeginInit();
            this.groupBoxSection.SuspendLayout();
            this.groupBoxStdPart.SuspendLayout();
            this.toolStripPartView.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAddStdPart
            // 
            this.buttonAddStdPart.Location = new System.Drawing.Point(56, 19);
            this.buttonAddStdPart.Name = "buttonAddStdPart";
            this.buttonAddStdPart.Size = new System.Drawing.Size(91, 23);
            this.buttonAddStdPart.TabIndex = 0;
            this.buttonAddStdPart.Text = "Add...";
            this.buttonAddStdPart.UseVisualStyleBackColor = true;
            this.buttonAddStdPart.Click += new System.EventHandler(this.buttonAddStdPart_Click);
            // 
            // numericUpDownStdPartIndex
            // 
            this.numericUpDownStdPartIndex.Location = new System.Drawing.Point(56, 54);
            this.numericUpDownStdPartIndex.Name = "numericUpDownStdPartIndex";
            this.numericUpDownStdPartIndex.Size = new System.Drawing.Size(91, 20);
            this.numericUpDownStdPartIndex.TabIndex = 2;
            this.numericUpDownStdPartIndex.ValueChanged += new System.EventHandler(this.numericUpDownStdPartIndex_ValueChanged);
            // 
            // labelRotate
            // 
            this.labelRotate.AutoSize = true;
            this.labelRotate.Location = new System.Drawing.Point(7, 133);
            this.labelRotate.Name = "labelRotate";
            this.labelRotate.Size = new System.Drawing.Size(47, 13);
            this.labelRotate.TabIndex = 7;
            this.labelRotate.Text = "Rotation";
            // 
            // textBoxRotation
            // 
            this.textBoxRotation.ContextMenuStrip = this.contextMenuStripPartParams;
            this.textBoxRotation.Location = new System.Drawing.Point(56, 129);
            this.textBoxRotation.Name = "textBoxRotation";
            this.textBoxRotation.Size = new System.Drawing.Size(235, 20);
            this.textBoxRotation.TabIndex = 2;
            this.textBoxRotation.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRotation_KeyPress);
            // 
            // contextMenuStripPartParams
            // 
            this.contextMenuStripPartParams.Name = "contextMenuStripPartParams";
            this.contextMenuStripPartParams.Size = new System.Drawing.Size(61, 4);
            // 
            // labelOffsetX
            // 
            this.labelOffsetX.AutoSize = true;
            this.labelOffsetX.Location = new System.Drawing.Point(7, 168);
            this.labelOffsetX.Name = "labelOffsetX";
            this.labelOffsetX.Size = new System.Drawing.Size(45, 13);
            this.labelOffsetX.TabIndex = 8;
            this.labelOffsetX.Text = "Offset X";
            // 
            // textBoxOffsetX
            // 
            this.textBoxOffsetX.ContextMenuStrip = this.contextMenuStripPartParams;
            this.textBoxOffsetX.Location = new System.Drawing.Point(56, 164);
            this.textBoxOffsetX.Name = "textBoxOffsetX";
            this.textBoxOffsetX.Size = new System.Drawing.Size(235, 20);
            this.textBoxOffsetX.TabIndex = 3;
            this.textBoxOffsetX.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxOffsetX_KeyPress);
            // 
            // labelOffsetY
            // 
            this.labelOffsetY.AutoSize = true;
            this.labelOffsetY.Location = new System.Drawing.Point(7, 204);
            this.labelOffsetY.Name = "labelOffsetY";
            this.labelOffsetY.Size = new System.Drawing.Size(45, 13);
            this.labelOffsetY.TabIndex = 9;
            this.labelOffsetY.Text = "Offset Y";
            // 
            // textBoxOffsetY
            // 
            this.textBoxOffsetY.ContextMenuStrip = this.contextMenuStripPartParams;
            this.textBoxOffsetY.Location = new System.Drawing.Point(56, 200);
            this.textBoxOffsetY.Name = "textBoxOffsetY";
            this.textBoxOffsetY.Size = new System.Drawing.Size(235, 20);
            this.textBoxOffsetY.TabIndex = 4;
            this.textBoxOffsetY.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxOffsetY_KeyPress);
            // 
            // toolStripView
            // 
            this.toolStripView.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFront,
            this.toolStripButtonBack,
            this.toolStripSeparator1,
            this.toolStripButtonLeft,
            this.toolStripButtonRight,
            this.toolStripSeparator2,
            this.toolStripButtonTop,
            this.toolStripButtonBottom});
            this.toolStripView.Location = new System.Drawing.Point(56, 145);
            this.toolStripView.Name = "toolStripView";
            this.toolStripView.Size = new System.Drawing.Size(162, 25);
            this.toolStripView.TabIndex = 1;
            this.toolStripView.Text = "toolStrip1";
            // 
            // toolStripButtonFront
            // 
            this.toolStripButtonFront.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonFront.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFront.Name = "toolStripButtonFront";
            this.toolStripButtonFront.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonFront.Text = "toolStripButton1";
            this.toolStripButtonFront.ToolTipText = "Front";
            this.toolStripButtonFront.Click += new System.EventHandler(this.toolStripButtonFront_Click);
            // 
            // toolStripButtonBack
            // 
            this.toolStripButtonBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBack.Name = "toolStripButtonBack";
            this.toolStripButtonBack.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonBack.Text = "toolStripButton1";
            this.toolStripButtonBack.ToolTipText = "Back";
            this.toolStripButtonBack.Click += new System.EventHandler(this.toolStripButtonBack_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonLeft
            // 
            this.toolStripButtonLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLeft.Name = "toolStripButtonLeft";
            this.toolStripButtonLeft.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLeft.Text = "toolStripButton1";
            this.toolStripButtonLeft.ToolTipText = "Left";
            this.toolStripButtonLeft.Click += new System.EventHandler(this.toolStripButtonLeft_Click);
            // 
            // toolStripButtonRight
            // 
            this.toolStripButtonRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRight.Name = "toolStripButtonRight";
            this.toolStripButtonRight.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonRight.Text = "toolStripButton1";
            this.toolStripButtonRight.ToolTipText = "Right";
            this.toolStripButtonRight.Click += new System.EventHandler(this.toolStripButtonRight_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonTop
            // 
            this.toolStripButtonTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonTop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonTop.Name = "toolStripButtonTop";
            this.toolStripButtonTop.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonTop.Text = "toolStripButton1";
            this.toolStripButtonTop.ToolTipText = "Top";
            this.toolStripButtonTop.Click += new System.EventHandler(this.toolStripButtonTop_Click);
            // 
            // toolStripButtonBottom
            // 
            this.toolStripButtonBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonBottom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBottom.Name = "toolStripButtonBottom";
            this.toolStripButtonBottom.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonBottom.Text = "toolStripButton1";
            this.toolStripButtonBottom.ToolTipText = "Bottom";
            this.toolStripButtonBottom.Click += new System.EventHandler(this.toolStripButtonBottom_Click);
            // 
            // labelViews
            // 
            this.labelViews.AutoSize = true;
            this.labelViews.Location = new System.Drawing.Point(10, 150);
            this.labelViews.Name = "labelViews";
            this.labelViews.Size = new System.Drawing.Size(30, 13);
            this.labelViews.TabIndex = 6;
            this.labelViews.Text = "View";
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(684, 453);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 0;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // labelSwitchStdPart
            // 
            this.labelSwitchStdPart.AutoSize = true;
            this.labelSwitchStdPart.Location = new System.Drawing.Point(7, 57);
            this.labelSwitchStdPart.Name = "labelSwitchStdPart";
            this.labelSwitchStdPart.Size = new System.Drawing.Size(39, 13);
            this.labelSwitchStdPart.TabIndex = 3;
            this.labelSwitchStdPart.Text = "Switch";
            // 
            // buttonRemoveStdPart
            // 
            this.buttonRemoveStdPart.Location = new System.Drawing.Point(153, 19);
            this.buttonRemoveStdPart.Name = "buttonRemoveStdPart";
            this.buttonRemoveStdPart.Size = new System.Drawing.Size(99, 23);
            this.buttonRemoveStdPart.TabIndex = 1;
            this.buttonRemoveStdPart.Text = "Remove";
            this.buttonRemoveStdPart.UseVisualStyleBackColor = true;
            this.buttonRemoveStdPart.Click += new System.EventHandler(this.buttonRemoveStdPart_Click);
            // 
            // labelSectionName
            // 
            this.labelSectionName.AutoSize = true;
            this.labelSectionName.Location = new System.Drawing.Point(10, 53);
            this.labelSectionName.Name = "labelSectionName";
            this.labelSectionName.Size = new System.Drawing.Size(35, 13);
            this.labelSectionName.TabIndex = 4;
            this.labelSectionName.Text = "Name";
            // 
            // comboBoxSectionName
            // 
            this.comboBoxSectionName.DropDownWidth = 350;
            this.comboBoxSectionName.FormattingEnabled = true;
            this.comboBoxSectionName.Location = new System.Drawing.Point(56, 50);
            this.comboBoxSectionName.Name = "comboBoxSectionName";
            this.comboBoxSectionName.Size = new System.Drawing.Size(235, 21);
            this.comboBoxSectionName.TabIndex = 2;
            this.comboBoxSectionName.SelectedIndexChanged += new System.EventHandler(this.comboBoxSectionName_SelectedIndexChanged);
            this.comboBoxSectionName.TextUpdate += new System.EventHandler(this.comboBoxSectionName_TextUpdate);
            // 
            // labelSectionID
            // 
            this.labelSectionID.AutoSize = true;
            this.labelSectionID.Location = new System.Drawing.Point(10, 82);
            this.labelSectionID.Name = "labelSectionID";
            this.labelSectionID.Size = new System.Drawing.Size(18, 13);
            this.labelSectionID.TabIndex = 5;
            this.labelSectionID.Text = "ID";
            // 
            // numericUpDownSectionID
            // 
            this.numericUpDownSectionID.Location = new System.Drawing.Point(56, 80);
            this.numericUpDownSectionID.Name = "numericUpDownSectionID";
            this.numericUpDownSectionID.Size = new System.Drawing.Size(91, 20);
            this.numericUpDownSectionID.TabIndex = 3;
            this.numericUpDownSectionID.ValueChanged += new System.EventHandler(this.numericUpDownSectionID_ValueChanged);
            // 
            // buttonNewSection
            // 
            this.buttonNewSection.Location = new System.Drawing.Point(56, 18);
            this.buttonNewSection.Name = "buttonNewSection";
            this.buttonNewSection.Size = new System.Drawing.Size(91, 23);
            this.buttonNewSection.TabIndex = 0;
            this.buttonNewSection.Text = "New...";
            this.buttonNewSection.UseVisualStyleBackColor = true;
            this.buttonNewSection.Click += new System.EventHandler(this.buttonNewSection_Click);
            // 
            // buttonRemoveSection
            // 
            this.buttonRemoveSection.Location = new System.Drawing.Point(153, 18);
            this.buttonRemoveSection.Name = "buttonRemoveSection";
            this.buttonRemoveSection.Size = new System.Drawing.Size(99, 23);
            this.buttonRemoveSection.TabIndex = 1;
            this.buttonRemoveSection.Text = "Remove";
            this.buttonRemoveSection.UseVisualStyleBackColor = true;
            this.buttonRemoveSection.Click += new System.EventHandler(this.buttonRemoveSection_Click);
            // 
            // groupBoxSection
            // 
            this.groupBoxSection.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.groupBoxSection.Controls.Add(this.checkBoxUniqueUID);
            this.groupBoxSection.Controls.Add(this.labelViews);
            this.groupBoxSection.Controls.Add(this.toolStripView);
            this.groupBoxSection.Controls.Add(this.labelType);
            this.groupBoxSection.Controls.Add(this.comboBoxSchematicType);
            this.groupBoxSection.Controls.Add(this.buttonRemoveSection);
            this.groupBoxSection.Controls.Add(this.buttonNewSection);
            this.groupBoxSection.Controls.Add(this.labelSectionName);
            this.groupBoxSection.Controls.Add(this.numericUpDownSectionID);
            this.groupBoxSection.Controls.Add(this.comboBoxSectionName);
            this.groupBoxSection.Controls.Add(this.labelSectionID);
            this.groupBoxSection.Location = new System.Drawing.Point(453, 13);
            this.groupBoxSection.Name = "groupBoxSection";
            this.groupBoxSection.Size = new System.Drawing.Size(306, 182);
            this.groupBoxSection.TabIndex = 2;
            this.groupBoxSection.TabStop = false;
            this.groupBoxSection.Text = "Section";
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(10, 116);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(31, 13);
            this.labelType.TabIndex = 12;
            this.labelType.Text = "Type";
            // 
            // comboBoxSchematicType
            // 
            this.comboBoxSchematicType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSchematicType.DropDownWidth = 300;
            this.comboBoxSchematicType.FormattingEnabled = true;
            this.comboBoxSchematicType.Location = new System.Drawing.Point(56, 112);
            this.comboBoxSchematicType.Name = "comboBoxSchematicType";
            this.comboBoxSchematicType.Size = new System.Drawing.Size(235, 21);
            this.comboBoxSchematicType.TabIndex = 11;
            this.comboBoxSchematicType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSchematicType_SelectedIndexChanged);
            // 
            // groupBoxStdPart
            // 
            this.groupBoxStdPart.Controls.Add(this.labelActiveView);
            this.groupBoxStdPart.Controls.Add(this.toolStripPartView);
            this.groupBoxStdPart.Controls.Add(this.buttonRemoveStdPart);
            this.groupBoxStdPart.Controls.Add(this.labelSwitchStdPart);
            this.groupBoxStdPart.Controls.Add(this.numericUpDownStdPartIndex);
            this.groupBoxStdPart.Controls.Add(this.labelRotate);
            this.groupBoxStdPart.Controls.Add(this.buttonAddStdPart);
            this.groupBoxStdPart.Controls.Add(this.textBoxOffsetY);
            this.groupBoxStdPart.Controls.Add(this.textBoxRotation);
            this.groupBoxStdPart.Controls.Add(this.labelOffsetY);
            this.groupBoxStdPart.Controls.Add(this.textBoxOffsetX);
            this.groupBoxStdPart.Controls.Add(this.labelOffsetX);
            this.groupBoxStdPart.Location = new System.Drawing.Point(453, 201);
            this.groupBoxStdPart.Name = "groupBoxStdPart";
            this.groupBoxStdPart.Size = new System.Drawing.Size(306, 237);
            this.groupBoxStdPart.TabIndex = 3;
            this.groupBoxStdPart.TabStop = false;
            this.groupBoxStdPart.Text = "StdPart";
            // 
            // labelActiveView
            // 
            this.labelActiveView.AutoSize = true;
            this.labelActiveView.Location = new System.Drawing.Point(7, 90);
            this.labelActiveView.Name = "labelActiveView";
            this.labelActiveView.Size = new System.Drawing.Size(30, 13);
            this.labelActiveView.TabIndex = 11;
            this.labelActiveView.Text = "View";
            // 
            // toolStripPartView
            // 
            this.toolStripPartView.AutoSize = false;
            this.toolStripPartView.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripPartView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPartFront,
            this.toolStripButtonPartBack,
            this.toolStripSeparator4,
            this.toolStripButtonPartLeft,
            this.toolStripButtonPartRight,
            this.toolStripSeparator5,
            this.toolStripButtonPartTop,
            this.toolStripButtonPartBottom,
            this.toolStripSeparator3,
            this.toolStripButtonPartHidden});
            this.toolStripPartView.Location = new System.Drawing.Point(55, 89);
            this.toolStripPartView.Name = "toolStripPartView";
            this.toolStripPartView.Size = new System.Drawing.Size(209, 25);
            this.toolStripPartView.TabIndex = 10;
            this.toolStripPartView.Text = "toolStrip1";
            // 
            // toolStripButtonPartFront
            // 
            this.toolStripButtonPartFront.CheckOnClick = true;
            this.toolStripButtonPartFront.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartFront.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartFront.Name = "toolStripButtonPartFront";
            this.toolStripButtonPartFront.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartFront.Text = "toolStripButton1";
            this.toolStripButtonPartFront.ToolTipText = "Part Front";
            this.toolStripButtonPartFront.Click += new System.EventHandler(this.toolStripButtonPartFront_Click);
            // 
            // toolStripButtonPartBack
            // 
            this.toolStripButtonPartBack.CheckOnClick = true;
            this.toolStripButtonPartBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartBack.Name = "toolStripButtonPartBack";
            this.toolStripButtonPartBack.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartBack.Text = "toolStripButton1";
            this.toolStripButtonPartBack.ToolTipText = "Part Back";
            this.toolStripButtonPartBack.Click += new System.EventHandler(this.toolStripButtonPartBack_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonPartLeft
            // 
            this.toolStripButtonPartLeft.CheckOnClick = true;
            this.toolStripButtonPartLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartLeft.Name = "toolStripButtonPartLeft";
            this.toolStripButtonPartLeft.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartLeft.Text = "toolStripButton1";
            this.toolStripButtonPartLeft.ToolTipText = "Part Left";
            this.toolStripButtonPartLeft.Click += new System.EventHandler(this.toolStripButtonPartLeft_Click);
            // 
            // toolStripButtonPartRight
            // 
            this.toolStripButtonPartRight.CheckOnClick = true;
            this.toolStripButtonPartRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartRight.Name = "toolStripButtonPartRight";
            this.toolStripButtonPartRight.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartRight.Text = "toolStripButton1";
            this.toolStripButtonPartRight.ToolTipText = "Part Right";
            this.toolStripButtonPartRight.Click += new System.EventHandler(this.toolStripButtonPartRight_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonPartTop
            // 
            this.toolStripButtonPartTop.CheckOnClick = true;
            this.toolStripButtonPartTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartTop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartTop.Name = "toolStripButtonPartTop";
            this.toolStripButtonPartTop.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartTop.Text = "toolStripButton1";
            this.toolStripButtonPartTop.ToolTipText = "Part Top";
            this.toolStripButtonPartTop.Click += new System.EventHandler(this.toolStripButtonPartTop_Click);
            // 
            // toolStripButtonPartBottom
            // 
            this.toolStripButtonPartBottom.CheckOnClick = true;
            this.toolStripButtonPartBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartBottom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartBottom.Name = "toolStripButtonPartBottom";
            this.toolStripButtonPartBottom.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartBottom.Text = "toolStripButton1";
            this.toolStripButtonPartBottom.ToolTipText = "Part Bottom";
            this.toolStripButtonPartBottom.Click += new System.EventHandler(this.toolStripButtonPartBottom_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonPartHidden
            // 
            this.toolStripButtonPartHidden.CheckOnClick = true;
            this.toolStripButtonPartHidden.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPartHidden.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPartHidden.Name = "toolStripButtonPartHidden";
            this.toolStripButtonPartHidden.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonPartHidden.Text = "Hidden";
            this.toolStripButtonPartHidden.Click += new System.EventHandler(this.toolStripButtonHidden_Click);
            // 
            // labelPainter
            // 
            this.labelPainter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelPainter.Location = new System.Drawing.Point(12, 12);
            this.labelPainter.Name = "labelPainter";
            this.labelPainter.Size = new System.Drawing.Size(426, 426);
            this.labelPainter.TabIndex = 5;
            this.labelPainter.Text = "Painter";
            // 
            // checkBoxUniqueUID
            // 
            this.checkBoxUniqueUID.AutoSize = true;
            this.checkBoxUniqueUID.Location = new System.Drawing.Point(156, 80);
            this.checkBoxUniqueUID.Name = "checkBoxUniqueUID";
            this.checkBoxUniqueUID.Size = new System.Drawing.Size(133, 17);
            this.checkBoxUniqueUID.TabIndex = 13;
            this.checkBoxUniqueUID.Text = "For UniqueUID";
            this.checkBoxUniqueUID.UseVisualStyleBackColor = true;
            this.checkBoxUniqueUID.CheckedChanged += new System.EventHandler(this.checkBoxUniqueUID_CheckedChanged);
            // 
            // DbgSectionEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ClientSize = new System.Drawing.Size(774, 489);
            this.Controls.Add(this.labelPainter);
            this.Controls.Add(this.groupBoxStdPart);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.groupBoxSection);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DbgSectionEditor";
            this.ShowInTaskbar = false;
            this.Text = "DbgSectionEditor";
            this.Load += new System.EventHandler(this.DbgSectionEditor_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DbgSectionEditor_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStdPartIndex)).EndInit();
            this.toolStripView.ResumeLayout(false);
            this.toolStripView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSectionID)).EndInit();
            this.groupBoxSection.ResumeLayout(false);
            this.groupBoxSection.PerformLayout();
            this.groupBoxStdPart.ResumeLayout(false);
            this.groupBoxStdPart.PerformLayout();
            this.toolStripPartView.ResumeLayout(false);
            this.toolStripPartView.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button buttonAddStdPart;
        private System.Windows.Forms.NumericUpDown numericUpDownStdPartIndex;
        private System.Windows.Forms.Label labelRotate;
        private System.Windows.Forms.TextBox textBoxRotation;
        private System.Windows.Forms.Label labelOffsetX;
        private System.Windows.Forms.TextBox textBoxOffsetX;
        private System.Windows.Forms.Label labelOffsetY;
        private System.Windows.Forms.TextBox textBoxOffsetY;
        private System.Windows.Forms.ToolStrip toolStripView;
        private System.Windows.Forms.ToolStripButton toolStripButtonFront;
        private System.Windows.Forms.ToolStripButton toolStripButtonBack;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonLeft;
        private System.Windows.Forms.ToolStripButton toolStripButtonRight;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButtonTop;
        private System.Windows.Forms.ToolStripButton toolStripButtonBottom;
        private System.Windows.Forms.Label labelViews;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label labelSwitchStdPart;
        private System.Windows.Forms.Button buttonRemoveStdPart;
        private System.Windows.Forms.Label labelSectionName;
        private System.Windows.Forms.ComboBox comboBoxSectionName;
        private System.Windows.Forms.Label labelSectionID;
        private System.Windows.Forms.NumericUpDown numericUpDownSectionID;
        private System.Windows.Forms.Button buttonNewSection;
        private System.Windows.Forms.Button buttonRemoveSection;
        private System.Windows.Forms.GroupBox groupBoxSection;
        private System.Windows.Forms.GroupBox groupBoxStdPart;
        private System.Windows.Forms.Label labelPainter;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPartParams;
        private System.Windows.Forms.ComboBox comboBoxSchematicType;
        private System.Windows.Forms.ToolStrip toolStripPartView;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartFront;
        private System.Windows.Forms.Label labelActiveView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartHidden;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartBack;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartLeft;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartRight;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartTop;
        private System.Windows.Forms.ToolStripButton toolStripButtonPartBottom;
        private System.Windows.Forms.CheckBox checkBoxUniqueUID;
    }
}
