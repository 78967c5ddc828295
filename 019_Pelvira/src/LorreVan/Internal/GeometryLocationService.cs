/*
 * Builds a chain of coordinate accessors (Site, then Building, Storey, Space and Element), where
 * each level inherits the one above. Each level's constructor turns on one more CanBeLocatedIn
 * flag, and each level overrides one more TryGet method to measure against the nearest ancestor of
 * that type. So an ElementCoordinateAccessor answers all four queries, while a
 * SiteCoordinateAccessor answers only the site query, and the base class throws
 * NotSupportedException for the others.
 */
using Pelvira.Geometry;
using LorreVan.Tools;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Internal
{
    public class BuildingCoordinateAccessor : SiteCoordinateAccessor
    {
        internal BuildingCoordinateAccessor(MeasurableObject accessingElement)
       : base(accessingElement)
        {
            this.CanBeLocatedInBuilding = true;
        }

        public override bool TryGetBuildingPosition(out Location position)
        {
            // The position is measured from the object's own origin, taken as an identity
            // location, into the system of the first Building among its parents.
            return TryGetPositionRelativeTo<Building>(out position);
        }
    }

    /// <summary>
    /// Adds nothing of its own, because all four flags and overrides come from its ancestors.
    /// </summary>
    public class ElementCoordinateAccessor : SpaceCoordinateAccessor
    {
        internal ElementCoordinateAccessor(MeasurableObject accessingElement)
       : base(accessingElement)
        {
        }
    }

    public class SiteCoordinateAccessor : CoordinateAccessor
    {
        internal SiteCoordinateAccessor(MeasurableObject accessingElement)
       : base(accessingElement)
        {
            this.CanBeLocatedInSite = true;
        }

        public override bool TryGetSitePosition(out Location position)
        {
            return TryGetPositionRelativeTo<Site>(out position);
        }
    }


    public class SpaceCoordinateAccessor : StoreyCoordinateAccessor
    {
        internal SpaceCoordinateAccessor(MeasurableObject accessingElement)
         : base(accessingElement)
        {
            this.CanBeLocatedInSpace = true;
        }

        public override bool TryGetSpacePosition(out Location position)
        {
            return TryGetPositionRelativeTo<Space>(out position);
        }
    }

    public class StoreyCoordinateAccessor : BuildingCoordinateAccessor
    {
        internal StoreyCoordinateAccessor(MeasurableObject accessingElement)
        : base(accessingElement)
        {
            this.CanBeLocatedInStorey = true;
        }

        public override bool TryGetStoreyPosition(out Location position)
        {
            return TryGetPositionRelativeTo<Storey>(out position);
        }
    }

}
