/*
 * Defines a generic event-args class that carries a new value, and two property editors built on
 * the same base: a flat button that opens a color dialog, and a check box for bool values. Each
 * editor installs its control as the target control and writes the user's choice to
 * TargetProperty. Each accepts a starting value only when it has the expected type.
 */
using System;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Renlelia.GUI.Controls
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public T NewValue { get; set; }

        public PropertyChangedEventArgs(T value)
        {
            NewValue = value;
        }
    }
}

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class ColorMcsPropertyEditor : IMcsPropertyEditor
    {
        Button btn;
        ColorDialog cd;

        public ColorMcsPropertyEditor()
        {
            btn = new Button();
            btn.FlatStyle = FlatStyle.Flat;

            _targetPropertyControl = btn;

            btn.Height = Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight;

            cd = new ColorDialog();
            cd.FullOpen = false;

            btn.Click += new EventHandler(
               button_Click);
        }



        void button_Click(object sender, EventArgs e)
        {
            DialogResult res = cd.ShowDialog();
            // Only an accepting result commits the color; cancelling leaves both the button and
            // the property unchanged.
            if (res == DialogResult.OK || res == DialogResult.Yes)
            {
                btn.BackColor = cd.Color;
                TargetProperty = cd.Color;
            }
        }


        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            // A start value that is not a Color leaves the button's previous color in place.
            if (startPropertyValue is Color)
            {
                btn.BackColor = (Color)startPropertyValue;
            }
        }


    }


    class BoolMcsPropertyEditor : IMcsPropertyEditor
    {

        CheckBox cb;

        public BoolMcsPropertyEditor()
        {
            cb = new CheckBox();

            _targetPropertyControl = cb;
            cb.Height = Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight;

            cb.CheckedChanged += new System.EventHandler(
                checkBox_BoolChanged);
        }



        void checkBox_BoolChanged(object sender, System.EventArgs e)
        {
            TargetProperty = ((CheckBox)sender).Checked;
        }


        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            // Changing Checked here raises CheckedChanged, which writes the start value back to
            // TargetProperty; an unchanged value raises nothing.
            if (startPropertyValue is bool)
            {
                cb.Checked = (bool)startPropertyValue;
            }
        }


    }
}
