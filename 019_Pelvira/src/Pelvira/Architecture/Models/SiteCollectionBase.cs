/*
 * Creates site nodes through the subclass factory and gives each the requested name, returning
 * null without naming when the factory yields none.
 */
namespace Pelvira.Architecture.Models
{
    internal abstract class SiteCollectionBase<TOwnerNode> : ChildrenCollectionBase<TOwnerNode, SiteNode>, ISiteCollection
        where TOwnerNode : ArchNodeBase
    {
        public SiteCollectionBase(TOwnerNode owner) : base(owner)
        {
        }

        public SiteNode Create(string siteName)
        {
            var node = CreateCore();
            if (node == null) { return null; }

            node.Name = siteName;
            return node;
        }
    }
}
