/*
 * Side of a linetype: Left is 0 and Right is 1.
 */
namespace Pelvira.NativeLineTypes
{
  public enum LinetypeActiveSides
  {
    Left = 0,
    Right = 1,
  }
}
