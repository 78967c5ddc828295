/*
 * Style kinds; None is 0, the value of an unset field.
 */
namespace Pelvira.Architecture
{
    /// <summary>
    /// Категория стиля.
    /// </summary>
    internal enum StyleCategory
    {
        None = 0,
        Wall = 1,
        Slab = 2,
        Roof = 3,
        Window = 4,
        Door = 5,
        Column = 6
    }
}
