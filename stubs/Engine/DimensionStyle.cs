// Stand-in for the native style of a dimension behind McDimStyle: a component of the dimension's
// native entity, made when it is first asked for, holding for each of the dimension's two ends its
// arrow and whether its extension line and its half of the dimension line are shown (the console
// host draws no dimensions). Compiled into the core.
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;

/// <summary>The native interface of a dimension's style (opaque).</summary>
internal struct IMcDimStyle { }

namespace Pelvira.Engine
{
	/// <summary>A dimension's style: for each end, its arrow and which of its lines are shown.</summary>
	public sealed class NativeDimStyle : EngineObject
	{
		public readonly Arrows[] Arrows = { Geometry.Arrows.Arrow, Geometry.Arrows.Arrow };
		public readonly bool[] ExtensionLineVisible = { true, true };
		public readonly bool[] DimensionLineVisible = { true, true };
	}
}

internal partial class Module1
{
	/// <summary>The native style of a dimension's entity: made with the entity's first request.</summary>
	internal static unsafe IMcDimStyle* GetDimStyle(McEntity dimension)
	{
		NativeDimStyle style = dimension.NativeGet<NativeDimStyle>("DimStyle", null, Module1.ComponentGroup);
		if (style == null)
		{
			style = new NativeDimStyle();
			dimension.NativeSet("DimStyle", style, Module1.ComponentGroup);
		}
		return (IMcDimStyle*)style.Native;
	}

	internal static unsafe NativeDimStyle DimStyleOf(void* native)
	{
		return EngineObject.FromNative(native) as NativeDimStyle;
	}
}

internal partial class McDimStyleHandle
{
	internal unsafe McDimStyleHandle(IUnknown* unknown)
	{
		DimStylePtr = (IMcDimStyle*)unknown;
	}

	private unsafe void ReleasePointer()
	{
		DimStylePtr = null;
	}
}
