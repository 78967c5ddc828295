using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using vc.cppcli.attributes.w;

/// <summary>
/// Opaque native block of 16 bytes, twice the declared long field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=16)]
[NativeCppClass]
internal struct McKindOfDataOptArrPtr
{
private long nativeData;
}
