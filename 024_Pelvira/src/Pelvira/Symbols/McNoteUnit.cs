using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>A line of a multilayer note: its text and alignment.</summary>
    public class McNoteUnit
    {
        /// <summary>The lines of a note, top down.</summary>
        public class McNoteUnitCollection : List<McNoteUnit>
        {
        }

        public McNoteUnit(string text, HorizTextAlign align)
        {
            Text = text;
            Align = align;
        }

        public string Text { get; set; }

        public HorizTextAlign Align { get; set; }
    }
}
