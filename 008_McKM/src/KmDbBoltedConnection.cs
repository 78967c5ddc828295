/*
 * Loads bolt, washer and nut rows from a database table through RfDbReader, turns each row into a
 * component struct and keeps the resulting list in a static cache keyed by table id. Every public
 * lookup goes through the private GetOrReadComponentsFromCache, which reads a table once and then
 * serves the cached list. The lookups then filter by diameter with FEQ or pass a selector to
 * GetNearest. The bolt lookup chains both steps: an exact diameter filter, then the nearest detail
 * length.
 */
using System;
using System.Collections.Generic;
using McKM;

public class KmDbBoltedConnection
{
    /// <summary>
    /// Keyed by table id only, so whichever component type first reads a table decides the list
    /// that every later call gets for that id, whatever T it asks for.
    /// </summary>
    static Dictionary<long, List<IKmDbBoltedConnectionComponent>> m_componentsCache =
        new Dictionary<long, List<IKmDbBoltedConnectionComponent>>();

    public static T GetNearestComponentByDiameter<T>(long elementId, double diameter) where T : IKmDbBoltedConnectionComponent
    {
        var comps = GetOrReadComponentsFromCache(elementId, typeof(T));
        if (comps == null || comps.Count == 0)
            return default!;

        return (T)comps.GetNearest(diameter, c => c.GetActualDiameter());
    }

    public static List<T> GetComponentsByDiameter<T>(long elementId, double diameter) where T : IKmDbBoltedConnectionComponent
    {
        var comps = GetOrReadComponentsFromCache(elementId, typeof(T));
        var res = new List<T>();
        if (comps == null || comps.Count == 0)
            return res;

        foreach (var c in comps)
            if (Pelvira.Util.FEQ(c.GetActualDiameter(), diameter))
                res.Add((T)c);

        return res;
    }


    public static KmDbBolt GetNearesBoltByParameters(long elementId, double diameter, double length)
    {
        // Length is matched only among bolts whose diameter equals the request, so a diameter
        // absent from the table hands an empty list to GetNearest.
        var bolts = GetComponentsByDiameter<KmDbBolt>(elementId, diameter);
        return bolts.GetNearest(length, b => b.m_rDetailLength);
    }

