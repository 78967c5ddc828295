/*
 * 24-byte native value whose declared Size, not its single double, sets its length; its copy goes
 * through Module1.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct McGePoint3d
{
  private double data;

  public static unsafe void CopyFrom(McGePoint3d* destination, McGePoint3d* source) {
    Module1.ufl(destination, source);
  }
};
