namespace Renlelia
{
    partial class RichEditContextMenu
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MainMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.NormaCSSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NormaCSToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.NormaCSSymbolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NormaCSTitleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NormaCSTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SelectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenuStrip
            // 
            this.MainMenuStrip.Name = "contextMenuStrip1";
            this.MainMenuStrip.Size = new System.Drawing.Size(202, 120);
            // 
            // NormaCSSearchToolStripMenuItem
            // 
            this.NormaCSSearchToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NormaCSSymbolToolStripMenuItem,
            this.NormaCSTitleToolStripMenuItem,
            this.NormaCSTextToolStripMenuItem});
            this.NormaCSSearchToolStripMenuItem.Name = "NormaCSSearchToolStripMenuItem";
            this.NormaCSSearchToolStripMenuItem.Size = new System.Drawing.Size(201, 22);
            this.NormaCSSearchToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.NormaCSSearch;
            // 
            // NormaCSToolStripMenuItem
            // 
            this.NormaCSToolStripMenuItem.Name = "toolStripMenuItem1";
            this.NormaCSToolStripMenuItem.Size = new System.Drawing.Size(169, 6);
            // 
            // NormaCSSymbolToolStripMenuItem
            // 
            this.NormaCSSymbolToolStripMenuItem.Name = "SymbolToolStripMenuItem";
            this.NormaCSSymbolToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.NormaCSSymbolToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.NormaCSSymbolsSearch;
            // 
            // NormaCSTitleToolStripMenuItem
            // 
            this.NormaCSTitleToolStripMenuItem.Name = "TitleToolStripMenuItem";
            this.NormaCSTitleToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.NormaCSTitleToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.NormaCSTitlesSearch;
            // 
            // NormaCSTextToolStripMenuItem
            // 
            this.NormaCSTextToolStripMenuItem.Name = "TextToolStripMenuItem";
            this.NormaCSTextToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.NormaCSTextToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.NormaCSTextSeacrch;
            // 
            // CutToolStripMenuItem
            // 
            this.CutToolStripMenuItem.Name = "CutToolStripMenuItem";
            this.CutToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.CutToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.Cut;
            // 
            // CopyToolStripMenuItem
            // 
            this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
            this.CopyToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.CopyToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.Copy;
            // 
            // PasteToolStripMenuItem
            // 
            this.PasteToolStripMenuItem.Name = "PasteToolStripMenuItem";
            this.PasteToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.PasteToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.Paste;
            // 
            // DeleteToolStripMenuItem
            // 
            this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
            this.DeleteToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.DeleteToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.Delete;
            // 
            // SelectAllToolStripMenuItem
            // 
            this.SelectAllToolStripMenuItem.Name = "SelectAllToolStripMenuItem";
            this.SelectAllToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.SelectAllToolStripMenuItem.Text = global::Renlelia.Properties.RichEditResources.SelectAll;
            // 
            // RichEditContextMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TTContextMenu";
            this.MainMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
