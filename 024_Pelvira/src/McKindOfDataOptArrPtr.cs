/*
 * Opaque 16-byte native C++ value; Size reserves the bytes past its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=16)]
[NativeCppClass]
internal struct McKindOfDataOptArrPtr
{
private long nativeData;
}
