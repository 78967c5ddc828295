// Stand-in for the native text converter behind Pelvira.Interacts.TextConverter: its native
// interface and the handle that takes it from an object's IUnknown for a moment (in the engine
// stand-in every interface of an object is the object's own pointer). Compiled into the core.

/// <summary>Native interface of the text converter (opaque).</summary>
internal struct IMcTextConverter { }

internal sealed unsafe class TextConverterPtr : InterfacePtr<IMcTextConverter>
{
	internal TextConverterPtr(IUnknown* unknown) : base(unknown) { }
}
