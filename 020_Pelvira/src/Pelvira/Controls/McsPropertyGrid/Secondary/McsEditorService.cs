using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    //Контейнер для IWindowsFromsEditorService
    //Представляет элемент управления, позволяя контролировать появление DropDown-меню через IDropDown-интерфейс 

    class McsEditorService : IWindowsFormsEditorService
    {
        //IDropDown-интерфейс, рашсирения интегрируемого класса
        private McsDropDown _controlDropDown;
        /// <summary>
        /// Parent window for modal dialogs shown by the editor service.
        /// </summary>
        private Form _owner;

        //Конструктор. В него передаём интегрируемый класс и владелец.
        public McsEditorService(McsDropDown control, Form owner)
        {
            _controlDropDown = control;
            _owner = owner;

        }

        public void CloseDropDown()
        {
            //Закрытие DropDown только если экземпляр _controlDropDown создан
            if(_controlDropDown != null)
            {
                // With no drop-down supplied, close and show requests are silently ignored.
                _controlDropDown.CloseControl();
            }
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form dialog)
        {
            return dialog.ShowDialog(_owner);
        }

        //Открытие управляющего элемента только если экземпляр _contolDropDown создан
        public void DropDownControl(System.Windows.Forms.Control control)
        {
            if (_controlDropDown != null )
            {
                _controlDropDown.ShowControl(control);
            }
        }
    }
}
