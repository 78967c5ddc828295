/*
 * Opaque 48-byte native C++ value; Size reserves the bytes past its long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=48)]
[NativeCppClass]
internal struct IMcSpecObjectsTreeControl_NativePart
{
private long nativeData;
}
