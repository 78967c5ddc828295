/*
 * A level with an elevation inside a building. Storeys keep a cache of the levels they reference,
 * and this node refreshes those caches when its elevation changes and before it is erased.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class LevelNode : ArchNodeBase, IModelObjectWithProperties
    {
        public LevelNode(LevelCollectionNode levelsNode)
            : base(levelsNode)
        {
        }

        public LevelNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        /// <summary>
        /// Level in which this storey standing.
        /// </summary>
        public double Elevation
        {
            get { return GetProperty("level", 0.0); }
            set
            {
                // The new value is stored first. Then every storey that references this level
                // rebuilds its cache from its own level list, so the cache reflects the new
                // elevation.
                SetProperty("level", value);

                foreach (StandardStoreyNode storey in GetStoreys())
                {
                    storey.UpdateLevelsCache(storey.GetLevels());
                }
            }
        }

        public BuildingNode Building
        {
            get { return NodeStorage.GetFirstAncestor<BuildingNode>(HierarchyAscendStartsWith.Parent); }
        }

        public IEnumerable<StandardStoreyNode> GetStoreys()
        {
            BuildingNode building = Building;
            if (building != null)
            {
                // Storeys are found by whether their level list contains this node. Outside a
                // building, the result is an empty array.
                return building.Storeys.Where(storey => storey.GetLevels().Contains(this));
            }

            return new StandardStoreyNode[0];
        }

        public override void Erase()
        {
            foreach (StandardStoreyNode storey in GetStoreys())
            {
                var elevations = storey.GetLevels().ToList();

                // Comparing by Id drops this level from each storey's cache. This happens before
                // base.Erase, while the storeys can still be found through the building.
                storey.UpdateLevelsCache(elevations.Where(level => level.Id != Id));
            }
            base.Erase();
        }
    }
}
