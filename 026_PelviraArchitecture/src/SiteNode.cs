/*
 * Represents a site that can contain buildings, with LongName and Description kept as node
 * properties. The Buildings view creates BuildingNode children under this site through the
 * building's site constructor. That constructor also gives each new building its default children.
 * Unlike buildings, new sites get no default child nodes. A site can be created under a project or
 * nested inside another site.
 */
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture {
    /// <summary>
    /// Участок. Может содержать здания (BuildingNode).
    /// </summary>
    internal class SiteNode : ProductContainerNode , IBuildingOwner, ILongNameOwner, IModelObjectWithProperties, IModelObject, IDescriptionOwner {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public SiteNode(INodeStorage nodeStorage) : base(nodeStorage) {
        }

        /// <summary>
        /// Создать новый экземпляр.
        /// </summary>
        public SiteNode(ProjectNode projectNode) : base(projectNode) { }

        /// <summary>
        /// Создать новый экземпляр.
        /// </summary>
        public SiteNode(SiteNode siteNode) : base(siteNode) {
        }

        #region IBuildingOwner Members
        /// <summary>
        /// A new view is returned on each access; its Create calls CreateCore and then sets the
        /// building's Name.
        /// </summary>
        public IBuildingCollection Buildings {
            get { return new BuildingCollection(this); }
        }
        #endregion

        #region ILongNameOwner Members
        /// <summary>
        /// Полное наименование.
        /// </summary>
        public string LongName {
            // Reads as null when unset, while Description below defaults to an empty string.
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

        private class BuildingCollection : BuildingCollectionBase<SiteNode> {
            public BuildingCollection(SiteNode owner) : base(owner) {
            }

            /// <summary>
            /// Calls BuildingNode(SiteNode), so the new building also receives its positions,
            /// levels and floor plan.
            /// </summary>
            protected sealed override BuildingNode CreateCore() {
                return new BuildingNode(_Owner);
            }
        }

        /// <summary>
        /// Creates sub-sites nested in this site through the SiteNode(SiteNode) constructor.
        /// </summary>
        private class SiteCollection : SiteCollectionBase<SiteNode> {
            public SiteCollection(SiteNode owner) : base(owner) {
            }

            protected sealed override SiteNode CreateCore() {
                return new SiteNode(_Owner);
            }
        }
    }
}
