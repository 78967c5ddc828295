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
    class FontMcsPropertyEditor : McPropertyEditor
    {
        System.Windows.Forms.Button btn ;
        FontDialog fd;
        
        public FontMcsPropertyEditor()
        {

            btn = new System.Windows.Forms.Button();
            btn.FlatStyle=System.Windows.Forms.FlatStyle.Flat;
            _targetPropertyControl = btn;
            btn.Height = 46;
            fd = new FontDialog();
            btn.Click+= new EventHandler(button_Click);
        }
        
        void button_Click(object sender, EventArgs e)
        {
            DialogResult res= fd.ShowDialog();
            if (res == DialogResult.OK ||  res == DialogResult.Yes)
            {
                btn.Text = fd.Font.ToString();
                btn.Font = fd.Font;

                TargetProperty = fd.Font;
            }

        }
        public override void InitializeControlVariable(object startPropertyValue, Type type)
        {
            _targetPropertyType = type;
            _propertyValue = startPropertyValue;
            if (startPropertyValue is Drawing.Font)
            {
                btn.Text = ((Drawing.Font)startPropertyValue).ToString();
            }
        }
            
        }

}
#endif
