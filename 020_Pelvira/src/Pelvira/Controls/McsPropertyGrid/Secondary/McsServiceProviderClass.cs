using System;
using Pelvira.Controls.McsPropertyGrid.Base;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    internal class McsServiceProviderClass : System.IServiceProvider
    {

        McsDropDown _controlDropDown;
        System.Windows.Forms.Design.IWindowsFormsEditorService _propertyManager;

        public McsServiceProviderClass(McsDropDown control, Form owner)
        {
            _controlDropDown = control;
            _propertyManager = new McsEditorService(_controlDropDown, owner);
        }

        #region IServiceProvider Members

        /// <summary>
        /// Returns the editor service when serviceType is a type it satisfies, otherwise null,
        /// so every matching GetService call yields the same object.
        /// </summary>
        public object GetService(System.Type serviceType)
        {

            return serviceType != null && serviceType.IsInstanceOfType(_propertyManager) ? _propertyManager : null;
        }

        #endregion
    }
}
