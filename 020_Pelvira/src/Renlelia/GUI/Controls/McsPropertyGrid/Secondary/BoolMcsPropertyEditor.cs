/*
 * Check-box editor for a boolean property. Toggling writes Checked to TargetProperty, and when
 * textOutput is set the box caption shows the value converted through McsTypeConverterManager.
 */
using System.ComponentModel;
namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class BoolMcsPropertyEditor : McPropertyEditor
    {
        System.Windows.Forms.CheckBox cb;
        bool _textOutput;

        public BoolMcsPropertyEditor(PropertyDescriptor property, bool textOutput)
        {
            cb = new System.Windows.Forms.CheckBox() ;
            _targetPropertyControl = cb;
            cb.CheckedChanged += new System.EventHandler(checkBox_BoolChanged);
            _property = property;
            _textOutput = textOutput;
        }

        void checkBox_BoolChanged(object sender, System.EventArgs e)
        {
            TargetProperty = ((System.Windows.Forms.CheckBox)sender).Checked;
            // Reads the value back through TargetProperty rather than using Checked directly.
            TextOutput(TargetProperty);
        }

        private void TextOutput(object value)
        {
            if (_textOutput)
                {
                    object result = McsTypeConverterManager.ConvertToInUIEditor(_property, value);
                    // Non-string converter results are turned into text with
                    // Pelvira.Util.ObjectToString.
                    if (result is string)
                        cb.Text = (string)result;
                    else
                        cb.Text = Pelvira.Util.ObjectToString(result);
                }
        }

        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            _targetPropertyType = type;
            this._propertyValue = startPropertyValue;
            // A non-bool start value leaves Checked as it was, but it is still stored and shown as
            // text. Assigning a different Checked value raises CheckedChanged, which runs
            // checkBox_BoolChanged.
            if (startPropertyValue is bool)
                cb.Checked = (bool)startPropertyValue;
             TextOutput(startPropertyValue);
        }
    }
}
