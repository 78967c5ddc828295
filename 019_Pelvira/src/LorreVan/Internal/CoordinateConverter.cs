/*
 * Converts placements and geometry between an element's local coordinate system, its parents'
 * systems and world coordinates, for IFC models read through the Xbim interfaces. Placement chains
 * are walked upward through PlacementRelTo: each local placement becomes a Location through
 * GeometryConverter and is combined with its parent's, and the walk can stop at the first parent
 * that places an object of a requested type. The transform methods pick a nested transformer for
 * the geometry's runtime type, apply translation and rotation steps in a fixed order, and read the
 * result back. Non-null placements other than local ones end in NotImplementedException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira.Geometry;

namespace LorreVan.Internal
{
    public static class CoordinateConverter
    {
        /// <summary>
        /// Wraps a whole-number a into the range 0 up to b for positive b, because adding |a|·b
        /// makes a negative a non-negative before the %. E.g. a = -90, b = 360: 32400 - 90 = 32310,
        /// and 32310 % 360 = 270.
        /// </summary>
        private static double MathMod(double a, double b)
        {
            return ( Math.Abs(a * b) + a ) % b;
        }

        /// <summary>
        /// Gives the direction of v in the XY plane as degrees from +X, ignoring Z. E.g. (0, -1,
        /// 0): Atan2 gives -π/2, which is -90 degrees, and MathMod turns that into 270.
        /// </summary>
        public static double VectorToAngle(Vector3d v)
        {
            return MathMod((Math.Atan2(v.Y, v.X) / Math.PI * 180), 360);
        }
        // Transformaton matrices
        public static Location.AxesCollection SiteAxes(Xbim.Ifc4.Interfaces.IIfcObjectPlacement objectPlacement)
        {
            return AxesRelativeTo<Xbim.Ifc4.Interfaces.IIfcSite>(objectPlacement);
        }
        /// <summary>
        /// Returns null for a missing object or native entity. Otherwise it returns the axes of the
        /// object's own placement only, without walking further up the chain.
        /// </summary>
        public static Location.AxesCollection LocalAxes(MeasurableObject obj)
        {
            if (obj == null || obj.Native == null)
                return null;
            return GetLocalTransformationMatrix(obj).Axes;
        }

        /// <summary>
        /// Works like SiteAxes but stops at the first parent placement that places an
        /// IfcBuildingStorey.
        /// </summary>
        public static Location.AxesCollection StoreyAxes(Xbim.Ifc4.Interfaces.IIfcObjectPlacement objectPlacement)
        {
            return AxesRelativeTo<Xbim.Ifc4.Interfaces.IIfcBuildingStorey>(objectPlacement);
        }
        /// <summary>
        /// Returns null when no ancestor of type T exists. The type test looks only at parent
        /// placements, never at the object placed by objectPlacement itself.
        /// </summary>
        public static Location.AxesCollection AxesRelativeTo<T>(Xbim.Ifc4.Interfaces.IIfcObjectPlacement objectPlacement) 
            where T : Xbim.Ifc4.Interfaces.IIfcObject
        {
            var res = TransformationMatrixRelativeTo(typeof(T), objectPlacement);
            if ( res == null) return null;
            return res.Axes;
        }
        /// <summary>
        /// Dispatches on the runtime placement type. Anything other than a local placement, null
        /// included, goes to the grid overload and throws.
        /// </summary>
        public static Point3d LocalCoordinate(Xbim.Ifc4.Interfaces.IIfcObjectPlacement objectPlacement)
        {
            if (objectPlacement is Xbim.Ifc4.Interfaces.IIfcLocalPlacement)
                return LocalCoordinate(objectPlacement as Xbim.Ifc4.Interfaces.IIfcLocalPlacement);
            return LocalCoordinate(objectPlacement as Xbim.Ifc4.Interfaces.IIfcGridPlacement);
        }
        /// <summary>
        /// Finds where the placement's origin lies in the system it is relative to. A one-point
        /// polyline at the origin receives the Lcs part and then the Translation, which is the
        /// reverse of the steps in FromSpatialParentCsToLcsCore.
        /// </summary>
        private static Point3d LocalCoordinate(Xbim.Ifc4.Interfaces.IIfcLocalPlacement objectPlacement)
        {
            Polyline3d zero = new Polyline3d(new List<Point3d>())
            {
                Points = { Point3d.Origin }
            };
            zero.TransformBy(GetLocalTransformationMatrix(objectPlacement).Lcs);
            zero.TranslateBy(GetLocalTransformationMatrix(objectPlacement).Translation);
            return zero.Points[0];
        }
        private static Point3d LocalCoordinate(Xbim.Ifc4.Interfaces.IIfcGridPlacement objectPlacement)
        {
            throw new NotImplementedException("Positioning relative to coordinate axis is not implemented.");
        }

        /// <summary>
        /// Returns null for a null object and a default Location when the entity has no placement.
        /// obj.Native must be set here, unlike in LocalAxes, which checks it.
        /// </summary>
        public static Location GetLocalTransformationMatrix(MeasurableObject obj)
        {
            if (obj == null)
                return null;
            Xbim.Ifc4.Interfaces.IIfcObjectPlacement objectPlacement = obj.Native.ObjectPlacement;
            if (objectPlacement == null)
                return new Location();
            if (objectPlacement is Xbim.Ifc4.Interfaces.IIfcLocalPlacement)
                return GetLocalTransformationMatrix(objectPlacement as Xbim.Ifc4.Interfaces.IIfcLocalPlacement);
            return GetLocalTransformationMatrix(objectPlacement as Xbim.Ifc4.Interfaces.IIfcGridPlacement);
        }

        /// <summary>
        /// Converts only this placement's RelativePlacement and does not follow PlacementRelTo, so
        /// the result is relative to the parent placement.
        /// </summary>
        private static Location GetLocalTransformationMatrix(Xbim.Ifc4.Interfaces.IIfcLocalPlacement objectPlacement)
        {
            return GeometryConverter.ConvertToMc(objectPlacement.RelativePlacement);
        }
        private static Location GetLocalTransformationMatrix(Xbim.Ifc4.Interfaces.IIfcGridPlacement objectPlacement)
        {
            throw new NotImplementedException("Positioning relative to coordinate axis is not implemented.");
        }

        /// <summary>
        /// Returns transformation matrix relative to WCS.
        /// </summary>
        /// <param name="obj">Measurable object.</param>
        /// <returns>Transformation matrix relative to the global coordinate system.</returns>
        public static Location GlobalTransformationMatrix(MeasurableObject obj)
        {
            // Passing no parent type makes the walk run up to the root placement, combining every
            // level along the way.
            return TransformationMatrixRelativeTo(null, obj.Native.ObjectPlacement);
        }

        /// <summary>
        /// Local placements are tested first, so the null check only ever sees non-local input.
        /// Null yields a default Location, and any other type throws.
        /// </summary>
        public static Location TransformationMatrixRelativeTo(Type parentType, Xbim.Ifc4.Interfaces.IIfcObjectPlacement objectPlacement)
        {
            if (objectPlacement is Xbim.Ifc4.Interfaces.IIfcLocalPlacement)
                return TransformationMatrixRelativeTo(parentType, objectPlacement as Xbim.Ifc4.Interfaces.IIfcLocalPlacement);
            if (objectPlacement == null)
                return new Location();
            return TransformationMatrixRelativeTo(parentType, objectPlacement as Xbim.Ifc4.Interfaces.IIfcGridPlacement);
        }
        /// <summary>
        /// Walks up one level per call. Without a parent placement, the root has been reached: the
        /// result is locM when T is null, and null when a T was requested but never found. E.g. for
        /// wall → storey → building → site with T = site, the building level returns its own locM,
        /// the storey level combines that with the storey's locM, and the wall level combines the
        /// result with the wall's.
        /// </summary>
        private static Location TransformationMatrixRelativeTo(Type T, Xbim.Ifc4.Interfaces.IIfcLocalPlacement objectPlacement)
        {
            Location locM = GetLocalTransformationMatrix(objectPlacement);
            if (objectPlacement.PlacementRelTo == null)
                return T != null ? null : locM;
            // Only the first object placed by the parent placement is tested, and First() throws
            // if that placement places none.
            if (T != null &&
                T.IsAssignableFrom(objectPlacement.PlacementRelTo.PlacesObject.First().GetType()))
                return locM;
            var m = TransformationMatrixRelativeTo(T, objectPlacement.PlacementRelTo);
            // A missing ancestor type anywhere above this level passes null all the way to the
            // caller.
            if (m == null)
                return null;
            return m.TransformBy(locM);
        }
        private static Location TransformationMatrixRelativeTo(Type T, Xbim.Ifc4.Interfaces.IIfcGridPlacement objectPlacement)
        {
            throw new NotImplementedException("Positioning relative to coordinate axis is not implemented.");
        }


        // Cs transformations
        public static Point3d FromSpatialParentCsToLcs(MeasurableObject geometryOwner, Point3d transformedPoint)
        {
            // Converts from the spatial parent's system using one level only, the owner's own
            // placement, rather than the full chain up to world coordinates.
            return FromSpatialParentCsToLcsCore(geometryOwner, transformedPoint);
        }

        public static TGeom FromSpatialParentCsToLcs<TGeom>(MeasurableObject geometryOwner, TGeom transformedGeometry) where TGeom : GeEntity3d
        {
            return FromSpatialParentCsToLcsCore(geometryOwner, transformedGeometry);
        }

        public static Vector3d FromSpatialParentCsToLcs(MeasurableObject geometryOwner, Vector3d transformedVector, bool isTranslated)
        {
            // Passing false for isTranslated skips the translation step. Directions need this
            // because VectorTransformer.TranslateBy does add the offset.
            return FromSpatialParentCsToLcsCore(geometryOwner, transformedVector, isTranslated);
        }

        public static BoundBlock FromSpatialParentCsToLcs(MeasurableObject geometryOwner, BoundBlock transformedBoundingBlock)
        {
            return FromSpatialParentCsToLcsCore(geometryOwner, transformedBoundingBlock);
        }

        public static Contour FromSpatialParentCsToLcs(MeasurableObject geometryOwner, Contour transformedContour)
        {
            return FromSpatialParentCsToLcsCore(geometryOwner, transformedContour);
        }

        public static Location FromSpatialParentCsToLcs(MeasurableObject geometryOwner, Location transformedLocation)
        {
            return FromSpatialParentCsToLcsCore(geometryOwner, transformedLocation);
        }

        private static T FromSpatialParentCsToLcsCore<T>(MeasurableObject geometryOwner, T transformedGeometry, bool bTranslate = true)
        {
            // Undoes LocalCoordinate's order: first it subtracts the placement's translation, then
            // it applies the inverse of its Lcs. E.g. with Translation (5, 0, 0) and identity
            // axes, the point (7, 2, 0) becomes (2, 2, 0).
            var ctTransformer = CoordSystemTransformer<T>.GetCoordTransformer(transformedGeometry);

            if (ctTransformer == null)
                throw new System.ArgumentException("Type of the transformed object is not supported.",
                    nameof(transformedGeometry));

            Location locM = GetLocalTransformationMatrix(geometryOwner);
            
            if (bTranslate) ctTransformer.TranslateBy(locM.Translation.Negate());

            ctTransformer.TransformBy(locM.Lcs.Inverse());

            return ctTransformer.GetTransformedObject();
        }


        // From LCS to ...

        /// <summary>
        /// Transforms given search geometries from LCS to spatial parent CS.
        /// </summary>
        /// <param name="geometryOwner">Spatial element on which the geoemtry lies.</param>
        /// <param name="transformedPoint">Searched geometry in LCS.</param>
        /// <returns>Transformed search geometry.</returns>
        public static Point3d FromLcsToSpatialParentCs(MeasurableObject geometryOwner, Point3d transformedPoint)
        {
            // The spatial parent is the nearest SpatialZoneObject among the owner's parents, and
            // the conversion passes through world coordinates in FromLcsToLcs.
            return FromLcsToSpatialParentCs<Point3d, SpatialZoneObject>(geometryOwner, transformedPoint);
        }

        public static Vector3d FromLcsToSpatialParentCs(MeasurableObject geometryOwner, Vector3d transformedVector)
        {
            // Vectors are only rotated, because FromLcsToLcs recognises Vector3d and skips both
            // translations.
            return FromLcsToSpatialParentCs<Vector3d, SpatialZoneObject>(geometryOwner, transformedVector);
        }

        public static TGeom FromLcsToSpatialParentCs<TGeom>(MeasurableObject geometryOwner, TGeom transformedGeometry) where TGeom : GeEntity3d
        {
            return FromLcsToSpatialParentCs<TGeom, SpatialZoneObject>(geometryOwner, transformedGeometry);
        }

        public static BoundBlock FromLcsToSpatialParentCs(MeasurableObject geometryOwner, BoundBlock transformedBoundingBlock)
        {
            return FromLcsToSpatialParentCs<BoundBlock, SpatialZoneObject>(geometryOwner, transformedBoundingBlock);
        }

        public static Contour FromLcsToSpatialParentCs(MeasurableObject geometryOwner, Contour transformedContour)
        {
            return FromLcsToSpatialParentCs<Contour, SpatialZoneObject>(geometryOwner, transformedContour);
        }

        public static Location FromLcsToFirstParentOfTypeCs<T>(MeasurableObject geometryOwner, Location transformedGeometry) where T : MeasurableObject
        {
            // Performs the same conversion as FromLcsToSpatialParentCs, but the target is the
            // first parent of type T instead of a SpatialZoneObject.
            return FromLcsToSpatialParentCs<Location, T>(geometryOwner, transformedGeometry);
        }
        public static Contour FromLcsToFirstParentOfTypeCs<T>(MeasurableObject geometryOwner, Contour transformedGeometry) where T : MeasurableObject
        {
            return FromLcsToSpatialParentCs<Contour, T>(geometryOwner, transformedGeometry);
        }
        public static Point3d FromLcsToFirstParentOfTypeCs<T>(MeasurableObject geometryOwner, Point3d transformedGeometry) where T : MeasurableObject
        {
            return FromLcsToSpatialParentCs<Point3d, T>(geometryOwner, transformedGeometry);
        }
        public static TGeom FromLcsToFirstParentOfTypeCs<TGeom, T>(MeasurableObject geometryOwner, TGeom transformedGeometry) where TGeom : GeEntity3d where T : MeasurableObject
        {
            return FromLcsToSpatialParentCs<TGeom, T>(geometryOwner, transformedGeometry);
        }
        private static TGeom FromLcsToSpatialParentCs<TGeom, TParent>(MeasurableObject geometryOwner, TGeom transformedGeometry) where TParent : MeasurableObject
        {
            // When the owner has no parent of type TParent, the target is null and FromLcsToLcs
            // leaves the result in world coordinates.
            var parentSe = geometryOwner.Parents<TParent>(true).FirstOrDefault();
            return FromLcsToLcs(geometryOwner, parentSe, transformedGeometry);
        }


        // generic Lcs to Lcs
        public static TGeom FromLcsToLcs<TGeom>(MeasurableObject sourceCsOwner, MeasurableObject targetCsOwner, TGeom sourceCsTransformedGeometry)
        {
            // Converts from source-local to world and then to target-local. E.g. with identity
            // axes, a source world origin of (10, 0, 0) and a target origin of (4, 0, 0), the
            // point (1, 0, 0) becomes (11, 0, 0) in world and (7, 0, 0) in the target, while the
            // vector (1, 0, 0) stays (1, 0, 0).
            var ctTransformer = CoordSystemTransformer<TGeom>.GetCoordTransformer(sourceCsTransformedGeometry);

            if (ctTransformer == null)
                throw new System.ArgumentException("Type of the transformed object is not supported.",
                    "transformedGeometry");

            bool isVector = sourceCsTransformedGeometry is Vector3d;
            // GetWorldPosition supplies the owner's full world placement. Rotation comes before
            // translation here, the reverse of the world-to-target step below.
            Location sourceCsToWcs = sourceCsOwner.Coordinates.GetWorldPosition();
            ctTransformer.TransformBy(sourceCsToWcs.Lcs);
            if (!isVector) ctTransformer.TranslateBy(sourceCsToWcs.Translation);

            // With a null target, the result stays in world coordinates.
            if(targetCsOwner != null)
            {
                Location wcsToTargetLcs = targetCsOwner.Coordinates.GetWorldPosition();
                // Vectors are directions, so they are not shifted here.
                if (!isVector) ctTransformer.TranslateBy(wcsToTargetLcs.Translation.Negate());
                ctTransformer.TransformBy(wcsToTargetLcs.Lcs.Inverse());
            }

            return ctTransformer.GetTransformedObject();
        }


        /// <summary>
        /// Transforms given search geometries from WCS to LCS.
        /// </summary>
        /// <param name="targetGeometryOwner">Spatial element on which the geoemtry lies.</param>
        /// <param name="wcsTransformedGeometry">Searched geometry in WCS.</param>
        /// <returns>Transformed search geometry.</returns>
        public static TGeom FromWcsToLcs<TGeom>(MeasurableObject targetGeometryOwner, TGeom wcsTransformedGeometry)
        {
            // Repeats the world-to-target half of FromLcsToLcs: it subtracts the owner's world
            // translation and then applies the inverse of its axes.
            var ctTransformer = CoordSystemTransformer<TGeom>.GetCoordTransformer(wcsTransformedGeometry);

            if (ctTransformer == null)
                throw new System.ArgumentException("Type of the transformed object is not supported.",
                    "transformedGeometry");

            Location wcsToTargetLcs = targetGeometryOwner.Coordinates.GetWorldPosition();
            ctTransformer.TranslateBy(wcsToTargetLcs.Translation.Negate());
            ctTransformer.TransformBy(wcsToTargetLcs.Lcs.Inverse());

            return ctTransformer.GetTransformedObject();
        }

        /// <summary>
        /// Holds a working value of T that each subclass replaces step by step, and callers read
        /// the final value back with GetTransformedObject. The private constructor lets only the
        /// nested classes derive from it.
        /// </summary>
        private abstract class CoordSystemTransformer<T>
        {
            private T _transformedObject;

            public abstract void TransformBy(Matrix3d tfm);
            public abstract void TranslateBy(Vector3d v);


            private CoordSystemTransformer(T transformedObject)
            {
                _transformedObject = transformedObject;
            }

            public T GetTransformedObject() => _transformedObject;

            /// <summary>
            /// Checks run in order and the first match wins, so Point3d and Vector3d reach their
            /// own transformers before the GeEntity3d test. An as-cast gives null when T is not the
            /// matched type, e.g. T = object with a Point3d value, and a null input matches
            /// nothing; in both cases the callers throw ArgumentException.
            /// </summary>
            public static CoordSystemTransformer<T> GetCoordTransformer(object transformedObject)
            {
                if (transformedObject is Point3d)
                {
                    return new PointTransformer((Point3d) transformedObject) as
                        CoordSystemTransformer<T>;
                }

                if (transformedObject is Vector3d)
                {
                    return new VectorTransformer((Vector3d) transformedObject) as
                        CoordSystemTransformer<T>;
                }

                if (transformedObject is GeEntity3d geom)
                {
                    return new GeEntity3dTransformer<T>(geom);
                }

                if (transformedObject is BoundBlock)
                {
                    return new BoundBlockTransformer((BoundBlock) transformedObject) as
                        CoordSystemTransformer<T>;
                }

                if (transformedObject is Contour)
                {
                    return new ContourTransformer((Contour) transformedObject) as
                        CoordSystemTransformer<T>;
                }
                if (transformedObject is Location)
                {
                    return new LocationTransformer((Location)transformedObject) as
                        CoordSystemTransformer<T>;
                }
                return null;
            }

            private class LocationTransformer : CoordSystemTransformer<Location>
            {
                public LocationTransformer(Location p) : base(p)
                {
                }

                /// <summary>
                /// Transforms the three axis vectors and the origin separately with the vector and
                /// point transformers, then builds a new Location from the results.
                /// </summary>
                public override void TransformBy(Matrix3d tfm)
                {
                    var vx = new VectorTransformer(_transformedObject.Axes.X);
                    vx.TransformBy(tfm);
                    var x = vx.GetTransformedObject();
                    var vy = new VectorTransformer(_transformedObject.Axes.Y);
                    vy.TransformBy(tfm);
                    var y = vy.GetTransformedObject();
                    var vz = new VectorTransformer(_transformedObject.Axes.Z);
                    vz.TransformBy(tfm);
                    var z = vz.GetTransformedObject();
                    var p = new PointTransformer(_transformedObject.Origin);
                    p.TransformBy(tfm);
                    var origin = p.GetTransformedObject();
                    _transformedObject = new Location(origin, x, y, z);
                }

                /// <summary>
                /// Moves only the origin, because the axes are directions.
                /// </summary>
                public override void TranslateBy(Vector3d v)
                {
                    _transformedObject = new Location(_transformedObject.Origin + v, _transformedObject.Axes.X,
                        _transformedObject.Axes.Y, _transformedObject.Axes.Z);
                }
            }

            private class PointTransformer : CoordSystemTransformer<Point3d>
            {
                public PointTransformer(Point3d p) : base(p)
                {
                }

                public override void TransformBy(Matrix3d tfm)
                {
                    _transformedObject = _transformedObject.TransformBy(tfm);
                }

                public override void TranslateBy(Vector3d v)
                {
                    _transformedObject += v;
                }
            }

            private class VectorTransformer : CoordSystemTransformer<Vector3d>
            {
                public VectorTransformer(Vector3d p) : base(p)
                {
                }

                public override void TransformBy(Matrix3d tfm)
                {
                    _transformedObject = _transformedObject.TransformBy(tfm);
                }

                public override void TranslateBy(Vector3d v)
                {
                    // Adds v to the direction itself, which is why callers guard vector
                    // translation with isVector or isTranslated.
                    _transformedObject += v;
                }
            }

            private class GeEntity3dTransformer<TGeEntity3d> : CoordSystemTransformer<TGeEntity3d>
            {
                /// <summary>
                /// Works on p.Clone() rather than on p. The casts pass through object because
                /// TGeEntity3d has no constraint, and they throw InvalidCastException if the types
                /// do not match.
                /// </summary>
                public GeEntity3dTransformer(GeEntity3d p) : base((TGeEntity3d)p.Clone())
                {
                }

                public override void TransformBy(Matrix3d tfm)
                {
                    _transformedObject = (TGeEntity3d)((GeEntity3d)(object)_transformedObject).TransformBy(tfm);
                }

                public override void TranslateBy(Vector3d v)
                {
                    _transformedObject = (TGeEntity3d)(object)((GeEntity3d)(object)_transformedObject).TranslateBy(v);
                }
            }

            private class BoundBlockTransformer : CoordSystemTransformer<BoundBlock>
            {
                /// <summary>
                /// Starts from new BoundBlock(b) rather than from b itself.
                /// </summary>
                public BoundBlockTransformer(BoundBlock b) : base(new BoundBlock(b))
                {
                }

                public override void TransformBy(Matrix3d tfm)
                {
                    _transformedObject = _transformedObject.TransformBy(tfm);
                }

                public override void TranslateBy(Vector3d v)
                {
                    _transformedObject = _transformedObject.TranslateBy(v);
                }
            }

            private class ContourTransformer : CoordSystemTransformer<Contour>
            {
                /// <summary>
                /// Starts from c.Clone() rather than from c itself.
                /// </summary>
                public ContourTransformer(Contour c) : base(c.Clone())
                {
                }

                public override void TransformBy(Matrix3d tfm)
                {
                    _transformedObject = _transformedObject.TransformBy(tfm);
                }

                public override void TranslateBy(Vector3d v)
                {
                    _transformedObject = _transformedObject.TranslateBy(v);
                }
            }
        }
    }
}
