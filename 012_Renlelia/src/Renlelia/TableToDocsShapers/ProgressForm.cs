/*
 * A fixed-size, always-on-top progress window with a status label above a bar. Callers set the
 * range with SetMinMax, then move the bar with SetPosition or IncreasePosition and change the
 * label with SetStatus. The position field mirrors the bar's Value, so GetPosition answers without
 * reading the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia.TableToDocsShapers
{
    public class ProgressForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar_ReportCreation;
        private int position;
        private Label label_ReportCreationStatus;
        /// <summary>
        /// Tick count compared with Environment.TickCount to limit how often IncreasePosition
        /// redraws the bar.
        /// </summary>
        private int lastUpdate;

        public ProgressForm()
        {
            InitializeComponent();
        }

        public void SetMinMax(int min, int max)
        {
            // ProgressBar rejects a Value outside Minimum..Maximum, so later SetPosition and
            // IncreasePosition calls must stay within this range.
            progressBar_ReportCreation.Maximum = max;
            progressBar_ReportCreation.Minimum = min;
        }

        public void SetPosition(int position, String status)
        {
            progressBar_ReportCreation.Value = position;
            this.position = position;
            this.label_ReportCreationStatus.Text = status;
        }

        public void SetPosition(int position)
        {
            progressBar_ReportCreation.Value = position;
            this.position = position;
            progressBar_ReportCreation.Refresh();
        }

        public void SetStatus(String status)
        {
            this.label_ReportCreationStatus.Text = status;
        }

        public void SetTitle(String title)
        {
            this.Text = title;
        }

        public int GetPosition()
        {
            return this.position;
        }

        public void IncreasePosition()
        {
            this.position++;
            // The unchecked uint cast keeps the elapsed time right across a TickCount wrap: with
            // lastUpdate 2147483600 and TickCount -2147483600 the difference is 96 ms, so the bar
            // redraws.
            if (unchecked((uint)(Environment.TickCount - this.lastUpdate)) > 40)
            {
                progressBar_ReportCreation.Value = this.position;
                progressBar_ReportCreation.Refresh();
            }
        }

        public void IncreasePosition(int inc)
        {
            this.position+=inc;
            if (unchecked((uint)(Environment.TickCount - lastUpdate)) > 40)
            {
                progressBar_ReportCreation.Value = this.position;
                progressBar_ReportCreation.Refresh();
            }
        }

        public int GetMax()
        {
            return this.progressBar_ReportCreation.Maximum;
        }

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
            this.progressBar_ReportCreation = new System.Windows.Forms.ProgressBar();
            this.label_ReportCreationStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar_ReportCreation
            // 
            this.progressBar_ReportCreation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.progressBar_ReportCreation.Location = new System.Drawing.Point(12, 36);
            this.progressBar_ReportCreation.Name = "progressBar_ReportCreation";
            this.progressBar_ReportCreation.Size = new System.Drawing.Size(570, 30);
            this.progressBar_ReportCreation.TabIndex = 0;
            // 
            // label_ReportCreationStatus
            // 
            this.label_ReportCreationStatus.AutoSize = true;
            this.label_ReportCreationStatus.Location = new System.Drawing.Point(12, 9);
            this.label_ReportCreationStatus.Name = "label_ReportCreationStatus";
            this.label_ReportCreationStatus.Size = new System.Drawing.Size(35, 13);
            this.label_ReportCreationStatus.TabIndex = 1;
            this.label_ReportCreationStatus.Text = "label1";
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 76);
            this.ControlBox = false;
            this.Controls.Add(this.label_ReportCreationStatus);
            this.Controls.Add(this.progressBar_ReportCreation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(600, 100);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 100);
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Documents processing";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
