/*
 * Opaque 192-byte native C++ value; StructLayout Size reserves the bytes beyond its single long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Pelvira.Mc3D
{
    [StructLayout(LayoutKind.Sequential, Size=192)]
    [UnsafeValueType]
    [NativeCppClass]
    internal struct CMc3dSmFlanging
    {
    private long nativeData;
    }
}
