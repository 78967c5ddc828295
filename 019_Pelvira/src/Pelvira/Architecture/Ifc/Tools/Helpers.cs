/*
 * Geometry and material helpers for IFC conversion: a one-layer default material set and a test
 * that recognises it, arc bulge from sweep angles, flattening of contours into polylines with
 * near-circular elliptic arcs replaced by circular ones, and planar angle conversions.
 * Get2DCoord(Contour) runs SimplifyEllipseSegments on every loop, and GetBulge on a CircArc3d
 * defers to the angle-based overload.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace Pelvira.Architecture.Ifc.Tools
{
    using LorreVan;
    using Pelvira.Geometry;
    using Pelvira.Bim;

    internal static class Helpers
    {
        public static MaterialLayerSet GetDefaultMaterialLayerSet(double thickness)
        {
            return new MaterialLayerSet(new MaterialLayer(thickness, null, MaterialLayerType.Solid), null);
        }

        /// <summary>
        /// Recognises the shape GetDefaultMaterialLayerSet builds: exactly one layer with no name,
        /// no material and not air; thickness is not checked, so any single unnamed, materialless,
        /// non-air layer counts as default.
        /// </summary>
        public static bool IsDefaultMaterialLayerSet(MaterialLayerSet materials)
        {
            if (materials.Count() != 1)
                return false;
            var materialLayer = materials.First();
            if (materialLayer.Name != null)
                return false;
            if (materialLayer.Material != null)
                return false;
            if (materialLayer.IsAir != false)
                return false;
            return true;
        }

        /// <summary>
        /// Bulge is the tangent of a quarter of the sweep, signed by the normal: start 0 and end
        /// π/2 give sweep π/2 and tan(π/8) ≈ 0.414, positive when Normal.Z &gt; 0 and negative
        /// otherwise, including Z = 0.
        /// </summary>
        public static double GetBulge(double startAng, double endAng, Vector3d arcNormal)
        {
            var ang = endAng - startAng;

            // A negative difference wraps once by 2π, so start 3π/2 and end π/2 give sweep π and
            // bulge ±1.
            if (ang < 0.0)
                ang = ang + 2.0 * System.Math.PI;

            if (ang > 2.0 * System.Math.PI)
                ang = ang - 2.0 * System.Math.PI;

            ang = ang / 4.0;

            ang = System.Math.Tan(ang);

            if (arcNormal.Z > 0.0)
                return ang;
            else
                return -ang;
        }
        public static double GetBulge(this CircArc3d arc)
        {
            if (arc == null)
                return 0.0;

            return GetBulge(arc.StartAng, arc.EndAng, arc.Normal);
        }

        /// <summary>
        /// Each loop is projected along -Z onto a default Plane3d; a projection that is not a
        /// Curve3d becomes a null polyline, which SimplifyEllipseSegments passes on as null.
        /// </summary>
        public static LocationLoops Get2DCoord(Contour contour)
        {
            var plane = new Plane3d();
            var vect = new Vector3d(0.0, 0.0, -1.0);

            var projOuter = contour.Outer.Project(plane, vect, Tolerance.Global);

            Curve3d curveOuter = projOuter as Curve3d;
            Polyline3d polyOuter = (curveOuter == null) ? null : new Polyline3d(curveOuter);
            polyOuter = polyOuter.SimplifyEllipseSegments();

            var polyInners = new List<Polyline3d>();
            foreach (var loop in contour.Inner)
            {
                var projInner = loop.Project(plane, vect, Tolerance.Global);
                Curve3d curveInner = projInner as Curve3d;
                Polyline3d polyInner = (curveInner == null) ? null : new Polyline3d(curveInner);
                polyInner = polyInner.SimplifyEllipseSegments();
                polyInners.Add(polyInner);
            }

            return new LocationLoops(polyOuter, polyInners);
        }

        /// <summary>
        /// Returns a new polyline or null: a first pass looks for an elliptic arc whose radii
        /// Util.FEQ treats as equal, and when there is none the input is only cloned.
        /// </summary>
        public static Polyline3d SimplifyEllipseSegments(this Polyline3d pline)
        {
            if (pline == null)
                return null;
            
            bool simplificationNecessary = false;
            foreach (var curve in pline.Segments)
            {
                var ellArc = (curve as EllipArc3d);
                if (ellArc != null && Util.FEQ(ellArc.MajorRadius, ellArc.MinorRadius))
                {
                    simplificationNecessary = true;
                    break;
                }
            }
            
            if (!simplificationNecessary)
                return (Polyline3d)pline.Clone();

            // The rebuild turns each such arc into a CircArc3d with the same centre, normal, major
            // axis, radius and angles, and clones every other segment, keeping their order.
            var simplifiedPline = new Polyline3d();
            foreach (var curve in pline.Segments)
            {
                Curve3d simplifiedCurve = null;
                var ellArc = (curve as EllipArc3d);
                if (ellArc != null && Util.FEQ(ellArc.MajorRadius, ellArc.MinorRadius))
                {
                    simplifiedCurve = new CircArc3d(
                        ellArc.Center, ellArc.Normal, ellArc.MajorAxis, ellArc.MajorRadius, ellArc.StartAng, ellArc.EndAng);
                }

                if (simplifiedCurve == null)
                    simplifiedCurve = (Curve3d)curve.Clone();
                simplifiedPline.Segments.AddCurve(simplifiedCurve);
            }
            return simplifiedPline;
        }

        public static Point3d Get2DCoord(this Point3d p)
        {
            return new Point3d(p.X, p.Y, 0.0);
        }

        public static double GetRadianAngle(this Vector3d v)
        {
            // Atan2 yields a value in (-π, π]; adding 2π to negatives moves it into [0, 2π), e.g.
            // vector (0, -1) gives -π/2, then 3π/2.
            var radianAngle = System.Math.Atan2(v.Y, v.X);
            var full_angle = 2 * System.Math.PI;
            if (radianAngle < 0.0)
                radianAngle += full_angle;

            return radianAngle;
        }

        public static double GetDegreeAngle(this Vector3d v)
        {
            return Util.RtoA(GetRadianAngle(v));
        }

        /// <summary>
        /// Unit vector in the XY plane for an angle measured from the X axis.
        /// </summary>
        internal static Vector3d RadianToVector(this double radianAngle)
        {
            return new Vector3d(System.Math.Cos(radianAngle), System.Math.Sin(radianAngle), 0);
        }
    }
}
