using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renlelia
{
    /// <summary>
    /// The dialog that shows a catalogue filter control on its own (ShowCtlAsDialog): the control
    /// with OK and Cancel; the control is taken back out before the dialog is disposed, so it
    /// outlives it. Written from its callers: no file held it.
    /// </summary>
    public class DBFilterForm : Form
    {
        private readonly Control m_control;

        public DBFilterForm(Control control)
        {
            m_control = control;
            ClientSize = new Size(800, 560);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;

            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 38 };
            Button ok = new Button { Text = Properties.Resources.ExplicRooms_Ok, DialogResult = DialogResult.OK, Size = new Size(75, 26) };
            Button cancel = new Button { Text = Properties.Resources.ExplicRooms_Cancel, DialogResult = DialogResult.Cancel, Size = new Size(75, 26) };
            ok.Location = new Point(buttons.Width - 166, 6);
            cancel.Location = new Point(buttons.Width - 85, 6);
            ok.Anchor = cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            if (m_control != null)
            {
                m_control.Dock = DockStyle.Fill;
                Controls.Add(m_control);
            }
            Controls.Add(buttons);
        }

        /// <summary>Takes the control out of the dialog (it is not disposed with it).</summary>
        public void RemoveControl()
        {
            if (m_control != null && Controls.Contains(m_control))
                Controls.Remove(m_control);
        }
    }
}
