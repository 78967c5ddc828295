/*
 * Collects diagnostic messages. OutputMessage has an empty body, so every message is dropped.
 */
namespace Pelvira.Architecture.Tools
{
    internal class ErrorManager
    {
        public static void OutputMessage(string errorMessage)
        {
        }
    }
}
