namespace Pelvira.Controls
{
    partial class DataGridViewMultilineTextBoxWithButtonEditingControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                m_tsdd = null;
                m_tbh = null;
                m_dgv = null;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.textBox1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(10, 17);
            this.textBox1.TabIndex = 0;
            this.textBox1.WordWrap = false;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            // 
            // DataGridViewMultilineTextBoxWithButtonEditingControl
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.textBox1);
            this.Name = "DataGridViewMultilineTextBoxWithButtonEditingControl";
            this.Size = new System.Drawing.Size(27, 17);
            this.MouseLeave += new System.EventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_MouseDown);
            this.Enter += new System.EventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_Enter);
            this.SizeChanged += new System.EventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_SizeChanged);
            this.MouseEnter += new System.EventHandler(this.DataGridViewMultilineTextBoxWithButtonEditingControl_MouseEnter);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.TextBox textBox1;
    }
}
