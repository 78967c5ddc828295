/*
 * Opaque 36-byte native value with no managed fields; it is copied and released through pointers
 * handed to Module1 helpers.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct MCSVariant
{
  public static unsafe void CopyFrom(MCSVariant* destination, MCSVariant* source) {
    Module1.ubo(destination, source);
  }

  public static unsafe void Release(MCSVariant* target) {
    Module1.ugj(target);
  }
};
