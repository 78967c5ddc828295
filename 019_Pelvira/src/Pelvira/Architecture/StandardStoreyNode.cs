/*
 * Models one storey of a building: its floor plans, names, height and levels. Levels are stored as
 * a node group, and their elevations are cached in a sorted list property. GetLevelsCount counts
 * that cache rather than the group. FloorPlans wraps the storey in a collection that lists its
 * FloorPlanNode children and creates new named plans.
 */
using System;
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.Architecture.Models;

namespace Pelvira.Architecture
{
    internal class StandardStoreyNode : ProductContainerNode, ILongNameOwner, IDescriptionOwner
    {
        public StandardStoreyNode(BuildingNode owner)
            : base(owner)
        {
        }

        StandardStoreyNode(StandardStoreyNode owner)
            : base(owner)
        {
        }

        public StandardStoreyNode(Persistance.INodeStorage nodeStorage) : base(nodeStorage) { }

        /// <summary>
        /// A new wrapper on each access. It holds only the storey, so each enumeration reads the
        /// current children.
        /// </summary>
        public IFloorPlanCollection FloorPlans
        {
            get { return new FloorPlanCollection(this); }
        }

        public BuildingNode Building
        {
            get { return NodeStorage.GetFirstAncestor<BuildingNode>(Persistance.HierarchyAscendStartsWith.Parent); }
        }

        public string LongName
        {
            get { return GetProperty<string>("LongName", null); }
            set { SetProperty("LongName", value); }
        }

        public string Description
        {
            get { return GetProperty<string>("Description", string.Empty); }
            set { SetProperty("Description", value); }
        }

        /// <summary>
        /// A missing property reads as a new empty list.
        /// </summary>
        public List<double> Elevations
        {
            get { return GetProperty<List<double>>("elevations", new List<double>()); }
            private set { SetProperty("elevations", (object)value ?? new double[0]); }
        }

        /// <summary>
        /// Writes the group and then the cache. If a level's elevation changes afterwards, the
        /// cache keeps the old value until UpdateLevelsCache runs again.
        /// </summary>
        public void SetLevels(IEnumerable<LevelNode> levels)
        {
            NodeStorage.SetGroup(levels);
            UpdateLevelsCache(levels);
        }

        public IEnumerable<LevelNode> GetLevels()
        {
            return NodeStorage.GetGroup<LevelNode>();
        }

        public int GetLevelsCount()
        {
            return Elevations.Count;
        }

        /// <summary>
        /// Example: levels at 3.0, 0.0 and 6.0 are cached as [0.0, 3.0, 6.0], and GetLevelsCount
        /// returns 3.
        /// </summary>
        public void UpdateLevelsCache(IEnumerable<LevelNode> levels)
        {
            var cache = new List<double>();
            foreach (var level in levels)
            {
                cache.Add(level.Elevation);
            }
            cache.Sort();
            Elevations = cache;
        }

        public double Height
        {
            get { return GetProperty<double>("height"); }
            set { SetProperty("height", value); }
        }

        public override void Erase()
        {
            base.Erase();
        }

        private class StoreyCollection : StoreyCollectionBase<StandardStoreyNode>
        {
            public StoreyCollection(StandardStoreyNode owner)
                : base(owner)
            {
            }

            protected override StandardStoreyNode CreateCore()
            {
                return new StandardStoreyNode(_Owner);
            }
        }

        private class FloorPlanCollection : IFloorPlanCollection
        {
            private readonly StandardStoreyNode _owner;

            public FloorPlanCollection(StandardStoreyNode owner)
            {
                _owner = owner;
            }

            public IEnumerator<FloorPlanNode> GetEnumerator()
            {
                return _owner.GetChildren<FloorPlanNode>(false).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// The FloorPlanNode constructor links the plan to the building's ubiquitous plan and
            /// copies its products before the initializer sets Name.
            /// </summary>
            public FloorPlanNode Create(string floorPlanName)
            {
                return new FloorPlanNode(_owner)
                {
                    Name = floorPlanName 
                };
            }
        }
    }
}
