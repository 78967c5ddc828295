/*
 * Enumerates the owner's direct children of the child node type by asking the owner's node storage
 * with the deep flag off, and leaves node creation to subclasses through CreateCore.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture.Models
{
    internal abstract class ChildrenCollectionBase<TOwnerNode, TChildNode> : IEnumerable<TChildNode>
        where TOwnerNode : ArchNodeBase
        where TChildNode : ArchNodeBase
    {
        protected readonly TOwnerNode _Owner;

        protected ChildrenCollectionBase(TOwnerNode owner)
        {
            _Owner = owner;
        }

        public IEnumerator<TChildNode> GetEnumerator()
        {
            return _Owner.NodeStorage.GetChildren<TChildNode>(false).GetEnumerator();
        }

        protected abstract TChildNode CreateCore();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
