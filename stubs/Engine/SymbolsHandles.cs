// Stand-in for the native interfaces of the symbol objects (drafting symbols, notes, welds ...)
// and the handles that take one of them from an object's IUnknown for a moment: in the engine
// stand-in every interface of an object is the object's own pointer, and the release lets go of
// the handle's reference only. Compiled into the core.

/// <summary>Native interfaces of the symbol objects (opaque).</summary>
internal struct IMcGradient { }
internal struct IMcCoordSystem { }
internal struct IMcDatumIdentifier { }

internal partial class CoordSystemHandle
{
	/// <summary>
	/// The IUnknown pointer is only cast here, so no interface is checked and no reference is
	/// added. In COM, another interface of an object is obtained through QueryInterface, which adds
	/// a reference and can fail.
	/// </summary>
	internal unsafe CoordSystemHandle(IUnknown* unknown) { CoordSystemNative = (IMcCoordSystem*)unknown; }
	private unsafe void ReleaseNative() { CoordSystemNative = null; }
}

internal partial class DatumIdentifierHandle
{
	internal unsafe DatumIdentifierHandle(IUnknown* unknown) { DatumIdentifierNative = (IMcDatumIdentifier*)unknown; }
	private unsafe void ReleaseNative() { DatumIdentifierNative = null; }
}

internal partial class GradientHandle
{
	internal unsafe GradientHandle(IUnknown* unknown)
	{
		Handle = (IMcGradient*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcEntityHoleFill { }

internal partial class HoleFillHandle
{
	internal unsafe HoleFillHandle(IUnknown* unknown)
	{
		Handle = (IMcEntityHoleFill*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcEntityTolerance { }
internal struct IMcEntityMark { }

internal partial class ToleranceHandle
{
	internal unsafe ToleranceHandle(IUnknown* unknown)
	{
		ToleranceNative = (IMcEntityTolerance*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		ToleranceNative = null;
	}
}

internal partial class MarkHandle
{
	internal unsafe MarkHandle(IUnknown* unknown)
	{
		MarkNative = (IMcEntityMark*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		MarkNative = null;
	}
}

internal struct IMcEntitySurf { }
internal struct IMcEntityRoughness { }
internal struct IMcWeldJoint { }

internal partial class EntitySurfHandle
{
	internal unsafe EntitySurfHandle(IUnknown* unknown)
	{
		Handle = (IMcEntitySurf*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal partial class RoughnessHandle
{
	internal unsafe RoughnessHandle(IUnknown* unknown)
	{
		Handle = (IMcEntityRoughness*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal partial class WeldJointHandle
{
	internal unsafe WeldJointHandle(IUnknown* unknown)
	{
		Handle = (IMcWeldJoint*)unknown;
	}

	private unsafe void Release()
	{
		Handle = null;
	}
}

internal struct IMcEntityNoteKnot { }

internal partial class KnotHandle
{
	internal unsafe KnotHandle(IUnknown* unknown)
	{
		KnotNative = (IMcEntityNoteKnot*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		KnotNative = null;
	}
}

internal struct IMcEntityNotePosition { }

internal partial class NotePositionHandle
{
	internal unsafe NotePositionHandle(IUnknown* unknown)
	{
		NotePositionNative = (IMcEntityNotePosition*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		NotePositionNative = null;
	}
}

/// <summary>Native interfaces of views, sections and their symbols (opaque).</summary>
internal struct IMcEntityVS { }
internal struct IMcEntityVSLegend { }
internal struct IMcEntityView { }
internal struct IMcEntityEView { }
internal struct IMcEntitySection { }

internal partial class McEntityVSHandle
{
	internal unsafe McEntityVSHandle(IUnknown* unknown)
	{
		Pointer = (IMcEntityVS*)unknown;
	}

	private unsafe void aaxx()
	{
		Pointer = null;
	}
}

internal partial class McEntityEViewHandle
{
	internal unsafe McEntityEViewHandle(IUnknown* unknown)
	{
		Pointer = (IMcEntityEView*)unknown;
	}

	private unsafe void aayc()
	{
		Pointer = null;
	}
}

internal partial class McEntitySectionHandle
{
	internal unsafe McEntitySectionHandle(IUnknown* unknown)
	{
		Pointer = (IMcEntitySection*)unknown;
	}

	private unsafe void aaye()
	{
		Pointer = null;
	}
}

internal partial class EntityVSLegendHandle
{
	internal unsafe EntityVSLegendHandle(IUnknown* unknown)
	{
		Handle = (IMcEntityVSLegend*)unknown;
	}

	private unsafe void aayg()
	{
		Handle = null;
	}
}

internal partial class EntityViewHandle
{
	internal unsafe EntityViewHandle(IUnknown* unknown)
	{
		Handle = (IMcEntityView*)unknown;
	}

	private unsafe void aayi()
	{
		Handle = null;
	}
}

internal struct IMcEntityNoteMultiLayer { }

internal partial class MultiLayerHandle
{
	internal unsafe MultiLayerHandle(IUnknown* unknown)
	{
		MultiLayerNative = (IMcEntityNoteMultiLayer*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		MultiLayerNative = null;
	}
}

internal struct IMcFix { }

internal partial class FixHandle
{
	internal unsafe FixHandle(IUnknown* unknown)
	{
		FixNative = (IMcFix*)unknown;
	}

	private unsafe void ReleaseNative()
	{
		FixNative = null;
	}
}

/// <summary>Native interfaces of the chain, comb and secant notes (opaque).</summary>
internal struct IMcEntityNoteChain { }
internal struct IMcEntityNoteComb { }
internal struct IMcEntityNoteSecant { }
