using Pelvira.Architecture.Persistance;
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture {
    /// <summary>
    /// Набор уровней.
    /// </summary>
    internal class LevelCollectionNode : ArchNodeBase, IEnumerable<LevelNode>, IModelObjectWithProperties, IModelObject {
        /// <summary>
        /// Конструктор: создать набор уровней для здания.
        /// </summary>
        /// <param name="buildingNode">Здание, которому принадлежит набор.</param>
        public LevelCollectionNode(BuildingNode buildingNode) : base(buildingNode) {
        }

        /// <summary>
        /// Конструктор объекта.
        /// </summary>
        /// <param name="nodeStorage">контейнер доступа к данным и дочерним объектам.</param>
        public LevelCollectionNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Only the direct LevelNode children are enumerated, so each call reflects the storage as
        /// it currently is.
        /// </summary>
        public IEnumerator<LevelNode> GetEnumerator() {
            return GetChildren<LevelNode>(false).GetEnumerator();
        }

        #region IEnumerable Members
        /// <summary>
        /// The non-generic enumerator delegates to the generic one so that both return the same
        /// sequence.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
    }
}
