/// <summary>
/// The native array of geometric entities (the contours of an overlapped object).
/// </summary>
unsafe partial class Module1
{
    /// <summary>
    /// Release pattern of the native value types: the cleanup call always runs, but
    /// the storage itself is freed only when bit 0 of flags is set. The same pointer is returned in
    /// both cases, so after a freeing call the caller must not use it.
    /// </summary>
    internal static void* ReleaseGeomEntArray(mcsGeomEntArray* self, uint flags)
    {
        ugb(self);
        if ((flags & 1U) != 0U)
        {
            udt(self);
        }
        return self;
    }
}
