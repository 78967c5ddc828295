/*
 * Edits a Font value through a flat button that opens a FontDialog when clicked. An accepted
 * choice is shown as the button's text and font and stored in TargetProperty, which raises the
 * base class's change event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class FontMcsPropertyEditor : IMcsPropertyEditor
    {
        Button btn;
        FontDialog fd;

        public FontMcsPropertyEditor()
        {
            btn = new Button();
            
            btn.FlatStyle = FlatStyle.Flat;
            _targetPropertyControl = btn;
            btn.Height = 46;
            fd = new FontDialog();
            btn.Click += new EventHandler(button_Click);
        }

        void button_Click(object sender, EventArgs e) {
            DialogResult res = fd.ShowDialog();
            // Only OK or Yes count as acceptance; cancelling leaves both the button and
            // TargetProperty unchanged.
            if (res == DialogResult.OK || res == DialogResult.Yes) {
                btn.Text = fd.Font.ToString();
                
                btn.Font = fd.Font;
                TargetProperty = fd.Font;
            }
        }


        public override void InitializeControlVariable(object startPropertyValue, Type type) {
            if (startPropertyValue is Font) {
                btn.Text = ((Font)startPropertyValue).ToString();
                
            }
        }
    }
}
