namespace CalvoNia
{
    /// <summary>
    /// Each value's name says which kind of network object a query returns.
    /// </summary>
    public enum QueryNetObjects
    {
        AllConnectors = 0,
        AllEquipment = 1,
        AllTraces = 2,
        Geometry = 3,
        Segment = 4,
    }

    public enum SwitchTreeStates
    {
        Empty = 0,
        Projects = 1,
        NetWorks = 2,
    }

    /// <summary>
    /// Tells which end of a trace a grip belongs to; Unknown (0) is what an unset field defaults
    /// to.
    /// </summary>
    internal enum TraceGripTags
    {
        Unknown = 0,
        Start = 1,
        End = 2,
    }

    /// <summary>
    /// The events of a network that its top manager records in the network's state; an object
    /// added to the network is appended to it.
    /// </summary>
    public enum NetEvents
    {
        ObjectAppended = 1,
        ObjectAdded = ObjectAppended,
        ObjectRemoved = 2,
        ObjectNetGeomChanged = 3,
        ObjectNetDataChanged = 4,
    }

    /// <summary>How an object is attached to a trace: not at all, to its axis or to its edge.</summary>
    public enum AttachToTraceTypes
    {
        None = 0,
        Axis = 1,
        Edge = 2,
    }
}
