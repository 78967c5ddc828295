/*
 * 24-byte native value whose declared Size exceeds its one long field; it is copied and released
 * through pointers passed to Module1 helpers.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct mcsWorkIDArray
{
  private long data;

  public static unsafe void CopyFrom(mcsWorkIDArray* destination, mcsWorkIDArray* source) {
    Module1.ubk(destination, source);
  }

  public static unsafe void Release(mcsWorkIDArray* target) {
    Module1.ugn(target);
  }
};
