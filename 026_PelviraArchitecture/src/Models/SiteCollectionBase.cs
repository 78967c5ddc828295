namespace Pelvira.Architecture.Models {
    /// <summary>
    /// Класс для формирования коллекции объектов SiteNode.
    /// </summary>
    internal abstract class SiteCollectionBase<TOwnerNode> : ChildrenCollectionBase<TOwnerNode, SiteNode>, ISiteCollection where TOwnerNode : ArchNodeBase {
        /// <summary>
        /// Создать коллекцию участков.
        /// </summary>
        public SiteCollectionBase(TOwnerNode owner) : base(owner) {
        }

        /// <summary>
        /// Returns null without setting a name when creation fails.
        /// </summary>
        public SiteNode Create(string siteName) {
            var sNode = CreateCore();
            if(sNode == null) return null;
            sNode.Name = siteName;
            return sNode;
        }
    }
}
