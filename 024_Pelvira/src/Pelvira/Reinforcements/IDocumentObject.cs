/*
 * Contract for an object tied to a document entity by ObjectID, which creates that entity, reads
 * and writes its state, and exposes its placement and bounds.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using System.Runtime.InteropServices;

namespace Pelvira.Reinforcements;

public interface IDocumentObject
{
    McObjectId ObjectID
    {
        get;
        set;
    }

    string DocumentPath
    {
        get;
    }

    McDbEntity CreateObject();

    void ReadFromDocument();

    void WriteToDocument();

    Point3d Origin
    {
        get;
        set;
    }

    Vector3d Direction
    {
        get;
        set;
    }

    /// <summary>
    /// U1 marshals the flag as a single byte for native callers.
    /// </summary>
    void Transform(Matrix3d tfm, [MarshalAs(UnmanagedType.U1)] bool bSkipInGroupObjects);

    BoundBlock Bound
    {
        get;
    }
}
