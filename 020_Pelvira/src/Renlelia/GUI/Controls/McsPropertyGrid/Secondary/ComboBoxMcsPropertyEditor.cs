/*
 * Builds the combo-box editor for one property-grid row and keeps it in step with the property
 * value. The constructor picks a McEntityComboBox mode from the property's entity attribute or
 * from its McTypeConverter's NativeControlType, falls back to a plain ComboBox, wires the events
 * and preselects the property's current value. InitializeControlVariable loads a value with
 * _changeSelectedCanOccure cleared, so the selections it makes are not written back.
 * comboBox1_SelectedValueChanged writes TargetProperty when the selection changes at other times.
 * When the combo is editable, comboBox1_Leave turns typed text into a list item, wrapped in
 * ValueContainer so it shows converted text but keeps its real value, and selecting that item
 * commits it through the selection handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.ComponentModel;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class ComboBoxMcsPropertyEditor : McPropertyEditor
    {
        private bool _editorEnabled;
        /// <summary>
        /// The same control is handed to the base as _targetPropertyControl, and every handler
        /// below works on it.
        /// </summary>
        private ComboBox _cb;

        public ComboBoxMcsPropertyEditor(bool isEditorEnabled, System.ComponentModel.PropertyDescriptor property)
        {
            EntityProperties ep = McsPropertyManager.GetPropertyEntityAttibute(property);

            // The entity attribute is checked first; only a property with none of the four listed
            // attributes falls through to its converter's NativeControlType.
            switch (ep)
            {
                case EntityProperties.Color:
                    _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.Color };
                    break;
                case EntityProperties.LineWeight:
                    _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.LineWeight };
                    break;
                case EntityProperties.LineType:
                    _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.LineType };
                    break;
                case EntityProperties.Layer:
                    _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.Layer };
                    // Layer editing is forced on, so the Leave handler that processes typed layer
                    // names gets attached; a Layer-mode McEntityComboBox keeps DropDown style
                    // through its OnDropDownStyleChanged override anyway.
                    if (!isEditorEnabled)
                        isEditorEnabled = true;
                    break;
                default:
                    McTypeConverter mcConv = property.Converter as McTypeConverter;
                    if (mcConv != null)
                    {
                        // The converter codes map to the same modes as the entity attributes, and
                        // any code not listed gets a plain ComboBox.
                        switch (mcConv.NativeControlType)
                        {
                            case 7:
                                _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.Layer };
                                if (!isEditorEnabled)
                                    isEditorEnabled = true;
                                break;
                            case 5:
                                _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.Color };
                                break;
                            case 6:
                                _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.LineWeight };
                                break;
                            case 45:
                                _cb = new McEntityComboBox() { Mode = McEntityComboBox.ComboBoxMode.LineType };
                                break;
                            default:
                                _cb = new ComboBox();
                                break;
                        }
                    }
                    else
                        _cb = new ComboBox();
                    break;
            }

            _targetPropertyControl = _cb;
            _editorEnabled = isEditorEnabled;
            _property = property;

            _cb.FlatStyle = FlatStyle.Flat;
            _cb.Height = McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight;

            // Plain combo boxes are shifted up 2 pixels each time the grid repositions them.
            _cb.LocationChanged += _cb_LocationChanged;
            
            // Only plain combos and Layer mode keep DropDown; McEntityComboBox switches other
            // modes back to DropDownList, and comboBox1_Leave then exits at its style check.
            if (isEditorEnabled)
            {
                _cb.Leave += new EventHandler(comboBox1_Leave);
                _cb.DropDownStyle = ComboBoxStyle.DropDown;
            }
            else
                _cb.DropDownStyle = ComboBoxStyle.DropDownList;
            _cb.SelectedValueChanged += new EventHandler(comboBox1_SelectedValueChanged);
            _cb.DropDown += new EventHandler(_cb_DropDown);

            if (_cb is McEntityComboBox)
            {
                McEntityComboBox mecb = _cb as McEntityComboBox;
                object val = property.GetValue(null);
                if (mecb.Mode == McEntityComboBox.ComboBoxMode.Layer && val is string)
                {
                    // An empty layer name is shown as the IDS_Current entry, which Layer mode puts
                    // at index 0.
                    if (String.Empty == (string)val)
                        val = Brilelio.Properties.Resources.IDS_Current;
                }
                else
                    if (mecb.Mode == McEntityComboBox.ComboBoxMode.Color && (val as Color?) != null)
                    {
                        // Colors are matched by ARGB because Color equality also compares names,
                        // so Color.FromArgb(255, 255, 0, 0) is not equal to the listed Color.Red;
                        // the list's own instance is substituted.
                        int arg = ((Color)val).ToArgb();
                        foreach (var item in mecb.Items)
                        {
                            if (arg == ((Color)item).ToArgb())
                            {
                                val = item;
                                break;
                            }
                        }
                    }
                // The lookup tries item equality, then an exact match on the formatted text, then
                // appends the value as the new last item, so some index is selected here.
                int szmpm = mecb.Items.IndexOf(val);

                if (-1 == szmpm)
                {
                    string strformatval = mecb.GetValueAsString(val);
                    szmpm = mecb.FindStringExact(strformatval);
                    if (-1 == szmpm)
                    {
                        mecb.Items.Add(val);
                        szmpm = mecb.Items.Count - 1;
                    }
                }
                if (-1 != szmpm)
                {
                    mecb.SelectedIndex = szmpm;
                }
            }
        }

        /// <summary>
        /// The handler detaches itself before moving the control because setting Top raises
        /// LocationChanged again, then reattaches. McEntityComboBox instances are not shifted.
        /// </summary>
        private void _cb_LocationChanged(object sender, EventArgs e)
        {
            (sender as Control).LocationChanged -= _cb_LocationChanged;

            if (!(sender is McEntityComboBox))
                (sender as Control).Top -= 2;

            (sender as Control).ResumeLayout(true);

            (sender as Control).LocationChanged += _cb_LocationChanged;
        }
        
        /// <summary>
        /// The drop-down is widened to the widest item text plus 20 pixels, so a widest item
        /// measuring 130 pixels gives 150. With no items the width stays 0 and DropDownWidth is
        /// left unchanged.
        /// </summary>
        private void _cb_DropDown(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            float dropWidth = 0;
            for(int index = 0; index < cb.Items.Count; index++)
            {
                dropWidth = Math.Max(TextRenderer.MeasureText(Util.ObjectToString(cb.Items[index]), cb.Font).Width + (20), dropWidth);
            }
            if((int)dropWidth > 0)
            {
                cb.DropDownWidth = (int)dropWidth;
            }
        }

        /// <summary>
        /// Pairs a display string with the value it stands for. The ComboBox shows ToString, so the
        /// list shows converted text while the handlers read RealValue.
        /// </summary>
        internal sealed class ValueContainer
        {
            string displayValue;
            object realValue;

            public object RealValue
            {
                get { return realValue; }
            }

            public ValueContainer(string displayValue, object realValue)
            {
                this.displayValue = displayValue;
                this.realValue = realValue;
            }

            public override string ToString()
            {
                return displayValue.ToString();
            }
        }

        /// <summary>
        /// Runs when focus leaves an editable combo and turns the typed text into a selection.
        /// Changing SelectedIndex raises comboBox1_SelectedValueChanged, which writes
        /// TargetProperty.
        /// </summary>
        void comboBox1_Leave(object sender, EventArgs e)
        {
            if (_cb.DropDownStyle == ComboBoxStyle.DropDown)
            {
                string text = _cb.Text;

                if (_cb is McEntityComboBox && (_cb as McEntityComboBox).Mode == McEntityComboBox.ComboBoxMode.Layer)
                {
                    // In Layer mode, text wrapped in asterisks with nothing selected (the same
                    // shape as the placeholder OnDrawItem paints when there is no item) is left as
                    // it is. Choosing the current-layer entry writes an empty string through the
                    // converter.
                    if (-1 == _cb.SelectedIndex && 1 < text.Length && '*' == text[0] && '*' == text[text.Length - 1])
                        return;
                    else
                        if (Equals(_cb.SelectedItem is ValueContainer ? (_cb.SelectedItem as ValueContainer).RealValue : _cb.SelectedItem, Brilelio.Properties.Resources.IDS_Current)) // current layer
                        {
                            TargetProperty = McsTypeConverterManager.ConvertFromInUIEditor(_property, String.Empty);
                            return;
                        }
                }
                // Looks for an item whose real value is exactly the typed string; the comparison
                // is case-sensitive.
                int selindex = -1;
                for (int i = 0; i < _cb.Items.Count; i++)
                {
                    if (_cb.Items[i] is ComboBoxMcsPropertyEditor.ValueContainer ? Object.Equals((_cb.Items[i] as ComboBoxMcsPropertyEditor.ValueContainer).RealValue, text) : Object.Equals(_cb.Items[i], text))
                    {
                        selindex = i;
                        break;
                    }
                }
                if (-1 == selindex)
                {
                    // With no match, every item is wrapped in a ValueContainer, the typed text is
                    // added, and the list is sorted by display text, refilled, and the entry
                    // holding the text is selected. Items "A" and "C" with "B" typed give A, B, C
                    // with index 1 selected.
                    List<ValueContainer> list = new List<ValueContainer>();
                    foreach (object obj in _cb.Items)
                    {
                        if (obj is ValueContainer)
                            list.Add(obj as ValueContainer);
                        else
                            list.Add(new ValueContainer(Util.ObjectToString(McsTypeConverterManager.ConvertToInUIEditor(_property, obj)), obj));
                    }
                    list.Add(new ValueContainer(Util.ObjectToString(McsTypeConverterManager.ConvertToInUIEditor(_property, text)), text));
                    list.Sort((x, y) => string.Compare(Util.ObjectToString(x), Util.ObjectToString(y)));
                    _cb.Items.Clear();
                    selindex = 0;
                    foreach (ValueContainer obj in list)
                    {
                        _cb.Items.Add(obj);
                        if (Object.Equals(obj.RealValue, text))
                            _cb.SelectedIndex = selindex;
                        ++selindex;
                    }
                }
                else
                {
                    _cb.SelectedIndex = selindex;
                }
            }
        }

        /// <summary>
        /// Writes the selection to TargetProperty unless InitializeControlVariable has cleared
        /// _changeSelectedCanOccure while it loads a value.
        /// </summary>
        void comboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_changeSelectedCanOccure)
            {
                object obj = _cb.SelectedItem;
                if (_cb is McEntityComboBox && (_cb as McEntityComboBox).Mode == McEntityComboBox.ComboBoxMode.Layer)
                {
                    // In Layer mode, index 0 is the IDS_Current entry and is stored as an empty
                    // layer name.
                    if (0 == _cb.SelectedIndex) // current layer
                        obj = string.Empty;
                }
                if (_cb.SelectedItem is ValueContainer)
                {
                    TargetProperty = (_cb.SelectedItem as ValueContainer).RealValue;
                }
                else
                {
                    if (obj is string)
                    {
                        TargetProperty = McsTypeConverterManager.ConvertFromInUIEditor(_property, obj);
                    }
                    else
                    {
                        // Non-string items are assigned directly; if the setter throws, the item's
                        // string form is converted instead.
                        try
                        {
                            TargetProperty = obj;
                        }
                        catch
                        {
                            TargetProperty = McsTypeConverterManager.ConvertFromInUIEditor(_property, Util.ObjectToString(obj));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the item matching startPropertyValue while _changeSelectedCanOccure is false, so
        /// none of these selection changes reach TargetProperty.
        /// </summary>
        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _changeSelectedCanOccure = false;
            _targetPropertyType = type;
            this._propertyValue = startPropertyValue;
            if (null != startPropertyValue)
            {
                if (0 != _cb.Items.Count)
                {
                    _cb.SelectedIndex = -1;
                    // Only the first item is checked. After comboBox1_Leave rebuilds the list,
                    // every item is a ValueContainer, and then real values are compared.
                    if (_cb.Items[0] is ComboBoxMcsPropertyEditor.ValueContainer)
                    {
                        for (int i = 0; i < _cb.Items.Count; ++i)
                        {
                            if (Util.Equals((_cb.Items[i] as ComboBoxMcsPropertyEditor.ValueContainer).RealValue, startPropertyValue))
                            {
                                _cb.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < _cb.Items.Count; ++i)
                        {
                            if (Util.Equals(_cb.Items[i], startPropertyValue))
                            {
                                _cb.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // With an empty list, the value is converted to its UI form. If setting
                    // SelectedItem finds no match, the converted value is shown as plain text
                    // instead.
                    object temp = McsTypeConverterManager.ConvertToInUIEditor(_property, startPropertyValue);
                    if (!Util.Equals(temp, _cb.SelectedItem))
                    {
                        _cb.SelectedIndex = -1;
                        _cb.SelectedItem = temp;
                        if (-1 == _cb.SelectedIndex)
                            _cb.Text = Util.ObjectToString(temp);
                    }
                }
            }
            else
                _cb.SelectedIndex = -1;
            _changeSelectedCanOccure = true;
        }
        /// <summary>
        /// McEntityComboBox formats the stored value by its mode, so a line weight of 25 becomes
        /// 0.25 followed by the unit text; other combos use the base formatting.
        /// </summary>
        public override string GetValueAsString()
        {
            if (_cb is McEntityComboBox)
            {
                return (_cb as McEntityComboBox).GetValueAsString(_propertyValue);
            }
            else
                return base.GetValueAsString();
        }
    }
}
