/*
 * Parses a cell range such as 'A1:C3' and evaluates it to an Object holding an array of the cell
 * entities it covers, each looked up by name in the context.
 */
using System;
using Pelvira;
using System.Text.RegularExpressions;

namespace Renlelia.StatementProcessor
{
    public class Range : Statement
    {
        int startRow;
        int startColumn;

        int endRow;
        int endColumn;

        public Range (string code)
        {
            if (code == null) throw new ArgumentNullException("code");

            // Matches letters followed by digits, anchored at the start of the text. The letters
            // go through Pelvira.Util.ConvertIndex and the digits through int.Parse.
            Regex regex = new Regex("^([a-zA-Z]+)(\\d+)");
            Match m = regex.Match(code);
            if (!m.Success) throw new ArgumentException("Invalid range defenition");

            int sCol = Pelvira.Util.ConvertIndex(m.Groups[1].Value);
            int sRow = int.Parse(m.Groups[2].Value);
            int offset = m.Length;

            while (Char.IsWhiteSpace(code[offset])) offset++;

            if (code[offset] != ':') throw new ArgumentException("Invalid range defenition");

            do
            {
                offset++;
            } while (Char.IsWhiteSpace(code[offset]));


            m = regex.Match(code.Substring(offset));

            int eCol = Pelvira.Util.ConvertIndex(m.Groups[1].Value);
            int eRow = int.Parse(m.Groups[2].Value);

            // Reversed ranges, where the start column or start row is greater than the end, are
            // rejected.
            if (sCol > eCol || sRow > eRow) throw new ArgumentException("Invalid range defenition");

            startRow = sRow;
            startColumn = sCol;
            endRow = eRow;
            endColumn = eCol;

            offset += m.Length;

            // Code holds only the text that was consumed, so anything after the end of the range
            // is left for the caller.
            Code = code.Substring(0, offset);
        }

        public override Object Process(Context context)
        {
            if (context == null) throw new ArgumentNullException("context");

            // One entry per cell, ordered row by row and left to right within a row; for example,
            // 3 rows by 2 columns gives 6 entries.
            Object[] values = new Object[(endRow - startRow + 1) * (endColumn - startColumn + 1) ];

            int index = 0;
            for (int j = startRow; j <= endRow; j++)
                for (int i = startColumn; i <= endColumn; i++)
                    values[index++] = context.GetEntity(Pelvira.Util.ConvertIndex(i) + j, true);

            return new Object(values);
        }

        public override string ToString()
        {
            return Pelvira.Util.ConvertIndex(startColumn) +""+ startRow + ':' + Pelvira.Util.ConvertIndex(endColumn) + "" + endRow;
        }

    }
}
