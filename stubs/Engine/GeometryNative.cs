// Stand-in for the native geometric kernel's handles: the opaque native geometry types that the
// core's geometry classes point at, and the handle table that ties each such pointer to its
// kernel object (GeometryKernel.cs). Compiled into the core, where the native code was.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelvira.Engine;
using Pelvira.Geometry;

internal struct McGeEntity3d { }
internal struct McGeCurve3d { }
internal struct McGeLinearEnt3d { }
internal struct McGeLine3d { }
internal struct McGeLineSeg3d { }
internal struct McGeCircArc3d { }
internal struct McGeEllipArc3d { }
internal struct McGeSplineEnt3d { }
internal struct McGeNurbCurve3d { }
internal struct McGeOffsetCurve3d { }
internal struct McGeKnotVector { }
internal struct McGeSurface { }
internal struct McGePlanarEnt { }
internal struct McGePlane { }
internal struct McGeInterval { }
internal struct McGePointEnt3d { }
internal struct McGePointOnCurve3d { }
internal struct McGePosition3d { }
internal struct McGeCurveCurveInt3d { }
internal struct McGeTol { }
internal struct McGeMatrix3d { }
internal struct mcsBoundBlock { }
internal struct mcsObjGeomRef { }
internal struct mcsPline3dVertex { }

/// <summary>Native polyline.</summary>
internal struct mcsPline3d
{
	/// <summary>The kind of a segment, as SegPlType numbers it.</summary>
	internal enum SegType
	{
		kLine = 0,
		kArc = 1,
		kEllipse = 2,
		kSpline = 3,
		kCoincident = 4,
		kEmpty = 5,
	}
}

internal unsafe partial class Module1
{
	/// <summary>Copies a native point (three doubles).</summary>
	internal static void ufl(McGePoint3d* destination, McGePoint3d* source)
	{
		*destination = *source;
	}

	/// <summary>Copies a native vector (three doubles).</summary>
	internal static void uei(McGeVector3d* destination, McGeVector3d* source)
	{
		*destination = *source;
	}
}

namespace Pelvira.Engine
{
	/// <summary>
	/// The handle table of the kernel stand-in: a native geometry pointer is the handle of its
	/// kernel object. Value types handed over by pointer (tolerances, matrices, points) go through
	/// a small per-thread ring of handles that the callee reads at once.
	/// </summary>
	internal static unsafe class GeHandles
	{
		public static void* New(object o)
		{
			return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(o));
		}

		public static object Get(void* p)
		{
			if (p == null || IsRaw(p))
				return null;
			return GCHandle.FromIntPtr((IntPtr)p).Target;
		}

		/// <summary>
		/// Blocks of native memory with a layout of their own (not kernel objects), each with the
		/// destructor of what it holds (the kernel objects that its fields name), or null.
		/// </summary>
		private static readonly Dictionary<IntPtr, Action<IntPtr>> raws = new Dictionary<IntPtr, Action<IntPtr>>();

		/// <summary>A zeroed block of native memory that Free releases.</summary>
		public static void* Raw(ulong size)
		{
			return Raw(size, null);
		}

		/// <summary>A zeroed block of native memory that Free releases, running destroy on it first.</summary>
		public static void* Raw(ulong size, Action<IntPtr> destroy)
		{
			IntPtr p = Marshal.AllocHGlobal((IntPtr)(long)size);
			for (ulong i = 0; i < size; i++)
				((byte*)p)[i] = 0;
			lock (raws)
				raws.Add(p, destroy);
			return (void*)p;
		}

		private static bool IsRaw(void* p)
		{
			lock (raws)
				return raws.ContainsKey((IntPtr)p);
		}

		public static T Get<T>(void* p) where T : class
		{
			return Get(p) as T;
		}

		public static void Free(void* p)
		{
			if (p == null)
				return;
			bool raw;
			Action<IntPtr> destroy;
			lock (raws)
			{
				raw = raws.TryGetValue((IntPtr)p, out destroy);
				raws.Remove((IntPtr)p);
			}
			if (raw)
			{
				if (destroy != null)
					destroy((IntPtr)p);
				Marshal.FreeHGlobal((IntPtr)p);
			}
			else
				GCHandle.FromIntPtr((IntPtr)p).Free();
		}

		/// <summary>The native assignment: the handle dst gets a copy of the kernel object of src.</summary>
		public static void Assign(void* dst, void* src)
		{
			if (dst == src)
				return;
			GCHandle h = GCHandle.FromIntPtr((IntPtr)dst);
			h.Target = Get<GeObject>(src).Copy();
		}

		/// <summary>The object of a pointer handed over by the callee; the handle is freed.</summary>
		public static T Take<T>(void* p) where T : class
		{
			T o = Get<T>(p);
			Free(p);
			return o;
		}
	}

	/// <summary>
	/// Per-thread scratch memory for the value types handed to native code by pointer (points,
	/// vectors, matrices, tolerances): a ring of blocks that the callee reads at once.
	/// </summary>
	internal static unsafe class GeScratch
	{
		[ThreadStatic]
		private static IntPtr[] ring;
		[ThreadStatic]
		private static int next;

		/// <summary>A block of count doubles, valid until 64 more are taken on this thread.</summary>
		public static void* Take(int count)
		{
			if (ring == null)
			{
				ring = new IntPtr[64];
				for (int i = 0; i < ring.Length; i++)
					ring[i] = Marshal.AllocHGlobal(16 * sizeof(double));
			}
			IntPtr block = ring[next];
			next = (next + 1) % ring.Length;
			return (void*)block;
		}

		public static Tolerance Tol(McGeTol* p)
		{
			return new Tolerance(((double*)p)[0], ((double*)p)[1]);
		}
	}
}
