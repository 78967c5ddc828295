/*
 * 8-byte native value held as one long, copied and released through pointers passed to Module1
 * helpers.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct McsStringW
{
  private long data;

  public static unsafe void CopyFrom(McsStringW* destination, McsStringW* source) {
    Module1.ubn(destination, source);
  }

  public static unsafe void Release(McsStringW* target) {
    Module1.ugo(target);
  }
};
