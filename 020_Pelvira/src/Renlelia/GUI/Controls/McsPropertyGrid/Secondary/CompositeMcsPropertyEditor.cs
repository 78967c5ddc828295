#if MCAD
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.ComponentModel;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using Renlelia.GUI.Controls.McsPropertyGrid;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class CompositeMcsPropertyEditor : McPropertyEditor
    {
        TextBoxBase tb;
        public CompositeMcsPropertyEditor(PropertyDescriptor property)
        {
            tb = new System.Windows.Forms.TextBox() ;

            
            
            _targetPropertyControl = tb;
            _property = property;
            tb.Height = Base.McsPropertyGrid._standartControlHeight;
            tb.BorderStyle=System.Windows.Forms.BorderStyle.None;
        }

        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _targetPropertyType = type;
            _propertyValue= startPropertyValue;
            object val = McsTypeConverterManager.ConvertToInUIEditor(_property, startPropertyValue);
            if (val is string)
                tb.Text = (string)val;
            else
                tb.Text = "";
        }

        public override string GetValueAsString()
        {
            if (_propertyValue==null)
                return null;
            object val = McsTypeConverterManager.ConvertToInUIEditor(_property, _propertyValue);
            if (val == null) return null;
            string res = Pelvira.Util.ObjectToString(val);
            if (_targetPropertyType.ToString().Equals(res))
                return "";
            return res;

        }

        
    }

}
#endif
