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
        CommandTimeProperty = 0x100000
    }
}
