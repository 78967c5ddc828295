/*
 * Opaque 128-byte native C++ value; Size pads past its one 8-byte field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Pelvira.Mc3D
{
    [StructLayout(LayoutKind.Sequential, Size=128)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CMc3dSmUnbend
    {
    private long nativeData;
    }
}
