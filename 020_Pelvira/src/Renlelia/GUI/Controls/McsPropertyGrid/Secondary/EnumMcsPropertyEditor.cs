#if MCAD
using System;
using System.Windows;
using win=System.Windows;
using Drawing=System.Drawing;
using System.Windows.Forms;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class EnumMcsPropertyEditor : McPropertyEditor
    {
        ComboBox cb;
        private int lastSelectedIndex;

        public EnumMcsPropertyEditor()
        {
            
            cb = new ComboBox();
           
            cb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
           
            _targetPropertyControl = cb;
            cb.Height = Base.McsPropertyGrid._standartControlHeight;
            cb.SelectedValueChanged += new EventHandler(comboBox1_SelectedValueChanged);
            cb.TextUpdate +=new EventHandler(comboBox1_TextUpdate);
        }

        void comboBox1_TextUpdate(object sender, EventArgs e)
        {
                    cb.SelectedIndex = lastSelectedIndex;
        }

        void comboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            TargetProperty = (sender as ComboBox).SelectedItem;
            lastSelectedIndex = (sender as ComboBox).SelectedIndex;
        }

        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _targetPropertyType = type;
            _propertyValue = startPropertyValue;
            if (startPropertyValue != null)
            {

                cb.Text = System.Convert.ToString(startPropertyValue);
                cb.SelectedItem = System.Convert.ToString(startPropertyValue);
            }
            
        }
    }

}
#endif
