// Stand-in for the engine's overlay of objects (which objects cover which): the contours that an
// overlapped object keeps, by kind, as native arrays of geometric entities. The engine stand-in
// computes no overlay, so an object has the contours that were given to it. Compiled into the core.
using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>The native array of geometric entities: a list of polylines.</summary>
internal struct mcsGeomEntArray { }

/// <summary>The native record view of an entity array (opaque).</summary>
internal struct NativeRecord59 { }

internal partial class Module1
{
    /// <summary>A native array holding the contours of a kind (1 all, 25 own, 30 own outer) of an engine object.</summary>
    internal static unsafe mcsGeomEntArray* GetOverlayContours(EngineObject obj, int kind)
    {
        List<Polyline3d> contours = new List<Polyline3d>();
        object stored;
        if (obj != null && obj.Properties(OverlayGroup).TryGetValue(kind.ToString(), out stored))
            contours.AddRange((List<Polyline3d>)stored);
        return NativeObjects.New<mcsGeomEntArray>(contours);
    }

    /// <summary>The property group of the engine objects that holds their overlay contours.</summary>
    internal const int OverlayGroup = -1;

    internal static unsafe List<Polyline3d> GeomEntList(void* array)
    {
        return NativeObjects.Get(array) as List<Polyline3d>;
    }

    internal static unsafe int GetGeomEntCount(NativeRecord59* array)
    {
        List<Polyline3d> list = GeomEntList(array);
        return list == null ? 0 : list.Count;
    }

    /// <summary>Empties the array.</summary>
    internal static unsafe void ugb(mcsGeomEntArray* array)
    {
        List<Polyline3d> list = GeomEntList(array);
        if (list != null)
            list.Clear();
    }

    /// <summary>Frees the array.</summary>
    internal static unsafe void udt(mcsGeomEntArray* array)
    {
        NativeObjects.Release(array);
    }
}
