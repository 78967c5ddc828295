using System.Drawing;
using System.Windows.Forms;

namespace TestSQL
{
    // The progress window of a run: Form1 shows its bar, progressBarLD, while the scripts are written.
    public class ProgressBar : Form
    {
        public System.Windows.Forms.ProgressBar progressBarLD = new() { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee };

        public ProgressBar()
        {
            Text = "TestSQL";
            ClientSize = new Size(300, 30);
            Controls.Add(progressBarLD);
        }
    }
}
