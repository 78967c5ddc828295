/*
 * Each second-group name aliases an earlier member, so Length == Linear; no member has value 4,
 * and ToString on aliased values may return either name.
 */
namespace Pelvira.Units
{
    public enum MeasureCategory
    {
        Undefined = -1,
        Linear = 0,
        Areal = 1,
        Volumetric = 2,
        Angular = 3,
        AngularDif = 5,
        // 019 LorreVan names the categories so
        Length = Linear,
        Area = Areal,
        Volume = Volumetric,
        Angle = Angular,
        AngleSlope = AngularDif
    }
}
