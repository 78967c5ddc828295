/*
 * Models a building as a node in the stored project hierarchy, with its values and children held
 * in the node storage behind the base class. Creating one under a project, a site or another
 * building goes through a private constructor that adds three default children: a positions
 * collection, a level collection and a floor plan named ConstructionLines. A node built from an
 * existing storage gets no defaults. For such a node the child getters, which return the first
 * child of their type, can return null. Storeys come through a collection wrapper, and the site
 * comes from an ancestor lookup.
 */
using System.Linq;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Building.
    /// </summary>
    internal class BuildingNode : ProductContainerNode, IStoreyOwner
    {
        public BuildingNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        /// <summary>
        /// The cast picks the private ArchNodeBase overload. Without it the call would resolve to
        /// this same constructor, and the default children would not be created.
        /// </summary>
        public BuildingNode(ProjectNode projectNode)
            : this((ArchNodeBase)projectNode)
        {
        }

        public BuildingNode(SiteNode siteNode)
            : this((ArchNodeBase)siteNode)
        {
        }

        private BuildingNode(BuildingNode buildingNode)
            : this((ArchNodeBase)buildingNode)
        {
        }

        private BuildingNode(ArchNodeBase parentNode)
            : base(parentNode)
        {
            CreateDefaultNodes(this);
        }

        public PositionsNode Positions
        {
            get { return GetChildren<PositionsNode>().FirstOrDefault(); }
        }

        public IStoreyCollection Storeys
        {
            // A new wrapper is built on every read and holds only the owner, so nothing is cached
            // between calls.
            get { return new StoreyCollection(this); }
        }

        public LevelCollectionNode Levels
        {
            get { return GetChildren<LevelCollectionNode>().FirstOrDefault(); }
        }

        public UbiquitousFloorPlanNode UbiquitousFloorPlan
        {
            get { return GetChildren<UbiquitousFloorPlanNode>().FirstOrDefault(); }
        }

        public SiteNode Site
        {
            get { return NodeStorage.GetFirstAncestor<SiteNode>(HierarchyAscendStartsWith.Parent); }
        }

        #region Properties

        public string LongName
        {
            get { return GetProperty("LongName", default(string)); }
            set { SetProperty("LongName", value); }
        }

        public string Description
        {
            get { return GetProperty("Description", string.Empty); }
            set { SetProperty("Description", value); }
        }

        #endregion Properties

        #region Default HierarchyNodes

        /// <summary>
        /// Each default child is created only when its getter finds none, so calling this again on
        /// a complete building adds no duplicates.
        /// </summary>
        public static void CreateDefaultNodes(BuildingNode building)
        {
            // Create Position structures.
            if (building.Positions == null)
            {
                new PositionsNode(building);
            }
            if (building.Levels == null)
            {
                new LevelCollectionNode(building);
            }
            if (building.UbiquitousFloorPlan == null)
            {
                new UbiquitousFloorPlanNode(building).Name = "ConstructionLines";
            }
        }

        #endregion Default HierarchyNodes

        #region Nested type: BuildingCollection

        private class BuildingCollection : BuildingCollectionBase<BuildingNode>
        {
            public BuildingCollection(BuildingNode owner) : base(owner)
            {
            }

            protected sealed override BuildingNode CreateCore()
            {
                return new BuildingNode(_Owner);
            }
        }

        #endregion

        #region Nested type: StoreyCollection

        private class StoreyCollection : StoreyCollectionBase<BuildingNode>
        {
            public StoreyCollection(BuildingNode owner) : base(owner)
            {
            }

            protected override StandardStoreyNode CreateCore()
            {
                return new StandardStoreyNode(_Owner);
            }
        }

        #endregion
    }
}
