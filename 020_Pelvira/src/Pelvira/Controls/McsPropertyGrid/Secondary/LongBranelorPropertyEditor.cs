/*
 * Edits a property of any of seven integer types in a borderless TextBox.
 * InitializeControlVariable picks the mode from the property's type and shows the start value.
 * While typing, textBox_Changed only test-parses the text and turns it red when it does not fit
 * the mode. When focus leaves, textBox_Leave parses it again and, on success, stores the result in
 * TargetProperty, raising the change event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pelvira.Controls.McsPropertyGrid.Base;


namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class LongMcsPropertyEditor : IMcsPropertyEditor
    {
        enum TypeMode
        {
            Byte = 0,
            Int16 = 1,
            Int32 = 2,
            Int64 = 3,
            UInt16 = 4,
            UInt32 = 5,
            UInt64 = 6
        }

        /// <summary>
        /// Holds a TypeMode value as an int; it starts at 0, so a type whose name matches none of
        /// the checks in InitializeControlVariable is handled as Byte.
        /// </summary>
        int _mode;
        TextBox tb;

        public LongMcsPropertyEditor()
        {
            tb = new TextBox();
            _targetPropertyControl = tb;
            tb.Height = Base.McsPropertyGrid._standartControlHeight;
            tb.BorderStyle = BorderStyle.None;
            tb.Leave += new System.EventHandler(textBox_Leave);
            tb.TextChanged += new System.EventHandler(textBox_Changed);
        }

        void textBox_Leave(object sender, EventArgs e)
        {
            // Reset to black first so that text which now parses clears an earlier red marking.
            tb.ForeColor = Color.Black;
            string s = ((TextBox)sender).Text;
            byte _byte = 0;
            short _short= 0;
            int _int = 0;
            long _long = 0;
            // Convert throws on text that is not a number or is out of range for the mode, e.g.
            // "300" in Byte mode (0..255) or "-1" in any unsigned mode; the catch then turns the
            // text red and TargetProperty keeps its previous value.
            try
            {
                switch (_mode)
                {
                    case (int)TypeMode.Byte : 
                        _byte = Convert.ToByte(s);
                        TargetProperty = _byte;
                        break;
                    case (int)TypeMode.Int16 : 
                        _short = Convert.ToInt16(s);
                        TargetProperty = _short;
                        break;
                    case (int)TypeMode.Int32:
                        _int = Convert.ToInt32(s); 
                        TargetProperty = _int;
                        break;
                    case (int)TypeMode.Int64:
                        _long = Convert.ToInt64(s);
                        TargetProperty = _long;
                        break;
                    // For the unsigned types the parsed value is assigned to TargetProperty as
                    // well.
                    case (int)TypeMode.UInt16:
                        UInt16 _ushort = Convert.ToUInt16(s); TargetProperty = _ushort; break;

                    case (int)TypeMode.UInt32:
                        UInt32 _uint = Convert.ToUInt32(s); TargetProperty = _uint; break;
                        
                    case (int)TypeMode.UInt64:
                        UInt64 _ulong = Convert.ToUInt64(s); TargetProperty = _ulong; break;
                    default:
                        tb.ForeColor = Color.Red;
                        break;
                }
            }
            catch (Exception _e)
            { tb.ForeColor = Color.Red; }
        }

        /// <summary>
        /// Validates on every keystroke without storing anything, so the red colour is only a hint;
        /// a value is committed only in textBox_Leave.
        /// </summary>
        void textBox_Changed(object sender, EventArgs e)
        {
            tb.ForeColor = Color.Black;
            string s = ((TextBox)sender).Text;

            try
            {
                switch (_mode)
                {
                    case (int)TypeMode.Byte :
                        Byte _byte = Convert.ToByte(s);
                        break;
                    case (int)TypeMode.Int16:
                        Int16 _short = Convert.ToInt16(s);
                        break;
                    case (int)TypeMode.Int32:
                        Int32 _int = Convert.ToInt32(s);
                        break;
                    case (int)TypeMode.Int64:
                        Int64 _long = Convert.ToInt64(s);
                        break;
                    case (int)TypeMode.UInt16:
                        UInt16 _ushort = Convert.ToUInt16(s);
                        break;
                    case (int)TypeMode.UInt32:
                        UInt32 _uint = Convert.ToUInt32(s);
                        break;
                    case (int)TypeMode.UInt64:
                        UInt64 _ulong = Convert.ToUInt64(s);
                        break;
                    default:
                        tb.ForeColor = Color.Red;
                        break;
                }
            }
            catch (Exception _e) { tb.ForeColor = Color.Red; }
        }

        /// <summary>
        /// Type.ToString() yields the full type name, e.g. typeof(int) gives "System.Int32", which
        /// selects Int32 mode. The mode is set before the text because assigning tb.Text fires
        /// TextChanged, which validates against the current mode. A null start value leaves the
        /// text as it was.
        /// </summary>
        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            // Init mode
            if (type.ToString() == "System.Byte")
                _mode = (int)TypeMode.Byte;
            if (type.ToString() == "System.Int16")
                _mode = (int)TypeMode.Int16;
            if (type.ToString() == "System.Int32")
                _mode = (int)TypeMode.Int32;
            if (type.ToString() == "System.Int64")
                _mode = (int)TypeMode.Int64;
            if (type.ToString() == "System.UInt16")
                _mode = (int)TypeMode.UInt16;
            if (type.ToString() == "System.UInt32")
                _mode = (int)TypeMode.UInt32;
            if (type.ToString() == "System.UInt64")
                _mode = (int)TypeMode.UInt64;


            // Set start value
            if (startPropertyValue != null)
                tb.Text = Convert.ToString(startPropertyValue);
        }
    }
}
