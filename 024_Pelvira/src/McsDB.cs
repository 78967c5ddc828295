/*
 * Declares opaque value types whose byte sizes, 40 and 216, come from StructLayout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct McsMaterialId
{
  private int dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 216)]
internal struct McsMaterialRecord
{
  private long foo;
}
