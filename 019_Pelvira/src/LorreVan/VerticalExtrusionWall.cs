/*
 * Shared base for walls built as a vertical extrusion. It keeps the constructors of ArbitraryWall
 * and adds a validity rule: the wall's extruded solid must run along the element's own +Z axis.
 */
using Pelvira.Geometry;
using LorreVan.Architecture;
using LorreVan.Internal;
using Xbim.Ifc4.Interfaces;
using Xbim.Common.Metadata;

namespace LorreVan
{
    /// <summary>
    /// Дополнительная родительская сущность для связной коллекции <see cref="AxisWall"/> и <see cref="StandardWall"/>, предназначенная исключительно для группового определения 
    /// свойств и методов, специфичных для вертикалько-экструзионных стен.
    /// </summary>
    public abstract class VerticalExtrusionWall : ArbitraryWall
    {
        internal VerticalExtrusionWall(Model model, Location location, SpatialZoneObject parent, WallType template) : base(model, location, parent, template) { }

        internal VerticalExtrusionWall(Model model, Location location, MeasurableObject parent) : base(model, location, parent) { }

        internal VerticalExtrusionWall(Model model, IIfcWall ifc) : base(model, ifc) { }

        internal VerticalExtrusionWall(Model model) : base(model) { }

        public override bool IsLorreVanValid
        {
            get 
            { 
                // The base validity check runs first. If it fails, the extrusion test is never
                // evaluated.
                if(!base.IsLorreVanValid) return false;
                bool extruded = false;
                // A wall without an extruded solid body is reported as invalid.
                var solid = Representation.GetExtrudedSolidBody(this);
                if(solid != null)
                {
                    // The solid's placement and the element's world placement are turned into
                    // coordinate-system matrices. Their product maps the extrusion direction into
                    // element coordinates before the comparison.
                    Matrix3d solidLcs = GeometryConverter.ConvertToMc(solid.Position).Lcs;
                    Matrix3d ecs = Coordinates.GetWorldPosition().Lcs;
                    Vector3d extrudedDirection = GeometryConverter.ConvertToMc(solid.ExtrudedDirection);
                    Vector3d extrudedDirectionInElementCoordinates = extrudedDirection.TransformBy(solidLcs.PostMultiplyBy(ecs));
                    // The transformed direction must equal (0,0,1). An extrusion pointing straight
                    // down, (0,0,-1), or a tilted one makes the wall invalid.
                    extruded = extrudedDirectionInElementCoordinates.IsEqualTo(new Vector3d(0, 0, 1));
                }
                return extruded;
            }
        }

        #region IIfcWall
        /// <summary>
        /// Is null when the wrapped IFC object is not an IIfcWall.
        /// </summary>
        internal IIfcWall Native => _NativeIfcObject as IIfcWall;
        #endregion
    }

}
