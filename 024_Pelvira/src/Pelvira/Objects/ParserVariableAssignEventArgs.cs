/*
 * Event data for assigning a parser variable: the name is fixed at construction while the value
 * has a public setter, so a handler can replace it.
 */
using System;

namespace Pelvira.Objects
{
    /// <summary>
    /// Параметры события ParserVariableAssign.
    /// </summary>
    public class ParserVariableAssignEventArgs : EventArgs
    {
        private string m_variableName;
        private object m_variableValue;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ParserVariableAssignEventArgs(string variableName, object variableValue)
        {
            m_variableName = variableName;
            // Both arguments are stored as given, with no null checks.
            m_variableValue = variableValue;
        }

        /// <summary>
        /// Имя переменной.
        /// </summary>
        public string VariableName
        {
            get { return m_variableName; }
        }

        /// <summary>
        /// Значение переменной.
        /// </summary>
        public object VariableValue
        {
            get { return m_variableValue; }
            // Replaces the value held by this instance; the name cannot change.
            set { m_variableValue = value; }
        }
    }
}
