/*
 * Selects where an ancestor search begins: at the node itself or at its parent.
 */
namespace Pelvira.Architecture.Persistance
{
    internal enum HierarchyAscendStartsWith
    {
        Self, 
        Parent
    }
}
