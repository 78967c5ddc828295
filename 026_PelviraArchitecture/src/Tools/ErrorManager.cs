using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Class ErrorManager.
    /// </summary>
    internal class ErrorManager
    {
        /// <summary>
        /// Outputs the message.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public static void OutputMessage(string errorMessage)
        {
            // This overload always logs with the error type.
            OutputMessage(errorMessage, true);
        }

        /// <summary>
        /// Outputs the message.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="bWithDebugFail">if set to <c>true</c> [b with debug fail].</param>
        public static void OutputMessage(string errorMessage, bool bWithDebugFail)
        {
            // The flag only chooses Error or Simple as the message type.
            McContext.DebugOutputMessage(errorMessage, bWithDebugFail ? McContext.DebugMessageTypeEnum.Error : McContext.DebugMessageTypeEnum.Simple);
        }
    }
}
