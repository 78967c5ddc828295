// Stand-in for the native records that the engine hands with its events: parameter ids, variant
// values, arrays of object ids, the session's change records. The engine stand-in raises its events
// with managed values (GlobalEvents' Fire methods); these let the native forms compile and read
// what a native caller would pass. Compiled into the core.
using Pelvira;
using Pelvira.Engine;

/// <summary>The id of an application parameter: its number and its name.</summary>
internal unsafe struct McParamId
{
    public int Id;
    public char* Name;
}

/// <summary>The record of the objects changed in a session (opaque).</summary>
public struct McSessionObjectInfo { }

internal partial class Module1
{
    /// <summary>The number of a parameter id.</summary>
    internal static unsafe int vep(McParamId* id)
    {
        return id->Id;
    }

    /// <summary>The name of a parameter id.</summary>
    internal static unsafe char* veo(McParamId* id)
    {
        return id->Name;
    }

    /// <summary>The value a native variant holds.</summary>
    internal static unsafe object ReadVariantValue(MCSVariant* variant)
    {
        return NativeObjects.Get(variant);
    }

    /// <summary>The ids a native id array holds.</summary>
    internal static unsafe McObjectId[] rcw(mcsWorkIDArray* ids)
    {
        return NativeObjects.Get(ids) as McObjectId[] ?? new McObjectId[0];
    }

    /// <summary>Copies a native variant.</summary>
    internal static unsafe void ubo(MCSVariant* destination, MCSVariant* source)
    {
        *destination = *source;
    }

    /// <summary>Clears a native variant.</summary>
    internal static unsafe void ugj(MCSVariant* target)
    {
        *target = default(MCSVariant);
    }

    /// <summary>Copies a native id array.</summary>
    internal static unsafe void ubk(mcsWorkIDArray* destination, mcsWorkIDArray* source)
    {
        *destination = *source;
    }

    /// <summary>Clears a native id array.</summary>
    internal static unsafe void ugn(mcsWorkIDArray* target)
    {
        *target = default(mcsWorkIDArray);
    }
}

/// <summary>The native progress indicator (opaque).</summary>
internal struct IMcsProgress { }

/// <summary>The native adapter that hands the host's notifications to a managed reactor (opaque), and a native window.</summary>
internal struct IMcNotifyReactor { }
internal struct IMcWindow { }
