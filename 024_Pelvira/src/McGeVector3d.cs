/*
 * 24-byte native value whose declared Size, not its single double, sets its length; its copy goes
 * through Module1.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct McGeVector3d
{
  private double data;

  public static unsafe void CopyFrom(McGeVector3d* destination, McGeVector3d* source) {
    Module1.uei(destination, source);
  }
};
