/*
 * Enumerates the position nodes stored as its children, reading them afresh on every enumeration.
 * A building creates one of these as a default child.
 */
using System.Collections;
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Collection of the positions belonging to some building.
    /// </summary>
    internal class PositionsNode : ArchNodeBase, IEnumerable<PositionNode>
    {
        public PositionsNode(BuildingNode building)
            : base(building) { }

        public PositionsNode(INodeStorage nodeStorage)
            : base(nodeStorage) { }

        public IEnumerator<PositionNode> GetEnumerator()
        {
            return GetChildren<PositionNode>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
