namespace Pelvira.Architecture.Tools
{
    using Pelvira.AplicationServices;

    /// <summary>
    /// Централизованный обработчик ошибочных состояний всех обектов утилиты.
    /// </summary>
    /// <remarks>
    /// Замечания:
    /// <list type="bullet">
    ///     <item>
    ///         <description>Непереработанное</description>
    ///     </item>
    /// </list>
    /// </remarks>
    internal class ErrorManager
    {
        /// <summary>
        /// Выводит сообщение в otpt файл и сопровождает вывод сбоем Debug.Fail.
        /// </summary>
        /// <param name="errorMessage">Выводимое сообщение.</param>
        public static void OutputMessage(string errorMessage)
        {
            OutputMessage(errorMessage, true);
        }

        /// <summary>Выводит сообщение в otpt файл с или без сопровождения сбоем Debug.Fail.</summary>
        /// <param name="errorMessage">Выводимое сообщение.</param>
        /// <param name="withDebugFail">Флаг вывода Debug.Fail.</param>
        public static void OutputMessage(string errorMessage, bool withDebugFail)
        {
            // withDebugFail picks a Fail message instead of a Warning; the single-argument
            // overload always uses Fail.
            McContext.DebugOutputMessage(
                errorMessage, 
                withDebugFail ? McContext.DebugMessageTypeEnum.Fail : McContext.DebugMessageTypeEnum.Warning);
        }
    }
}
