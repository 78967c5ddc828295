/*
 * 20-byte native value held as one int field; its copy goes through pointers passed to Module1.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct mcsWorkID
{
  private int data;

  public static unsafe void CopyFrom(mcsWorkID* destination, mcsWorkID* source) {
    Module1.uep(destination, source);
  }
};
