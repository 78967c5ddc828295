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
        ReadOnly = 0x1,
        hasSpecialGrid = 0x2,
        GROUP = 0x4,
        RegenButton = 0x8,
        RefreshListAfterChange = 0x10,
        Standalone = 0x20,
        ShowCurveWindow = 0x40,
        ReadOnlyDepend = 0x80,
        PositionLeft = 0x100,
        EDIT = 0x200,
        edtDefaultForClamp = 0x400,
        EAProp_NonUnique = 0x800,
        kIsReactorEnabled = 0x1000,
        RefreshAll = 0x2000,
        Inherit = 0x4000,
        ByBlock_ByReference = 0x8000,
        CrossDependencyAttribute = 0x10000,
        Sorted = 0x20000,
        MultiLineEdit = 0x40000,
        CountLinesBasedOnText = 0x80000,
        CommandTimeProperty = 0x100000,
        CheckBox = 0x200000,
        EditableOnSelection = 0x400000,
        CompositionField = 0x800000,
        HasSecondDisplayValue = 0x1000000,
        IsPropertyTakeSource = 0x2000000,
        McIgnoreInSearchAndReplace = 0x4000000,
        kWantChooseItems = 0x8000000,
        visibleInDclAndPsObject = 0x10000000,
        AsComponentOfAutoDraw = 0x20000000
    }
}
