// Stand-in for the native interfaces of the symbol objects (drafting symbols, notes, welds ...)
// and the handles that take one of them from an object's IUnknown for a moment: in the engine
// stand-in every interface of an object is the object's own pointer, and the release lets go of
// the handle's reference only. Compiled into the core.

/// <summary>Native interfaces of the symbol objects (opaque).</summary>
internal struct IMcGradient { }
internal struct IMcCoordSystem { }
internal struct IMcDatumIdentifier { }

internal sealed unsafe class CoordSystemHandle : InterfacePtr<IMcCoordSystem>
{
	internal CoordSystemHandle(IUnknown* unknown) : base(unknown) { }
}

internal sealed unsafe class DatumIdentifierHandle : InterfacePtr<IMcDatumIdentifier>
{
	internal DatumIdentifierHandle(IUnknown* unknown) : base(unknown) { }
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
