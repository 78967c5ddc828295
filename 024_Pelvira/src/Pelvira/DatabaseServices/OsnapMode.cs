/*
 * A single object snap kind as a plain number, unlike the one-bit-per-mode values of
 * OsnapModeMask.
 */
namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Тип объектной привязки
    /// </summary>
    public enum OsnapMode
    {
        Unknown = 0,
        EndPoint = 1,
        MiddlePoint = 2,
        Center = 3,
        Node = 4,
        Quad = 5,
        Insertion = 7,
        Perp = 8,
        Tan = 9,
        Near = 10
    }
}
