/*
 * Represents a site that can hold buildings and, as a product container, collects main products
 * from its floor plan children. Its own constructors add no default children, and its names are
 * kept as keyed properties. Buildings returns a new wrapper on each read. Buildings created
 * through that wrapper get the building defaults, because BuildingNode's site constructor adds
 * them.
 */
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Persistance;

namespace Pelvira.Architecture
{
    internal class SiteNode : ProductContainerNode, IBuildingOwner
    {
        public SiteNode(INodeStorage nodeStorage)
            : base(nodeStorage)
        {
        }

        public SiteNode(ProjectNode projectNode)
            : base(projectNode)
        {
        }

        public SiteNode(SiteNode siteNode)
            : base(siteNode)
        {
        }

        public IBuildingCollection Buildings
        {
            get { return new BuildingCollection(this); }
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

        #region Nested type: BuildingCollection

        private class BuildingCollection : BuildingCollectionBase<SiteNode>
        {
            public BuildingCollection(SiteNode owner) : base(owner)
            {
            }

            protected sealed override BuildingNode CreateCore()
            {
                // Uses the site overload, so the new building is a child of this site and a later
                // Site lookup from the building reaches this node.
                return new BuildingNode(_Owner);
            }
        }

        #endregion

        #region Nested type: SiteCollection

        private class SiteCollection : SiteCollectionBase<SiteNode>
        {
            public SiteCollection(SiteNode owner) : base(owner)
            {
            }

            protected sealed override SiteNode CreateCore()
            {
                return new SiteNode(_Owner);
            }
        }

        #endregion
    }
}
