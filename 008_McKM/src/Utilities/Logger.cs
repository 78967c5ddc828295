/*
 * Writes error, warning and information messages to the host's debug output. Each message starts
 * with a level tag and the name of the first method on the call stack outside Logger. The
 * formatted text and the exception follow on new lines when given.
 */
using Pelvira.AplicationServices;
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace McKM.Utilities
{
    /// <summary>
    /// Объект, который примитивно логгирует сообщения в консоль  Multicad
    /// </summary>
    internal class Logger
    {
        public void LogError(Exception e, string format, params object[] args)
        {
            Log(McContext.DebugMessageTypeEnum.Error, e, format, args);
        }

        public void LogError(Exception e)
        {
            // An empty format leaves out the text line, so only the header and the exception are
            // written.
            Log(McContext.DebugMessageTypeEnum.Error, e, string.Empty, Array.Empty<object>());
        }

        public void LogError(string format, params object[] args)
        {
            Log(McContext.DebugMessageTypeEnum.Error, null, format, args);
        }

        public void LogWarning(string format, params object[] args)
        {
            Log(McContext.DebugMessageTypeEnum.Warning, null, format, args);
        }

        public void LogInformation(string format, params object[] args)
        {
            Log(McContext.DebugMessageTypeEnum.Simple, null, format, args);
        }

        private void Log(McContext.DebugMessageTypeEnum logLevel, Exception e, string format, params object[] args)
        {
            // INFO is padded with 4 spaces, FAIL with 5 and WARN with 1, so an error header reads
            // "FAIL:" followed by five spaces and then the calling method.
            var type = string.Empty;
            var spacesCount = 1;
            switch (logLevel)
            {
                case McContext.DebugMessageTypeEnum.Simple:
                    type = "INFO";
                    spacesCount = 4;
                    break;
                case McContext.DebugMessageTypeEnum.Error:
                    type = "FAIL";
                    spacesCount = 5;
                    break;
                case McContext.DebugMessageTypeEnum.Warning:
                    type = "WARN";
                    break;
            }

            // A warning logged from method Run of type A.B produces the header "WARN: A.B.Run".
            var builder = new StringBuilder(type).Append(":").Append(' ', spacesCount).Append(GetStackInfo());
            if (!string.IsNullOrEmpty(format))
            {
                // The text goes on its own line, indented 13 spaces. AppendFormat applies args, so
                // a placeholder with no matching argument throws FormatException.
                builder.AppendLine().Append(' ', 13).AppendFormat(format, args);
            }
            
            if (e != null)
            {
                // Append writes the exception's ToString, which includes its type, message and
                // stack trace.
                builder.AppendLine().Append(e);
            }

            McContext.DebugOutputMessage(builder.ToString(), logLevel);
        }

        private string GetStackInfo()
        {
            try
            {
                // Passing true asks for file and line information where it is available.
                var trace = new StackTrace(true);
                // Frames are matched by short type name, so Logger's own frames such as Log and
                // LogError are skipped and the first other frame is taken as the caller.
                var method = trace.GetFrames().Select(x => x.GetMethod()).FirstOrDefault(x => x.DeclaringType.Name != typeof(Logger).Name);
                if (method == null)
                {
                    // If every frame belongs to Logger, the top frame is used instead.
                    method = trace.GetFrame(0).GetMethod();
                }

                return string.Format("{0}.{1}", method.DeclaringType.FullName, method.Name);
            }
            catch (Exception e)
            {
                // A failure while reading the stack is written out directly, and the header then
                // shows "[null]" in place of a method name.
                McContext.DebugOutputMessage(e);
            }

            return "[null]";
        }
    }
}
