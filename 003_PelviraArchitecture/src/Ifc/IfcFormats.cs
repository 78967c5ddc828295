/*
 * Bit-flag set of file formats, where All combines the three flags into the value 7.
 */
using System;

namespace Pelvira.Architecture.Ifc
{
    [Flags]
    internal enum IfcFormats
    {
        None = 0,
        Ifc = 1,
        IfcXml = 2,
        IfcZip = 4,
        All = Ifc | IfcXml | IfcZip
    }
}
