using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using vc.cppcli.attributes.w;

/// <summary>
/// Opaque native block whose size is pinned at 88 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=88)]
[NativeCppClass]
internal struct IMc3dSmBend
{
private long nativeData;
}
