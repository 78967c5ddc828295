/*
 * Lets UITypeEditors run inside this grid. McsEditorService forwards drop-down requests to a
 * McsDropDown and shows dialogs modally over an owner form. McsServiceProviderClass creates one
 * instance of that service and hands the same instance out on every matching request.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    class McsEditorService : IWindowsFormsEditorService
    {
        McsDropDown _controlDropDown;
        Form _owner;
        public McsEditorService(McsDropDown control, Form owner)
        {
            _controlDropDown = control;
            _owner = owner;
        }

        #region Implementation of IWindowsFormsEditorService
        public void CloseDropDown()
        {
            // With no drop-down, both drop-down calls do nothing.
            if (_controlDropDown != null)
                _controlDropDown.CloseControl();
        }

        public DialogResult ShowDialog(Form dialog)
        {
            // Blocks until the dialog closes and returns its result.
            return dialog.ShowDialog(_owner);
        }

        public void DropDownControl(Control control)
        {
            if (_controlDropDown != null)
                _controlDropDown.ShowControl(control);
        }


        #endregion
    }


    class McsServiceProviderClass : IServiceProvider
    {
        McsDropDown _controlDropDown;
        IWindowsFormsEditorService _service;
        public McsServiceProviderClass(McsDropDown control, Form owner)
        {
            _controlDropDown = control;
            _service = new McsEditorService(control, owner);
        }

        #region Implementation of IServiceProvider
        /// <summary>
        /// The editor service is returned when serviceType is a type it satisfies, otherwise null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            // For example, asking for typeof(IWindowsFormsEditorService) returns the service,
            // while any unrelated type, or null, returns null.
            return serviceType != null && serviceType.IsInstanceOfType(_service) ? _service : null;
        }

        #endregion
    }
}
