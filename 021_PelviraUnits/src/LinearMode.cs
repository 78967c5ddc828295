/*
 * No member equals 0, so default(LinearMode) matches no named value.
 */
namespace Pelvira.Units
{
    public enum LinearMode
    {
        Default = -1,
        Scientific = 1,
        Decimal = 2,
        Engineering = 3,
        Architectural = 4,
        Fractional = 5
    }
}
