using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.ViewModels;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Class Extensions.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// To the GUID.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>Guid.</returns>
        public static Guid ToGuid(this string str)
        {
            try
            {
                // Any null or malformed string gives Guid.Empty instead of throwing, so Guid.Empty
                // also stands for "unparsable".
                return new Guid(str);

            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Copies the and extend by.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <param name="addition">The addition.</param>
        /// <returns>T[].</returns>
        public static T[] CopyAndExtendBy<T>(this T[] source, T[] addition)
        {
            // The sources stay unchanged; the result is a new array, e.g. lengths 3 and 2 give 5
            // elements.
            var target = new T[source.Length + addition.Length];
            source.CopyTo(target, 0);
            addition.CopyTo(target, source.Length);

            return target;
        }

        /// <summary>
        /// Copies the and extend by.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <param name="addition">The addition.</param>
        /// <returns>System.Collections.Generic.List&lt;T&gt;.</returns>
        public static List<T> CopyAndExtendBy<T>(this List<T> source, IEnumerable<T> addition)
        {
            // Count() enumerates the addition once and AddRange enumerates it again, so a lazy
            // sequence runs twice.
            var target = new List<T>((source.Count + addition.Count()));
            target.AddRange(source);
            target.AddRange(addition);

            return target;
        }

        public static bool TryGetFirstClosestTo(this IEnumerable<Point3d> points, Curve3d targetCurve, out Point3d closestPoint)
        {
            closestPoint = Point3d.Origin;
            if (points.Any())
            {
                double minDistance = double.MaxValue;
                foreach (var point in points)
                {
                    // Strict less-than keeps the first point among equally close ones. Returns
                    // true for any non-empty input.
                    double dist = targetCurve.DistanceTo(point);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        closestPoint = point;
                    }
                }

                return true;
            }

            return false;
        }

        public static bool TryGetFirstClosestTo<T>(this IEnumerable<T> curves, Curve3d targetCurve, out T closestCurve)
               where T : Curve3d
        {
            closestCurve = default(T);
            if (curves.Any())
            {
                double minDistance = double.MaxValue;
                foreach (var curve in curves)
                {
                    // Same rule for curves: ties keep the earliest curve; an empty sequence gives
                    // false and default(T).
                    double dist = targetCurve.DistanceTo(curve);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        closestCurve = curve;
                    }
                }

                return true;
            }


            return false;
        }

        public static bool HasEnumFlags(this Enum enumVar, Enum flags)
        {
            if (enumVar == null)
            {
                ErrorManager.OutputMessage("An attempt to check that null enum variable has flags.");
                return false;
            }

            if (flags == null)
            {
                ErrorManager.OutputMessage(string.Format("An attempt to check that enum variable of type {0} has the null flag.", enumVar.GetType().Name));
                return false;
            }

            // Both values must be of the same enum type; a mismatch is reported and gives false
            // rather than throwing.
            if (enumVar.GetType() != flags.GetType())
            {
                ErrorManager.OutputMessage(string.Format(
                    "An attempt to check that enum variable of type {0} has the flag of a different enum type {1}",
                    enumVar.GetType().Name,
                    flags.GetType().Name));
                return false;
            }

            ulong uFlag = Convert.ToUInt64(flags);
            ulong ulValue = Convert.ToUInt64(enumVar);
            // True only if every bit of flags is set, e.g. ReadWrite holding Write. A zero flags
            // value always gives true.
            return (ulValue & uFlag) == uFlag;
        }

        /// <summary>
        /// Moves to first position.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="value">The value.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        public static List<string> MoveToFirstPosition(this List<string> list, string value)
        {
            if (list != null)
            {
                // Remove drops only the first match; later duplicates stay where they are. A
                // missing value leaves the list unchanged.
                var res = list.Remove(value);
                if (res)
                {
                    list.Insert(0, value);
                }
            }

            return list;
        }

        /// <summary>
        /// Projects to plane and transform to its cs.
        /// </summary>
        /// <param name="pline">The pline.</param>
        /// <param name="plane">The plane.</param>
        /// <returns>Polyline3d.</returns>
        public static Polyline3d ProjectToPlaneAndTransformToItsCs(this Polyline3d pline, Plane3d plane)
        {
            if (pline == null)
            {
                return null;
            }

            // The projection runs along world Z, not along the plane normal, and the result is
            // then mapped into the plane's own coordinates.
            var matrix = Matrix3d.WorldToPlane(plane);
            var newPolyline = pline.Project(plane, Vector3d.ZAxis, Tolerance.Global) as Polyline3d;
            if (newPolyline == null)
            {
                // Null is returned when the projection is not a Polyline3d, for example when it
                // collapses to another curve type.
                return null;
            }

            newPolyline = newPolyline.TransformBy(matrix) as Polyline3d;
            return newPolyline;
        }

        /// <summary>
        /// Determines whether the specified enumerable is empty.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable">The enumerable.</param>
        /// <returns><c>true</c> if the specified enumerable is empty; otherwise, <c>false</c>.</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            // A null sequence counts as empty.
            return enumerable == null || !enumerable.Any();
        }

        /// <summary>
        /// The number a text holds, read as Util.ToDoubleEx reads it (0 when it holds none).
        /// </summary>
        public static double ToDoubleEx(this string str)
        {
            return Util.ToDoubleEx(str);
        }

        /// <summary>
        /// Determines whether the specified curve is circle.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="circle">The circle.</param>
        /// <returns><c>true</c> if the specified curve is circle; otherwise, <c>false</c>.</returns>
        public static bool IsCircle(this Curve3d curve, out CircArc3d circle)
        {
            circle = null;

            var circleCandidate = curve as CircArc3d;
            if (circleCandidate != null && circleCandidate.IsClosed())
            {
                circle = circleCandidate;
                return true;
            }

            var polyline = curve as Polyline3d;
            // A closed polyline of exactly two arcs with equal radii counts as a circle, such as
            // two half-circles; only arc0's center and normal are used.
            if (polyline != null && polyline.Segments.Count == 2 && polyline.IsClosed())
            {
                var arc0 = polyline.Segments[0] as CircArc3d;
                var arc1 = polyline.Segments[1] as CircArc3d;
                if (arc0 != null && arc1 != null && Util.FEQ(arc0.Radius, arc1.Radius))
                {
                    circle = new CircArc3d(arc0.Center, arc0.Normal, arc0.Radius);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified curve is circ arc.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="circArc">The circ arc.</param>
        /// <returns><c>true</c> if the specified curve is circ arc; otherwise, <c>false</c>.</returns>
        public static bool IsCircArc(this Curve3d curve, out CircArc3d circArc)
        {
            circArc = null;

            var circleCandidate = curve as CircArc3d;
            // A closed CircArc3d is a full circle and is rejected here; IsCircle handles that
            // case.
            if (circleCandidate != null && !circleCandidate.IsClosed())
            {
                circArc = circleCandidate;
                return true;
            }

            var polyline = curve as Polyline3d;
            if (polyline != null && polyline.Segments.Count == 1 && !polyline.IsClosed())
            {
                circleCandidate = polyline.Segments[0] as CircArc3d;
                if (circleCandidate != null && !circleCandidate.IsClosed())
                {
                    // A new arc is built so that the caller does not hold the polyline's own
                    // segment.
                    circArc = new CircArc3d(circleCandidate.Center, circleCandidate.Normal, circleCandidate.RefVector, circleCandidate.Radius, circleCandidate.StartAng, circleCandidate.EndAng);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified curve is line seg.
        /// </summary>
        /// <param name="curve">The curve.</param>
        /// <param name="lineSeg">The line seg.</param>
        /// <returns><c>true</c> if the specified curve is line seg; otherwise, <c>false</c>.</returns>
        public static bool IsLineSeg(this Curve3d curve, out LineSeg3d lineSeg)
        {
            lineSeg = null;

            if (curve == null)
            {
                return false;
            }

            lineSeg = curve as LineSeg3d;
            if (lineSeg != null)
            {
                return true;
            }

            var polyline = curve as Polyline3d;
            if (polyline != null)
            {
                // Multi-segment polylines are not a line segment even when every segment is
                // collinear.
                if (polyline.Segments.Count != 1)
                {
                    return false;
                }

                lineSeg = polyline.Segments.Single() as LineSeg3d;

                return lineSeg != null;
            }

            return false;
        }

        /// <summary>
        /// Gets the bound block.
        /// </summary>
        /// <param name="locationLoops">The location loops.</param>
        /// <returns>BoundBlock.</returns>
        public static BoundBlock GetBoundBlock(this IEnumerable<LocationLoops> locationLoops)
        {
            var bboxes = new List<BoundBlock>();
            foreach (var locationLoop in locationLoops)
            {
                if (locationLoop != null)
                {
                    // Loops are measured in order; nulls are skipped, and the result is null when
                    // nothing remains.
                    bboxes.Add(locationLoop.GetBoundBlock());
                }
            }

            return bboxes.GetBoundBlock();
        }

        /// <summary>
        /// Gets the bound block.
        /// </summary>
        /// <param name="boundBlocks">The bound blocks.</param>
        /// <returns>BoundBlock.</returns>
        public static BoundBlock GetBoundBlock(this IEnumerable<BoundBlock> boundBlocks)
        {
            BoundBlock mergedBoundBlock = null;
            foreach (var boundBlock in boundBlocks)
            {
                if (boundBlock != null)
                {
                    if (mergedBoundBlock == null)
                    {
                        // The first non-null box is merged into directly, so the caller's first
                        // BoundBlock is changed in place.
                        mergedBoundBlock = boundBlock;
                    }
                    else
                    {
                        mergedBoundBlock.MergeWith(boundBlock);
                    }
                }
            }

            return mergedBoundBlock;
        }

        /// <summary>
        /// Adds the version.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="majorVersion">The major version.</param>
        /// <param name="minorVersion">The minor version.</param>
        public static void AddVersion(this McSerializationInfo info, int majorVersion, int minorVersion)
        {
            info.Add("MajorVersion", majorVersion);
            info.Add("MinorVersion", minorVersion);
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="majorVersion">The major version.</param>
        /// <param name="minorVersion">The minor version.</param>
        /// <returns><c>true</c> if both version values were read, <c>false</c> otherwise</returns>
        public static bool GetVersion(this McSerializationInfo info, out int majorVersion, out int minorVersion)
        {
            minorVersion = -1;
            // MinorVersion is read only if MajorVersion is found; otherwise it stays -1 and false
            // is returned.
            return info.GetValue("MajorVersion", out majorVersion)
                   && info.GetValue("MinorVersion", out minorVersion);
        }

        /// <summary>
        /// Adds the specified information.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info">The information.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public static void Add<T>(this McSerializationInfo info, string name, T? value) where T : struct
        {
            // A flag "Has"+name is stored beside the value; null writes default(T), e.g. 0 for
            // int, so both keys always exist.
            info.Add(String.Format("Has{0}", name), value.HasValue);
            info.Add(name, value.GetValueOrDefault());
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info">The information.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was read, <c>false</c> otherwise</returns>
        public static bool GetValue<T>(this McSerializationInfo info, string name, out T? value) where T : struct
        {
            bool hasValue;
            // Both keys must be present and the stored value must be a T before the flag is
            // trusted.
            if (!info.GetValue(String.Format("Has{0}", name), out hasValue))
            {
                value = null;
                return false;
            }

            object intermediate;
            if (!info.GetValue(name, out intermediate))
            {
                value = null;
                return false;
            }

            if (!(intermediate is T))
            {
                value = null;
                return false;
            }

            // A stored false flag yields null with success, even though a default value was
            // written.
            if (!hasValue)
            {
                value = null;
                return true;
            }

            value = (T)intermediate;
            return true;
        }
    }
}
