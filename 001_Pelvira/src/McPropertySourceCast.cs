using System;

namespace Pelvira
{
  // An object's properties as a property source: the native cast of an entity (or any object of
  // the engine) to its property source, which McObject.Cast<McPropertySource>() asks for (012's
  // equipment list, room forms and filters read entities' properties so).
  public partial class McPropertySource
  {
    internal static unsafe McObject CastFrom(IntPtr native)
    {
      return native == IntPtr.Zero ? null : new McPropertySource((IMcPropertySource*)native);
    }
  }
}
