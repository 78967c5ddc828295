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
        // 002's network properties: hidden from the property window, drawn by the object itself,
        // the source of another property's value
        Hided = 0x1,
        AsComponentOfAutoDraw = 0x2,
        IsPropertyTakeSource = 0x4
    }
}
