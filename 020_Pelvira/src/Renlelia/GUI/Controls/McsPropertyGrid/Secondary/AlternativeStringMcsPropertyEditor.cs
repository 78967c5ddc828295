/*
 * String editor built on a ComboBoxInternal, whose text box claims all keys and swallows Enter.
 * When editing is enabled, typed text reaches TargetProperty through LostFocus and TextChanged,
 * either at once or later from the timer callback. Otherwise only the drop-down list is used, and
 * the selected item is written. InitializeControlVariable loads the start value with selection
 * handling switched off.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System;
namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class AlternativeStringMcsPropertyEditor : McPropertyEditor
    {
        bool _editorEnabled;
        ComboBox cb;

        public AlternativeStringMcsPropertyEditor(bool isEditorEnabled, PropertyDescriptor property)
        {
            cb = new McsPropertyGrid.Secondary.ComboBoxInternal();
            _targetPropertyControl = cb;
            _editorEnabled = isEditorEnabled;
            _property = property;
            // Editable mode uses DropDown so free text can be typed. Without it, DropDownList
            // limits input to list items, so no text handlers are attached.
            if (isEditorEnabled)
            {
                cb.DropDownStyle = ComboBoxStyle.DropDown;
                cb.LostFocus += new EventHandler(comboBox1_TextChange);
                cb.TextChanged += new EventHandler(comboBox1_TextChange);
            }
            else
            {
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            cb.SelectedValueChanged += new EventHandler(comboBox1_SelectedValueChanged);
            // OnTimer_Tick is handed to InitalizeTimer, which lets text changes be written from
            // the timer as well as directly.
            InitalizeTimer(OnTimer_Tick);
        }

        private void comboBox1_TextChange(object sender, EventArgs e)
        {
            // When WaitTimerTick returns false, the text is written at once; otherwise the write
            // is left to OnTimer_Tick.
            if (!WaitTimerTick())
                OnTimer_Tick(sender, e);
        }

        private void OnTimer_Tick(object sender, EventArgs e)
        {
            TargetProperty = cb.Text;
        }
             
        private void comboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_changeSelectedCanOccure)
                TargetProperty = cb.SelectedItem;
        }

        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            // Stops comboBox1_SelectedValueChanged from writing TargetProperty while the text is
            // being loaded.
            _changeSelectedCanOccure = false;
            _targetPropertyType = type;
            // A null start value leaves both the text and _propertyValue unchanged.
            if (startPropertyValue != null)
            {
                if (_propertyValue == null || !startPropertyValue.Equals(cb.Text))
                {
                    cb.Text = Pelvira.Util.ObjectToString(startPropertyValue);
                    _propertyValue = startPropertyValue;
                }
            }
            _changeSelectedCanOccure = true;
        }
        
    }
}
