/*
 * Wraps one IFC representation item together with the placement its geometry relates to, and
 * derives either a footprint or a projected contour from it. The placement is either given
 * directly or looked up lazily from the owning object: storey first, then building, then site,
 * then local position, ending at identity. Both features go through the same GetFootPrint call and
 * differ only in the viewing frame passed to it. A static helper finds the extruded solid inside a
 * boolean clipping tree.
 */
using System;
using McAD = Pelvira;
using McAdSymbols = Pelvira.Symbols;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Internal
{
    internal partial class RepresentationItem
    {
        private readonly Model _model;
        private readonly IIfcRepresentationItem _item;
        /// <summary>
        /// Set eagerly by the model-based constructor and lazily otherwise; once set, it is never
        /// recomputed.
        /// </summary>
        private Location _objectPosition;

        private Location ObjectPosition
        {
            get
            {
                if (_objectPosition == null)
                {
                    Location pos;
                    // The first lookup that succeeds wins, so a storey placement hides the
                    // building and site ones. A successful lookup that still yields null, or a
                    // null local position, falls back to identity.
                    if (!_obj.Coordinates.TryGetStoreyPosition(out pos)
                        && !_obj.Coordinates.TryGetBuildingPosition(out pos)
                        && !_obj.Coordinates.TryGetSitePosition(out pos))
                    {
                        pos = _obj.Coordinates.GetLocalPosition();
                    }
                    _objectPosition = pos ?? Location.Identity;
                }
                return _objectPosition;
            }
        }

        /// <summary>
        /// Null when the instance is built from a model and a location. ObjectPosition never
        /// reaches it then, because that constructor has already filled _objectPosition with a
        /// non-null value.
        /// </summary>
        private readonly MeasurableObject _obj;

        public RepresentationItem(MeasurableObject obj, IIfcRepresentationItem item)
        {
            if (obj == null)
            {
                throw new ArgumentNullException();
            }
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            _item = item;
            _model = obj.Model;
            _obj = obj;
        }

        internal RepresentationItem(Model model, Location spatialParentCsLocation, IIfcRepresentationItem item)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (spatialParentCsLocation == null)
            {
                throw new ArgumentNullException(nameof(spatialParentCsLocation));
            }

            if (item == null)
            {
                throw new ArgumentNullException();
            }

            _item = item;
            _objectPosition = spatialParentCsLocation;
            _model = model;
        }

        private enum ItemFeaturesEnum
        {
            FootPrint,
            Contour,
        }

        private object GetFeature(ItemFeaturesEnum featureType, Vector3d? projectionVector = null)
        {
            object result = null;
            switch (featureType)
            {
                case ItemFeaturesEnum.FootPrint:
                    // The frame looks down: z is world -Z and y is world -Y. It stays
                    // right-handed, because x × y = (1,0,0) × (0,-1,0) = (0,0,-1) = z.
                    Vector3d zAxis = Vector3d.ZAxis.Negate();
                    Vector3d xAxis = Vector3d.XAxis;
                    Vector3d yAxis = Vector3d.YAxis.Negate();
                    var footprintPlacement = Location.SetCoordinateSystem(
                        new Point3d(0.0, 0.0, 0.0), xAxis, yAxis, zAxis);
                    result = this.GetFootPrint(footprintPlacement);
                    break;
                case ItemFeaturesEnum.Contour:
                    // Without a projection vector, the contour uses the world axes unchanged.
                    var contourPlacement = Location.Identity;
                    if (projectionVector != null)
                    {
                        Vector3d zAxis2 = projectionVector.Value;
                        Vector3d xAxis2 = zAxis2.GetPerpendicularVector();
                        // y = z × x is perpendicular to both, completing the frame around the
                        // projection direction.
                        Vector3d yAxis2 = zAxis2.CrossProduct(xAxis2);
                        contourPlacement = Location.SetCoordinateSystem(
                        new Point3d(0.0, 0.0, 0.0), xAxis2, yAxis2, zAxis2);
                    }
                    result = this.GetFootPrint(contourPlacement);
                    break;
            }

            return result;
        }

        public Contour FootPrint
        {
            get
            {
                return (Contour)GetFeature(ItemFeaturesEnum.FootPrint);
            }
        }

        public Contour GetContour(Vector3d? projectionDirection = null)
        {
            return (Contour)GetFeature(ItemFeaturesEnum.Contour, projectionDirection);
        }

        internal static IIfcExtrudedAreaSolid GetExtrudedAreaSolid(IIfcBooleanResult clipItem)
        {
            while (clipItem != null)
            {
                // A swept operand ends the search even when it is not extruded, returning null
                // without looking at the other operand. Only when neither operand is swept does
                // the walk go down a level, into the first boolean operand if there is one,
                // otherwise into the second.
                if (clipItem.FirstOperand is IIfcSweptAreaSolid)
                {
                    return clipItem.FirstOperand as IIfcExtrudedAreaSolid;
                }
                else if (clipItem.SecondOperand is IIfcSweptAreaSolid)
                {
                    return clipItem.SecondOperand as IIfcExtrudedAreaSolid;
                }
                else if (clipItem.FirstOperand is IIfcBooleanResult)
                {
                    clipItem = clipItem.FirstOperand as IIfcBooleanResult;
                }
                else if (clipItem.SecondOperand is IIfcBooleanResult)
                {
                    clipItem = clipItem.SecondOperand as IIfcBooleanResult;
                }
                else break;
            }

            // Reached for a null input, or when an operand pair holds neither a swept solid nor a
            // nested boolean result.
            return null;
        }
    }
}
