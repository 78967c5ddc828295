namespace McKM
{
    /// <summary>How a dynamic property is shown whatever its object says: always visible or hidden, always writable or read-only.</summary>
    public enum KmDynPropertyDispatchType
    {
        AlwaysVisible,
        AlwaysInvisible,
        AlwaysWriteable,
        AlwaysReadOnly,
    }
}
