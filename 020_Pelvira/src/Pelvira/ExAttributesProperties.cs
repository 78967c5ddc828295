using System;

namespace Pelvira
{
    /// <summary>
    /// Flag values combine with bitwise OR; None means no extra behaviour, and each member must
    /// stay a distinct bit.
    /// </summary>
    [Flags]
    public enum ExAttributesProperties
    {
        None = 0,
        RefreshListAfterChange = 0x10,
        CommandTimeProperty = 0x100000,
        // the attributes that the architecture plug-in (026, 003) gives its properties
        ReadOnly = 0x1,
        Writeable = 0x2,
        Inherit = 0x4,
        Length = 0x8,
        Multiply = 0x20,
        ChangeDoNotMove = 0x40
    }
}
