/*
 * Gathers unrelated extension helpers: string-to-Guid parsing, array and list concatenation, and
 * list reordering. It also classifies 3D curves as circle, open arc or line segment, and projects
 * polylines onto a plane. Further helpers merge bounding blocks and read and write version numbers
 * and nullable values in McSerializationInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Tools
{
    internal static class Extensions
    {
        public static Guid ToGuid(this string str)
        {
            try
            {
                // Any exception, including one from a null or malformed string, gives Guid.Empty
                // instead of propagating.
                return new Guid(str);
            }
            catch(Exception)
            {
                return Guid.Empty;
            }
        }

        public static T[] CopyAndExtendBy<T>(this T[] source, T[] addition)
        {
            // Builds a new array with source first and addition after it, leaving both inputs
            // unchanged. For example, [1,2] extended by [3] gives [1,2,3].
            T[] result = new T[source.Length + addition.Length];
            source.CopyTo(result, 0);
            addition.CopyTo(result, source.Length);
            return result;
        }

        public static List<T> CopyAndExtendBy<T>(this List<T> source, IEnumerable<T> addition)
        {
            // The addition is enumerated twice, once for Count and once for AddRange, so a lazy
            // sequence runs twice.
            List<T> result = new List<T>(source.Count + addition.Count());
            result.AddRange(source);
            result.AddRange(addition);
            return result;
        }

        public static List<string> MoveToFirstPosition(this List<string> list, string value)
        {
            // Remove takes only the first occurrence. For example, ["a","b","c"] with "c" becomes
            // ["c","a","b"]. The list is changed in place and returned. A null list or a missing
            // value leaves it as it was.
            if (list != null && list.Remove(value))
            {
                list.Insert(0, value);
            }
            return list;
        }

        public static Polyline3d ProjectToPlaneAndTransformToItsCs(this Polyline3d pline, Plane3d plane)
        {
            if (pline == null)
            {
                return null;
            }

            Matrix3d worldToPlane = Matrix3d.WorldToPlane(plane);
            // Projects along the world Z axis onto the plane. A projection result that is not a
            // Polyline3d gives null.
            Polyline3d projectedSection = pline.Project(plane, Vector3d.ZAxis, Tolerance.Global) as Polyline3d;
            if (projectedSection == null)
            {
                return null;
            }
            // The projection is then expressed in the plane's coordinate system. The `as` cast
            // gives null if the transform yields another curve type.
            projectedSection = projectedSection.TransformBy(worldToPlane) as Polyline3d;

            return projectedSection;
        }

        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            // A null sequence counts as empty.
            if (enumerable == null)
            {
                return true;
            }
            return !enumerable.Any();
        }

        public static bool IsCircle(this Curve3d curve, out CircArc3d circle)
        {
            circle = null;

            // check for simple circular arc
            CircArc3d arc = curve as CircArc3d;
            // A closed circular arc is itself a full circle and is returned unchanged.
            if (arc != null && arc.IsClosed())
            {
                circle = arc;
                return true;
            }

            // check if it's a polyline that simulates a circle
            Polyline3d poly = curve as Polyline3d;
            // A closed polyline of exactly two arcs with equal radii, compared with FEQ, counts as
            // a circle. It is rebuilt from the first arc's center, normal and radius, and the
            // second arc's center is not checked.
            if (poly != null && poly.Segments.Count == 2 && poly.IsClosed())
            {
                CircArc3d arc0 = poly.Segments[0] as CircArc3d;
                CircArc3d arc1 = poly.Segments[1] as CircArc3d;
                if (arc0 != null && arc1 != null && Bim.Util.FEQ(arc0.Radius, arc1.Radius))
                {
                    circle = new CircArc3d(arc0.Center, arc0.Normal, arc0.Radius);
                    return true;
                }
            }

            return false;
        }

        public static bool IsCircArc(this Curve3d curve, out CircArc3d circArc)
        {
            circArc = null;

            // check for simple circular arc
            CircArc3d arc = curve as CircArc3d;
            // Only open arcs qualify here, since closed ones are treated as circles by IsCircle.
            if (arc != null && !arc.IsClosed())
            {
                circArc = arc;
                return true;
            }

            // check if it's a polyline of single circ arc
            Polyline3d poly = curve as Polyline3d;
            // A single-segment open polyline qualifies if that segment is an open arc. A new arc
            // is built from the segment's parameters.
            if (poly != null && poly.Segments.Count == 1 && !poly.IsClosed())
            {
                arc = poly.Segments[0] as CircArc3d;
                if (arc != null && !arc.IsClosed())
                {
                    circArc = new CircArc3d(arc.Center, arc.Normal, arc.RefVector, arc.Radius, arc.StartAng, arc.EndAng);
                    return true;
                }
            }

            return false;
        }

        public static bool IsLineSeg(this Curve3d curve, out LineSeg3d lineSeg)
        {
            lineSeg = null;
            if (curve == null)
            {
                return false;
            }

            // check if it's a simple line seg
            lineSeg = curve as LineSeg3d;
            // A bare line segment is returned as it is.
            if (lineSeg != null)
            {
                return true;
            }

            // check if it's a polyline of single line seg
            Polyline3d poly = curve as Polyline3d;
            if (poly != null)
            {
                if (poly.Segments.Count != 1)
                {
                    return false;
                }

                // The count check above guarantees exactly one segment, so Single cannot throw
                // here.
                lineSeg = poly.Segments.Single<Curve3d>() as LineSeg3d;
                return lineSeg != null;
            }

            return false;
        }

        public static BoundBlock GetBoundBlock(this IEnumerable<LocationLoops> locationLoops)
        {
            List<BoundBlock> bbs = new List<BoundBlock>();
            foreach (var loop in locationLoops)
            {
                // Null loops are skipped.
                if (loop != null)
                {
                    bbs.Add(loop.GetBoundBlock());
                }
            }
            return bbs.GetBoundBlock();
        }

        public static BoundBlock GetBoundBlock(this IEnumerable<BoundBlock> boundBlocks)
        {
            // merge bound blocks together
            BoundBlock resultBoundBlock = null;
            foreach (BoundBlock bb in boundBlocks)
            {
                if (bb == null)
                    continue;
                if (resultBoundBlock == null)
                {
                    // The first non-null block is itself the result, not a copy, and later blocks
                    // are merged into it. All-null or empty input gives null.
                    resultBoundBlock = bb;
                }
                else
                {
                    resultBoundBlock.MergeWith(bb);
                }
            }
            return resultBoundBlock;
        }

        public static void AddVersion(this McSerializationInfo info, int majorVersion, int minorVersion)
        {
            // GetVersion reads back these two keys.
            info.Add("MajorVersion", majorVersion);
            info.Add("MinorVersion", minorVersion);
        }

        public static bool GetVersion(this McSerializationInfo info, out int majorVersion, out int minorVersion)
        {
            // If MajorVersion is missing, evaluation short-circuits and minorVersion stays -1.
            minorVersion = -1; // means version is not valid
            return info.GetValue("MajorVersion", out majorVersion) && info.GetValue("MinorVersion", out minorVersion);
        }

        public static void Add<T>(this McSerializationInfo info, string name, T? value) where T : struct
        {
            // Writes two entries. A null value stores the flag false and default(T): for "Width"
            // with no value, HasWidth is false and Width is 0.
            info.Add("Has" + name, value.HasValue);
            info.Add(name, value.GetValueOrDefault());
        }

        public static bool GetValue<T>(this McSerializationInfo info, string name, out T? value) where T : struct
        {
            bool hasValue;
            // Returns false if either entry is missing or the stored value is not a T. The type
            // check comes before the flag, so even a stored null must have been written as a T
            // default.
            if (!info.GetValue("Has" + name, out hasValue))
            {
                value = default(T?);
                return false;
            }

            object untypedValue;
            if (!info.GetValue(name, out untypedValue))
            {
                value = default(T?);
                return false;
            }

            if (!(untypedValue is T))
            {
                value = default(T?);
                return false;
            }

            if (!hasValue)
            {
                value = default(T?);
                // A false flag gives true with a null value, which tells "stored as null" apart
                // from "not present".
                return true;
            }

            value = (T)untypedValue;
            return true;
        }
    }
}
