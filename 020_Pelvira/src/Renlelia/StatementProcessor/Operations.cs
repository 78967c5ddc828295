using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Renlelia.Types;

namespace Renlelia.StatementProcessor
{
    public enum Operations
    {
        /// <summary>
        /// Comparison and logic codes run 1 to 8; arithmetic groups start at 0x10, 0x20 and 0x30,
        /// so Addition is 0x11 and Module 0x22, and accessors start at 0xF0.
        /// </summary>
        None = 0x00,

        Less = 0x01,
        More = 0x02,
        LessOrEqual = 0x03,
        MoreOrEqual = 0x04,
        Equal = 0x05,
        NotEqual = 0x06,

        And = 0x07,
        Or = 0x08,

        Subtraction = 0x10,
        Addition,
        Division = 0x20,
        Multiplication,
        Module,
        Degree = 0x30,

        GetField = 0xF0,
        GetElement,
        Call,
        Not
    }
   
}
