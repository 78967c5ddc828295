/*
 * Spacing choice; the DocumentDefaults base returns Default (-1) unless overridden.
 */
namespace Pelvira.Units
{
    public enum DisplayFormat
    {
        Default = -1,
        UsingSpaces = 0,
        WithoutSpaces = 1
    }
}
