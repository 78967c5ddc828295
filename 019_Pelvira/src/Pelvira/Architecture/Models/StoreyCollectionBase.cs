/*
 * Creates storey nodes through the subclass factory, naming them and assigning their levels; a
 * single level is wrapped in a one-element array and takes the same path.
 */
using System.Collections.Generic;

namespace Pelvira.Architecture.Models
{
    internal abstract class StoreyCollectionBase<TOwnerNode> : ChildrenCollectionBase<TOwnerNode, StandardStoreyNode>, IStoreyCollection
        where TOwnerNode : ArchNodeBase
    {
        protected StoreyCollectionBase(TOwnerNode owner) : base(owner) {}

        public StandardStoreyNode Create(string storeyName, LevelNode level)
        {
            return Create(storeyName, new[] {level});
        }

        public StandardStoreyNode Create(string storeyName, IEnumerable<LevelNode> levels)
        {
            var node = CreateCore();
            if (node == null) { return null; }

            node.Name = storeyName;
            node.SetLevels(levels);

            return node;
        }
    }
}
