/*
 * Opaque 88-byte native C++ value; its one long covers 8 bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=88)]
[NativeCppClass]
internal struct IMc3dSmUnbend
{
private long nativeData;
}
