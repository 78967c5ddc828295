/*
 * Edits a string property through a borderless TextBox: InitializeControlVariable fills the box
 * from a string start value, and the typed text is written to TargetProperty only when the box
 * loses focus.
 */
using System;
using System.Windows.Forms;

namespace Pelvira.Controls.McsPropertyGrid.Secondary
{
    /// <summary>Класс редактора строковой переменной</summary>
    internal class StringMcsPropertyEditor : IMcsPropertyEditor
    {
        private TextBox tb;

        /// <summary>Конструктор</summary>
        public StringMcsPropertyEditor()
        {            
            tb = new TextBox();

            _targetPropertyControl = tb;

            tb.Height = Base.McsPropertyGrid._standartControlHeight;

            tb.BorderStyle = System.Windows.Forms.BorderStyle.None;

            // Committing on Leave rather than on each text change means the property receives only
            // the finished text.
            tb.Leave += new EventHandler(textBox_Leave);
        }
        #region Обработчики событий
        #region TextChanged
        
        private void textBox_Leave(Object sender, EventArgs e)
        {
            TargetProperty = tb.Text;
        }
       
        #endregion
        #endregion
        /// <summary>Установить начальное значение в котролл</summary>
        /// <param name="startPropertyValue">Начальное значение группы свойств</param>
        /// <param name="type">Тип свойства</param>
        public override void InitializeControlVariable(Object startPropertyValue, Type type)
        {
            // A start value that is not a string, including null, leaves the box's previous text
            // in place.
            if (startPropertyValue is String)
            {
                tb.Text = (String)startPropertyValue;
            }
        }
    }
}
