using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using vc.cppcli.attributes.w;

/// <summary>
/// Opaque native block whose size is pinned at 96 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=96)]
[NativeCppClass]
internal struct IMc3dSmJog
{
private long nativeData;
}
