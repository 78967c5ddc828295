using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Projects;

/// <summary>
/// The wrappers of native documents, projects and views.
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

    internal static McProject WrapProject(IMcProject* native)
    {
        if (native != null)
            return new McProject(native);
        return null;
    }

    internal static NativeView WrapNativeView(IMcsNativeView* native)
    {
        if (native != null)
            return new NativeView(native);
        return null;
    }
}
