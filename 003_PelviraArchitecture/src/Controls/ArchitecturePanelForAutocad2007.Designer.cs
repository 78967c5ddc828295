namespace Pelvira.Architecture.Controls
{
    partial class ArchitecturePanelForAutocad2007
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
            this.SuspendLayout();
            // 
            // ArchitecturePanelForAutocad2007
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Name = "ArchitecturePanelForAutocad2007";
            this.Size = new System.Drawing.Size(329, 597);
            this.ResumeLayout(false);
        }
    }
}
