/*
 * Holds one record as settable properties: string fields, three float numbers and a one-character
 * type, all filled at once by a single constructor.
 */
using System;

namespace TestPPRSQL
{
    class Element
    {
        public string path { get; set; }
        public string parent { get; set; }
        public string code { get; set; }
        public string zcode { get; set; }
        public string name { get; set; }
        public string unit { get; set; }
        public string comment { get; set; }
        public string url { get; set; }
        public string contents { get; set; }
        /// <summary>
        /// These three are single-precision floats, so they keep only about seven significant
        /// digits.
        /// </summary>
        public float val { get; set; }
        public float rank { get; set; }
        public float times { get; set; }
        public char type { get; set; }

        /// <summary>
        /// Arguments come in a different order from the properties: Name precedes Code, and Type
        /// follows zCode, so positional calls must follow this signature.
        /// </summary>
        public Element(string Path, string Parent, string Name, string Code, string zCode,
                        char Type, string Unit, string Comment, string Url, string Contents, float Val, float Rank, float Times)
        {
            path = Path;
            parent = Parent;
            name = Name;
            code = Code;
            zcode = zCode;
            type = Type;
            unit = Unit;
            comment = Comment;
            url = Url;
            contents = Contents;
            val = Val;
            rank = Rank;
            times = Times;
        }
    }
}
