/*
 * Evaluates a parenthesised, semicolon-separated list of operations such as '(x;y)' and returns
 * all of their results in one Object wrapping an array.
 */
using System.Collections.Generic;
using System;

namespace Renlelia.StatementProcessor
{
    public sealed class Train : Statement
    {
        Statement[] statements;
        public Train(object[] values)
        {
            if (values == null)
                throw new ArgumentNullException();


            // Each value becomes a constant statement; Code stays unset on this path.
            this.statements= new ImmediateStatement[values.Length];
            for (int i = 0; i < statements.Length; i++)
                statements[i] = new ImmediateStatement(new Object(values[i]));
        }


        public  Train(string code)
        {
            if (code == null) throw new ArgumentNullException("code");
            if (code[0] != '(') throw new ArgumentException();

            List<Statement> result = new List<Statement>();


            int index = 1;
            // Starts as true so that '()' is rejected as missing an element; a trailing ';' before
            // ')' is rejected the same way.
            bool hasTrailSep = true;
            while (code[index] !=')')
            {
                result.Add(new Operation(code.Substring(index)));
                // Moves past the element by the length of the text the Operation consumed. For
                // example, in '(x;y)', if the first Operation takes 'x', index moves from 1 to 2,
                // finds ';' there and steps to 3 to parse 'y'.
                index += result[result.Count - 1].Code.Length;
                while (Char.IsWhiteSpace(code[index])) index++;
                if (code[index] != ';' && code[index] != ')')
                    throw new ArgumentException("invalid char '" + code[index]+ "' in train definition");
                if((hasTrailSep = (code[index] == ';')))
                index++;
            }
                
            if (hasTrailSep ) throw new ArgumentException("Missing element in train defenition");
            if (code[index] != ')')
                throw new ArgumentException("invalid char '" + code[index] + "' in train definition");
            statements = result.ToArray();
            Code = code.Substring(0, index + 1);
        }


        public override Object Process(Context context)
        {
            // Elements run in order against the same context.
            Object[] result = new Object[statements.Length];
            for (int i = 0; i < statements.Length; i++)
                result[i] = statements[i].Process(context);

            return new Object(result);
        }


        public override string ToString()
        {
            String result = "(";
            for(int i =0;i<statements.Length;i++)
                result+= statements[i].ToString()+(i+1==statements.Length?"":";");


            return result + ")";
        }


    }
}
