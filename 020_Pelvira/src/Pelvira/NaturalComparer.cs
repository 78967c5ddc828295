using System.Collections.Generic;
using System.Collections;
using Pelvira;

namespace Pelvira
{
    /// <summary>
    /// Компаратор для сравнения строк в естественном порядке
    /// с учётом чисел в строках.
    /// </summary>
    public sealed class NaturalComparer : IComparer<string>
    {
        /// <summary>
        /// Сравнивает две строки символов и возвращает целое число,
        /// указывающее, находится ли строка раньше, позже или в той же
        /// позиции в порядке сортировки, что и другая строка.
        /// </summary>
        /// <param name="s1">Первая строка для сравнения.</param>
        /// <param name="s2">Вторая строка для сравнения.</param>
        /// <returns> Целое число со знаком, которое указывает, находится ли <paramref name="s1"/>
        /// раньше, позже или в той же позиции в порядке сортировки, что и <paramref name="s2"/>.</returns>
        public int Compare(string s1, string s2)
        {
            // The result comes from Util.CompareStrDigit, which decides how digits inside strings
            // are ordered and how null strings are handled.
            return Util.CompareStrDigit(s1, s2);
        }
    }
}
