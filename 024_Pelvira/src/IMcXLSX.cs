using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using vc.cppcli.attributes.w;

/// <summary>
/// Opaque native block whose size is pinned at 72 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=72)]
[NativeCppClass]
internal struct IMcXLSX
{
private long nativeData;
}
