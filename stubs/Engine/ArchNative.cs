// Stand-in for the native side of the architecture objects (walls, windows, doors, wall
// modifiers, columns, stairs, rooms): their native interfaces, the class ids of the engine's
// architecture classes (NativeGlobals) and the handles that take an interface from an object's
// IUnknown for a moment (in the engine stand-in every interface of an object is the object's own
// pointer). The objects themselves are entities of the drawing stand-in, their parameters held
// as the native entity's properties. Compiled into the core.
using System;

/// <summary>Native interfaces of the architecture objects (opaque).</summary>
internal struct IMcPTObject { }
internal struct IMcPTBaseWall { }
internal struct IMcPTWall { }
internal struct IMcPTWindow { }
internal struct IMcPTColumn { }
internal struct IMcPTStair { }
internal struct IMcRoom { }

/// <summary>The class ids of the engine's architecture classes.</summary>
internal static class NativeGlobals
{
	internal static readonly Guid PtObjectClassId = new Guid("5E1A7C00-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid WallClassId = new Guid("5E1A7C01-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid WindowClassId = new Guid("5E1A7C03-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid DoorClassId = new Guid("5E1A7C04-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid WallModifierClassId = new Guid("5E1A7C05-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid ColumnClassId = new Guid("5E1A7C06-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid RoomClassId = new Guid("5E1A7C08-2B3D-4F60-8A91-3C7D2E4B6F10");
	internal static readonly Guid StairClassId = new Guid("5E1A7C07-2B3D-4F60-8A91-3C7D2E4B6F10");
}

internal partial class PtObjectHandle
{
	internal unsafe PtObjectHandle(IUnknown* unknown) { Handle = (IMcPTObject*)unknown; }
	private unsafe void Release() { Handle = null; }
}

internal partial class PtBaseWallHandle
{
	internal unsafe PtBaseWallHandle(IUnknown* unknown) { Handle = (IMcPTBaseWall*)unknown; }
	private unsafe void Release() { Handle = null; }
}

internal partial class PTWallHandle
{
	internal unsafe PTWallHandle(IUnknown* unknown) { Pointer = (IMcPTWall*)unknown; }
	private unsafe void Release() { Pointer = null; }
}

internal partial class PTWindowHandle
{
	internal unsafe PTWindowHandle(IUnknown* unknown) { Pointer = (IMcPTWindow*)unknown; }
	private unsafe void Release() { Pointer = null; }
}

internal partial class PTColumnHandle
{
	internal unsafe PTColumnHandle(IUnknown* unknown) { Pointer = (IMcPTColumn*)unknown; }
	private unsafe void Release() { Pointer = null; }
}

internal partial class RoomHandle
{
	internal unsafe RoomHandle(IUnknown* unknown) { Handle = (IMcRoom*)unknown; }
	private unsafe void Release() { Handle = null; }
}

internal partial class PTStairHandle
{
	internal unsafe PTStairHandle(IUnknown* unknown) { Pointer = (IMcPTStair*)unknown; }
	private unsafe void Release() { Pointer = null; }
}

namespace Pelvira.Engine
{
	using Pelvira.Geometry;

	/// <summary>
	/// The engine's outline of a wall: the closed contour of its two faces between its ends (for
	/// an arc wall, arcs concentric with its axis). The engine joined the contours of connected
	/// walls at their junctions; here each wall has the outline of its own.
	/// </summary>
	internal static class NativeWall
	{
		/// <param name="left">Offset of the left face from the axis (to the left of the way from start to end).</param>
		/// <param name="right">Offset of the right face (negative: to the right).</param>
		internal static Polyline3d Outline(Point3d start, Point3d end, double bulge, double left, double right)
		{
			Vector3d chord = end - start;
			Vector3d leftNormal = Vector3d.ZAxis.CrossProduct(chord).GetNormal();
			Vector3d startDir = leftNormal, endDir = leftNormal;
			if (bulge != 0.0)
			{
				// The centre of the arc, to the left of the chord for a positive (counterclockwise) bulge.
				Point3d centre = start + chord * 0.5 + leftNormal * (chord.Length * 0.5 * (1.0 - bulge * bulge) / (2.0 * bulge));
				double side = Math.Sign(bulge);
				startDir = (centre - start).GetNormal() * side;
				endDir = (centre - end).GetNormal() * side;
			}
			Polyline3d outline = new Polyline3d();
			outline.Pline.Vertices.Add(new GeVertex { Point = start + startDir * left, Bulge = bulge });
			outline.Pline.Vertices.Add(new GeVertex { Point = end + endDir * left });
			outline.Pline.Vertices.Add(new GeVertex { Point = end + endDir * right, Bulge = -bulge });
			outline.Pline.Vertices.Add(new GeVertex { Point = start + startDir * right });
			outline.Pline.Closed = true;
			return outline;
		}
	}
}