    public static List<T> GetOrReadComponentsFromCache<T>(long tableId) where T : IKmDbBoltedConnectionComponent
    {
        var comps = GetOrReadComponentsFromCache(tableId, typeof(T));
        // Null only arises for a type that none of the readers handles, and it becomes an empty
        // list here.
        if (comps == null)
            return new List<T>();
        var res = new List<T>();
        foreach (var c in comps)
            res.Add((T)c);
        return res;
    }
    static List<IKmDbBoltedConnectionComponent>? GetOrReadComponentsFromCache(long tableId, Type compType)
    {
        if (m_componentsCache.TryGetValue(tableId, out var components))
            return components;

        components = null;
        if (compType == typeof(KmDbWasher))
            components = ReadWashersFromTable(tableId);
        else if (compType == typeof(KmDbBolt))
            components = ReadBoltsFromTable(tableId);
        else if (compType == typeof(KmDbNut))
            components = ReadNutsFromTable(tableId);

        // Only an unsupported type leaves components null, and null is not cached, so such calls
        // reach this point every time. Empty lists from the readers are cached like full ones.
        if (components == null)
            return null;

        m_componentsCache[tableId] = components;
        return components;
    }
    static List<IKmDbBoltedConnectionComponent>? ReadBoltsFromTable(long tableId)
    {
        var names = new[] { "h", "dr", "s", "L", "b", "massa1", "massatb", "с", "с1", "с2", "p1", "p" };
        var rows = RfDbReader.GetRowsFromTable(tableId, names, true);
        var result = new List<IKmDbBoltedConnectionComponent>();
        if (rows == null)
            return result;

        foreach (var row in rows)
        {
            KmDbBolt bolt = new();
            bolt.m_rHeadHeight = RfDbReader.ObjToDouble(row[0]);
            bolt.m_rThreadDiameter = RfDbReader.ObjToDouble(row[1]);
            bolt.m_rHeadSize = RfDbReader.ObjToDouble(row[2]);
            bolt.m_rDetailLength = RfDbReader.ObjToDouble(row[3]);
            bolt.m_rThreadLength = RfDbReader.ObjToDouble(row[4]);
            // Both chamfers pass row[7] to GetNotNullObject, each paired with its own second
            // column: row[8] for the head and row[9] for the screw.
            object o = RfDbReader.GetNotNullObject(row[7], row[8]);
            bolt.m_rHeadChamfer = RfDbReader.ObjToDouble(o);
            o = RfDbReader.GetNotNullObject(row[7], row[9]);
            bolt.m_rScrewChamfer = RfDbReader.ObjToDouble(o);
            o = RfDbReader.GetNotNullObject(row[5], row[6]);
            bolt.m_rMass = RfDbReader.ObjToDouble(o);
            o = RfDbReader.GetNotNullObject(row[10], row[11]);
            bolt.m_rThreadPitchC = RfDbReader.ObjToDouble(o);
            // The id sits in the column just past the requested names, so each returned row must
            // hold names.Length + 1 values; here that is index 12.
            bolt.m_id = RfDbReader.ObjToInt(row[names.Length]);
            result.Add(bolt);
        }
        return result;
    }
    static List<IKmDbBoltedConnectionComponent>? ReadNutsFromTable(long tableId)
    {
        var names = new[] { "dr", "h", "h1", "K", "hh", "ch", "ngi_ch", "p1", "p", "s", "massatb", "massa1" };
        var rows = RfDbReader.GetRowsFromTable(tableId, names, true);
        var result = new List<IKmDbBoltedConnectionComponent>();
        if (rows == null)
            return result;

        foreach (var row in rows)
        {
            KmDbNut nut = new();
            nut.m_rThreadDiameter = RfDbReader.ObjToDouble(row[0]);
            // Height is drawn from four candidate columns, row[1] through row[4], through
            // GetNotNullObject.
            object o = RfDbReader.GetNotNullObject(row[1], row[2], row[3], row[4]);
            nut.m_rHeight = RfDbReader.ObjToDouble(o);
            o = RfDbReader.GetNotNullObject(row[5], row[6]);
            nut.m_rChamferSize = RfDbReader.ObjToDouble(o);
            o = RfDbReader.GetNotNullObject(row[7], row[8]);
            nut.m_rThreadPitchC = RfDbReader.ObjToDouble(o);
            nut.m_rSize = RfDbReader.ObjToDouble(row[9]);
            o = RfDbReader.GetNotNullObject(row[10], row[11]);
            nut.m_rMass = RfDbReader.ObjToDouble(o);
            // This follows the same id convention as bolts: index 12, one past the twelve names.
            nut.m_id = RfDbReader.ObjToInt(row[names.Length]);
            result.Add(nut);
        }
        return result;
    }
    static List<IKmDbBoltedConnectionComponent>? ReadWashersFromTable(long tableId)
    {
        var names = new[] { "d", "dr", "D", "H", "massatb", "Massa", "ClassAC" };
        var rows = RfDbReader.GetRowsFromTable(tableId, names, true);
        var result = new List<IKmDbBoltedConnectionComponent>();
        if (rows == null)
            return result;

        foreach (var row in rows)
        {
            KmDbWasher washer = new();
            washer.m_rDiameter = RfDbReader.ObjToDouble(row[0]);
            washer.m_rThreadDiameter = RfDbReader.ObjToDouble(row[1]);
            washer.m_rOuterDiameter = RfDbReader.ObjToDouble(row[2]);
            washer.m_rHeight = RfDbReader.ObjToDouble(row[3]);
            object o = RfDbReader.GetNotNullObject(row[4], row[5]);
            washer.m_rMass = RfDbReader.ObjToDouble(o);
            washer.m_sClassAC = RfDbReader.ObjToString(row[6]);
            // Here the id is at index 7, after the seven named columns.
            washer.m_id = RfDbReader.ObjToInt(row[names.Length]);
            result.Add(washer);
        }
        return result;
    }
}
