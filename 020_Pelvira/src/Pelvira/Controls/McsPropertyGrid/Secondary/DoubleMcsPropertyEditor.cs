/*
 * Edits a single, double or decimal property through a borderless text box.
 * InitializeControlVariable must run first: it picks the numeric mode from the property type and
 * fills in the starting text. While the user types, each change test-parses the text and turns it
 * red when parsing fails. On leaving the box the text is parsed again, and only a successful
 * result is written to TargetProperty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Pelvira.Controls.McsPropertyGrid.Base;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    internal class DoubleMcsPropertyEditor : IMcsPropertyEditor
    {
        TextBox tb;
        /// <summary>
        /// 0 parses as float, 1 as double and 2 as decimal. A type other than these three leaves
        /// the mode unchanged, which is 0 at first.
        /// </summary>
        int  _mode = 0;
        public DoubleMcsPropertyEditor()
        {
            tb = new TextBox();
            _targetPropertyControl = tb;
            
            tb.Height = Base.McsPropertyGrid._standartControlHeight;
            tb.BorderStyle = BorderStyle.None;
            tb.Leave += new EventHandler(textBox_Leave);
            tb.TextChanged += new EventHandler(textBox_Changed);
        }

        private void textBox_Leave(object sender, EventArgs e)
        {
            // Reset to black first so that text which now parses clears the red left by an earlier
            // failure. Parsing uses the current culture, and empty text fails.
            tb.ForeColor = Color.Black;
            String value = ((TextBox)sender).Text;
            float valuef = 0;
            double valued = 0;
            decimal valuedec = 0;
            try
            {
                switch (_mode)
                {
                    case 0:
                        valuef = Convert.ToSingle(value);
                        TargetProperty = valuef;
                        break;
                   case 1:
                        valued = Convert.ToDouble (value);
                        TargetProperty = valued;
                        break;
                   case 2:
                        valuedec = Convert.ToDecimal (value);
                        TargetProperty = valuedec;
                        break;
                  
                }
            }
            catch(Exception )
            {
                
                // TargetProperty keeps its previous value when the conversion throws.
                tb.ForeColor = Color.Red;

            }
            

        }

        private void textBox_Changed(object sender, EventArgs e)
        {
            tb.ForeColor = Color.Black;

            String value = ((TextBox)sender).Text;
            try
            {
                switch (_mode)
                {
                    case 0:
                        Convert.ToSingle(value);
                            break;
                    case 1:
                        Convert.ToDouble(value);
                        break;
                    case 2:
                        Convert.ToDecimal(value);
                        break;

                }
            }
            catch (Exception)
            {
                tb.ForeColor = Color.Red;

            }

        }

        public override void InitializeControlVariable(object startPropertyValue , Type type )
        {
            if (type.ToString() == "System.Single")
                _mode = 0;
            if (type.ToString() == "System.Double")
                _mode = 1;
            if (type.ToString() == "System.Decimal")
                _mode = 2;
            // A null start value leaves the box text as it was.
            if (startPropertyValue  != null)
                tb.Text = Convert.ToString(startPropertyValue);
        }
    }
}
