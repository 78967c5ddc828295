/*
 * Where an ancestor search begins, this node or its parent; Self is 0.
 */
namespace Pelvira.Architecture.Persistance
{
    internal enum HierarchyAscendStartsWith
    {
        Self = 0,
        Parent = 1
    }
}
