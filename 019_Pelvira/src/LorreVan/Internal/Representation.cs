/*
 * Reads the geometry of an IFC product by picking one of its representations by identifier and
 * turning each item into a contour through RepresentationItem. The item results are merged using a
 * tolerance built from the project precision. RepresentationId and RepresentationType wrap the
 * standard identifier and type labels so they can be compared with IfcLabel values. Footprints try
 * a fixed sequence of identifiers until one of them yields a contour, while the axis and profile
 * lookups stop at the first representation they find. The GetExtrudedSolidBody overloads search
 * the representations for an extruded area solid, look inside boolean clippings, and report which
 * representation held it.
 */
using LorreVan.Tools;
using System.Linq;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometricModelResource;

namespace LorreVan.Internal
{
    /// <summary>
    /// The class gives an every object an interface
    /// with basical geometry actions: getting geometry as it represented in a Common IFC Value (IfcBuildingElement for example),
    /// Predefined list of Representation identifier (String) and types (RepresentationType) are defined to simplify automation
    /// </summary>
    internal partial class Representation
    {
        /// <summary>
        /// A value type that wraps a label string. Implicit conversions in both directions let an
        /// IfcLabel or a string be used wherever an id is expected; a default instance holds a null
        /// name.
        /// </summary>
        public struct RepresentationId
        {
            public static readonly RepresentationId Identifier = new RepresentationId("Identifier");

            public static readonly RepresentationId Box = new RepresentationId("Box");

            public static readonly RepresentationId Annotation = new RepresentationId("Annotation");

            public static readonly RepresentationId Axis = new RepresentationId("Axis");

            public static readonly RepresentationId FootPrint = new RepresentationId("FootPrint");

            public static readonly RepresentationId Profile = new RepresentationId( "Profile");

            public static readonly RepresentationId Surface = new RepresentationId( "Surface");

            public static readonly RepresentationId Body = new RepresentationId( "Body");

            public static readonly RepresentationId BodyFallBack = new RepresentationId("Body-FallBack");

            public static readonly RepresentationId Clearance = new RepresentationId("Clearance");

            public static readonly RepresentationId Lighting = new RepresentationId("Lighting");

            private RepresentationId(string name)
            {
                _name = name;
            }

            private readonly string _name;

            public static implicit operator string(RepresentationId repId)
            {
                return repId._name;
            }

            public static implicit operator IfcLabel(RepresentationId repId)
            {
                return repId._name;
            }

            public static implicit operator RepresentationId(IfcLabel repIdLabel)
            {
                return (string)repIdLabel;
            }

            /// <summary>
            /// The conditional is typed string, so a missing label becomes an id holding a null
            /// name rather than failing.
            /// </summary>
            public static implicit operator RepresentationId(IfcLabel? repIdLabel)
            {
                return repIdLabel.HasValue ? (string)repIdLabel.Value : null;
            }

            public static implicit operator RepresentationId(string repIdStr)
            {
                return new RepresentationId(repIdStr);
            }
        }

        /// <summary>
        /// Unlike RepresentationId, this is a class with a private constructor and no conversion
        /// from a label. The instances listed here are the only ones that can exist, and they can
        /// only be turned into labels for comparison.
        /// </summary>
        public class RepresentationType
        {
            public static readonly RepresentationType Point = new RepresentationType("Point");

            public static readonly RepresentationType PointCloud = new RepresentationType("PointCloud");

            public static readonly RepresentationType Curve = new RepresentationType("Curve");

            public static readonly RepresentationType Curve2D = new RepresentationType("Curve2D");

            public static readonly RepresentationType Curve3D = new RepresentationType("Curve3D");

            public static readonly RepresentationType Surface = new RepresentationType("Surface");

            public static readonly RepresentationType Surface2D = new RepresentationType("Surface2D");

            public static readonly RepresentationType Surface3D = new RepresentationType("Surface3D");

            public static readonly RepresentationType FillArea = new RepresentationType("FillArea");

            public static readonly RepresentationType Text = new RepresentationType("Text");

            public static readonly RepresentationType AdvancedSurface = new RepresentationType("AdvancedSurface");

            public static readonly RepresentationType GeometricSet = new RepresentationType("GeometricSet");

            public static readonly RepresentationType GeometricCurveSet = new RepresentationType("GeometricCurveSet");

            public static readonly RepresentationType Annotation2D = new RepresentationType("Annotation2D");

            public static readonly RepresentationType SurfaceModel = new RepresentationType("SurfaceModel");

            public static readonly RepresentationType Tessellation = new RepresentationType("Tessellation");

            public static readonly RepresentationType SolidModel = new RepresentationType("SolidModel");

