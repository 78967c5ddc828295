#if MCAD
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using Renlelia.GUI.Controls.McsPropertyGrid;
using System.Drawing;
using Pelvira.Units;
using Pelvira;
using Brilelio.Interfaces;
using System.ComponentModel;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    /// <summary>
    /// Числовое значение длины
    /// </summary>
    class DoubleMcsPropertyEditor : McPropertyEditor
    {
        protected TextBoxBase tb;
        string m_textValue;
        int m_precision;
        public DoubleMcsPropertyEditor(PropertyDescriptor property, int precision)
        {
            _property = property;
            tb = TextBoxFactory.GetTextBox(property);
            _targetPropertyControl = tb;
            tb.Height = Base.McsPropertyGrid._standartControlHeight;
            tb.BorderStyle = BorderStyle.None;
            tb.Leave += new EventHandler(textBox_Leave);
            tb.TextChanged += new EventHandler(textBox_Changed);
            m_precision=precision;
            InitalizeTimer(new EventHandler(OnTimer_Tick)); 
        }
        private void textBoxPropertyValueChanged(string str)
        {
            if (m_textValue == str) return;
            tb.ForeColor = Color.Black;
            m_textValue= str;
            try
            {
                
                if (_property is IMcProperty)
                {
                    IMcProperty ip = (_property as IMcProperty);
                    try
                    {
                        double d=DefaultUnitFormater.Implementation.ParseUnit(str,
                           ip.UnitCategory);
                        TargetProperty = Convert.ChangeType(d,_targetPropertyType, Util.GetCulture());
                        return;
                    }
                    catch (Exception exc)
                    {
                    }
                    
                }
                double value;
                if (Util.ToDoubleEx(str, out value))
                {
                    if (_targetPropertyType == typeof(float))
                    {
                        TargetProperty = (float)value;
                    }
                    else
                        if (_targetPropertyType == typeof(double))
                        {
                            TargetProperty = value;
                        }
                        else
                            if (_targetPropertyType == typeof(decimal))
                            {
                                TargetProperty = (decimal)value;
                            }
                    return;
                }


            }
            catch
            { 
            }
            tb.ForeColor = Color.Red;
            

        }
        private void textBox_Leave(object sender, EventArgs e)
        {
            string str = tb.Text;
            object o = McsTypeConverterManager.ConvertFromInUIEditor(_property, str);
            if (o != null)
            {
               str= Util.ObjectToString(o);
            }
            textBoxPropertyValueChanged(str);
            tb.Text = GetValueAsString();

        }

        private void textBox_Changed(object sender, EventArgs e)
        {
            if (!WaitTimerTick())
            {
                OnTimer_Tick(sender, e);
            }
        }
        private void OnTimer_Tick(object sender, EventArgs e)
        {
            textBoxPropertyValueChanged(tb.Text);
        }
        public override string GetValueAsString()
        {
            
            IMcProperty ip = (_property as IMcProperty);
            if (ip != null && ip.UnitCategory != UnitCategory.None)
            {
                // если числовое значение

                try
                {
                    string res = DefaultUnitFormater.Implementation.
                        FormatValue(Util.ObjectToString(TargetProperty),
                        ip.UnitCategory, ip.UnitName, m_precision);
                    return res;
                }
                catch (Exception exc)
                {
                    // если ошибка преобразовании (или что-тотам) то тогда
                    // отображаем значение как обычный тип
                }
            }
            else
            {
                // необходимо конвертнуть в строковую некий тип
                object o = McsTypeConverterManager.ConvertToInUIEditor(_property, TargetProperty);
                if (o != null)
                {
                    string ss = Convert.ToString(TargetProperty, Util.GetCulture());
                    string s = Util.ObjectToString(o);
                    if (ss == s && m_precision != -1)
                    {
                        double sss;
                        if (Util.ToDoubleEx(ss, out sss))
                        {
                            sss = Math.Round(sss, m_precision);
                            return sss.ToString("G", Pelvira.Util.GetCulture());

                        }
                    }
                    return Util.ObjectToString(o);
                }


            }
            return Convert.ToString(TargetProperty, Util.GetCulture());
        }
        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            _targetPropertyType = type;
            _propertyValue= startPropertyValue;

            this.tb.Text = m_textValue= GetValueAsString();
        }
        
        
    }
}
#endif
