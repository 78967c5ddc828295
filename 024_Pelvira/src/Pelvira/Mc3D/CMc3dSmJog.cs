/*
 * Opaque 144-byte native C++ value; Size pads past its one 8-byte field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Pelvira.Mc3D
{
    [StructLayout(LayoutKind.Sequential, Size=144)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CMc3dSmJog
    {
    private long nativeData;
    }
}
