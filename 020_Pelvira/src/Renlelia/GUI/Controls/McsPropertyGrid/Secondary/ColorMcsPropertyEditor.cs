#if MCAD
using System;
using System.Windows;
using System.Windows.Controls;
using win=System.Windows;
using Drawing=System.Drawing;
using System.Windows.Forms;
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class ColorMcsPropertyEditor : McPropertyEditor
    {
        System.Windows.Forms.Button btn ;
        ColorDialog cd;
        
        public ColorMcsPropertyEditor()
        {

            btn = new System.Windows.Forms.Button();
            btn.FlatStyle=System.Windows.Forms.FlatStyle.Flat;
            _targetPropertyControl = btn;
            btn.Height = Base.McsPropertyGrid._standartControlHeight;
            cd = new ColorDialog();
            cd.FullOpen = false;
            btn.Click += new EventHandler(button_Click);
        }
        
        void button_Click(object sender, EventArgs e)
        {
            DialogResult res= cd.ShowDialog();
            if (res == DialogResult.OK ||  res == DialogResult.Yes)
            {
                btn.BackColor = cd.Color;
                TargetProperty = cd.Color;
            }

        }
        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _targetPropertyType = type;
            if (startPropertyValue is Drawing.Color)
            {
                btn.BackColor = (Drawing.Color)startPropertyValue;
                _propertyValue = startPropertyValue;
            }
        }
            
        }

}
#endif
