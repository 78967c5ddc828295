// Stand-in for the native property sources of the engine: the property groups of an object, the
// kinds of editing control a property has, and the property-source interface the managed
// wrappers take from an object. Compiled into the core.
using Pelvira.Engine;

/// <summary>The native property-source interface (opaque).</summary>
internal struct IMcPropertySource { }

/// <summary>The native property group of a property source (the values of McProperties.PropertyType).</summary>
internal enum mcsPropertyType
{
}

/// <summary>The editing control of a property: the engine's properties are edited as text, or chosen from a list.</summary>
internal enum MCS_CTRL
{
    EDIT_TEXT = 0,
    COMBO = 1,
    COMBO_EXCLUSIVE = 2,
}

internal partial class Module1
{
    internal static bool IsControlHasValues(MCS_CTRL control)
    {
        return control == MCS_CTRL.COMBO || control == MCS_CTRL.COMBO_EXCLUSIVE;
    }

    internal static bool IsControlHasExclusiveValues(MCS_CTRL control)
    {
        return control == MCS_CTRL.COMBO_EXCLUSIVE;
    }
}

internal partial class hmIUnknown
{
    /// <summary>The property-source interface of an object: in the engine stand-in, the object's own pointer.</summary>
    internal unsafe hmIUnknown(IUnknown* unknown)
    {
        p = (IMcPropertySource*)unknown;
    }

    private unsafe void _disposeUnManResource()
    {
        p = null;
    }
}
