using Pelvira.DatabaseServices;

/// <summary>
/// The wrappers of native documents.
/// </summary>
unsafe partial class Module1
{
    /// <summary>
    /// The Wrap methods map a null native pointer to null instead of building a wrapper around
    /// null. A new wrapper is created on each call, so two calls for the same pointer give two
    /// distinct objects.
    /// </summary>
    internal static McDocument WrapDocument(IMcDocument* native)
    {
        if (native != null)
            return new McDocument(native);
        return null;
    }
}
