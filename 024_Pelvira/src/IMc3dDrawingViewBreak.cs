/*
 * Opaque 72-byte native C++ value; its one long covers 8 bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=72)]
[NativeCppClass]
internal struct IMc3dDrawingViewBreak
{
private long nativeData;
}
