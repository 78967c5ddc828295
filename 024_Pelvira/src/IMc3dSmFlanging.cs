/*
 * Opaque 120-byte native C++ value; its one long covers 8 bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=120)]
[NativeCppClass]
internal struct IMc3dSmFlanging
{
private long nativeData;
}
