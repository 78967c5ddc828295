/*
 * Creates building nodes through the subclass factory and names each one; when the factory returns
 * null, Create returns null without naming anything.
 */
namespace Pelvira.Architecture.Models
{
    internal abstract class BuildingCollectionBase<TOwnerNode> : ChildrenCollectionBase<TOwnerNode, BuildingNode>, IBuildingCollection
        where TOwnerNode : ArchNodeBase
    {
        protected BuildingCollectionBase(TOwnerNode owner) : base(owner) { }

        public BuildingNode Create(string siteName)
        {
            var node = CreateCore();
            if (node == null) { return null; }

            node.Name = siteName;
            return node;
        }
    }
}
