/*
 * Models a wall given only by a footprint and a height, with no axis, stored as a plain IFC wall
 * entity. The full constructor rejects a null footprint, associates an optional material, and
 * passes the footprint and height to CreateRepresentation. That method converts the height between
 * project length units, moves the footprint into the wall's local coordinates, and stores the
 * footprint and extruded body representations. As with the axis walls, a failure cancels the
 * object change and rethrows, and FinishObjectChange runs in the finally block.
 */
using System;
using System.Linq;

using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.ProductExtension;

using LorreVan.Internal;
using LorreVan.Units;

using Pelvira.Geometry;
using Pelvira;

namespace LorreVan
{
    /// <summary>
    /// Represents a wall defined by its footprint and height.
    /// </summary>
    public class PolyWall : VerticalExtrusionWall
    {
        #region constructors
        internal PolyWall(Model model, IIfcWall ifc)
            : base(model, ifc)
        {
        }

        internal PolyWall(Model model, Location location, SpatialZoneObject parent)
            : base(model, location, parent)
        {
        }
        #endregion
        public PolyWall(Model model, SpatialZoneObject parentZone, Location location, double height, Contour footprint, Material material = null) 
            : base(model, location, parentZone)
        {
            try
            {
                // A null footprint is rejected before any material is associated or geometry is
                // built.
                if (footprint == null)
                {
                    throw new ArgumentNullException(nameof(footprint), "Контур контурной стены должен быть указан.");
                }

                // The material is associated only when one is given; otherwise this constructor
                // adds no material relation.
                if (material != null)
                {
                    model.RelationHelper.AssociateMaterial(this, material);
                }

                var wallRepresentationPrerequisites = new DefaultWallRepresentationPrerequisites()
                {
                    Footprint = footprint,
                    Height = height
                };
                CreateRepresentation(wallRepresentationPrerequisites);
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Creates the wall from the model alone, with no placement, no geometry and no change
        /// bracket.
        /// </summary>
        public PolyWall(Model model) : base(model)
        {
        }
        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Create factory)
        {
            // Unlike in AxisWall, the entity is a general IFC wall rather than a standard case.
            return factory.Wall(ifc =>
            {
            });
        }
        protected override bool CreateRepresentation(object representationParameters)
        {
            var wallRepresentationPrerequisites = representationParameters as DefaultWallRepresentationPrerequisites;
            if (wallRepresentationPrerequisites == null)
            {
                return false;
            }

            // The height is converted from the default length unit to the first Linear unit among
            // the project's units; First throws InvalidOperationException if there is none.
            var height = UnitConverter.ConvertValue(wallRepresentationPrerequisites.Height,
                    Model.Project.DefaultUnits.DefaultLengthUnit, Model.Project.DefaultUnits.First(a => a.UnitCategory == UnitCategory.Linear));
            var lcsContour = CoordinateConverter.FromSpatialParentCsToLcs(
                this,
                wallRepresentationPrerequisites.Footprint);

            // Only the footprint and the body are stored; there is no axis representation.
            this.SetFootprintRepresentation(lcsContour);

            this.SetExtrudedBodyRepresentation(
                height,
                lcsContour,
                null);

            return true;
        }



        /// <summary>
        /// Parameters of wall that will draw default representation.
        /// </summary>
        private class DefaultWallRepresentationPrerequisites
        {
            // IfcExtrudedAreaSolid
            /// <summary>
            /// Footprint of wall: closed polyline.
            /// </summary>
            public Contour Footprint { get; set; }
            /// <summary>
            /// Parameters based on IfcExtrudedAreaSolid:
            /// The height along the Z axis of the parametric extrusion body for generating a swept solid by extruding the given profile.
            /// </summary>
            public double Height { get; set; }
        }
    }
}
