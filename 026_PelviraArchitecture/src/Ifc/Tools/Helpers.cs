/*
 * Geometry and material helpers for IFC conversion: a one-layer default material set and its test,
 * arc bulge values, and flattening of contours and points to Z = 0. They also replace circular
 * ellipse segments with circular arcs and convert between vectors and angles.
 */
using System;
using Pelvira.Geometry;
using Pelvira.Symbols;
using LorreVan;
using System.Linq;
using System.Collections.Generic;


namespace Pelvira.Architecture.Ifc.Tools
{
    internal static class Helpers
    {
        public static MaterialLayerSet GetDefaultMaterialLayerSet(double thickness)
        {
            return new MaterialLayerSet(new LorreVan.MaterialLayer(thickness));
        }

        /// <summary>
        /// A set counts as default only when it holds exactly one layer that has no name, no
        /// material and the NotAir type.
        /// </summary>
        public static bool IsDefaultMaterialLayerSet(MaterialLayerSet materials)
        {
            if (Enumerable.Count<LorreVan.MaterialLayer>(materials) != 1) return false;

            var materialLayer = Enumerable.First<LorreVan.MaterialLayer>(materials);
            if (materialLayer.Name != null) return false;
            if (materialLayer.Material != null) return false;
            if (materialLayer.IsAir != MaterialLayerType.NotAir) return false;

            return true;
        }

        /// <summary>
        /// The bulge is the tangent of a quarter of the swept angle, signed by the Z of the arc
        /// normal. Example: start 0 and end π/2 with normal Z &gt; 0 give tan(π/8) ≈ 0.414; with
        /// normal Z ≤ 0 the result is -0.414.
        /// </summary>
        public static double GetBulge(double startAng, double endAng, Vector3d arcNormal)
        {
            // Bulge - форматирование дуги в AutoCAD.
            // Синус половины размера угла дуги, деленый на косинус той же половины размера угла дуги.
            // Положительные значения булджа указывают против часовой стрелки, отрицательные – по часовой стрелке (относительно оси Z).
            double ang = endAng - startAng;
            // A negative sweep is wrapped by one turn, so an arc from 3π/2 to π/2 sweeps π and
            // gets bulge tan(π/4) = 1.
            if (ang < 0)
            {
                ang += 2 * Math.PI;
            }
            if (ang > 2 * Math.PI)
            {
                ang -= 2 * Math.PI;
            }
            ang *= 0.25; // внешний и внутренний геометрический угол деленые на 2
            ang = Math.Tan(ang);
            if (arcNormal.Z > 0) return ang;
            else return -ang;
        }

        public static double GetBulge(this CircArc3d arc)
        {
            if (arc == null)
                return 0;

            return GetBulge(arc.StartAng, arc.EndAng, arc.Normal);
        }

        /// <summary>
        /// Projects the outer loop and every inner loop along -Z onto a default-constructed plane,
        /// turns each into a polyline and simplifies its ellipse segments. A loop whose projection
        /// is not a Curve3d becomes a null entry.
        /// </summary>
        public static LocationLoops Get2DCoord(this Contour contour)
        {
            var plane = new Plane3d();
            var viewDir = new Vector3d(0, 0, -1);
            var outerEntity = contour.Outer.Project(plane, viewDir, Tolerance.Global) as Curve3d;
            var outerPolyline = outerEntity == null ? null : new Polyline3d(outerEntity);
            outerPolyline = outerPolyline.SimplifyEllipseSegments();

            var inners = new List<Polyline3d>();
            foreach (var inner in contour.Inner)
            {
                var innerEntity = inner.Project(plane, viewDir, Tolerance.Global) as Curve3d;
                var innerPolyline = innerEntity == null ? null : new Polyline3d(innerEntity);
                innerPolyline = innerPolyline.SimplifyEllipseSegments();

                inners.Add(innerPolyline);
            }

            return new Pelvira.Geometry.LocationLoops(outerPolyline, inners);
        }

        public static Polyline3d SimplifyEllipseSegments(this Polyline3d pline)
        {
            if (pline == null)
                return null;

            var withEllipseSegments = false;
            foreach (var segment in pline.Segments)
            {
                var ellipSegment = segment as EllipArc3d;
                // Only ellipse arcs whose major and minor radii are equal within Util.FEQ qualify,
                // since they are circles in ellipse form.
                if (ellipSegment != null && Util.FEQ(ellipSegment.MajorRadius, ellipSegment.MinorRadius))
                {
                    withEllipseSegments = true;
                    break;
                }
            }

            // With no qualifying segment the polyline is cloned, so non-null input always yields a
            // new polyline and never the input itself.
            if (!withEllipseSegments)
                return (Polyline3d)pline.Clone();
            
            var result = new Polyline3d();
            foreach (var segment in pline.Segments)
            {
                Curve3d newSegment = null;
                var ellipSegment = segment as EllipArc3d;
                if (ellipSegment != null && Util.FEQ(ellipSegment.MajorRadius, ellipSegment.MinorRadius))
                {
                    // The circular arc is built from the ellipse's center, normal, major axis,
                    // radius and start and end angles.
                    newSegment = new CircArc3d(ellipSegment.Center, ellipSegment.Normal, ellipSegment.MajorAxis, ellipSegment.MajorRadius, ellipSegment.StartAng, ellipSegment.EndAng);
                }

                if (newSegment == null)
                    newSegment = (Curve3d)segment.Clone();

                result.Segments.AddCurve(newSegment);
            }
            
            return result;
        }

        public static Point3d Get2DCoord(this Point3d p)
        {
            return new Point3d(p.X, p.Y, 0);
        }

        /// <summary>
        /// Atan2 returns values in (-π, π], and negative values are shifted by one turn, so the
        /// result lies in [0, 2π). Example: (0, -1) gives 3π/2.
        /// </summary>
        public static double GetRadianAngle(this Vector3d v)
        {
            var angle = Math.Atan2(v.Y, v.X);
            const double twoPi = 2 * Math.PI;
            if (angle < 0)
                angle += twoPi;
            return angle;
        }

        public static double GetDegreeAngle(this Vector3d v)
        {
            var radianAngle = v.GetRadianAngle();
            return Util.RtoA(radianAngle);
        }

        /// <summary>
        /// Builds a unit vector in the XY-plane that points along the angle, the inverse of
        /// GetRadianAngle.
        /// </summary>
        internal static Vector3d RadianToVector(this double radianAngle)
        {
            return new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
        }
    }
}
