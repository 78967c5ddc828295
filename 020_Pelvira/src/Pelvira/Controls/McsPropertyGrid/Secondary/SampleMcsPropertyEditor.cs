/*
 * Edits a value with a nested PropertyGrid. The starting value becomes the grid's selected object.
 * After any edit inside the grid, the whole object, not the changed sub-property, is handed back
 * through TargetProperty.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    class SampleMcsPropertyEditor : IMcsPropertyEditor
    {
        PropertyGrid pg;

        public SampleMcsPropertyEditor()
        {
            pg = new PropertyGrid();
            _targetPropertyControl = pg;

            pg.PropertyValueChanged += new PropertyValueChangedEventHandler(
                propertyGrid_Changed);

        }

        #region EventHandlers

        void propertyGrid_Changed(object sender, EventArgs e)
        {
            TargetProperty = pg.SelectedObject;
        }
        #endregion

        #region IEditor

        public override void InitializeControlVariable(object startPropertyValue, System.Type type)
        {
            pg.SelectedObject = startPropertyValue;
        }

        #endregion
    }
}