            public static readonly RepresentationType SweptSolid = new RepresentationType("SweptSolid");

            public static readonly RepresentationType AdvancedSweptSolid = new RepresentationType("AdvancedSweptSolid");

            public static readonly RepresentationType Brep = new RepresentationType("Brep");

            public static readonly RepresentationType AdvancedBrep = new RepresentationType("AdvancedBrep");

            public static readonly RepresentationType Csg = new RepresentationType("CSG");

            public static readonly RepresentationType Clipping = new RepresentationType("Clipping");

            public static readonly RepresentationType BoundingBox = new RepresentationType("BoundingBox");

            public static readonly RepresentationType SectionedSpine = new RepresentationType("SectionedSpine");

            public static readonly RepresentationType LightSource = new RepresentationType("LightSource");

            public static readonly RepresentationType MappedRepresentation = new RepresentationType("MappedRepresentation");

            private RepresentationType(string name)
            {
                _name = name;
            }

            private readonly string _name;

            public static implicit operator string(RepresentationType repType)
            {
                return repType._name;
            }

            public static implicit operator IfcLabel(RepresentationType repType)
            {
                return repType._name;
            }
        }

        /// <summary>
        /// Returns only the outer polyline of the merged contour of the first Axis representation,
        /// so inner curves are dropped. It returns null when the product, its representation or an
        /// Axis representation is missing.
        /// </summary>
        internal static Polyline3d GetAxis(MeasurableObject obj)
        {
            IIfcProduct ifcObj = obj.Native;
            if (ifcObj == null)
            {
                return null;
            }

            if (ifcObj.Representation == null)
            {
                return null;
            }

            // Only the first representation carrying the Axis identifier is considered, even when
            // later ones exist.
            var rep =
                ifcObj.Representation.Representations.FirstOrDefault(a =>
                    a.RepresentationIdentifier == (IfcLabel)RepresentationId.Axis);
            if (rep != null)
            {
                Contour result = GetContour(obj, rep);
                return result?.Outer;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// For now it uses only 3D contours, Freeform surfaces are not supported
        /// </summary>
        /// <param name="obj">parent obj</param>
        internal static Contour GetFootprint(MeasurableObject obj)
        {
            IIfcProduct ifcObj = obj.Native;
            if (ifcObj == null)
            {
                return null;
            }

            if (ifcObj.Representation == null)
            {
                return null;
            }

            var reps = ifcObj.Representation.Representations;
            //priorities from highest to less important.
            //Footprint - if it's declared
            //Body - 3D solid - basically the footprint must be equal to 3D body but in a plane for some cases (AreaDefinition for wall is sweptAreaSolid for example) 
            //Axis - not physical - for special cases . Footprint could be set to Axis
            Contour result = GetFootprint(obj, reps.FirstOrDefault(a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.FootPrint));
            // Each fallback runs only when every earlier identifier produced nothing. That happens
            // either because no representation carries the identifier, or because none of its
            // items gave a footprint; the private overload returns null for a missing
            // representation, so absent identifiers fall straight through.
            if (result == null)
            {
                result = GetFootprint(obj, reps.FirstOrDefault(
                    a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.Body));
            }
            if (result == null)
            {
                result = GetFootprint(obj, reps.FirstOrDefault(
                    a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.BodyFallBack));
            }
            if (result == null)
            {
                result = GetFootprint(obj, reps.FirstOrDefault(a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.Box));
            }
            if (result == null)
            {
                result = GetFootprint(obj, reps.FirstOrDefault(
                    a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.Profile));
            }
            if (result == null)
            {
                result = GetFootprint(obj, reps.FirstOrDefault(
                    a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.Axis));
            }
            return result;
        }

        /// <summary>
        /// For now it uses only 3D contours, Freeform surfaces are not supported
        /// </summary>
        /// <param name="obj">parent obj</param>
        /// <param name="projectionDirection">if set, makes projection along the axis. If the vector is not assigned, projection is made along XY plane</param>
        internal static Contour GetProfile(MeasurableObject obj, Vector3d? projectionDirection = null)
        {
            IIfcProduct ifcObj = obj.Native;
            if (ifcObj.Representation == null)
            {
                return null;
            }
            var ifcRepresentation = ifcObj.Representation;
            var rep = ifcRepresentation.Representations.FirstOrDefault(a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.Profile);
            // Body is tried only when no Profile representation exists. If a Profile
            // representation exists but its items give no contour, it still wins and the result is
            // null.
            if (rep == null)
            {
                rep = ifcRepresentation.Representations.FirstOrDefault(a => a.RepresentationIdentifier == (IfcLabel)RepresentationId.Body);
            }
            // projectionDirection is passed down to every item; when it is null,
            // RepresentationItem keeps the world axes.
            return rep != null ? GetContour(obj, rep, projectionDirection) : null;
        }

        private static Contour GetFootprint(MeasurableObject obj, IIfcRepresentation ifcRepresentation)
        {
            if (ifcRepresentation == null)
            {
                return null;
            }
            Contour result = null;
            // Items whose footprint is null are skipped, so the result stays null only when no
            // item yields one. Each non-null footprint is merged into what has been gathered so
            // far.
            foreach (IIfcRepresentationItem item in ifcRepresentation.Items)
            {
                Contour itemResult = new RepresentationItem(obj, item).FootPrint;
                if (itemResult != null)
                {
                    // The merge tolerance is rebuilt from the project precision for every item.
                    result = itemResult.MergeWith(result, new Tolerance(obj.Model.Project.Precision));
                }
            }
            return result;
        }

        private static Contour GetContour(MeasurableObject obj, IIfcRepresentation ifcRepresentation, Vector3d? projectionDirection = null)
        {
            Contour result = null;
            // An empty Items collection leaves the result null. Otherwise each item's contour is
            // passed to MergeWith together with the accumulated result, which is still null for
            // the first item.
            foreach (IIfcRepresentationItem item in ifcRepresentation.Items)
            {
                Contour itemResult = new RepresentationItem(obj, item).GetContour(projectionDirection);
                result = itemResult.MergeWith(result, new Tolerance(obj.Model.Project.Precision));
            }
            return result;
        }

        internal static Pair<ExtrudedArea, IIfcRepresentation> GetExtrudedSolidBody1(MeasurableObject obj)
        {
            // The out representation is null when nothing was found, and also when the solid came
            // from a mapped representation, so Item2 can be null even when a solid was found.
            IIfcExtrudedAreaSolid extrArea = GetExtrudedSolidBody(obj, out IIfcRepresentation repToBeUpdated);
            Pair<ExtrudedArea, IIfcRepresentation> result;
            result.Item1 = GeometryConverter.ConvertToMc(extrArea);
            result.Item2 = repToBeUpdated;
            return result;
        }

        /// <summary>
        /// The extruded solid of a representation item: the item itself, or the one found in a
        /// boolean clipping; otherwise null.
        /// </summary>
        internal static IIfcExtrudedAreaSolid GetExtrudedSolidBody(IIfcRepresentationItem item)
        {
            // A boolean result is searched through its operand tree. Any other item counts only if
            // it is itself an extruded area solid, so swept solids of other kinds give null.
            if (item is IIfcBooleanResult clip)
                return RepresentationItem.GetExtrudedAreaSolid(clip);
            return item as IIfcExtrudedAreaSolid;
        }

        //returns the extruded solid of the first representation whose first item gives one,
        // otherwise null
        internal static IIfcExtrudedAreaSolid GetExtrudedSolidBody(MeasurableObject obj)
        {
            // Discards which representation held the solid.
            return GetExtrudedSolidBody(obj, out IIfcRepresentation temp);
        }

        //returns the extruded solid of the first representation whose first item gives one,
        // otherwise null
        internal static IIfcExtrudedAreaSolid GetExtrudedSolidBody(MeasurableObject obj,
            out IIfcRepresentation repToBeUpdated)
        {
            repToBeUpdated = null;
            // Representations are scanned in stored order whatever their identifier, so the first
            // extruded solid found may come from any representation, not only Body.
            var productRepresentation = obj.Native.Representation;
            if (productRepresentation != null)
            {
                foreach (IIfcRepresentation representation in productRepresentation.Representations)
                {
                    // Only the first item of each representation is examined. An empty Items
                    // collection gives null from FirstOrDefault, the item overload turns that into
                    // null, and the loop moves on.
                    IIfcExtrudedAreaSolid result =
                        GetExtrudedSolidBody(representation.Items.FirstOrDefault());
                    if (result != null)
                    {
                        // A mapped representation still returns its solid, but it is not reported
                        // for updating and repToBeUpdated stays null.
                        if (representation.RepresentationType != (IfcLabel)RepresentationType.MappedRepresentation)
                        {
                            repToBeUpdated = representation;
                        }
                        return result;
                    }
                }
            }
            return null;
        }

        internal static IIfcRepresentation GetBodyItems(MeasurableObject obj)
        {
            var productRepresentation = obj.Native.Representation;
            // Returns null when the product has no representation or none carries the Body
            // identifier; as in the other lookups, only the first match is returned.
            return productRepresentation?.Representations.FirstOrDefault(a =>
                a.RepresentationIdentifier == (IfcLabel)RepresentationId.Body);
        }
    }
}
