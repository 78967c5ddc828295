// Stand-in for the native knot vector of the geometric kernel (McGeKnotVector) behind
// GeomKnotVector: a sorted list of knots with the equality tolerance. Compiled into the core,
// where the native code was.
using System;
using System.Collections.Generic;
using Pelvira.Engine;

namespace Pelvira.Engine
{
	internal sealed class GeKnots
	{
		public List<double> Values = new List<double>();
		public double Eps = 1e-9;
		public int GrowLength = 8;
	}
}

internal static unsafe partial class NativeMethods
{
	private static GeKnots K(McGeKnotVector* p) { return GeHandles.Get<GeKnots>(p); }

	/// <summary>Native new: a block for one kernel object, constructed in place afterwards.</summary>
	internal static void* New(ulong size) { return GeHandles.New(new GeKnots()); }

	internal static void Delete(void* p, ulong size) { GeHandles.Free(p); }

	internal static McGeKnotVector* mcgeGeKnotVectorCPP(McGeKnotVector* p, double eps)
	{
		K(p).Eps = eps;
		return p;
	}

	internal static McGeKnotVector* mcgeGeKnotVectorCPP(McGeKnotVector* p, int size, int growSize, double eps)
	{
		GeKnots k = K(p);
		k.Eps = eps;
		k.Values.Capacity = Math.Max(0, size);
		k.GrowLength = growSize;
		return p;
	}

	internal static void mcgeGeKnotVectorDestructorCPP(McGeKnotVector* p) { }

	internal static void mcgeDeepCopyFromGeKnotVector(McGeKnotVector* dst, McGeKnotVector* src)
	{
		K(dst).Values = new List<double>(K(src).Values);
		K(dst).Eps = K(src).Eps;
	}

	internal static bool mcgeGeKnotVectorIsEqualCPP(McGeKnotVector* a, McGeKnotVector* b)
	{
		List<double> x = K(a).Values, y = K(b).Values;
		if (x.Count != y.Count)
			return false;
		for (int i = 0; i < x.Count; i++)
			if (Math.Abs(x[i] - y[i]) > K(a).Eps)
				return false;
		return true;
	}

	internal static double mcgeKnotVector_StartParam(McGeKnotVector* p) { return K(p).Values.Count > 0 ? K(p).Values[0] : 0.0; }
	internal static double mcgeKnotVector_EndParam(McGeKnotVector* p) { return K(p).Values.Count > 0 ? K(p).Values[K(p).Values.Count - 1] : 0.0; }

	/// <summary>How many knots equal the knot at i (within the tolerance).</summary>
	internal static int mcgeKnotVector_MultiplicityAt(McGeKnotVector* p, int i)
	{
		GeKnots k = K(p);
		return k.Values.FindAll(v => Math.Abs(v - k.Values[i]) <= k.Eps).Count;
	}

	/// <summary>The number of distinct knot spans.</summary>
	internal static int mcgeKnotVector_NumIntervals(McGeKnotVector* p)
	{
		GeKnots k = K(p);
		int n = 0;
		for (int i = 1; i < k.Values.Count; i++)
			if (k.Values[i] - k.Values[i - 1] > k.Eps)
				n++;
		return n;
	}

	internal static bool mcgeKnotVector_Contains(McGeKnotVector* p, double param)
	{
		return K(p).Values.Count > 0 && param >= mcgeKnotVector_StartParam(p) - K(p).Eps && param <= mcgeKnotVector_EndParam(p) + K(p).Eps;
	}

	internal static bool mcgeKnotVector_IsOn(McGeKnotVector* p, double knot)
	{
		return K(p).Values.Exists(v => Math.Abs(v - knot) <= K(p).Eps);
	}

	/// <summary>Reverses the knots (mirrored in the range, so they stay ascending).</summary>
	internal static void mcgeKnotVector_Reverse(McGeKnotVector* p)
	{
		GeKnots k = K(p);
		double s = mcgeKnotVector_StartParam(p), e = mcgeKnotVector_EndParam(p);
		k.Values = k.Values.ConvertAll(v => s + e - v);
		k.Values.Reverse();
	}

	internal static void mcgeKnotVector_RemoveAt(McGeKnotVector* p, int i) { K(p).Values.RemoveAt(i); }
	internal static void mcgeKnotVector_RemoveSubVector(McGeKnotVector* p, int start, int end) { K(p).Values.RemoveRange(start, end - start + 1); }

	internal static void mcgeKnotVector_InsertAt(McGeKnotVector* p, int index, double u, int multiplicity)
	{
		for (int i = 0; i < multiplicity; i++)
			K(p).Values.Insert(index, u);
	}

	/// <summary>Inserts a knot where it keeps the knots ascending.</summary>
	internal static void mcgeKnotVector_insert(McGeKnotVector* p, double u)
	{
		List<double> v = K(p).Values;
		int i = v.FindIndex(x => x > u);
		v.Insert(i < 0 ? v.Count : i, u);
	}

	/// <summary>
	/// Appends the tail's knots shifted to follow this vector's end; a ratio other than zero
	/// scales the tail to that share of this vector's length.
	/// </summary>
	internal static void mcgeKnotVector_append(McGeKnotVector* p, McGeKnotVector* tail, double knotRatio)
	{
		List<double> v = K(p).Values, t = K(tail).Values;
		if (t.Count == 0)
			return;
		double end = v.Count > 0 ? v[v.Count - 1] : t[0];
		double scale = knotRatio > 0 && t[t.Count - 1] > t[0] ? knotRatio * (end - (v.Count > 0 ? v[0] : end)) / (t[t.Count - 1] - t[0]) : 1.0;
		// the tail's first knot falls on this vector's last one
		int first = v.Count > 0 ? 1 : 0;
		for (int i = first; i < t.Count; i++)
			v.Add(end + (t[i] - t[0]) * scale);
	}

	internal static int mcgeKnotVector_append(McGeKnotVector* p, double val)
	{
		K(p).Values.Add(val);
		return K(p).Values.Count - 1;
	}

	/// <summary>Maps the knots linearly onto [lower, upper].</summary>
	internal static void mcgeKnotVector_setRange(McGeKnotVector* p, double lower, double upper)
	{
		double s = mcgeKnotVector_StartParam(p), e = mcgeKnotVector_EndParam(p);
		if (e <= s)
			return;
		K(p).Values = K(p).Values.ConvertAll(v => lower + (v - s) * (upper - lower) / (e - s));
	}

	internal static int mcgeKnotVector_Length(McGeKnotVector* p) { return K(p).Values.Count; }
	internal static bool mcgeKnotVector_IsEmpty(McGeKnotVector* p) { return K(p).Values.Count == 0; }
	internal static int mcgeKnotVector_LogicalLength(McGeKnotVector* p) { return K(p).Values.Count; }

	internal static void mcgeKnotVector_LogicalLength(McGeKnotVector* p, int value)
	{
		List<double> v = K(p).Values;
		if (value < v.Count)
			v.RemoveRange(value, v.Count - value);
		while (v.Count < value)
			v.Add(v.Count > 0 ? v[v.Count - 1] : 0.0);
	}

	internal static int mcgeKnotVector_PhysicalLength(McGeKnotVector* p) { return K(p).Values.Capacity; }
	internal static void mcgeKnotVector_PhysicalLength(McGeKnotVector* p, int value) { K(p).Values.Capacity = Math.Max(value, K(p).Values.Count); }
	internal static int mcgeKnotVector_GrowLength(McGeKnotVector* p) { return K(p).GrowLength; }
	internal static void mcgeKnotVector_GrowLength(McGeKnotVector* p, int value) { K(p).GrowLength = value; }
}
