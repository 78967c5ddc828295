/*
 * Double editor that wraps the base editor's tb in an EditBoxWithButton, giving it the
 * getValueMethod callback, itself and additionalParametr, and exposes that combined control
 * instead.
 */
using Renlelia.GUI.Controls.McsPropertyGrid.Base;
using System.ComponentModel;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class AlternativeDoubleMcsPropertyEditor : DoubleMcsPropertyEditor
    {
        EditBoxWithButton mc;

        public AlternativeDoubleMcsPropertyEditor(Renlelia.GUI.Controls.McsPropertyGrid.Base.GetNewDoubleValue getValueMethod, object additionalParametr, PropertyDescriptor property, int precision)
            : base(property, precision)
        {
            mc = new EditBoxWithButton(tb, getValueMethod, this, additionalParametr);
            // Runs after the base constructor, so it replaces any control the base set there with
            // the wrapper.
            _targetPropertyControl = mc;
        }
    }
}
