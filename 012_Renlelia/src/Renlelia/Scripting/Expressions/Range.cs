/*
 * Parses and evaluates a rectangular cell range such as A1:C3 inside an expression. The
 * constructor reads two letter-then-digit cell references separated by a colon, with whitespace
 * allowed around the colon. It stores their column and row numbers and keeps the consumed source
 * text in Code, which a caller uses to step past the range. Process then asks the context for
 * every cell in the rectangle and returns them together as one array value.
 */
using System;
using System.Text.RegularExpressions;

using Pelvira;

namespace Renlelia.Scripting.Expressions
{
    public class Range : Expression
    {
        int startRow, startColumn, endRow, endColumn;

        public Range(string code, int index) : base(index)
        {
            if (code == null)
                throw new ArgumentNullException("code");

            // Letters give the column, converted to a number by Util.ConvertIndex, and digits give
            // the row.
            Regex regex = new Regex(@"([a-zA-Z]+)(\d+)");
            
            // The reference must start exactly at index; the parse then goes on from index plus
            // the match length.
            var match = regex.Match(code, index);
            
            if (!match.Success || match.Index != index)
                throw new ArgumentException("Invalid range defenition");
            
            startColumn = Util.ConvertIndex(match.Groups[1].Value);
            
            startRow = int.Parse(match.Groups[2].Value);

            int startIndex = index;

            index += match.Length;

            // Text must follow the start cell, because indexing past the end of the string throws
            // IndexOutOfRangeException rather than ArgumentException.
            while (Char.IsWhiteSpace(code[index]))
                index++;

            if (code[index] != ':')
                throw new ArgumentException("Invalid range defenition");

            do
                index++;
            while (char.IsWhiteSpace(code[index]));

            // The end cell must also start exactly at index.
            match = regex.Match(code, index);

            if (!match.Success || match.Index != index)
                throw new ArgumentException("Invalid range defenition");

            endColumn = Util.ConvertIndex(match.Groups[1].Value);

            endRow = int.Parse(match.Groups[2].Value);

            // Reversed ranges such as C3:A1 are rejected, so the start cell is always the top-left
            // corner.
            if (startColumn > endColumn || startRow > endRow)
                throw new ArgumentException("Invalid range defenition");

            index += match.Length;

            // Code runs from the first letter through the last row digit, including any whitespace
            // around the colon.
            Code = code.Substring(startIndex, (index - startIndex));
        }

        public override SObject Process(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // One slot per cell: a 2-row, 3-column range gets 6 slots, filled row by row and left
            // to right within each row.
            SObject[] values = new SObject[(endRow - startRow + 1) * (endColumn - startColumn + 1)];

            int i = 0;

            for (int r = startRow; r <= endRow; r++)
                for (int c = startColumn; c <= endColumn; c++)
                    values[i++] = context.GetEntity(Util.ConvertIndex(c) + r.ToString(), true);

            return new SObject(values);
        }

        public override string ToString()
        {
            return Util.ConvertIndex(startColumn) + startRow + ":" + Util.ConvertIndex(endColumn) + endRow;
        }
    }
}
