/*
 * Lists the operations that can be applied to a table afterwards.
 */
namespace Renlelia.Entities
{
    public enum TablePostOperation
    {
        None,
        SortAscending,
        SortDescending,
        Group,
        Merge
    }
}
