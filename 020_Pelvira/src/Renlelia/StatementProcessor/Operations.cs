using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Renlelia.Types;

namespace Renlelia.StatementProcessor
{
    public enum Operations
    {
        /// <summary>
        /// The high nibble is the priority group, loosest first: Or (0x08), And (0x10), the
        /// comparisons (0x21 to 0x26), then the arithmetic groups at 0x30, 0x40 and 0x50, so
        /// Addition is 0x31 and Module 0x42, and accessors start at 0xF0.
        /// </summary>
        None = 0x00,

        Less = 0x21,
        More = 0x22,
        LessOrEqual = 0x23,
        MoreOrEqual = 0x24,
        Equal = 0x25,
        NotEqual = 0x26,

        And = 0x10,
        Or = 0x08,

        Subtraction = 0x30,
        Addition,
        Division = 0x40,
        Multiplication,
        Module,
        Degree = 0x50,

        GetField = 0xF0,
        GetElement,
        Call,
        Not
    }
   
}
