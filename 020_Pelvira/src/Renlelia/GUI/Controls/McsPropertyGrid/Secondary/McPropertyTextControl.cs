/*
 * McPropertyEditor is the base for property-grid editors. It holds the edited value, the editing
 * control, the property descriptor and an optional delay timer, and it raises
 * TargetPropertyChanged when the TargetProperty setter receives a different value. The two text
 * editors wrap a text box from TextBoxFactory and convert its text through
 * McsTypeConverterManager. They push the result into TargetProperty on each text change, either at
 * once or after the delay when a timer exists, and again when the box is left. Callers supply the
 * start value and target type through InitializeControlVariable, which stores the value without
 * going through the setter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using System.ComponentModel;
using System.Collections.Generic;

using System.ComponentModel.Design.Serialization;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    public abstract class McPropertyEditor
    {
        public delegate void TargetPropertyChangedEventHandler(object sender, EventArgs e);

        public event TargetPropertyChangedEventHandler TargetPropertyChanged;

        /// <summary>
        /// Current value. The TargetProperty setter compares new values against it with Equals.
        /// </summary>
        protected object _propertyValue;
        protected PropertyDescriptor _property;

        protected Type _targetPropertyType;

        /// <summary>
        /// Set to false by both InitializeIfComboBox overloads before a combo box is filled.
        /// </summary>
        protected bool _changeSelectedCanOccure;

        /// <summary>
        /// Delay in milliseconds. At 0, the default, no timer exists and text changes are applied
        /// at once.
        /// </summary>
        protected int _timerInterval;
        Timer _timer;
        /// <summary>
        /// The tick handler is kept so that changing the delay later can build a timer around it.
        /// </summary>
        EventHandler _onTimer;

        protected Control _targetPropertyControl;

        public Color BackColor;

        public abstract void InitializeControlVariable(object startPropertyValue, Type type);

        protected virtual void OnTargetPropertyValueChangedEvent()
        {
            if (TargetPropertyChanged != null)
            {
                TargetPropertyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get or set delay before deploy ValueChanged event after text changed in other control(TextBox, TextBox like).
        /// </summary>
        public int TimerDelayOnTextChanged
        {
            get { return _timerInterval; }
            set
            {
                // Builds a new timer from the handler that the subclass constructor stored, so a
                // nonzero delay only takes effect when set after construction. For example, a
                // value of 300 makes text changes apply 300 ms after the last keystroke.
                _timerInterval = value;
                InitalizeTimer(_onTimer);
            }
        }

        public Type GetTargetPropertyType()
        {
            return _targetPropertyType;
        }

        /// <summary>
        /// Initialize timer, that delay TargetPropertyValueChanged event after TextChanged in other control
        /// </summary>
        /// <param name="OnTimer">Event after wait TimerDelayOnTextChanged milisecond</param>
        protected void InitalizeTimer(EventHandler OnTimer)
        {
            // With a zero delay no timer is created, but the handler is stored either way.
            if (TimerDelayOnTextChanged != 0)
            {
                _timer = new Timer();
                _timer.Interval = TimerDelayOnTextChanged;
                _timer.Tick += OnTimer;
            }
            _onTimer = OnTimer;
        }

        /// <summary>
        /// Call in TextChanged event for other control and before call Timer_Tick event
        /// </summary>
        protected bool WaitTimerTick()
        {
            // A false result tells the caller there is no timer, so it must apply the change
            // itself.
            if (_timer == null)
            {
                return false;
            }

            // Stopping and then starting restarts the countdown, so a burst of keystrokes produces
            // one tick, the delay after the last keystroke. The tick does not repeat because the
            // handler sets TargetProperty, whose setter stops the timer.
            _timer.Stop();
            _timer.Start();

            return true;
        }

        /// <summary>
        /// Control used to edit the property value.
        /// </summary>
        public Control TargetControl
        {
            get
            {
                return _targetPropertyControl;
            }
        }

        /// <summary>
        /// Set or get selected in list Target Property (WinForm.Control property)
        /// </summary>
        public object TargetProperty
        {
            get
            {
                return _propertyValue;
            }
            set
            {
                // Any pending delayed apply is cancelled before the new value is stored.
                if (_timer != null)
                {
                    _timer.Stop();
                }
                // The event fires only on a real change, judged by Equals on the old value: an old
                // int 5 and a new int 5 raise nothing, while an old 5 and a new "5" raise it. A
                // null old value always raises it, even when the new value is also null.
                if (_propertyValue != null)
                {
                    if (!_propertyValue.Equals(value))
                    {
                        _propertyValue = value;
                        OnTargetPropertyValueChangedEvent();
                    }
                }
                else
                {
                    _propertyValue = value;
                    OnTargetPropertyValueChangedEvent();
                }
            }
        }

        public bool InitializeIfComboBox(Array propertyValues)
        {
            if (propertyValues == null || _targetPropertyControl is McEntityComboBox)//если тип выбора таблица(стилей)
            {
                return false;
            }
            // This flag is cleared even when the control then turns out not to be a combo box.
            _changeSelectedCanOccure = false;
            if (_targetPropertyControl is ComboBox)//если тип значения выбирается из списка
            {
                ComboBox cb = (ComboBox)_targetPropertyControl;
                cb.Items.Clear();
                for (int i = 0; i < propertyValues.Length; i++)
                {
                    // Raw values are added, so the combo box shows each item's ToString text.
                    cb.Items.Add(propertyValues.GetValue(i));
                }
                return true;
            }
            return false;
        }

        public bool InitializeIfComboBox(System.Collections.ICollection propertyValues)
        {
            if (propertyValues == null || _targetPropertyControl is McEntityComboBox)//если тип выбора таблица(стилей)
            {
                return false;
            }
            _changeSelectedCanOccure = false;
            if (_targetPropertyControl is ComboBox)//если тип значения выбирается из списка
            {
                ComboBox cb = (ComboBox)_targetPropertyControl;
                cb.Items.Clear();
                // Unlike the Array overload, each item is wrapped with its display text from the
                // descriptor's converter, and the original item is kept alongside it.
                foreach (var item in propertyValues)
                {
                    var c = new ComboBoxMcsPropertyEditor.ValueContainer(Pelvira.Util.ObjectToString(McsTypeConverterManager.ConvertToInUIEditor(_property,item)), item);
                    cb.Items.Add(c);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get value in string representation
        /// </summary>
        /// <returns>value</returns>
        public virtual string GetValueAsString()
        {
            // A null value gives an empty string for string properties and null for every other
            // type.
            if (TargetProperty == null)
            {
                if (_targetPropertyType == typeof(string))
                {
                    return string.Empty;
                }
                else
                {
                    return null;
                }
            }

            try
            {
                // Without a descriptor there is no converter, so the value is formatted directly;
                // a formatting exception yields null.
                if (_property == null)
                    return Pelvira.Util.ObjectToString(TargetProperty);
            }
            catch
            {
                return null;
            }

            // The converter's text is preferred. When the conversion gives null, the raw value is
            // formatted instead.
            object val1 = McsTypeConverterManager.ConvertToInUIEditor(_property, TargetProperty);

            if (val1 != null)
            {
                return Pelvira.Util.ObjectToString(val1);
            }
            return Pelvira.Util.ObjectToString(TargetProperty);
        }

        /// <summary>
        /// y coord of main baseline for single-line text control.
        /// </summary>
        /// <returns>
        /// y coord. 
        /// </returns>
        public virtual int GetTextAriaYCoord()
        {
            return 0;
        }
    }

    /// <summary>
    /// Editor for typed scalar values; setValue parses the text into _targetPropertyType by its
    /// type code.
    /// </summary>
    class LongMcsPropertyEditor : McPropertyEditor
    {
        System.Windows.Forms.TextBoxBase tb;

        public LongMcsPropertyEditor(PropertyDescriptor property)
        {
            _property = property;
            this.tb = TextBoxFactory.GetTextBox(property);
            this._targetPropertyControl = this.tb;
            this.tb.Height = McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight;
            this.tb.BorderStyle = BorderStyle.None;

            this.tb.Leave += new System.EventHandler(textBox_Leave);
            this.tb.TextChanged += new System.EventHandler(textBox_Changed);

            // The delay is still 0 at this point, so no timer is built; the handler is only stored
            // for TimerDelayOnTextChanged.
            this.InitalizeTimer(OnTimer_Tick);
        }

        private void textBoxPropertyValueChanged(object sender)
        {
            // Without a timer each text change is applied at once, with null event args.
            if (!this.WaitTimerTick())
            {
                OnTimer_Tick(sender, null);
            }
        }

        /// <summary>
        /// Called when the textbox loses focus. Converts the entered text, applies it as the
        /// property value and writes the converted text back to the textbox.
        /// </summary>
        /// <param name="sender">Owner object</param>
        /// <param name="e">Event arguments</param>
        private void textBox_Leave(object sender, System.EventArgs e)
        {
            string text = this.tb.Text;

            object val =  McsTypeConverterManager.ConvertFromInUIEditor(_property, text);

            if (val != null)
            {
                text = Pelvira.Util.ObjectToString(val);
            }

            setValue(text);
            // When the normalised text differs from what was typed, this assignment raises
            // TextChanged and runs the apply path again.
            this.tb.Text = text;
        }

        private void OnTimer_Tick(object sender, EventArgs e)
        {
            // The text is normalised by a round trip through the converter. For example, with an
            // Int32Converter, "0042" becomes 42, then its string form, and setValue parses it
            // again.
            string text = this.tb.Text;

            object val = McsTypeConverterManager.ConvertFromInUIEditor(_property, text);

            // When the conversion yields null, the typed text is used as it is.
            if (val != null)
            {
                text = Pelvira.Util.ObjectToString(val);
            }
            setValue(text);
        }

        private void setValue(string str)
        {
            // Any parse failure, such as "abc" for Int32 or "300" for Byte, is swallowed and
            // leaves TargetProperty and the event untouched.
            try
            {
                // _targetPropertyType comes from InitializeControlVariable. Before that call it is
                // null, GetTypeCode returns TypeCode.Empty, and the default branch only writes a
                // console message.
                switch (Type.GetTypeCode(_targetPropertyType))
                {
                    case TypeCode.Boolean:
                        TargetProperty = Convert.ToBoolean(str);
                        break;
                    case TypeCode.Byte:
                        TargetProperty = Convert.ToByte(str);
                        break;
                    case TypeCode.Char:
                        TargetProperty = Convert.ToChar(str);
                        break;
                    case TypeCode.DateTime:
                        TargetProperty = Convert.ToDateTime(str);
                        break;
                    case TypeCode.Decimal:
                        TargetProperty = Convert.ToDecimal(str);
                        break;
                    case TypeCode.Double:
                        TargetProperty = Convert.ToDouble(str);
                        break;
                    case TypeCode.Int16:
                        TargetProperty = Convert.ToInt16(str);
                        break;
                    case TypeCode.Int32:
                        TargetProperty = Convert.ToInt32(str);
                        break;
                    case TypeCode.Int64:
                        TargetProperty = Convert.ToInt64(str);
                        break;
                    // Object-typed properties receive the text itself, unparsed.
                    case TypeCode.Object:
                        TargetProperty = str;
                        break;
                    case TypeCode.SByte:
                        TargetProperty = Convert.ToSByte(str);
                        break;
                    case TypeCode.Single:
                        TargetProperty = Convert.ToSingle(str);
                        break;
                    case TypeCode.String:
                        TargetProperty = str;
                        break;
                    case TypeCode.UInt16:
                        TargetProperty = Convert.ToUInt16(str);
                        break;
                    case TypeCode.UInt32:
                        TargetProperty = Convert.ToUInt32(str);
                        break;
                    case TypeCode.UInt64:
                        TargetProperty = Convert.ToUInt64(str);
                        break;
                    default:
                        System.Console.Write("MCSPropertyGrid: Invalid TargetProperty type");
                        break;
                }
            }
            catch
            { }
        }
       
        private void textBox_Changed(object sender, System.EventArgs e)
        {
            this.textBoxPropertyValueChanged(sender);
        }

        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _targetPropertyType = type;
            // Stored directly rather than through TargetProperty, so the start value raises no
            // change event.
            this._propertyValue = startPropertyValue;
            if (startPropertyValue != null)
            {
                // Setting the text raises TextChanged, which runs the apply path. The setter
                // raises the event only if the parsed text differs from the start value.
                this.tb.Text = Convert.ToString(startPropertyValue);
            }
        }
    }

    /// <summary>
    /// Editor for string properties. Results are always stored as strings whatever
    /// _targetPropertyType is, and a rich text box may hold an RTF value.
    /// </summary>
    class StringMcsPropertyEditor : McPropertyEditor
    {
        System.Windows.Forms.TextBoxBase tb;

        public StringMcsPropertyEditor(PropertyDescriptor property)
        {
            _property = property;
            this.tb = TextBoxFactory.GetTextBox(property);
            this._targetPropertyControl = this.tb;
            this.tb.Height = McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight;
            this.tb.BorderStyle = BorderStyle.None;

            this.tb.Leave += new System.EventHandler(textBox_Leave);
            this.tb.TextChanged += new System.EventHandler(textBox_Changed);

            this.InitalizeTimer(OnTimer_Tick);
            
        }

        private void textBox_Leave(object sender, System.EventArgs e)
        {
            // Leaving without edits does not reassign the value. An unedited rich text box keeps
            // its RTF value even though its plain Text differs from it.
            if (!Equals(this.TargetProperty, this.tb.Text) && (this.tb.Modified || !(this.tb is RichTextBox)))
            {
                string text = this.tb.Text;
                object val = McsTypeConverterManager.ConvertFromInUIEditor(_property, text);
                if (val != null)
                {
                    text = Pelvira.Util.ObjectToString(val);
                }
                TargetProperty = text;
            }
        }

        private void textBox_Changed(object sender, System.EventArgs e)
        {
            // Uses the same immediate-or-delayed apply as the numeric editor.
            if (!this.WaitTimerTick())
            {
                OnTimer_Tick(sender, e);
            }
        }
        private void OnTimer_Tick(object sender, EventArgs e)
        {
            string text = this.tb.Text;
            object val = McsTypeConverterManager.ConvertFromInUIEditor(_property, text);
            if (val != null)
            {
                text = Pelvira.Util.ObjectToString(val);
            }
            // The converted text is stored as a string; a rich text box contributes its plain Text
            // here, not its Rtf.
            TargetProperty = text;
        }

        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _targetPropertyType = type;
            this._propertyValue = startPropertyValue;
            if (startPropertyValue != null)
            {
                string str = Pelvira.Util.ObjectToString(startPropertyValue);

                // Only text that parses as RTF, in a box that is a RichTextBox, takes the Rtf
                // path; every other case sets plain Text.
                RichTextBox richTb = Pelvira.Text.RTF.Node.Parse(str, true) == null ? null : tb as RichTextBox;
                if (richTb != null)
                {
                    // The handler is detached while the RTF loads so that the load is not applied
                    // back, which would replace the RTF value with plain text.
                    this.tb.TextChanged -= textBox_Changed;
                    richTb.Rtf = str;
                    this.tb.TextChanged += textBox_Changed;
                    // Marking the box as unmodified lets textBox_Leave skip reassigning the value
                    // when the user made no edits.
                    richTb.Modified = false;
                }
                else this.tb.Text = Convert.ToString(startPropertyValue);
            }
        }
    }
}
