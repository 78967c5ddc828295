using System;

namespace Pelvira
{
    /// <summary>
    /// Flag values combine with bitwise OR; None means no extra behaviour, and each member must
    /// stay a distinct bit.
    /// </summary>
    [Flags]
    public enum ExAttributesProperties : long
    {
        None = 0,
        RefreshListAfterChange = 0x10,
        CommandTimeProperty = 0x100000,
        // 002's network properties: hidden from the property window, drawn by the object itself,
        // the source of another property's value
        Hided = 0x1,
        AsComponentOfAutoDraw = 0x2,
        IsPropertyTakeSource = 0x4,
        // the attributes of 008's properties
        ReadOnly = 0x8,
        GROUP = 0x40,
        RegenButton = 0x80,
        Standalone = 0x100,
        ShowCurveWindow = 0x200,
        ReadOnlyDepend = 0x400,
        PositionLeft = 0x800,
        EDIT = 0x1000,
        edtDefaultForClamp = 0x2000,
        EAProp_NonUnique = 0x4000,
        kIsReactorEnabled = 0x8000,
        RefreshAll = 0x10000,
        Inherit = 0x20000,
        ByBlock_ByReference = 0x40000,
        CrossDependencyAttribute = 0x80000,
        Sorted = 0x200000,
        MultiLineEdit = 0x400000,
        CountLinesBasedOnText = 0x800000,
        CheckBox = 0x1000000,
        EditableOnSelection = 0x2000000,
        HasSecondDisplayValue = 0x8000000,
        McIgnoreInSearchAndReplace = 0x10000000,
        kWantChooseItems = 0x20000000,
        visibleInDclAndPsObject = 0x40000000,
        // the attributes that the architecture plug-in (026, 003) gives its properties (beyond
        // 32 bits: the bits below are taken)
        Writeable = 0x100000000,
        Length = 0x200000000,
        Multiply = 0x400000000
    }
}
