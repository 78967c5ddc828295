/*
 * Names pattern kinds as int values, declared out of numeric order.
 */
namespace Pelvira.CustomObjectBase {
    public enum PatternType : int {
        Shape = 4,
        CustomDefined = 2,
        PreDefined = 1,
        UserDefined = 0,
        Transparent = 5,
        Pattern = 3,
    }
}
