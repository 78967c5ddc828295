/*
 * Represents a building placed under a site or project, holding positions, levels, a floor plan
 * and storeys as child nodes. Every constructor that creates a new building funnels into the
 * private parent constructor, which calls CreateDefaultNodes. The storage-based constructor
 * restores an existing node and skips that step. The child accessors return the first child of the
 * requested type, or null when none exists. Storeys hands out a new collection view on each
 * access, and that view creates StandardStoreyNode children under this building.
 */
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using System.Linq;

namespace Pelvira.Architecture {
    /// <summary>
    /// Здание. Содержится в SiteNode.
    /// </summary>
    internal class BuildingNode : ProductContainerNode, IStoreyOwner, ILongNameOwner, IModelObjectWithProperties, IModelObject, IDescriptionOwner {
        /// <summary>
        /// The cast is needed so this constructor chains to the ArchNodeBase overload below rather
        /// than to itself; BuildingCollection.CreateCore uses it to nest a new building inside this
        /// one.
        /// </summary>
        private BuildingNode(BuildingNode buildingNode) : this((ArchNodeBase)buildingNode) {
        }

        /// <summary>
        /// Default children are created here, so only newly created buildings get them.
        /// </summary>
        private BuildingNode(ArchNodeBase parentNode) : base(parentNode) {
            CreateDefaultNodes(this);
        }

        /// <summary>
        /// Конструктор созданного ранее узла.
        /// </summary>
        public BuildingNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Создать новый.
        /// </summary>
        public BuildingNode(ProjectNode projectNode) : this((ArchNodeBase)projectNode) {
        }

        /// <summary>
        /// Создать новый.
        /// </summary>
        public BuildingNode(SiteNode siteNode) : this((ArchNodeBase)siteNode) {
        }

        public PositionsNode Positions {
            get { return GetChildren<PositionsNode>(false).FirstOrDefault(); }
        }

        #region IStoreyOwner Members
        /// <summary>
        /// The view keeps only the owner, so each enumeration reflects the current children and
        /// creating a new view per call loses nothing.
        /// </summary>
        public IStoreyCollection Storeys {
            get { return new StoreyCollection(this); }
        }
        #endregion

        public LevelCollectionNode Levels {
            get { return GetChildren<LevelCollectionNode>(false).FirstOrDefault(); }
        }

        public UbiquitousFloorPlanNode UbiquitousFloorPlan {
            get { return GetChildren<UbiquitousFloorPlanNode>(false).FirstOrDefault(); }
        }

        /// <summary>
        /// Участок, на котором находится данное здание.
        /// </summary>
        public SiteNode Site {
            get { return NodeStorage.GetFirstAncestor<SiteNode>(HierarchyAscendStartsWith.Parent); }
        }

        #region ILongNameOwner Members
        /// <summary>
        /// Полное наименование.
        /// </summary>
        public string LongName {
            // LongName reads as null when unset, whereas Description falls back to an empty
            // string.
            get { return GetProperty<string>("LongName", null); }
            set { SetProperty("LongName", value); }
        }
        #endregion

        #region IDescriptionOwner Members
        /// <summary>
        /// Описание.
        /// </summary>
        public string Description {
            get { return GetProperty("Description", string.Empty); }
            set { SetProperty("Description", value); }
        }
        #endregion

        /// <summary>
        /// Each default child is created only when its accessor returns null, so repeated calls do
        /// not duplicate nodes. For the first two, the new node is not kept, so the call relies on
        /// the parent-taking constructor to attach it to the building.
        /// </summary>
        public static void CreateDefaultNodes(BuildingNode building) {
            var positions = building.Positions;
            if(positions == null) {
                new PositionsNode(building);
            }

            var levels = building.Levels;
            if(levels == null) {
                new LevelCollectionNode(building);
            }

            var ucfp = building.UbiquitousFloorPlan;
            if(ucfp == null) {
                ucfp = new UbiquitousFloorPlanNode(building);
                // Only a freshly created floor plan gets the resource name; an existing one keeps
                // its name.
                ucfp.Name = Resources.ConstructionLines;
            }
        }

        /// <summary>
        /// Коллекция зданий.
        /// </summary>
        private class BuildingCollection : BuildingCollectionBase<BuildingNode> {
            public BuildingCollection(BuildingNode owner) : base(owner) {
            }

            protected sealed override BuildingNode CreateCore() {
                return new BuildingNode(_Owner);
            }
        }

        private class StoreyCollection : StoreyCollectionBase<BuildingNode> {
            public StoreyCollection(BuildingNode owner) : base(owner) {
            }

            /// <summary>
            /// The new storey is created without name or levels; StoreyCollectionBase.Create
            /// assigns both right after this returns.
            /// </summary>
            protected override StandardStoreyNode CreateCore() {
                return new StandardStoreyNode(_Owner);
            }
        }
    }
}
