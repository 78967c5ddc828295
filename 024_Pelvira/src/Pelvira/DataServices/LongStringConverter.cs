/*
 * Parses a hexadecimal string into a 64-bit integer when a script value is converted.
 */
using NiL.JS.Core;
using NiL.JS.Core.Modules;
using System;
using System.Globalization;

namespace Pelvira.DataServices
{
    class LongStringConverter : ConvertValueAttribute
    {
        public override object To(object source)
        {
            // The string is read as bare hex digits, so "ff" gives 255; a non-string source fails
            // the cast.
            return Int64.Parse((string)source, NumberStyles.HexNumber);
        }
    }
}
