/*
 * Wraps a native interval object reached through the handle in m_pUmObj. Every constructor
 * allocates a fresh GeInterval with GeHandles.New, and each bound, tolerance or containment query
 * resolves that handle through Ivl before touching the object. Equality compares the bounds within
 * the left operand's tolerance. Of the two serialization paths, the .NET one writes the bounds and
 * the tolerance, while the McSerialization one writes a version and the bounds only.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Pelvira.Engine;

namespace Pelvira.Geometry
{
    /// <summary>
    /// The members of Interval beside its native shell (McStream.cs): bounds, containment and
    /// serialization of a closed interval of reals.
    /// </summary>
    public partial class Interval
    {
        internal unsafe GeInterval Ivl
        {
            // The handle is resolved on every access rather than cached, so members read whatever
            // object the current handle names; ReleaseNative clears that handle.
            get { return GeHandles.Get<GeInterval>(m_pUmObj); }
        }

        /// <summary>The unbounded interval.</summary>
        public unsafe Interval()
        {
            m_pUmObj = (McGeInterval*)GeHandles.New(new GeInterval());
        }

        public Interval(double lower, double upper)
            : this(lower, upper, 1e-12)
        {
        }

        public unsafe Interval(double lower, double upper, double tol)
        {
            m_pUmObj = (McGeInterval*)GeHandles.New(new GeInterval(lower, upper, tol));
        }

        /// <summary>
        /// Copies the three values into a new native object, so the copy and the source don't share
        /// a handle and later edits to one don't reach the other.
        /// </summary>
        public Interval(Interval src)
            : this(src.Lower, src.Upper, src.Tolerance)
        {
        }

        /// <summary>
        /// Reads back the three keys that GetObjectData writes: Lower, Upper and Tol.
        /// </summary>
        protected unsafe Interval(SerializationInfo info, StreamingContext context)
            : this(info.GetDouble("Lower"), info.GetDouble("Upper"), info.GetDouble("Tol"))
        {
        }

        ~Interval()
        {
            Dispose(false);
        }

        internal unsafe void ReleaseNative()
        {
            GeHandles.Free(m_pUmObj);
            // Clears the field after freeing, so the object no longer holds the released handle.
            m_pUmObj = null;
        }

        public double Lower
        {
            get { return Ivl.Lower; }
            // The bound is written as given; only Set orders the pair, so assigning Lower above
            // Upper here leaves the bounds reversed.
            set { Ivl.Lower = value; }
        }

        public double Upper
        {
            get { return Ivl.Upper; }
            set { Ivl.Upper = value; }
        }

        public double Length
        {
            get { return Upper - Lower; }
        }

        public double Tolerance
        {
            get { return Ivl.Tol; }
        }

        public void Set(double lower, double upper)
        {
            // Orders the arguments, so Set(5, 2) stores Lower 2 and Upper 5; the tolerance is left
            // as it was.
            Ivl.Lower = Math.Min(lower, upper);
            Ivl.Upper = Math.Max(lower, upper);
        }

        /// <summary>True when the value lies in the interval, its tolerance allowed.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(double val)
        {
            return Ivl.Contains(val);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Interval other)
        {
            // Both ends must lie in this interval, tested with this interval's tolerance: [0, 10]
            // contains [2, 5] but not [8, 12].
            return Contains(other.Lower) && Contains(other.Upper);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(Interval obj, Interval obj2)
        {
            // Covers two nulls as well as the same instance.
            if (ReferenceEquals(obj, obj2))
                return true;
            if ((object)obj == null || (object)obj2 == null)
                return false;
            // Only the left operand's tolerance is used; with 1e-12, bounds differing by 5e-13
            // compare equal.
            return Math.Abs(obj.Lower - obj2.Lower) <= obj.Tolerance && Math.Abs(obj.Upper - obj2.Upper) <= obj.Tolerance;
        }

        public override bool Equals(object obj)
        {
            // A non-Interval argument becomes null through as, and == then returns false because
            // this isn't null.
            return this == obj as Interval;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Lower", Lower);
            info.AddValue("Upper", Upper);
            info.AddValue("Tol", Tolerance);
        }

        public hresult OnMcSerialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            // Tolerance isn't written here, unlike in GetObjectData; the version goes first, and
            // OnMcDeserialization reads it first.
            info.AddVersion();
            info.Add("Lower", Lower);
            info.Add("Upper", Upper);
            return hresult.s_Ok;
        }

        public hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (null == info)
                return hresult.e_InvalidArg;
            // The version is checked before any value; a failing result is returned as is, and the
            // bounds are left untouched.
            hresult hr = info.ReadVersion();
            double lower, upper;
            if (hr != hresult.s_Ok)
                return hr;
            // Both values must be present; if either is missing, the interval keeps its old
            // bounds.
            if (!info.GetValue("Lower", out lower) || !info.GetValue("Upper", out upper))
                return hresult.e_Fail;
            // Going through Set reorders bounds that come back reversed and keeps the current
            // tolerance.
            Set(lower, upper);
            return hresult.s_Ok;
        }
    }
}
