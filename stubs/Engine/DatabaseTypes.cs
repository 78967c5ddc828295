// Stand-in for native records of the engine's database that the core's object model reads: work
// ids (the native form of McObjectId) and the map of property references of an object. Compiled
// into the core.
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

/// <summary>The native map of the property references of an object: a map of ReferenceInfo by id.</summary>
internal struct McRefEntryMap
{
    internal static unsafe IEnumerable<KeyValuePair<uint, ReferenceInfo>> Entries(McRefEntryMap* map)
    {
        return NativeObjects.Get(map) as Dictionary<uint, ReferenceInfo> ?? new Dictionary<uint, ReferenceInfo>();
    }
}

/// <summary>The base of the native reference maps (opaque).</summary>
internal struct RefEntryMapBase { }

internal partial class Module1
{
    internal static unsafe int GetEntryCount(RefEntryMapBase* map)
    {
        Dictionary<uint, ReferenceInfo> entries = NativeObjects.Get(map) as Dictionary<uint, ReferenceInfo>;
        return entries == null ? 0 : entries.Count;
    }

    /// <summary>Copies a native work id (20 bytes).</summary>
    internal static unsafe void uep(mcsWorkID* destination, mcsWorkID* source)
    {
        *destination = *source;
    }
}

/// <summary>The native style manager (opaque).</summary>
internal struct IMcStyleManager { }

namespace McUnits
{
    /// <summary>The kinds of units of the native units module.</summary>
    internal enum Units
    {
        Measurement = 1,
    }
}

internal partial class Module1
{
    private static unsafe IMcStyleManager** styleManagerSlot;

    /// <summary>The slot of the native style manager pointer.</summary>
    internal static unsafe IMcStyleManager** __imp_gpMcStyleManager
    {
        get
        {
            if (styleManagerSlot == null)
            {
                styleManagerSlot = (IMcStyleManager**)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(IMcStyleManager*));
                *styleManagerSlot = (IMcStyleManager*)Database.Style.Native;
            }
            return styleManagerSlot;
        }
    }

    /// <summary>0 when the units of a kind follow their own scale (measurements with measurement scaling on), 1 otherwise.</summary>
    internal static unsafe int McSPDSLikeScale(IMcDocument* document, McUnits.Units units)
    {
        return units == McUnits.Units.Measurement && Database.Style.MeasurementScaling ? 0 : 1;
    }
}

/// <summary>The input of the engine's entity monitor: the point under the cursor and the object there.</summary>
internal struct EM_Entity
{
    public Pelvira.Geometry.Point3d Point;
    public Pelvira.Geometry.Point3d RawPoint;
    public System.Guid ObjectId;
    public double Value;
}

/// <summary>The options of the entity monitor: its first byte tells whether dimensions are left out.</summary>
internal struct EM_Params
{
    public byte ExcludeDims;
}

/// <summary>The native entity monitor and its event sink (opaque).</summary>
internal struct IEntityMonitor { }
internal struct MUniEntSink { }

/// <summary>The native data of a grip (opaque), standing for its managed grip.</summary>
internal struct McNetGripData
{
    internal static unsafe McNetGripData* _Construct(Pelvira.CustomObjectBase.McBaseGrip grip)
    {
        return NativeObjects.New<McNetGripData>(grip);
    }
}
