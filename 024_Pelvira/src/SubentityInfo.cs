/*
 * Opaque 36-byte native C++ value; only a 4-byte int field is declared.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=36)]
[UnsafeValueType]
[NativeCppClass]
internal struct SubentityInfo
{
private int nativeData;
}
