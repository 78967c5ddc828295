/*
 * Converts xbim IFC entities, xbim geometry values and WPF meshes into the Pelvira.Geometry types:
 * points, vectors, polylines, arcs, matrices, locations, contours and meshes. All methods are
 * static and the class keeps no fields, so calls can be made in any order. Many overloads test the
 * runtime IFC interface and forward to a narrower overload. A face therefore descends through its
 * bounds and loops to vertices and finally to Cartesian points. The curve overloads that return
 * Polyline3d wrap lines and arcs in one. Placements become Location values that position circles,
 * ellipses and extruded solids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Pelvira.Geometry;
using Xbim.Common.Geometry;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using IfcLine = Xbim.Ifc4.Interfaces.IIfcLine;
using IfcPoint = Xbim.Ifc4.Interfaces.IIfcPoint;
using IfcParameterValue = Xbim.Ifc4.MeasureResource.IfcParameterValue;

#pragma warning disable 612

namespace LorreVan.Internal
{


    /// <summary>
    /// The overloads share the name ConvertToMc, so the static type of the argument picks one at
    /// compile time. The dispatching overloads then test the runtime type again to reach the
    /// specific ones.
    /// </summary>
    public static class GeometryConverter
    {
        /// <summary>
        /// Полилиния прямоугольника со скуглениями
        /// </summary>
        public static Polyline3d RoundedRect(double width, double height, double radius)
        {
            // Expects 2r to be no more than both width and height, so each straight side keeps a
            // non-negative length. For w = 10, h = 6, r = 1 the top side runs from (-4, 3) to (4,
            // 3) and the arc centres sit at (±4, ±2). The rectangle is centred on the origin in
            // the XY plane.
            double r = radius;
            double w = width;
            double h = height;

            var pl = new Polyline3d();

            // Each corner arc sits at the corner inset by r and is a quarter of its circle. The
            // arcs are made with the axes X and -Y, so that, their angles rising, they run
            // clockwise, as the sides do: from the end of one side to the start of the next.
            pl.Segments.AddSegment(new EllipArc3d(new Point3d(-w / 2 + r, h / 2 - r, 0), new Vector3d(1, 0, 0), new Vector3d(0, -1, 0), r, r, Math.PI, 1.5 * Math.PI));
            //Верхняя кромка
            pl.Segments.AddSegment(new LineSeg3d(new Point3d(-w / 2 + r, h / 2, 0), new Point3d(w / 2 - r, h / 2, 0)));
            // Around the loop the arc angle ranges go π to 1.5π, 1.5π to 2π, 0 to 0.5π and 0.5π to
            // π, one quarter turn per corner, each matching the corner its centre sits at.
            pl.Segments.AddSegment(new EllipArc3d(new Point3d(w / 2 - r, h / 2 - r, 0), new Vector3d(1, 0, 0), new Vector3d(0, -1, 0), r, r, 1.5 * Math.PI, 2 * Math.PI));
            //Правая кромка
            pl.Segments.AddSegment(new LineSeg3d(new Point3d(w / 2, h / 2 - r, 0), new Point3d(w / 2, -h / 2 + r, 0)));
            pl.Segments.AddSegment(new EllipArc3d(new Point3d(w / 2 - r, -h / 2 + r, 0), new Vector3d(1, 0, 0), new Vector3d(0, -1, 0), r, r, 0, 0.5 * Math.PI));
            //Нижняя кромка
            pl.Segments.AddSegment(new LineSeg3d(new Point3d(w / 2 - r, -h / 2, 0), new Point3d(-w / 2 + r, -h / 2, 0)));
            pl.Segments.AddSegment(new EllipArc3d(new Point3d(-w / 2 + r, -h / 2 + r, 0), new Vector3d(1, 0, 0), new Vector3d(0, -1, 0), r, r, 0.5 * Math.PI, Math.PI));
            //Левая кромка
            pl.Segments.AddSegment(new LineSeg3d(new Point3d(-w / 2, -h / 2 + r, 0), new Point3d(-w / 2, h / 2 - r, 0)));
            // Closing joins the end of the left side, (-w/2, h/2 - r), back to the start of the
            // first arc.
            pl.SetClosed(true);

            return pl;
        }

        public static Location ConvertToMc(this IIfcLocalPlacement ifcLocalPlacement)
        {
            // A null placement gives null rather than an identity Location, so callers must check
            // the result.
            if (ifcLocalPlacement != null)
            {
                Point3d mcOriginPoint = Point3d.Origin;
                Vector3d mcCsZ = Vector3d.ZAxis;
                Vector3d mcCsX = Vector3d.XAxis;
                // An IIfcAxis2Placement3D supplies origin, Z and X, and a missing Axis or
                // RefDirection falls back to world Z or X. The 2D branch keeps world Z. Any other
                // kind of relative placement leaves the origin at world origin with default axes.
                // Only RelativePlacement is read, so the result is expressed in the frame this
                // placement is relative to.
                if (ifcLocalPlacement.RelativePlacement is IIfcAxis2Placement3D ax3)
                {
                    mcOriginPoint = ax3.Location.ConvertToMc();
                    mcCsZ = (ax3.Axis != null) ? ax3.Axis.ConvertToMc() : Vector3d.ZAxis;
                    mcCsX = (ax3.RefDirection != null) ? ax3.RefDirection.ConvertToMc() : Vector3d.XAxis;
                }
                else if (ifcLocalPlacement.RelativePlacement is IIfcAxis2Placement2D ax2)
                {
                    mcOriginPoint = ax2.Location.ConvertToMc();
                    mcCsX = (ax2.RefDirection != null) ? ax2.RefDirection.ConvertToMc() : Vector3d.XAxis;
                }

                // The Location is built here from origin, X and Z; no Y direction is passed.
                return new Location(mcOriginPoint, mcCsX, mcCsZ);
            }

            return null;
        }

        public static Vector3d ConvertToMc(
            this IIfcDirection ifcDirection,
            Vector3d? defaultValue = null)
        {
            // A null direction gives the caller's default, or world X when none is given.
            if (ifcDirection == null)
                return defaultValue ?? Vector3d.XAxis;
            double[] dimensions = new double[3];

            var rawDirection = ifcDirection.DirectionRatios;
            // Only the first Dim ratios are copied and the rest stay 0, so a 2D direction (0.6,
            // 0.8) becomes (0.6, 0.8, 0).
            int nDim = (int)ifcDirection.Dim;
            for (int i = 0; i < nDim; ++i)
                dimensions[i] = rawDirection[i];

            return new Vector3d(dimensions[0], dimensions[1], dimensions[2]);
        }

        public static Vector3d ConvertToMc(this IIfcVector ifcVector)
        {
            // The result is the vector's Orientation alone; its Magnitude is not applied.
            return ifcVector.Orientation.ConvertToMc();
        }

        public static Line3d ConvertToMc(this IfcLine ifcLine)
        {
            // The line passes through Pnt along the orientation of Dir, so the magnitude of Dir
            // does not scale it.
            return new Line3d(ifcLine.Pnt.ConvertToMc(), ifcLine.Dir.ConvertToMc());
        }

        /// <summary>
        /// Конвертация точки
        /// </summary>
        public static Point3d ConvertToMc(this IfcPoint ifcPoint)
        {
            // Point kinds are tested in turn, and any kind that matches no branch gives
            // default(Point3d).
            if (ifcPoint is IIfcCartesianPoint)
                return ((IIfcCartesianPoint)ifcPoint).ConvertToMc();
            if (ifcPoint is IIfcPointOnCurve)
                return ((IIfcPointOnCurve)ifcPoint).ConvertToMc();
            if (ifcPoint is IIfcPointOnSurface)
                return ((IIfcPointOnSurface)ifcPoint).ConvertToMc();

            return default;
        }

        public static Point3d ConvertToMc(this IIfcPointOnCurve ifcPoint)
        {
            throw new NotImplementedException();
        }

        public static Point3d ConvertToMc(this IIfcPointOnSurface ifcPoint)
        {
            throw new NotImplementedException();
        }

        public static Point3d ConvertToMc(this IIfcCartesianPoint ifcPoint)
        {
            double[] v = new double[3];
            var coordinates = ifcPoint.Coordinates;
            var ptDim = ifcPoint.Dim;
            // Dim decides how many coordinates are copied. A 2D point (3, 4) becomes (3, 4, 0)
            // because the unused array slot stays 0.
            int nDim = (int)ptDim;

            for (int i = 0; i < nDim; i++)
                v[i] = coordinates[i];

            return new Point3d(v[0], v[1], v[2]);
        }

        public static Polyline3d ConvertToMc(this IIfcPolyline ifcPolyline)
        {
            var lst = new List<Point3d>();
            // Each point goes through the IIfcCartesianPoint overload, so 2D points land at Z = 0.
            foreach (var ptIfc in ifcPolyline.Points)
            {
                lst.Add(ptIfc.ConvertToMc());
            }
            var pl = new Polyline3d(lst);
            // A polyline whose first point repeats at its end is marked closed, and the point list
            // is passed on as given. The list must not be empty, since First throws
            // InvalidOperationException on an empty sequence.
            if (lst.First().IsEqualTo(lst.Last()))
                pl.SetClosed(true);

            return pl;
        }

        /// <summary>
        /// Конвертация вектора
        /// </summary>
        /// <param name="xBimVector">вектор</param>
        public static Vector3d ConvertToMc(this XbimVector3D xBimVector)
        {
            return new Vector3d(xBimVector.X, xBimVector.Y, xBimVector.Z);
        }

        public static Point3d ConvertToMc(this XbimPoint3D xPoint3d)
        {
            return new Point3d(xPoint3d.X, xPoint3d.Y, xPoint3d.Z);
        }

        /// <summary>
        /// Конвертация системы координат
        /// </summary>
        /// <param name="ifcAxis2Placement2D">СК</param>
        public static Location ConvertToMc(this IIfcAxis2Placement2D ifcAxis2Placement2D)
        {
            // P holds the placement's derived axis directions: P[0] for X and P[1] for Y. Z is
            // fixed at world Z because a 2D placement lies in the XY plane.
            if (ifcAxis2Placement2D == null) return null;

            var axis = new Vector3d[3];
            axis[0] = ifcAxis2Placement2D.P[0].ConvertToMc();
            axis[1] = ifcAxis2Placement2D.P[1].ConvertToMc();
            axis[2] = new Vector3d(0, 0, 1);

            // The location takes the converted placement origin and the three axes in X, Y, Z
            // order.
            var location = new Location(ifcAxis2Placement2D.Location.ConvertToMc(), axis[0], axis[1], axis[2]);
            return location;
        }

        public static Location ConvertToMc(this IIfcAxis2Placement3D ifcAxis2Placement3D)
        {
            if (ifcAxis2Placement3D == null) return null;

            var axis = new Vector3d[3];
            // For a 3D placement, P gives the X, Y and Z directions. They go into the location in
            // that order, with the origin taken from Location.
            axis[0] = ifcAxis2Placement3D.P[0].ConvertToMc();
            axis[1] = ifcAxis2Placement3D.P[1].ConvertToMc();
            axis[2] = ifcAxis2Placement3D.P[2].ConvertToMc();

            var location = new Location(ifcAxis2Placement3D.Location.ConvertToMc(), axis[0], axis[1], axis[2]);
            return location;
        }

        public static Location ConvertToMc(this IIfcAxis2Placement ifcAxis2Placement)
        {
            // Anything not 2D takes the 3D path through an as-cast. A null argument, or a kind
            // that is neither, gives a null reference there, and the 3D overload answers null.
            if (ifcAxis2Placement is IIfcAxis2Placement2D)
                return (ifcAxis2Placement as IIfcAxis2Placement2D).ConvertToMc();
            else
                return (ifcAxis2Placement as IIfcAxis2Placement3D).ConvertToMc();
        }

        /// <summary>
        /// Exchanges the two trim values when the trimmed curve runs against its basis curve.
        /// </summary>
        private static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Values are matched to MasterRepresentation by number through a cast, so their order must
        /// match that enumeration's member order.
        /// </summary>
        private enum TrimPointType
        {
            Cartesian = 0,
            BaseCurveParameter = 1,
            Both = 2,
            None = 3
        }

        /// <summary>
        /// Конвертация обрезанной кривой
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcTrimmedCurve ifcTrimmedCurve)
        {
            Point3d? ptTrim1 = null;
            // Each trim is a set that may hold a Cartesian point, a parameter value, or both. The
            // first of each kind is taken, and a kind that is absent stays null.
            if (ifcTrimmedCurve.Trim1.OfType<IIfcCartesianPoint>().ToArray().Any())
            {
                var mvPt = ifcTrimmedCurve.Trim1.OfType<IIfcCartesianPoint>().ToArray().First();
                ptTrim1 = mvPt.ConvertToMc();
            }
            Point3d? ptTrim2 = null;
            if (ifcTrimmedCurve.Trim2.OfType<IIfcCartesianPoint>().ToArray().Any())
            {
                var mvPt = ifcTrimmedCurve.Trim2.OfType<IIfcCartesianPoint>().ToArray().First();
                ptTrim2 = mvPt.ConvertToMc();
            }
            double? pTrim1 = null;
            if (ifcTrimmedCurve.Trim1.OfType<IfcParameterValue>().ToArray().Any())
            {
                var mvPt = ifcTrimmedCurve.Trim1.OfType<IfcParameterValue>().ToArray().First();
                pTrim1 = (double)mvPt;
            }

            double? pTrim2 = null;
            if (ifcTrimmedCurve.Trim2.OfType<IfcParameterValue>().ToArray().Any())
            {
                var mvPt = ifcTrimmedCurve.Trim2.OfType<IfcParameterValue>().ToArray().First();
                pTrim2 = (double)mvPt;
            }

            bool usePointTrim1 = false;
            bool usePointTrim2 = false;
            // The preference picks the kind used at each end. Cartesian uses the point when
            // present; the two parameter-based members use the parameter when present; either
            // falls back to the other kind. With None only parameters are used. The chosen kind
            // must exist, because .Value on an empty nullable throws InvalidOperationException.
            var trimType = (TrimPointType)ifcTrimmedCurve.MasterRepresentation;

            switch (trimType)
            {
                case TrimPointType.Cartesian:
                    if (ptTrim1.HasValue)
                        usePointTrim1 = true;
                    if (ptTrim2.HasValue)
                        usePointTrim2 = true;
                    break;
                case TrimPointType.BaseCurveParameter:
                    if (!pTrim1.HasValue)
                        usePointTrim1 = true;
                    if (!pTrim2.HasValue)
                        usePointTrim2 = true;
                    break;
                case TrimPointType.Both:
                    if (!pTrim1.HasValue)
                        usePointTrim1 = true;
                    if (!pTrim2.HasValue)
                        usePointTrim2 = true;
                    break;
                case TrimPointType.None:
                    break;
            }
            // On a line, a parameter t maps to Pnt + Dir × t, using only the orientation of Dir.
            // With Pnt (1, 0, 0), orientation (0, 1, 0) and t = 5, the end is (1, 5, 0).
            if (ifcTrimmedCurve.BasisCurve is IfcLine ifcLine)
            {
                var line = ifcLine.ConvertToMc();

                Point3d p1;
                if (usePointTrim1)
                    p1 = ptTrim1.Value;
                else
                    p1 = ifcLine.Pnt.ConvertToMc() + ifcLine.Dir.ConvertToMc() * pTrim1.Value;

                Point3d p2;
                if (usePointTrim2)
                    p2 = ptTrim2.Value;
                else
                    p2 = ifcLine.Pnt.ConvertToMc() + ifcLine.Dir.ConvertToMc() * pTrim2.Value;

                // The converted infinite line is reused, and Set bounds it to the segment from p1
                // to p2.
                line.Set(p1, p2);

                return new Polyline3d(line);
            }

            if (ifcTrimmedCurve.BasisCurve is IIfcCircle)
            {
                // Parameter trims on a circle are angles in the model's angle unit, so they are
                // multiplied by the model factor to reach radians; 90 with a factor of π/180 gives
                // π/2. Point trims are instead turned into a parameter by ParamOf within a
                // tolerance of 0.001.
                var unitConversion = ifcTrimmedCurve.Model.ModelFactors.AngleToRadiansConversionFactor;
                var circArc = ((IIfcCircle)ifcTrimmedCurve.BasisCurve).ConvertToMc();

                var tol = new Tolerance(0.001);

                double v1;
                if (usePointTrim1)
                    v1 = circArc.ParamOf(ptTrim1.Value, tol);
                else
                    v1 = pTrim1.Value * unitConversion;

                double v2;
                if (usePointTrim2)
                    v2 = circArc.ParamOf(ptTrim2.Value, tol);
                else
                    v2 = pTrim2.Value * unitConversion;

                // When SenseAgreement is false, the curve runs opposite to the basis circle, so
                // start and end are swapped before SetAngles. Trims of 30° and 90° then give v1 =
                // π/2 and v2 = π/6.
                if (!ifcTrimmedCurve.SenseAgreement)
                    Swap(ref v1, ref v2);

                circArc.SetAngles(v1, v2);

                return new Polyline3d(circArc);
            }

            if (ifcTrimmedCurve.BasisCurve is IIfcEllipse)
            {
                var unitConversion = ifcTrimmedCurve.Model.ModelFactors.AngleToRadiansConversionFactor;
                // Same handling as the circle: ellipse parameters are also read as angles and
                // scaled by the model factor, and point trims go through ParamOf.
                var ellArc = ((IIfcEllipse)ifcTrimmedCurve.BasisCurve).ConvertToMc();

                var tol = new Tolerance(0.001);
                double v1;
                if (usePointTrim1)
                    v1 = ellArc.ParamOf(ptTrim1.Value, tol);
                else
                    v1 = pTrim1.Value * unitConversion;

                double v2;
                if (usePointTrim2)
                    v2 = ellArc.ParamOf(ptTrim2.Value, tol);
                else
                    v2 = pTrim2.Value * unitConversion;

                if (!ifcTrimmedCurve.SenseAgreement)
                    Swap(ref v1, ref v2);

                ellArc.SetAngles(v1, v2);

                return new Polyline3d(ellArc);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Конвертация коничеких кривых
        /// </summary>
        public static Curve3d ConvertToMc(this IIfcConic ifcConic)
        {
            // Any conic that is not an ellipse is cast straight to IIfcCircle, so a conic of
            // another kind throws InvalidCastException.
            if (ifcConic is IIfcEllipse)
                return ((IIfcEllipse)ifcConic).ConvertToMc();
            else
                return ((IIfcCircle)ifcConic).ConvertToMc();
        }

        public static EllipArc3d ConvertToMc(this IIfcEllipse ifcEllipse)
        {
            // The ellipse starts centred at the origin, with SemiAxis1 as the major radius and
            // SemiAxis2 as the minor. The placement's Lcs is applied first and its Translation
            // second.
            var csMc = ifcEllipse.Position.ConvertToMc();

            var mcEllipse = new EllipArc3d()
            {
                MajorRadius = ifcEllipse.SemiAxis1,
                MinorRadius = ifcEllipse.SemiAxis2,
            };

            mcEllipse.TransformBy(csMc.Lcs);
            mcEllipse.TranslateBy(csMc.Translation);

            return mcEllipse;
        }

        public static CircArc3d ConvertToMc(this IIfcCircle ifcCircle)
        {
            // Built like the ellipse: a circle of the given radius at the origin, then the
            // placement's Lcs, then its Translation.
            var csMc = ifcCircle.Position.ConvertToMc();

            var mcCircle = new CircArc3d()
            {
                Radius = ifcCircle.Radius,
            };

            mcCircle.TransformBy(csMc.Lcs);
            mcCircle.TranslateBy(csMc.Translation);

            return mcCircle;
        }

        #region БКР
        /// <summary>
        /// Конвертация ограниченных кривых
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcBoundedCurve ifcBoundedCurve)
        {
            // Dispatches on the bounded-curve kind, and a kind matched by no branch yields an
            // empty Polyline3d.
            if (ifcBoundedCurve is IIfcPolyline)
                return ((IIfcPolyline)ifcBoundedCurve).ConvertToMc();
            if (ifcBoundedCurve is IIfcTrimmedCurve)
                return ((IIfcTrimmedCurve)ifcBoundedCurve).ConvertToMc();
            if (ifcBoundedCurve is IIfcCompositeCurve)
                return (ifcBoundedCurve as IIfcCompositeCurve).ConvertToMc();
            if (ifcBoundedCurve is IIfcBSplineCurve)
                throw new NotImplementedException();

            return new Polyline3d();
        }

        /// <summary>
        /// Конвертация составных кривых
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcCompositeCurve ifcCompositeCurve)
        {
            var pl = new Polyline3d();

            // Each segment's ParentCurve goes through the general IIfcCurve overload, and its
            // pieces are appended one by one. Nested composite curves are therefore flattened into
            // one polyline.
            foreach (var compCrvSegmant in ifcCompositeCurve.Segments)
            {
                foreach (var crvSegment in compCrvSegmant.ParentCurve.ConvertToMc().Segments)
                    pl.AddSegmentWithScalingConnection(crvSegment);
            }

            // Unless the last segment is marked DISCONTINUOUS, the curve is treated as returning
            // to its start. The first point is appended when the last one differs from it.
            if (ifcCompositeCurve.Segments.Count > 0 &&
                ifcCompositeCurve.Segments.Last().Transition != IfcTransitionCode.DISCONTINUOUS)
            {
                if (!pl.Points.First().IsEqualTo(pl.Points.Last()))
                    pl.Points.Add(pl.Points.First());
            }

            // Only a true ClosedCurve marks the polyline closed, even when its ends already meet.
            if (ifcCompositeCurve.ClosedCurve == true)
                pl.SetClosed(true);

            // Optimize runs last, after any closing point has been added.
            pl.Optimize();

            return pl;
        }

        /// <summary>
        /// Конвертация кривой дополнительной к заданной
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcOffsetCurve2D curve)
        {
            throw new NotImplementedException();
        }

        public static Polyline3d ConvertToMc(this IIfcOffsetCurve3D curve)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Конвертация кривых
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcCurve ifcCurve)
        {
            // An unbounded IfcLine becomes a one-segment polyline holding the infinite line, and a
            // conic becomes its full circle or ellipse. Kinds not matched give an empty polyline.
            if (ifcCurve is IfcLine)
                return new Polyline3d(((IfcLine)ifcCurve).ConvertToMc());
            if (ifcCurve is IIfcBoundedCurve)
                return ((IIfcBoundedCurve)ifcCurve).ConvertToMc();
            if (ifcCurve is IIfcConic)
                return new Polyline3d((ifcCurve as IIfcConic).ConvertToMc());
            if (ifcCurve is IIfcOffsetCurve3D)
                return (ifcCurve as IIfcOffsetCurve3D).ConvertToMc();
            if (ifcCurve is IIfcOffsetCurve2D)
                return (ifcCurve as IIfcOffsetCurve2D).ConvertToMc();

            return new Polyline3d();
        }
        #endregion

        /// <summary>
        /// Конвертация поверхнстей
        /// </summary>
        public static SurfaceEnt3d ConvertToMc(this IIfcSurfaceOrFaceSurface ifcSurface)
        {
            if (ifcSurface is IIfcSurface)
                throw new NotImplementedException();
            if (ifcSurface is IIfcFaceSurface)
                throw new NotImplementedException();
            if (ifcSurface is IIfcFaceBasedSurfaceModel)
                throw new NotImplementedException();

            return null;
        }


        /// <summary>
        /// Конвертация трансформационного преобразования
        /// </summary>
        public static Matrix3d ConvertToMc(this IIfcCartesianTransformationOperator operation)
        {
            // The displacement moves by LocalOrigin taken as a vector.
            Matrix3d m = Matrix3d.Displacement(operation.LocalOrigin.ConvertToMc().GetAsVector());

            // Scl is the scale on all three axes unless a non-uniform operator overrides Y, or Y
            // and Z.
            double mScaleX = operation.Scl;
            double mScaleY = operation.Scl;
            double mScaleZ = operation.Scl;
            Vector3d baseAxis1 = operation.Axis1 != null ? operation.Axis1.ConvertToMc() : Vector3d.XAxis;
            Vector3d baseAxis2 = operation.Axis2 != null ? operation.Axis2.ConvertToMc() : Vector3d.YAxis;
            // The third axis stays the world Z unless a 3D operator gives Axis3.
            Vector3d baseAxis3 = (operation as IIfcCartesianTransformationOperator3D)?.Axis3 != null
                ? (operation as IIfcCartesianTransformationOperator3D).Axis3.ConvertToMc() : Vector3d.ZAxis;

            // The 2D non-uniform operator changes only the Y scale, and Z keeps Scl.
            if (operation is IIfcCartesianTransformationOperator2DnonUniform)
                mScaleY = (operation is IIfcCartesianTransformationOperator2DnonUniform) ? (operation as IIfcCartesianTransformationOperator2DnonUniform).Scl2 : mScaleY;

            else if (operation is IIfcCartesianTransformationOperator3DnonUniform)
            {
                mScaleY = (operation as IIfcCartesianTransformationOperator3DnonUniform).Scl2;
                mScaleZ = (operation is IIfcCartesianTransformationOperator3DnonUniform)
                    ? (operation as IIfcCartesianTransformationOperator3DnonUniform).Scl3 : mScaleZ;
                var trans3dNonUnf = operation as IIfcCartesianTransformationOperator3DnonUniform;

                // For the 3D non-uniform operator, a given Axis3 replaces the third axis.
                if (trans3dNonUnf.Axis3 != null)
                {
                    baseAxis3 = trans3dNonUnf.Axis3.ConvertToMc();
                }
            }
            // With Scl = 2, default axes and LocalOrigin (1, 0, 0), the point (1, 1, 0) is scaled
            // to (2, 2, 0) and then moved to (3, 2, 0).
            Matrix3d mScale = new Matrix3d(new double[] {
                    mScaleX, 0, 0, 0,
                    0, mScaleY, 0, 0,
                    0, 0, mScaleZ, 0,
                    0, 0, 0, 1});
            // Each axis is laid out down one column of the array, so world X, Y and Z are sent to
            // Axis1, Axis2 and the third axis.
            Matrix3d mAxes = new Matrix3d(new double[] {
                    baseAxis1.X, baseAxis2.X, baseAxis3.X, 0,
                    baseAxis1.Y, baseAxis2.Y, baseAxis3.Y, 0,
                    baseAxis1.Z, baseAxis2.Z, baseAxis3.Z, 0,
                    0, 0, 0, 1});
            // The order is displacement, then axes, then scale. Post-multiplying means a point is
            // first scaled, then turned into the axis frame, then moved to LocalOrigin.
            return m.PostMultiplyBy(mAxes).PostMultiplyBy(mScale);
        }

        /// <summary>
        /// Конвертация вершины
        /// </summary>
        public static Point3d ConvertToMc(this IIfcVertexPoint ifcVertex)
        {
            // VertexGeometry is an IfcPoint, so this goes through the point dispatcher.
            return ifcVertex.VertexGeometry.ConvertToMc();
        }

        public static Point3d ConvertToMc(this IIfcVertex ifcVertex)
        {
            // Vertices other than vertex points give the origin.
            if (ifcVertex is IIfcVertexPoint)
                return (ifcVertex as IIfcVertexPoint).ConvertToMc();

            return new Point3d();
        }

        public static Polyline3d ConvertToMc(this IIfcVertexLoop ifcLoop)
        {
            // A vertex loop becomes a single-point polyline marked closed.
            var polyline = new Polyline3d(new List<Point3d> { ifcLoop.LoopVertex.ConvertToMc() });
            polyline.SetClosed(true);

            return polyline;
        }

        public static Polyline3d ConvertToMc(this IIfcEdgeLoop ifcLoop)
        {
            var ptList = new List<Point3d>();

            // Only each edge's start is taken. Edges A→B, B→C and C→A give A, B, C, and closing
            // the polyline restores the last edge.
            foreach (var edgePt in ifcLoop.EdgeList)
            {
                ptList.Add(edgePt.EdgeStart.ConvertToMc());
            }

            var polyline = new Polyline3d(ptList);
            polyline.SetClosed(true);

            return polyline;
        }

        public static Polyline3d ConvertToMc(this IIfcPolyLoop ifcLoop)
        {
            var ptList = new List<Point3d>();

            // The polygon's points are taken in order, and the closing side from the last point
            // back to the first comes from SetClosed.
            foreach (var ifcPt in ifcLoop.Polygon)
            {
                ptList.Add(ifcPt.ConvertToMc());
            }

            var polyline = new Polyline3d(ptList);
            polyline.SetClosed(true);

            return polyline;
        }

        /// <summary>
        /// Конвертация контурных линий
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcLoop ifcLoop)
        {
            // A null loop gives null, and loop kinds are then tested in turn.
            if (ifcLoop == null) return null;

            if (ifcLoop is IIfcVertexLoop)
                return (ifcLoop as IIfcVertexLoop).ConvertToMc();

            if (ifcLoop is IIfcEdgeLoop)
                return (ifcLoop as IIfcEdgeLoop).ConvertToMc();

            if (ifcLoop is IIfcPolyLoop)
                return (ifcLoop as IIfcPolyLoop).ConvertToMc();

            throw new NotImplementedException();
        }

        /// <summary>
        /// Конвертация границ
        /// </summary>
        public static Polyline3d ConvertToMc(this IIfcFaceBound ifcBound)
        {
            return ifcBound.Bound.ConvertToMc();
        }

        public static Contour ConvertToMcContour(this IIfcFace ifcFace)
        {
            // A null face gives null.
            if (ifcFace == null) return null;

            var boundsList = ifcFace.Bounds.ToList();
            // A single bound becomes the outer contour, whatever its type.
            if (boundsList.Count == 1)
                return new Contour(boundsList.Single().ConvertToMc());

            // The outer bound is the first one typed IIfcFaceOuterBound, or the last bound when
            // none is. An empty Bounds set makes Last throw InvalidOperationException.
            var outerBound = boundsList.FirstOrDefault(b => b is IIfcFaceOuterBound) ?? boundsList.Last();
            boundsList.Remove(outerBound); //Чтобы не дублировать его в полилиниях внутренних границ и вложенных элементах

            var polyline = outerBound.ConvertToMc();
            // Select is deferred, so the inner bounds are converted when the sequence is
            // enumerated, not here.
            var innerPolylines = boundsList.Select(bound => (bound.ConvertToMc()));

            return new Contour(polyline, innerPolylines);
        }

        /// <summary>
        /// Конвертация точек
        /// </summary>
        public static Point3d ConvertToMc(this IXbimVertex xbimVertex3d)
        {
            return new Point3d(xbimVertex3d.VertexGeometry.X, xbimVertex3d.VertexGeometry.Y, xbimVertex3d.VertexGeometry.Z);
        }

        public static IEnumerable<Point3d> ConvertToMc(this IXbimWire xbimBoundary)
        {
            // Deferred as well: vertices are converted each time the returned sequence is
            // enumerated.
            return xbimBoundary.Vertices.Select(a => a.ConvertToMc());
        }

        public static Vector3d ConvertToMc(this IVector3D xbimVector)
        {
            // A vector that reports itself invalid gives default(Vector3d).
            if (xbimVector.IsInvalid())
                return default;

            return new Vector3d(xbimVector.X, xbimVector.Y, xbimVector.Z);
        }

        /// <summary>
        /// Конвертация граней
        /// </summary>
        public static Contour ConvertToMc(this IXbimFace xbimFace)
        {
            IEnumerable<Point3d> outerWire;
            if (xbimFace.OuterBound != null)
            {
                // The outer wire stays a deferred vertex sequence until ToList materialises it
                // below.
                outerWire = xbimFace.OuterBound.ConvertToMc();
            }
            else
            {
                throw new NotImplementedException("Поддержка xbimFace без контура, помеченного внешним, не реализована.");
            }

            var innerWiresList = new List<IEnumerable<Point3d>>();

            foreach (var innerBound in xbimFace.InnerBounds)
            {
                innerWiresList.Add(innerBound.ConvertToMc());
            }

            // The outer wire and each inner wire become closed polylines, so the first point need
            // not be repeated at the end.
            var polyline = new Polyline3d(outerWire.ToList());
            polyline.SetClosed(true);
            var mcInnerContours = new List<Polyline3d>();

            foreach (var innerWire in innerWiresList)
            {
                var innerContour = new Polyline3d(innerWire.ToList());
                innerContour.SetClosed(true);
                mcInnerContours.Add(innerContour);
            }

            return new Contour(polyline, mcInnerContours);
        }

        /// <summary>
        /// Конвертация поверхностей ограниченных гранями
        /// </summary>
        public static IEnumerable<Contour> ConvertToMc(this IXbimShell xbimFaceBasedModel)
        {
            var contours = new List<Contour>();

            // One contour per face, in the order Faces yields them.
            foreach (var xbimFace in xbimFaceBasedModel.Faces)
            {
                contours.Add(xbimFace.ConvertToMc());
            }

            return contours;
        }

        /// <summary>
        /// Конвертация тела ограниченного гранями
        /// </summary>
        public static IEnumerable<Contour> ConvertToMc(this IXbimSolid xbimFaceBasedModel)
        {
            var contours = new List<Contour>();

            // Same as for a shell: one contour per face, in the order Faces yields them.
            foreach (var xbimFace in xbimFaceBasedModel.Faces)
            {
                contours.Add(xbimFace.ConvertToMc());
            }

            return contours;
        }

        /// <summary>
        /// Конвертация bounding-box-а
        /// </summary>
        public static BoundBlock ConvertToMc(this XbimRect3D xBox)
        {
            // Min and Max are sorted per axis, so each extent is non-negative. The block starts at
            // Location with one extent along each world axis. A box with Min (0, 0, 0) and Max (2,
            // 3, 4) gives edges 2, 3 and 4.
            var min = new Point3d(Math.Min(xBox.Min.X, xBox.Max.X), Math.Min(xBox.Min.Y, xBox.Max.Y), Math.Min(xBox.Min.Z, xBox.Max.Z));
            var max = new Point3d(Math.Max(xBox.Min.X, xBox.Max.X), Math.Max(xBox.Min.Y, xBox.Max.Y), Math.Max(xBox.Min.Z, xBox.Max.Z));
            var blk = new BoundBlock(xBox.Location.ConvertToMc(), new Vector3d(max.X - min.X, 0, 0), new Vector3d(0, max.Y - min.Y, 0), new Vector3d(0, 0, max.Z - min.Z));

            return blk;
        }

        /// <summary>
        /// Конвертация локализации
        /// </summary>
        public static Location ConvertToLocation(this XbimMatrix3D m)
        {
            // The 3×3 part of the xbim matrix is transposed into Lcs, so what xbim holds in rows
            // sits in columns here, and M44 keeps its place. Translation stays out of Lcs and is
            // stored as Origin instead.
            var loc = new Location();
            loc.Lcs = new Matrix3d(new double[] 
            {
                m.M11, m.M21, m.M31, 0,
                m.M12, m.M22, m.M32, 0,
                m.M13, m.M23, m.M33, 0,
                0, 0, 0, m.M44,
            });
            loc.Origin = m.Translation.ConvertToMc().ToPoint3d();

            return loc;
        }

        /// <summary>
        /// Конвертация матрицы
        /// </summary>
        public static Matrix3d ConvertToMc(this XbimMatrix3D m)
        {
            // Same transposition over the whole 4×4. OffsetX, OffsetY and OffsetZ move into the
            // last column, and M14, M24 and M34 into the last row.
            return new Matrix3d(new double[]
            {
                m.M11, m.M21, m.M31, m.OffsetX,
                m.M12, m.M22, m.M32, m.OffsetY,
                m.M13, m.M23, m.M33, m.OffsetZ,
                m.M14, m.M24, m.M34, m.M44,
            });
        }

        /// <summary>
        /// Конвертация выдавленного тела
        /// </summary>
        public static ExtrudedArea ConvertToMc(this IIfcExtrudedAreaSolid ifc)
        {
            // A null solid gives null.
            if (ifc == null) return null;

            // The raw SweptArea is kept next to its contour from Profile.GetContour. A null
            // Position gives a null Location through the 3D placement overload.
            var extrArea = new ExtrudedArea()
            {
                SweptArea = ifc.SweptArea,
                Contour = Profile.GetContour(ifc.SweptArea),
                ExtrusionDirection = ifc.ExtrudedDirection.ConvertToMc(),
                ExtrusionDepth = ifc.Depth,
                Location = ifc.Position.ConvertToMc(),
            };

            return extrArea;
        }
        public static Pelvira.Geometry.Mesh[] ConvertToMc(this MeshGeometry3D mediaMesh)
        {
            // With this setting, n comes out as 1, so one mesh is built.
            const int Feature_MeshBackFaceCull_Disabled = 0;
            int backfaceCullMethod = Feature_MeshBackFaceCull_Disabled;

            Point3D point3d;
            System.Windows.Media.Media3D.Vector3D vector3d;

            // Get a list of 3dpoints for the mesh
            int pointsCount = 0;
            Pelvira.Geometry.Point3d[] pointArray1 = null;
            // Positions are copied in order, so the triangle indices still refer to the same
            // points.
            Point3DCollection points = mediaMesh.Positions;
            pointsCount = points.Count;
            pointArray1 = new Pelvira.Geometry.Point3d[pointsCount];

            for (int i = 0; i < pointsCount; i++)
            {
                point3d = points[i];
                pointArray1[i] = new Pelvira.Geometry.Point3d(point3d.X, point3d.Y, point3d.Z);
            }

            // Get a list of normals
            Pelvira.Geometry.Vector3d[] normalArray = null;
            // Normals are copied as given, and their count can differ from the count of positions,
            // including zero.
            Vector3DCollection normalCollection = mediaMesh.Normals;
            int normalCount = normalCollection.Count;
            normalArray = new Pelvira.Geometry.Vector3d[normalCount];

            for (int i = 0; i < normalCount; i++)
            {
                vector3d = normalCollection[i];
                normalArray[i] = new Pelvira.Geometry.Vector3d(vector3d.X, vector3d.Y, vector3d.Z);
            }
            int n = backfaceCullMethod != Feature_MeshBackFaceCull_Disabled ? 2 : 1;
            Pelvira.Geometry.Mesh[] mcMesh = new Pelvira.Geometry.Mesh[n];
            for (int nk = 0; nk < n; nk++)
            {
                int[] intArray = null;

                System.Windows.Media.Int32Collection triangleCollection = mediaMesh.TriangleIndices;
                int triangleCount = triangleCollection.Count;
                int mvNum = triangleCount / 3;
                // Each triangle is stored as its vertex count 3 followed by its three indices, so
                // the array holds triangleCount + triangleCount / 3 entries. Indices (0, 1, 2, 2,
                // 1, 3) become 3, 0, 1, 2, 3, 2, 1, 3.
                intArray = new int[triangleCount + mvNum];

                for (int j = 0, k = 0; j < triangleCount; j += 3, k += 4)
                {
                    intArray[k] = 3;
                    intArray[k + 1] = triangleCollection[j];
                    if (nk == 0)
                    {
                        intArray[k + 2] = triangleCollection[j + 1];
                        intArray[k + 3] = triangleCollection[j + 2];
                    }
                    else
                    {
                        intArray[k + 2] = triangleCollection[j + 2];
                        intArray[k + 3] = triangleCollection[j + 1];
                    }
                }
                mcMesh[nk] = new Pelvira.Geometry.Mesh();
                // If InitAsShell reports failure, an empty array is returned instead of a partial
                // result.
                if (!mcMesh[nk].InitAsShell(pointArray1, normalArray, intArray)) { return new Pelvira.Geometry.Mesh[0]; }
            }
            return mcMesh;
        }
    }
}
#pragma warning restore 612
