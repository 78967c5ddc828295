/*
 * Parses a parenthesized, semicolon-separated list of operations such as (a; b) and evaluates it
 * to an array holding each operation's result in order.
 */
using System;
using System.Collections.Generic;

using Pelvira;

namespace Renlelia.Scripting.Expressions
{
    public sealed class Train : Expression
    {
        public Expression[] Statements { get; private set; }

        public Train(string code, int index) : base(index)
        {
            if (code == null)
                throw new ArgumentNullException("code");

            if (code[index] != '(')
                throw new ArgumentException();

            var list = new List<Expression>();
            var i = index + 1;
            // Records whether the last separator was a semicolon, so a trailing one as in (a;) is
            // caught after the closing parenthesis ends the loop.
            var need = false;

            while (code[i] != ')')
            {
                list.Add(new Operation(code, i));
                // Each Operation reports the text it consumed through Code, which is how the scan
                // jumps to the following separator.
                i += list[list.Count - 1].Code.Length;
                while (Char.IsWhiteSpace(code[i]))
                    i++;

                if (code[i] != ';' && code[i] != ')')
                    throw new ArgumentException("invalid char \'" + code[i] + "\' in train definition");

                if (need = (code[i] == ';'))
                    i = i + 1;
            }

            if (need)
                throw new ArgumentException("Missing element in train defenition");

            if (code[i] != ')')
                throw new ArgumentException("invalid char \'" + code[i] + "\' in train definition");

            Statements = list.ToArray();

            // Code spans the opening through the closing parenthesis; an empty () gives no
            // statements and Code "()".
            Code = code.Substring(index, i + 1 - index);
        }

        public override SObject Process(Context context)
        {
            SObject[] t = new SObject[Statements.Length];

            for (int i = 0; i < Statements.Length; i++)
                t[i] = Statements[i].Process(context);

            return new SObject(t);
        }

        public override string ToString()
        {
            string ret = "(";

            for (int i = 0; i < Statements.Length; i++)
                ret += Statements[i].ToString() + (i + 1 != Statements.Length ? ";" : "");

            return ret + ")";
        }
    }
}
