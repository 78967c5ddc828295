/*
 * A dialog that lists the properties of a drawing object, read through its McDbObject form, and
 * gives back the one selected; OK and Enter accept, Cancel and Escape cancel.
 */
using System.Windows.Forms;
using Pelvira;
using Pelvira.DatabaseServices;

namespace Renlelia.GUI.Forms
{
    /// <summary>The properties of an object, one of which the user picks.</summary>
    public class PropertyListForm : Form
    {
        /// <summary>
        /// Items are McProperty objects, shown by their DisplayName.
        /// </summary>
        readonly ListBox list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "DisplayName" };

        public PropertyListForm(McObject obj)
        {
            Text = obj.ToString();
            McPropertySource source = obj.Cast<McDbObject>();
            // When the object gives no McDbObject, the list stays empty and Property is null.
            if (source != null)
                foreach (McProperty property in source.ObjectProperties.GetProps())
                    list.Items.Add(property);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The property picked.</summary>
        public McProperty Property
        {
            // Reads the current selection whichever button closed the form; null when nothing is
            // selected.
            get { return list.SelectedItem as McProperty; }
        }
    }
}
