/*
 * Opaque 72-byte native C++ value; its one long covers 8 bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=72)]
[NativeCppClass]
[UnsafeValueType]
internal struct McDrawingViewLocalCutData
{
private long nativeData;
}
