using System;

namespace Pelvira.Bim
{
    /// <summary>
    /// Вывести информацию в стандартные окна отборажения информации McAdmin
    /// </summary>
    public static partial class Log
    {
        /// <summary>
        /// Вывод формированного сообщения
        /// </summary>
        /// <param name="Text">Сообщение</param>
        public static void Message(String Text)
        {
            // The one-argument overloads send the text to the two-argument Message with a fixed
            // type: Simple here, Error in ErrorMessage.
            Log.Message(Text, MessageType.Simple);
        }

        /// <summary>
        /// Вывод сообщения об ошибке формированного сообщения
        /// </summary>
        /// <param name="Text">Сообщение</param>
        public static void ErrorMessage(String Text)
        {
            Log.Message(Text, Log.MessageType.Error);
        }
        
        /// <summary>
        /// Тип сообщения
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// Простое сообщение
            /// </summary>
            Simple,
            /// <summary>
            /// Информационное сообщение
            /// </summary>
            Info,
            /// <summary>
            /// Предупреждающее сообщение
            /// </summary>
            Warning,
            /// <summary>
            /// Сообщение об ошибке
            /// </summary>
            Error
        }
    }
}
