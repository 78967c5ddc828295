/*
 * Gathers independent, stateless extension helpers: array and list concatenation, nearest-item
 * search against a curve, and enum flag tests that report misuse through ErrorManager. Others
 * recognise circles, arcs and line segments, including ones wrapped in a polyline, and merge
 * bounding blocks. The rest read and write paired McSerializationInfo entries for versions and
 * nullable structs.
 */
namespace Pelvira.Architecture.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Pelvira.DatabaseServices;
    using Pelvira.Geometry;
    using Pelvira.Symbols;

    /// <summary>
    /// Содержитметоды расширения.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Расширяет массив T[] другим массивом.
        /// </summary>
        /// <returns>new T[].</returns>
        public static T[] CopyAndExtendBy<T>(this T[] source, T[] addition)
        {
            // Source items come first, then addition; e.g. [1,2] and [3] give [1,2,3]. A null
            // argument throws.
            T[] result = new T[source.Length + addition.Length];
            source.CopyTo(result, 0);
            addition.CopyTo(result, source.Length);

            return result;
        }

        /// <summary>
        /// Расширяет список T другой последовательностью.
        /// </summary>
        /// <returns>new list.</returns>
        public static List<T> CopyAndExtendBy<T>(this List<T> source, IEnumerable<T> addition)
        {
            // Capacity is presized from both counts, so addition is enumerated twice, once by
            // Count() and once by AddRange.
            List<T> result = new List<T>(source.Count + addition.Count());
            result.AddRange(source);
            result.AddRange(addition);

            return result;
        }

        public static bool TryGetFirstClosestTo(this IEnumerable<Point3d> points, Curve3d targetCurve, out Point3d closestPoint)
        {
            closestPoint = Point3d.Origin;
            // A linear scan keeps only strictly smaller distances, so on ties the earliest point
            // wins. An empty sequence returns false with closestPoint left at the origin.
            if (points.Any())
            {
                double minDistance = double.MaxValue;
                foreach (var point in points)
                {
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
            // Same scan as the point overload: ties keep the first curve, and empty input returns
            // false with a null result.
            closestCurve = default(T);
            if (curves.Any())
            {
                double minDistance = double.MaxValue;
                foreach (var curve in curves)
                {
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
            // Misuse (a null value, null flags, or mismatched enum types) is reported through
            // ErrorManager and answered with false instead of throwing.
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

            if (enumVar.GetType() != flags.GetType())
            {
                ErrorManager.OutputMessage(string.Format(
                    "An attempt to check that enum variable of type {0} has the flag of a different enum type {1}",
                    enumVar.GetType().Name,
                    flags.GetType().Name));
                return false;
            }

            // All requested bits must be set: value 0110 with flags 0100 gives 0110 & 0100 = 0100,
            // so true, while flags 1100 give 0100, so false. Flags of 0 always yield true.
            ulong uFlag = Convert.ToUInt64(flags);
            ulong ulValue = Convert.ToUInt64(enumVar);
            return (ulValue & uFlag) == uFlag;
        }

        public static List<string> MoveToFirstPosition(this List<string> list, string value)
        {
            // The list is changed in place and also returned, and only the first occurrence moves.
            // For example, [a,b,c] with c becomes [c,a,b]. A missing value leaves the list
            // unchanged.
            bool result = list.Remove(value);
            if (result)
            {
                list.Insert(0, value);
            }

            return list;
        }

        public static Polyline3d ProjectToPlaneAndTransformToItsCs(this Polyline3d pline, Plane3d plane)
        {
            // Projects along the world Z axis onto the plane, then maps the result into the
            // plane's own coordinates. Either step yields null if its result is not a Polyline3d.
            var matrix = Matrix3d.WorldToPlane(plane);
            var result = pline.Project(plane, Vector3d.ZAxis, Tolerance.Global) as Polyline3d;
            if (result == null)
                return null;

            result = result.TransformBy(matrix) as Polyline3d;
            return result;
        }

        /// <summary>
        /// Определяет, пуста ли последовательность перечислений.
        /// </summary>
        /// <typeparam name="T">Тип значения последовательности.</typeparam>
        /// <param name="enumerable">Последоватльность перечислений.</param>
        /// <returns>Возвращает истину, если последоватльность не содержит элементов; в противном случае возвращает ложь.</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            // A null sequence counts as empty rather than throwing.
            if (enumerable == null)
                return true;

            return !enumerable.Any();
        }

        /// <summary>
        /// Определяет, является ли кривая кольцом.
        /// </summary>
        /// <param name="curve">Кривая.</param>
        /// <param name="circle">Кольцо.</param>
        /// <returns>Истину, если кривая является кольцом; в противном случае ложь.</returns>
        public static bool IsCircle(this Curve3d curve, out CircArc3d circle)
        {
            circle = null;

            var circArc = curve as CircArc3d;
            // A closed CircArc3d is returned as is. A closed polyline of exactly two arcs whose
            // radii match by Util.FEQ is rebuilt as a full circle. Only the first arc's center,
            // normal and radius are used.
            if (circArc != null && circArc.IsClosed())
            {
                circle = circArc;
                return true;
            }

            var poly = curve as Polyline3d;
            if (poly != null && poly.Segments.Count == 2 && poly.IsClosed())
            {
                var arc1 = poly.Segments[0] as CircArc3d;
                var arc2 = poly.Segments[1] as CircArc3d;
                if (arc1 != null && arc2 != null && Util.FEQ(arc1.Radius, arc2.Radius))
                {
                    circle = new CircArc3d(arc1.Center, arc1.Normal, arc1.Radius);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Определяет, является ли кривая дугой.
        /// </summary>
        /// <param name="curve">Кривая.</param>
        /// <param name="circArc">Дуга.</param>
        /// <returns>Истину, если кривая является дугой; в противном случае ложь.</returns>
        public static bool IsCircArc(this Curve3d curve, out CircArc3d circArc)
        {
            circArc = null;

            var circle = curve as CircArc3d;
            // An open CircArc3d is returned itself. A one-segment open polyline holding an open
            // arc yields a new arc copied from that segment's center, normal, reference vector,
            // radius and angles.
            if (circle != null && !circle.IsClosed())
            {
                circArc = circle;
                return true;
            }

            var poly = curve as Polyline3d;
            if (poly != null && poly.Segments.Count == 1 && !poly.IsClosed())
            {
                circle = poly.Segments[0] as CircArc3d;
                if (circle != null && !circle.IsClosed())
                {
                    circArc = new CircArc3d(circle.Center, circle.Normal, circle.RefVector, circle.Radius, circle.StartAng, circle.EndAng);
                    return true;
                }
            }

            return false;
        }

        public static bool IsLineSeg(this Curve3d curve, out LineSeg3d lineSeg)
        {
            lineSeg = null;

            if (curve == null)
                return false;

            // A LineSeg3d is returned directly. A polyline qualifies only with exactly one segment
            // that is a line, and any other curve type gives false.
            lineSeg = curve as LineSeg3d;
            if (lineSeg != null)
                return true;

            var poly = curve as Polyline3d;
            if (poly != null)
            {
                if (poly.Segments.Count != 1)
                    return false;

                lineSeg = poly.Segments.Single() as LineSeg3d;
                return lineSeg != null;
            }

            return false;
        }

        public static BoundBlock GetBoundBlock(this IEnumerable<LocationLoops> locationLoops)
        {
            // Null loops are skipped, and the remaining blocks are merged by the overload below.
            List<BoundBlock> contourBoundBlocks = new List<BoundBlock>();
            foreach (var shapeContour in locationLoops)
            {
                if (shapeContour != null)
                {
                    contourBoundBlocks.Add(shapeContour.GetBoundBlock());
                }
            }

            return GetBoundBlock(contourBoundBlocks);
        }

        public static BoundBlock GetBoundBlock(this IEnumerable<BoundBlock> boundBlocks)
        {
            BoundBlock result = null;
            foreach (var boundBlock in boundBlocks)
            {
                if (boundBlock != null)
                {
                    // The first non-null block itself becomes the result, and each later one is
                    // passed to its MergeWith. Empty or all-null input returns null.
                    if (result == null)
                    {
                        result = boundBlock;
                    }
                    else
                    {
                        result.MergeWith(boundBlock);
                    }
                }
            }

            return result;
        }

        public static void AddVersion(this McSerializationInfo info, int majorVersion, int minorVersion)
        {
            // The version is stored as two integer entries under fixed keys, which GetVersion
            // reads back.
            info.Add("MajorVersion", majorVersion);
            info.Add("MinorVersion", minorVersion);
        }

        public static bool GetVersion(this McSerializationInfo info, out int majorVersion, out int minorVersion)
        {
            // minorVersion is preset to -1 because && skips its read when the major entry is
            // missing, and out parameters must still be assigned.
            minorVersion = -1;
            return info.GetValue("MajorVersion", out majorVersion) &&
                info.GetValue("MinorVersion", out minorVersion);
        }

        public static void Add<T>(this McSerializationInfo info, string name, T? value)
                where T : struct
        {
            // A nullable is stored as two entries. For example, a null int under "Width" writes
            // HasWidth=false and Width=0.
            info.Add("Has" + name, value.HasValue);
            info.Add(name, value.GetValueOrDefault());
        }

        public static bool GetValue<T>(this McSerializationInfo info, string name, out T? value)
                where T : struct
        {
            // Reading returns false with null if either entry is missing or the stored value is
            // not a T. Only after these checks does a false Has flag give true with null.
            bool hasValue;
            if (!info.GetValue("Has" + name, out hasValue))
            {
                value = null;
                return false;
            }

            object resultObject;
            if (!info.GetValue(name, out resultObject))
            {
                value = null;
                return false;
            }

            if (!(resultObject is T))
            {
                value = null;
                return false;
            }

            if (!hasValue)
            {
                value = null;
                return true;
            }

            value = (T)resultObject;
            return true;
        }
    }
}
