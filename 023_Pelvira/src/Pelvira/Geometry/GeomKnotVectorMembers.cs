/*
 * The knot values live in a native GeKnots object reached through the m_pUmObj handle, and every
 * member reads or writes that list. Both serialization paths store the values as one double array
 * under the key "Knots". The .NET deserializing constructor passes that array to the value
 * constructor. The McSerializationInfo path writes a version ahead of the array and checks it when
 * reading.
 */
using System;
using System.Runtime.Serialization;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of GeomKnotVector beside its native shell: construction from values, the
    /// indexer and serialization of the knots.
    /// </summary>
    public partial class GeomKnotVector
    {
        internal unsafe GeKnots Knots
        {
            get { return GeHandles.Get<GeKnots>(m_pUmObj); }
        }

        /// <summary>The knots of the array.</summary>
        public GeomKnotVector(double[] knots)
            : this()
        {
            // A null array adds no knots, leaving whatever this() set up.
            if (knots != null)
                Knots.Values.AddRange(knots);
        }

        protected GeomKnotVector(SerializationInfo info, StreamingContext context)
            : this((double[])info.GetValue("Knots", typeof(double[])))
        {
        }

        public double this[int idx]
        {
            get { return Knots.Values[idx]; }
            set { Knots.Values[idx] = value; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Knots", Knots.Values.ToArray(), typeof(double[]));
        }

        public hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            info.AddVersion();
            info.Add("Knots", Knots.Values.ToArray());
            return hresult.s_Ok;
        }

        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            hresult hr = info.ReadVersion();
            double[] knots;
            if (hr != hresult.s_Ok)
                return hr;
            if (!info.GetValue("Knots", out knots))
                return hresult.e_Fail;
            // The knots are cleared only after the version and the array have both been read, so a
            // failed read leaves the existing knots unchanged.
            Knots.Values.Clear();
            Knots.Values.AddRange(knots);
            return hresult.s_Ok;
        }
    }
}
