using Pelvira.Architecture.Persistance;
using System.Collections;
using System.Collections.Generic;

namespace Pelvira.Architecture {

    /// <summary>
    /// Набор характерных точек расположений объектов для BuildingNode.
    /// </summary>
    internal class PositionsNode : ArchNodeBase, IEnumerable<PositionNode> {
        /// <summary>
        /// Конструктор нового узла.
        /// </summary>
        /// <param name="building">Здание, которому принадлежит набор.</param>
        public PositionsNode(BuildingNode building) : base(building) {
        }

        /// <summary>
        /// Конструктор созданного ранее узла.
        /// </summary>
        /// <param name="nodeStorage">Хранилище данных узла.</param>
        public PositionsNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Only the direct PositionNode children are enumerated.
        /// </summary>
        public IEnumerator<PositionNode> GetEnumerator() {
            return GetChildren<PositionNode>(false).GetEnumerator();
        }

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
    }
}
