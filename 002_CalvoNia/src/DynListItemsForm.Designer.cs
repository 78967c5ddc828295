namespace CalvoNia
{
	partial class DynListItemsForm
	{
		/// <summary>
		/// Контейнер компонентов формы.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DynListItemsForm));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.richTextBoxItems = new System.Windows.Forms.RichTextBox();
			this.toolStripBottom = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
			this.toolStripBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// richTextBoxItems
			// 
			resources.ApplyResources(this.richTextBoxItems, "richTextBoxItems");
			this.richTextBoxItems.Name = "richTextBoxItems";
			// 
			// toolStripBottom
			// 
			resources.ApplyResources(this.toolStripBottom, "toolStripBottom");
			this.toolStripBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonHelp});
			this.toolStripBottom.Location = new System.Drawing.Point(9, 428);
			this.toolStripBottom.Name = "toolStripBottom";
			// 
			// toolStripButtonHelp
			// 
			this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
			this.toolStripButtonHelp.Name = "toolStripButtonHelp";
			this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
			// 
			// DynListItemsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Controls.Add(this.toolStripBottom);
			this.Controls.Add(this.richTextBoxItems);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "DynListItemsForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.DynListItemsForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DynListItemsForm_HelpRequested);
			this.toolStripBottom.ResumeLayout(false);
			this.toolStripBottom.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Инициализация компонентов с локализованными ресурсами текущей культуры.
		/// </summary>
		private void McInitializeComponent()
		{
			McCompResMan resources = new McCompResMan(typeof(DynListItemsForm));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.richTextBoxItems = new System.Windows.Forms.RichTextBox();
			this.toolStripBottom = new Renlelia.GUI.Controls.McToolStrip();
			this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
			this.toolStripBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// richTextBoxItems
			// 
			resources.ApplyResources(this.richTextBoxItems, "richTextBoxItems");
			this.richTextBoxItems.Name = "richTextBoxItems";
			// 
			// toolStripBottom
			// 
			resources.ApplyResources(this.toolStripBottom, "toolStripBottom");
			this.toolStripBottom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonHelp});
			this.toolStripBottom.Location = new System.Drawing.Point(9, 428);
			this.toolStripBottom.Name = "toolStripBottom";
			// 
			// toolStripButtonHelp
			// 
			this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
			this.toolStripButtonHelp.Name = "toolStripButtonHelp";
			this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
			// 
			// DynListItemsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Controls.Add(this.toolStripBottom);
			this.Controls.Add(this.richTextBoxItems);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "DynListItemsForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.DynListItemsForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DynListItemsForm_HelpRequested);
			this.toolStripBottom.ResumeLayout(false);
			this.toolStripBottom.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.RichTextBox richTextBoxItems;
		private Renlelia.GUI.Controls.McToolStrip toolStripBottom;
		private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
	}
}
