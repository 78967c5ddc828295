using System;
using System.Windows.Documents;

namespace Pelvira.Wpf.Extensions
{
    public static class TextPointerExtensions
    {
        /// <summary>
        /// The run of letters and digits around the position (empty when there is none), within
        /// the text run of the position.
        /// </summary>
        public static string GetWord(this TextPointer position)
        {
            string before = position.GetTextInRun(LogicalDirection.Backward);
            string after = position.GetTextInRun(LogicalDirection.Forward);
            int start = before.Length;
            while (start > 0 && Char.IsLetterOrDigit(before[start - 1]))
                start--;
            int end = 0;
            while (end < after.Length && Char.IsLetterOrDigit(after[end]))
                end++;
            return before.Substring(start) + after.Substring(0, end);
        }
    }
}
