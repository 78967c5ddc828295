/*
 * Exposes the boundaries of one space as a collection. AddRange converts each footprint from the
 * space's parent coordinates into its local ones and creates an IFC space-boundary relation, all
 * inside one transaction. Enumeration reads those relations back as SpaceBoundary wrappers and
 * reclassifies floor boundaries when the bounding elements belong to more than one storey.
 */
using Pelvira.Geometry;
using LorreVan.Architecture;
using LorreVan.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreVan.Internal
{
    public class SpaceBoundaryCollection : IEnumerable<SpaceBoundary>
    {
        internal Space Space { get; private set; }

        internal Model Model => Space.Model;

        internal SpaceBoundaryCollection(Space space)
        {
            Space = space;
        }

        public void AddRange(IEnumerable<SpaceBoundaryParams> items)
        {
            try
            {
                // All items share this transaction, so an exception from any item cancels it and
                // is rethrown to the caller.
                Model.beginTransaction("Creating space boundary");

                foreach (var item in items)
                {
                    AddCore(item);
                }
            }
            catch (Exception ex)
            {
                Model.cancelTransaction();
                throw;
            }
            finally
            {
                Model.endTransaction();
            }
        }

        public IEnumerator<SpaceBoundary> GetEnumerator()
        {
            var boundaries = Model.RelationHelper
                .SpaceBoundedBy(Space)
                .Where(rel => rel.RelatingSpace is Xbim.Ifc4.Interfaces.IIfcSpace)
                .Select(rel => new SpaceBoundary(Model, rel)).ToList();
            // Only boundaries whose element has a parent storey take part, grouped by that
            // storey's IFC id.
            var allFloorBoundaries = boundaries.Where(a => a.ArchitecturalElement?.ParentStorey != null)
                .GroupBy(a => a.ArchitecturalElement.ParentStorey.IfcId).ToList();
            if (allFloorBoundaries.Count() > 1)
            {
                // Picks the storey group whose first element lies highest in building coordinates,
                // using 0 when no position is returned, and turns its Floor boundaries into
                // Ceiling. For example, with groups at Z 0 and Z 3000, the floors of the Z 3000
                // group become ceilings.
                foreach (var floorBoundary in allFloorBoundaries
                    .OrderByDescending(a =>
                    {
                        if (!a.First().ArchitecturalElement.Coordinates.TryGetBuildingPosition(out var lull))
                            return 0;
                        return lull.Origin.Z;
                    })
                    .First()
                    .Where(boundary => boundary.BoundaryType == SpaceBoundaryType.Floor))
                {
                    floorBoundary.BoundaryType = SpaceBoundaryType.Ceiling;
                }
            }
            return boundaries.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        private void AddCore(SpaceBoundaryParams item)
        {
            var displ = CoordinateConverter.FromSpatialParentCsToLcs<Polyline3d>(Space, item.Footprint);
            IfcCreator.RelSpaceBoundary(Model, displ, Space.Native, item.BoundingElement, item.BoundaryEnvironment);
        }
    }
}
