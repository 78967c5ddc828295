// Stand-in for the native arrays and small native values that 001's BimCvt converts (the int,
// double, byte, int64 and string arrays dy, dx, ea, eb and da, tagPOINT, _GUID) and for their
// Module1 accessors: an array is its data in native memory and its length, resized in place.
// Compiled into the core, where the native code was.
using System;
using System.Runtime.InteropServices;

internal unsafe struct dy { public int* Data; public int Count; }
internal unsafe struct dx { public double* Data; public int Count; }
internal unsafe struct ea { public byte* Data; public int Count; }
internal unsafe struct eb { public long* Data; public int Count; }
/// <summary>A native array of wide strings (each null-terminated).</summary>
internal unsafe struct da { public char** Data; public int Count; }
internal struct tagPOINT { public int x, y; }
internal struct _GUID { public uint Data1; public ushort Data2, Data3; public ulong Data4; }

internal unsafe partial class Module1
{
	/// <summary>Resizes a native array in place (new elements zeroed); the grow step is the native allocator's.</summary>
	private static void Resize(void** data, int* count, int size, int newCount)
	{
		newCount = Math.Max(newCount, 0);
		IntPtr p = *data == null ? Marshal.AllocHGlobal(Math.Max(newCount * size, 1)) : Marshal.ReAllocHGlobal((IntPtr)(*data), (IntPtr)Math.Max(newCount * size, 1));
		for (int i = *count * size; i < newCount * size; i++)
			((byte*)p)[i] = 0;
		*data = (void*)p;
		*count = newCount;
	}

	internal static void bej(dy* a, int count, int grow) { Resize((void**)&a->Data, &a->Count, sizeof(int), count); }
	internal static int* bjc(dy* a, int i) { return a->Data + i; }
	internal static void beh(dx* a, int count, int grow) { Resize((void**)&a->Data, &a->Count, sizeof(double), count); }
	internal static double* bjh(dx* a, int i) { return a->Data + i; }
	internal static void beu(ea* a, int count, int grow) { Resize((void**)&a->Data, &a->Count, sizeof(byte), count); }
	internal static byte* bjb(ea* a, int i) { return a->Data + i; }
	internal static void bet(eb* a, int count, int grow) { Resize((void**)&a->Data, &a->Count, sizeof(long), count); }
	internal static long* bja(eb* a, int i) { return a->Data + i; }
	internal static int bcy(da* a) { return a->Count; }
	internal static char** bix(da* a, int i) { return a->Data + i; }
	internal static char* bcx(char** s) { return *s; }

	internal static void bct(McGeVector3d* v, double x, double y, double z)
	{
		*v = *new Pelvira.Geometry.Vector3d(x, y, z).op_Implicit();
	}
}
