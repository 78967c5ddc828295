using System.ComponentModel;
using System.Reflection;

namespace Pelvira.Text 
{
    /// <summary>
    /// Класс, содержащий методы расширения для <see cref="McEmbedType"/>
    /// </summary>
    public static class McEmbedTypeExtensions 
    {
        /// <summary>
        /// Получение строкового представления <see cref="McEmbedType"/>
        /// </summary>
        /// <returns>
        /// Описание <see cref="DescriptionAttribute"/> значения перечисления или, при его отсутствии,
        /// выполняется перекодирование в строку.
        /// </returns>
        public static string GetEmbedStringType(this McEmbedType embdType) 
        {
            // Stays empty only when the value has no named field, e.g. a combined or out-of-range
            // enum value.
            string _ret = string.Empty;

            // ToString gives the member name for a defined value, so GetField finds the public
            // static field that carries the attributes.
            var fi = embdType.GetType().GetField(embdType.ToString());

            if (fi == null)
                return _ret;

            // Inherited attributes are not searched; only a DescriptionAttribute placed directly
            // on the member counts.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // When several descriptions are present, the first one returned wins.
            if (attributes.Length > 0 && attributes[0] is DescriptionAttribute)
                _ret = attributes[0].Description;
            else
                _ret = embdType.ToString();

            return _ret;
        }
    }

    /// <summary>
    /// Класс, содержащий методы расширения для <see cref="char"/>
    /// </summary>
    public static class CharExtensions
    {
        /// <summary>
        /// Проверка на соответствие введенного знака неразрывному пробелу.
        /// </summary>
        /// <param name="value">Проверяемый <see cref="char"/></param>
        /// <returns><code>TRUE</code> если знак соответствует неразрывному пробелу.</returns>
        public static bool IsNonBreakingSpace(this char value)
        {
            // U+00A0 is the standard no-break space; an ordinary space (U+0020) returns false.
            if (value == '\x00A0') 
                return true;

            return false;
        }

        /// <summary>
        /// Проверка на соответствие введенного знака открывающей фигурной скобке обрамленной для включения в формулу.
        /// </summary>
        /// <param name="value">Проверяемый <see cref="char"/></param>
        /// <returns><code>TRUE</code> если знак соответствует открывающей фигурной скобке обрамленной для включения в формулу.</returns>
        public static bool IsBigOpenBracket(this char value)
        {
            // This code point lies in the Unicode Private Use Area, so its meaning depends on the
            // font used for formulas.
            if (value == '\xE75D')
                return true;

            return false;
        }

        /// <summary>
        /// Проверка на соответствие введенного знака закрывающей фигурной скобке обрамленной для включения в формулу.
        /// </summary>
        /// <param name="value">Проверяемый <see cref="char"/></param>
        /// <returns><code>TRUE</code> если знак соответствует закрывающей фигурной скобке обрамленной для включения в формулу.</returns>
        public static bool IsBigCloseBracket(this char value)
        {
            // Paired with the opening code point just before it; both must stay in step with the
            // formula font.
            if (value == '\xE75E')
                return true;

            return false;
        }
    }
}
