/*
 * Opaque 80-byte native C++ value; Size reserves the bytes past its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=80)]
[NativeCppClass]
internal struct IMc3dSmCorner
{
private long nativeData;
}
