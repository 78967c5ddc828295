/*
 * Lists three update levels, normal, simple grouping and complex grouping, numbered 0 to 2.
 */
namespace Pelvira.CustomObjectBase
{
    public enum UpdateLevel
    {
        kNormal,
        kSimpleGrouping,
        kComplexGrouping
    }
}
