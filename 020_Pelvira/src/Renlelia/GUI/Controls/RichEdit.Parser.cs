/*
 * Declares the text effect flags and the control's designer-built pieces: a bottom horizontal and
 * a right vertical scroll bar, both wired to the same scroll and enter handlers, and disposal that
 * disposes the caret before the components.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls {
	public sealed partial class RichEdit {
		[Flags]
		public enum Effects {
			None		= 0,
			Superscript	= 1 << 0,
			Subscript	= 1 << 1,
			Shadow		= 1 << 2
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				caret.Dispose(); }
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		private System.ComponentModel.IContainer components;
		HScrollBar hScrollBar1;
		VScrollBar vScrollBar1;

		#region Windows Form Designer generated code
		void InitializeComponent() {
			hScrollBar1 = new HScrollBar();
			vScrollBar1 = new VScrollBar();
			SuspendLayout();
			// hScrollBar1
			// 
			hScrollBar1.Cursor = Cursors.Arrow;
			hScrollBar1.Dock = DockStyle.Bottom;
			hScrollBar1.Location = new Point(0, 133);
			hScrollBar1.Name = "hScrollBar1";
			hScrollBar1.Size = new Size(133, 17);
			hScrollBar1.TabIndex = 0;
			hScrollBar1.ValueChanged += ScrollBars_ValueChanged;
			hScrollBar1.Enter += hScrollBar1_Enter;
			// 
			// vScrollBar1
			// 
			vScrollBar1.Cursor = Cursors.Arrow;
			vScrollBar1.Dock = DockStyle.Right;
			vScrollBar1.Location = new Point(133, 0);
			vScrollBar1.Name = "vScrollBar1";
			vScrollBar1.Size = new Size(17, 150);
			vScrollBar1.TabIndex = 1;
			vScrollBar1.ValueChanged += ScrollBars_ValueChanged;
			vScrollBar1.Enter += hScrollBar1_Enter;
			// 
			// RichEdit
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(hScrollBar1);
			Controls.Add(vScrollBar1);
			Cursor = Cursors.IBeam;
			Name = "RichEdit";
			ResumeLayout(false);
		}
		#endregion
	} // class RichEdit.
} // namespace Renlelia.GUI.Controls.
