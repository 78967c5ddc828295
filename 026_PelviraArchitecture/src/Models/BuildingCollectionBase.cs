namespace Pelvira.Architecture.Models {
    /// <summary>
    /// Класс для формирования коллекции объектов BuildingNode.
    /// </summary>
    internal abstract class BuildingCollectionBase<TOwnerNode> : ChildrenCollectionBase<TOwnerNode, BuildingNode>, IBuildingCollection where TOwnerNode : ArchNodeBase {
        /// <summary>
        /// Создать коллекцию зданий.
        /// </summary>
        protected BuildingCollectionBase(TOwnerNode owner) : base(owner) {
        }

        /// <summary>
        /// The parameter is the new building's name. When creation fails, null is returned and no
        /// name is set.
        /// </summary>
        public BuildingNode Create(string siteName) {
            var bNode = CreateCore();
            if(bNode == null) return null;
            bNode.Name = siteName;
            return bNode;
        }
    }
}
