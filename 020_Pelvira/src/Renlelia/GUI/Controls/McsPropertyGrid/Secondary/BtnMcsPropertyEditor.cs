/*
 * Button editor that shows the property value as its caption and is 10 units taller than the
 * grid's standard control height.
 */
using System.Windows.Forms;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class BtnMcsPropertyEditor : McPropertyEditor
    {
        Button btn;
        public BtnMcsPropertyEditor()
            : base()
        {
            btn = new Button();
            _targetPropertyControl = btn;
            btn.Height = Renlelia.GUI.Controls.McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight + 10;
            btn.Click += new System.EventHandler(btn_Click);
        }

        void btn_Click(object sender, System.EventArgs e)
        {
        }

        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            _targetPropertyType = type;
            this._propertyValue = startPropertyValue;
            // A null start value keeps whatever caption the button already had.
            if (startPropertyValue != null)
                btn.Text = Pelvira.Util.ObjectToString(startPropertyValue);
        }
    }
}
