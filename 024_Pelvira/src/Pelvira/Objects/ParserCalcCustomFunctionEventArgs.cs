using System;

namespace Pelvira.Objects
{
    /// <summary>
    /// Параметры события ParserCalcCustomFunction.
    /// </summary>
    public class ParserCalcCustomFunctionEventArgs : EventArgs
    {
        private string m_functionName;
        private ExValueCollection m_args;
        private McObjectId m_idObj;
        private bool m_bCalculatable;
        private ExValue m_result;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ParserCalcCustomFunctionEventArgs(string FunctionName, ExValueCollection Args, McObjectId IdObj)
        {
            m_functionName = FunctionName;
            m_args = Args;
            m_idObj = IdObj;
            // Calculatable starts false, so the function counts as unhandled unless a handler sets
            // it to true.
            m_bCalculatable = false;
        }

        /// <summary>
        /// Функция.
        /// </summary>
        public string FunctionName
        {
            get { return m_functionName; }
        }

        /// <summary>
        /// Аргументы.
        /// </summary>
        public ExValueCollection Args
        {
            get { return m_args; }
        }

        /// <summary>
        /// Идентификатор объекта, для которого формируется список свойств при вычислении формулы.
        /// </summary>
        public McObjectId ObjectID
        {
            get { return m_idObj; }
        }

        /// <summary>
        /// Обработчик может отказаться, если не распознает функцию.
        /// </summary>
        public bool Calculatable
        {
            get { return m_bCalculatable; }
            set { m_bCalculatable = value; }
        }

        /// <summary>
        /// Результат.
        /// </summary>
        public ExValue Result
        {
            // Result stays at its default unless a handler sets it, so it is only meaningful when
            // Calculatable is true.
            get { return m_result; }
            set { m_result = value; }
        }
    }
}
