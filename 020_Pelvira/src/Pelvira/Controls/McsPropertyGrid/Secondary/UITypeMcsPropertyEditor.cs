/*
 * Wraps a UITypeEditor in a McsDropDown control, built with the editor's edit style, the property,
 * its owner and a parent form. InitializeControlVariable records the start value's runtime type
 * name and passes the value to the drop-down through JustSetValueWithoutEvent. ValueChanged and
 * CheckValue then accept later values only when their runtime type name matches the recorded one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    public class UITypeMcsPropertyEditor : IMcsPropertyEditor
    {
        public UITypeEditor _uiEditor;
        private McsDropDown dd;
        string typeStr;

        public UITypeMcsPropertyEditor(UITypeEditor editorUI, PropertyDescriptor property, object propertyOwner, Form parent)
            : base()
        {
            _uiEditor = editorUI;
            UITypeEditorEditStyle style = editorUI.GetEditStyle();
            dd = new McsDropDown(this, true, style, property, propertyOwner, parent);

            _targetPropertyControl = dd;
        }
        public object ValueChanged(object val)
        {
           // Example: after an Int32 start value, an Int32 val is stored in TargetProperty and the
           // getter's result is returned, while a String val returns null.
           if(typeStr!=null && val.GetType().ToString().Equals(typeStr))
           {
                TargetProperty = val;//Обновляем значения
                return TargetProperty;
           }
           else
               return null;
        }
        public object CheckValue(object val)
        {
            if(typeStr!=null && val.GetType().ToString().Equals(typeStr))
                return TargetProperty;
            else
                return null;
        }
        public override void InitializeControlVariable(Object startPropertyValue, Type type)
        {
            if (startPropertyValue != null)
                typeStr = startPropertyValue.GetType().ToString();
            _propertyValue = startPropertyValue;

            dd.JustSetValueWithoutEvent(startPropertyValue);
        }
    }
}
