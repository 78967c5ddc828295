/*
 * Edits a value through a drop-down list: picking an item writes it to the inherited
 * TargetProperty and records its index. Any typing in the box is undone by reselecting that index,
 * so only listed items can be chosen. InitializeControlVariable shows the starting value's text
 * and selects that value as the current item.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Pelvira.Controls.McsPropertyGrid.Base;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class EnumMcsPropertyEditor : IMcsPropertyEditor
    {

        ComboBox cb;

        public EnumMcsPropertyEditor()
        {
            cb = new ComboBox();
            cb.DropDownStyle = ComboBoxStyle.DropDown;

            _targetPropertyControl = cb;
            cb.Height = Pelvira.Controls.McsPropertyGrid.Base.McsPropertyGrid._standartControlHeight;

            cb.SelectedValueChanged += new System.EventHandler(
                comboBox1_SelectedValueChanged);
            cb.TextUpdate += new System.EventHandler(
                comboBox1_TextUpdate);
        }

        /// <summary>
        /// Index of the last item picked. It stays 0 until the first selection, and it is what
        /// typed text is reset to.
        /// </summary>
        int lastSelectedIndex;
        void comboBox1_TextUpdate(object sender, System.EventArgs e)
        {
            cb.SelectedIndex = lastSelectedIndex;
        }


        void comboBox1_SelectedValueChanged(object sender, System.EventArgs e)
        {
            TargetProperty = ((ComboBox)sender).SelectedItem;
            lastSelectedIndex = ((ComboBox)sender).SelectedIndex;
        }


        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
           
            if (startPropertyValue != null)
            {
                cb.Text = System.Convert.ToString(startPropertyValue);
                // The items are the enum's values, so the value itself selects its item.
                cb.SelectedItem = startPropertyValue;
            }

            else
            {
                cb.Text = "";
            }
        }


    }
}
