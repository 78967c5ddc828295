/*
 * Static helpers for the architecture nodes that turn angles and positions through transformation
 * matrices and pack objects, mainly lists of location loops, into text. StoreObject
 * binary-serializes an object, Base64-encodes the bytes and puts CustomStreamMarker in front.
 * RestoreObject reverses this, and StoredTypeBinder makes it reject any type outside the requested
 * root type's assemblies and a short list of basic types. StoreLoops and RestoreLoops sit on top
 * of that pair, and node classes call them for their contour properties. ValuesDiffer compares two
 * property values and decodes marker-prefixed strings in the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Pelvira.Architecture.Persistance;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Содержит методы для выполенния операций специфичных для проекта Архитектуры.
    /// </summary>
    internal class ArchitectureProjectAdapter
    {
        /// <summary>
        /// Returns true when two property values count as different. Exactly one null is a
        /// difference, ints and enums compare by numeric value, and doubles or floats equal under
        /// Bim.Util.FEQ count as the same. Marker-prefixed strings are decoded into loop lists and
        /// compared area by area, and everything else falls through to object.Equals.
        /// </summary>
        private static bool ValuesDiffer(object value1, object value2)
        {
            // JSON can't distinguish between empty array and null
            if (value1 == null && value2 != null || value1 != null && value2 == null)
            {
                return true;
            }

            // ArchPropertyEditorUserControlBase.HandleSelectedObjectsChanged casts enums to int
            // and on reading back property page does not correct selected item
            if (value1 is int && value2 is Enum)
            {
                return ((int) value1) != Convert.ToInt32((Enum) value2);
            }

            if (value1 is Enum && value2 is int)
            {
                return Convert.ToInt32((Enum) value1) != ((int) value2);
            }

            // A double paired with a non-double returns false here. Doubles outside the FEQ
            // tolerance drop to the final Equals, which then reports a difference.
            if (value1 is double d1)
            {
                if (!(value2 is double d2))
                {
                    return false;
                }

                if (Bim.Util.FEQ(d2, d1))
                {
                    return false;
                }
            }

            // Handled like the double branch, using the float overload of FEQ.
            if (value1 is float f1)
            {
                if (!(value2 is float f2))
                {
                    return false;
                }

                if (Bim.Util.FEQ(f2, f1))
                {
                    return false;
                }
            }

            if (value1 is string s1)
            {
                if (!(value2 is string s2))
                {
                    return true;
                }

                if (string.Equals(s1, s2))
                {
                    return false;
                }

                // Unequal strings are decoded only when both carry the marker; otherwise plain
                // inequality decides.
                if (!(s1.StartsWith(CustomStreamMarker) && s2.StartsWith(CustomStreamMarker)))
                {
                    return true;
                }

                var loops1 = RestoreLoops(s1);
                var loops2 = RestoreLoops(s2);
                if (loops1.Count != loops2.Count)
                {
                    return true;
                }

                // Areas are compared by position, so the same loops stored in a different order
                // count as a change.
                for (int i = 0; i < loops1.Count; i++)
                {
                    LocationLoops area1 = loops1[i];
                    LocationLoops area2 = loops2[i];
                    if (area1 != null || area2 != null)
                    {
                        if (area1 == null)
                        {
                            return true;
                        }

                        if (!area1.IsEqualTo(area2))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            // Both-null input also lands here, and Equals(null, null) makes it report no
            // difference.
            return !Equals(value1, value2);
        }

        #region Углы
        /// <summary>
        /// Wraps TransformRadianAngle between Bim.Util.AtoR on the input and Bim.Util.RtoA on the
        /// result, so callers keep working in the unit of degreeAngle.
        /// </summary>
        internal static double TransformDegreeAngle(double degreeAngle, Matrix3d tfm)
        {
            return Bim.Util.RtoA(TransformRadianAngle(Bim.Util.AtoR(degreeAngle), tfm));
        }

        /// <summary>
        /// Turns the angle into a unit direction in the XY plane, transforms that direction by tfm,
        /// then measures it from the X axis about the Z axis. For example, with the identity matrix
        /// 0.5 rad comes back as 0.5 rad.
        /// </summary>
        internal static double TransformRadianAngle(double radianAngle, Matrix3d tfm)
        {
            Vector3d baseVec = new Vector3d(Math.Cos(radianAngle), Math.Sin(radianAngle), 0);
            baseVec = baseVec.TransformBy(tfm);
            return Vector3d.XAxis.GetAngleTo(baseVec, Vector3d.ZAxis);
        }
        #endregion

        #region TfM

        /// <summary>
        /// Builds a pure translation by the floor plan's origin, and a null product yields the
        /// identity matrix. For example, an origin at (1000, 500, 0) gives a matrix that shifts
        /// points by that vector.
        /// </summary>
        public static Matrix3d GetTfm(ProductNodeBase product)
        {
            if (product == null)
            {
                return Matrix3d.Identity;
            }
            return Matrix3d.Displacement(product.FloorPlan.Origin.GetAsVector());
        }
        #endregion

        #region Save / Restore objects

        /// <summary>
        /// Marks a string as produced by StoreObject. RestoreObject skips exactly two characters,
        /// the marker's length, before Base64 decoding, so the marker and that Substring(2) must
        /// stay in step.
        /// </summary>
        private static string CustomStreamMarker = "1;";

        /// <summary>
        /// Any SerializationException, for instance from a type not marked serializable, makes the
        /// method return an empty string. That result lacks the marker, so RestoreObject maps it
        /// back to null.
        /// </summary>
        public static string StoreObject(object obj)
        {
            // запишем объект в поток
            MemoryStream ms = new MemoryStream();
            BinaryFormatter serializer = new BinaryFormatter();
            try
            {
                serializer.Serialize(ms, obj);
            }
            catch (SerializationException)
            {
                return string.Empty;
            }

            // удалим лишние байты в потоке
            ms.Capacity = (int)ms.Length;

            // закодируем поток в строку
            return CustomStreamMarker + Convert.ToBase64String(ms.GetBuffer());
        }

        /// <summary>
        /// Returns null for a null string, for a string without the marker, for data the binder
        /// rejects or that fails to deserialize, and for an object that is not a T. Invalid Base64
        /// after the marker raises FormatException from Convert.FromBase64String, which is not
        /// caught here.
        /// </summary>
        public static T RestoreObject<T>(string buf) where T : class
        {
            if (buf == null)
            {
                return null;
            }

            if (!buf.StartsWith(CustomStreamMarker))
            {
                return null;
            }

            // декодируем строку в поток
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(buf.Substring(2)));

            // восстановим объект из потока
            BinaryFormatter serializer = new BinaryFormatter();
            // The binder limits which types the stream may name, based on T.
            serializer.Binder = new StoredTypeBinder(typeof(T));
            try
            {
                return serializer.Deserialize(ms) as T;
            }
            catch (SerializationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Decides which types BinaryFormatter may bind while restoring: basic types, List&lt;&gt;,
        /// and types from the assemblies that define the root type, its array element types and its
        /// generic arguments. For List&lt;List&lt;Polyline3d&gt;&gt; only the assembly of
        /// Polyline3d is collected.
        /// </summary>
        private sealed class StoredTypeBinder : SerializationBinder
        {
            private readonly HashSet<Assembly> _assemblies = new HashSet<Assembly>();

            public StoredTypeBinder(Type rootType)
            {
                Collect(rootType);
            }

            /// <summary>
            /// The core library assembly is never added, so core types other than those IsAllowed
            /// names explicitly stay rejected.
            /// </summary>
            private void Collect(Type type)
            {
                if (type.IsArray)
                {
                    Collect(type.GetElementType());
                    return;
                }
                if (type.IsGenericType)
                {
                    foreach (Type arg in type.GetGenericArguments())
                    {
                        Collect(arg);
                    }
                }
                if (type.Assembly != typeof(object).Assembly)
                {
                    _assemblies.Add(type.Assembly);
                }
            }

            /// <summary>
            /// A generic type needs an allowed definition and allowed arguments. For example,
            /// List&lt;Polyline3d&gt; passes, while a core-library Dictionary&lt;,&gt; fails on its
            /// definition.
            /// </summary>
            private bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(Guid))
                {
                    return true;
                }
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    return (definition == typeof(List<>) || _assemblies.Contains(definition.Assembly))
                           && type.GetGenericArguments().All(IsAllowed);
                }
                return _assemblies.Contains(type.Assembly);
            }

            /// <summary>
            /// Resolves the assembly-qualified name without throwing. An unresolvable or disallowed
            /// type raises SerializationException, which RestoreObject catches and turns into null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in stored data: " + typeName);
                }
                return type;
            }
        }
        #endregion

        #region Convert LocationLoops to/from string
        /// <summary>
        /// Stores each area as a list whose first polyline is the external loop, followed by its
        /// internal loops. A null input gives an empty string, and an area with null Internal
        /// stores only its external loop.
        /// </summary>
        public static string StoreLoops(IEnumerable<LocationLoops> holedAreas)
        {
            if (holedAreas == null)
            {
                return string.Empty;
            }

            var loopLst = new List<List<Polyline3d>>();
            foreach (LocationLoops area in holedAreas)
            {
                var loops = new List<Polyline3d> {new Polyline3d(area.External) };
                if (area.Internal != null)
                {
                    loops.AddRange(area.Internal);
                }
                loopLst.Add(loops);
            }
            return StoreObject(loopLst);
        }
        
        /// <summary>
        /// Reverses StoreLoops: the first polyline of each inner list becomes the external loop and
        /// the rest become internal loops. A null, unmarked or unreadable string yields an empty
        /// list, never null.
        /// </summary>
        public static List<LocationLoops> RestoreLoops(string buf)
        {
            var loopLst = RestoreObject<List<List<Polyline3d>>>(buf);
            if (loopLst != null)
            {
                List<LocationLoops> list = new List<LocationLoops>();
                foreach (List<Polyline3d> loops in loopLst)
                {
                    // loops[0] needs a non-empty inner list, which StoreLoops always writes.
                    var outerLoop = loops[0];
                    loops.RemoveAt(0);
                    list.Add(new LocationLoops(outerLoop, loops));
                }
                return list;
            }

            return new List<LocationLoops>();
        }
        #endregion
    }
}
