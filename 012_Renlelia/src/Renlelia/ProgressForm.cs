/*
 * Shows a fixed-size, always-on-top progress window with a status label and a progress bar.
 * Callers set the range with SetMinMax, then move the bar with absolute SetPosition calls or
 * relative IncreasePosition steps. The form keeps its own position count, which GetPosition
 * returns even when the bar was not redrawn.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia {
    public class ProgressForm : Form {
        private IContainer components;
        private ProgressBar progressBar_ReportCreation;
        private Label label_ReportCreationStatus;
        private int lastUpdate;

        private int position;

        public ProgressForm() {
            this.InitializeComponent();
        }

        public void SetMinMax(int min, int max) {
            this.progressBar_ReportCreation.Maximum = max;
            this.progressBar_ReportCreation.Minimum = min;
        }

        public void SetPosition(int position, string status) {
            this.progressBar_ReportCreation.Value = position;
            this.position = position;
            this.label_ReportCreationStatus.Text = status;
        }

        /// <summary>
        /// Unlike the overload that also takes a status, this one forces an immediate repaint of
        /// the bar.
        /// </summary>
        public void SetPosition(int position) {
            this.progressBar_ReportCreation.Value = position;
            this.position = position;
            this.progressBar_ReportCreation.Refresh();
        }

        public void SetStatus(string status) {
            this.label_ReportCreationStatus.Text = status;
        }

        public void SetTitle(string title) {
            this.Text = title;
        }

        public int GetPosition() {
            return this.position;
        }

        public void IncreasePosition() {
            this.position++;
            // The counter always advances, but the bar is set and repainted only when
            // Environment.TickCount exceeds lastUpdate by more than 40 ms. A position outside
            // Minimum to Maximum makes the Value setter throw.
            if (Environment.TickCount - this.lastUpdate > 40) {
                this.progressBar_ReportCreation.Value = this.position;
                this.progressBar_ReportCreation.Refresh();
            }
        }

        public void IncreasePosition(int inc) {
            this.position = (this.position + inc);
            if (Environment.TickCount - this.lastUpdate > 40) {
                this.progressBar_ReportCreation.Value = this.position;
                this.progressBar_ReportCreation.Refresh();
            }
        }

        public int GetMax() {
            return this.progressBar_ReportCreation.Maximum;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.progressBar_ReportCreation = new System.Windows.Forms.ProgressBar();
            this.label_ReportCreationStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.progressBar_ReportCreation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar_ReportCreation.Location = new System.Drawing.Point(12, 36);
            this.progressBar_ReportCreation.Name = "progressBar_ReportCreation";
            this.progressBar_ReportCreation.Size = new System.Drawing.Size(570, 30);
            this.progressBar_ReportCreation.TabIndex = 0;
            this.label_ReportCreationStatus.AutoSize = true;
            this.label_ReportCreationStatus.Location = new System.Drawing.Point(12, 9);
            this.label_ReportCreationStatus.Name = "label_ReportCreationStatus";
            this.label_ReportCreationStatus.Size = new System.Drawing.Size(35, 13);
            this.label_ReportCreationStatus.TabIndex = 1;
            this.label_ReportCreationStatus.Text = "label1";
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            base.ClientSize = new System.Drawing.Size(594, 76);
            base.ControlBox = false;
            base.Controls.Add(this.label_ReportCreationStatus);
            base.Controls.Add(this.progressBar_ReportCreation);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(600, 100);
            base.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 100);
            base.Name = "ProgressForm";
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Documents processing";
            base.TopMost = true;
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
