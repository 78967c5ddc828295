// Stand-in for the native leaders of the symbol objects (notes, marks, tolerances, roughness ...):
// a symbol's leader is a component of its native entity, made when it is first asked for, with
// its branches (segments from the point they show to the symbol) and the arrow at the start of
// each branch; its arrows extension is the list of those arrows. Compiled into the core.
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>Native interfaces of a symbol's components: its arrows, its leader (opaque).</summary>
internal struct IMcComponent { }
internal struct IMcArrowsExtension { }
internal struct IMcBaseLeader { }

namespace Pelvira.Engine
{
	/// <summary>A leader: its branches in the order they were added.</summary>
	public sealed class NativeLeader : EngineObject
	{
		/// <summary>A branch: from the point it shows (where its arrow is) to the symbol.</summary>
		public sealed class Branch
		{
			public Point3d Start;
			public Point3d End;
			public Arrows Arrow = Arrows.None;
			public int ArrowSize;
			/// <summary>The place on an object's geometry that the branch starts at, or null.</summary>
			public McGeomParam Companion;
		}

		public readonly List<Branch> Branches = new List<Branch>();
	}
}

internal partial class Module1
{
	/// <summary>The native leader of a symbol's entity: made with the entity's first request.</summary>
	internal static unsafe IMcBaseLeader* GetLeader(McEntity symbol)
	{
		NativeLeader leader = symbol.NativeGet<NativeLeader>("Leader", null, Module1.ComponentGroup);
		if (leader == null)
		{
			leader = new NativeLeader();
			symbol.NativeSet("Leader", leader, Module1.ComponentGroup);
		}
		return (IMcBaseLeader*)leader.Native;
	}

	/// <summary>The property group of the engine objects that holds their components.</summary>
	internal const int ComponentGroup = -2;

	internal static unsafe NativeLeader LeaderOf(void* native)
	{
		return EngineObject.FromNative(native) as NativeLeader;
	}
}

internal partial class McArrowsExtensionHandle
{
	internal unsafe McArrowsExtensionHandle(IUnknown* unknown)
	{
		ArrowsExtensionPtr = (IMcArrowsExtension*)unknown;
	}

	private unsafe void ReleasePointer()
	{
		ArrowsExtensionPtr = null;
	}
}

internal partial class McBaseLeaderHandle
{
	internal unsafe McBaseLeaderHandle(IUnknown* unknown)
	{
		BaseLeaderPtr = (IMcBaseLeader*)unknown;
	}

	private unsafe void ReleasePointer()
	{
		BaseLeaderPtr = null;
	}
}
