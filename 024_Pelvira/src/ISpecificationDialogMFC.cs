/*
 * Opaque 8-byte native C++ value, held entirely in its single long field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


[StructLayout(LayoutKind.Sequential, Size=8)]
[NativeCppClass]
internal struct ISpecificationDialogMFC
{
private long nativeData;
}
