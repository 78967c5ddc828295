// Stand-in for the native records of the BIM server that 001's Pelvira.Bim wrappers copy from and
// to: an IFC item (McBimIfcItem with its child GUIDs, properties, meshes and architecture data), a
// script's layer with its selections and its output (McJsLayer, McJsSelect, McJsOutput), the
// server's progress callback (McCallback), the model-check tool behind McNetModelAccess
// (McModelCheckTool, holding the handle of its managed owner) and the wide string McsStringW.
// The item, property and mesh records are opaque: the wrappers read them at the offsets of the
// native (x86) records, and only the server made them, which is not here. Arrays are their data
// and length, as in GeometryConvert.cs. Compiled into the core, where the native code was.
using System;
using System.Runtime.InteropServices;
using Pelvira.Engine;

/// <summary>A native IFC item (opaque; read at its native offsets).</summary>
internal struct McBimIfcItem { }

/// <summary>A native IFC property: name and category strings, then the value (opaque).</summary>
internal struct McBimProperty { }

/// <summary>A native IFC mesh: positions, normals, indices, colour, transparency, bounds (opaque).</summary>
internal struct McBimMesh { }

internal unsafe struct dv { public _GUID* Data; public int Count; }
internal unsafe struct du { public McBimProperty** Data; public int Count; }
internal unsafe struct dt { public McBimMesh** Data; public int Count; }

/// <summary>The architecture data of a native item: four property bags and the materials.</summary>
internal struct McArchData
{
	public du ProjectProperties, ObjectProperties, PositionProperties, StyleProperties;
	public McArchMaterials Materials;
}

internal struct McArchMaterial
{
	public McsStringW Name;
	public double Width;
	public uint Color;
}

internal unsafe struct McArchMaterials { public McArchMaterial* Data; public int Count; }

/// <summary>The condition of a native storey filter.</summary>
internal struct McJsConditionFilter
{
	internal enum JsCondition { Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual }
}

/// <summary>A native selection of a script's layer.</summary>
internal struct McJsSelect
{
	public McsStringW path, filterName, structPath;
	public int flags;
	public da types;
	public McJsConditionFilter.JsCondition condition;
	public MCSVariant filterValue;
}

internal unsafe struct McJsSelectArray { public McJsSelect* Data; public int Count; }

/// <summary>A native layer of a script: its names, the settings it applies and its selections.</summary>
internal struct McJsLayer
{
	public McsStringW name, comment, bcfPath;
	public McGePoint3d cameraPosition;
	public double cameraXyAngle, cameraXzAngle, cameraYzAngle, cameraFieldOfView;
	public McGeVector3d translation;
	public double translationXyAngle, translationXzAngle, translationYzAngle;
	public double transparency;
	public bool visibility;
	public uint colorValue;
	/// <summary>The layer's settings (flags), the camera's (flags1) and the translation's (flags2).</summary>
	public int flags, flags1, flags2;
	public McJsSelectArray selections;
}

/// <summary>The native output of a script.</summary>
internal struct McJsOutput
{
	public McsStringW format, path;
	public bool archive;
}

/// <summary>The server's progress callback (opaque): the delegate that the stand-in registers for it.</summary>
internal struct McCallback { }

/// <summary>
/// The host's model-check tool behind McNetModelAccess: a native block that holds the handle of
/// its managed owner.
/// </summary>
internal unsafe struct McModelCheckTool
{
	private IntPtr owner;

	internal static void* Allocate(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	internal static void Deallocate(void* memory)
	{
		if (memory != null)
			Marshal.FreeHGlobal((IntPtr)memory);
	}

	internal static McModelCheckTool* Construct(McModelCheckTool* memory, int owned)
	{
		memory->owner = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return memory;
	}

	internal static GCHandle GetOwnerHandle(McModelCheckTool* tool)
	{
		return GCHandle.FromIntPtr(tool->owner);
	}

	/// <summary>Frees the owner handle and the block.</summary>
	internal static void Destroy(McModelCheckTool* tool)
	{
		GCHandle.FromIntPtr(tool->owner).Free();
		Deallocate(tool);
	}
}

internal unsafe partial class Module1
{
	/// <summary>The text of a wide string (its data is the pointer to the text).</summary>
	internal static char* bcx(McsStringW* s) { return *(char**)s; }

	/// <summary>Copies a wide string into another (the destination's text is replaced).</summary>
	internal static void ubn(McsStringW* destination, McsStringW* source)
	{
		ugo(destination);
		char* text = bcx(source);
		*(IntPtr*)destination = text == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(new string(text));
	}

	/// <summary>Frees a wide string's text.</summary>
	internal static void ugo(McsStringW* s)
	{
		if (*(IntPtr*)s != IntPtr.Zero)
			Marshal.FreeHGlobal(*(IntPtr*)s);
		*(IntPtr*)s = IntPtr.Zero;
	}

	internal static int bdi(dv* a) { return a->Count; }
	internal static _GUID* bdh(dv* a, int i) { return a->Data + i; }
	internal static int bdg(du* a) { return a->Count; }
	internal static McBimProperty* bdf(du* a, int i) { return a->Data[i]; }
	internal static int bde(dt* a) { return a->Count; }
	internal static McBimMesh* bdd(dt* a, int i) { return a->Data[i]; }
	internal static int bdl(dx* a) { return a->Count; }
	internal static double* biz(dx* a) { return a->Data; }
	internal static int bdm(dy* a) { return a->Count; }
	internal static int* biy(dy* a) { return a->Data; }
	internal static int bdc(McJsSelectArray* a) { return a->Count; }
	internal static McJsSelect* bdb(McJsSelectArray* a, int i) { return a->Data + i; }

	/// <summary>Hands a string to the callback: the delegate registered for it, if any.</summary>
	internal static void InvokeCallback(McCallback* callback, string text)
	{
		Pelvira.Bim.CallbackDelegate target = NativeObjects.Get(callback) as Pelvira.Bim.CallbackDelegate;
		if (target != null)
			target(text);
	}
}
