using System;

namespace Pelvira.Text
{
    /// <summary>
    /// Набор расширений для типа System.String.
    /// </summary>
    /// Такой способ записи является альтернативой классу System.String.IsNullOrWhiteSpace(), появившемуся в .NET 4.0
    public static class StringExtensions
    {
        /// <summary>
        /// Расширение для проверки пустоты строки, включая строки, содержащие только Unicode символы - пробел, таб.
        /// </summary>
        /// <param name="value">Строка для эксземпляра, который может быть удлинен.</param>
        /// <returns>True - является окончанием строки или содержит только символы пробела, False - в противном случае.</returns>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            // Null and the empty string both return true.
            if (value != null)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (!Char.IsWhiteSpace(value[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
