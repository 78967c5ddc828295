namespace Pelvira.Architecture
{
    /// <summary>
    /// The state of a project object against the IFC file it was imported from, kept by
    /// IfcModificationStoreNode under the object's IFC Guid (stored as its number).
    /// </summary>
    public enum IfcNodeState
    {
        NotIfc = 0,
        Imported = 1,
        Modified = 2,
        Deleted = 3
    }
}
