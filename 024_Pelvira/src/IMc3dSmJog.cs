/*
 * Opaque 96-byte native C++ value; its one long covers 8 bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=96)]
[NativeCppClass]
internal struct IMc3dSmJog
{
private long nativeData;
}
