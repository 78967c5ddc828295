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
}
