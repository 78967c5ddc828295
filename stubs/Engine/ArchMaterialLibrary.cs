// Stand-in for the host's native library of materials behind Pelvira.Architecture.MaterialLibrary:
// the materials of the host (name, category, priority, hatch), kept for the process; the console
// host starts with none.
using System.Collections.Generic;
using Pelvira.Architecture.Materials;

internal struct IMcMaterialLibrary { }

internal partial class MaterialLibraryHandle
{
	internal unsafe MaterialLibraryHandle(IUnknown* unknown) { Pointer = (IMcMaterialLibrary*)unknown; }
	private unsafe void Release() { Pointer = null; }
}

internal static class NativeMaterialLibrary
{
	internal static List<IMaterial> Materials = new List<IMaterial>();
}
