/*
 * Groups the level nodes of a building and enumerates them straight from its stored children, so
 * each enumeration reflects the current children and nothing is cached. A building creates it as
 * one of its default children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class LevelCollectionNode : ArchNodeBase, IEnumerable<LevelNode>, IModelObjectWithProperties
    {
        public LevelCollectionNode(BuildingNode buildingNode)
            : base(buildingNode)
        {
        }

        public LevelCollectionNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public IEnumerator<LevelNode> GetEnumerator()
        {
            return GetChildren<LevelNode>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
