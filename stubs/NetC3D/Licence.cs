// Stand-in for the licence gate of the NetC3D kernel binding and the results of its operations.
// ToolEnabler.EnableMathModules is the kernel's licence activation: this stand-in never enables
// it, makes and accepts no key, so the kernel's solvers (elementary and Boolean solids, thin
// solids, unions, collision detection, distances between shells and faces, the hidden-line
// vestiges of a projection) give their "not enabled" result (MbResultType.mrNotEnabled, false, no
// distance, no vestiges). What is no solver works: points, vectors, boxes, placements, meshes and
// grids, and a solid made of a mesh's triangles (ActionSolid.MeshSolid) with its box, moves and
// copies.
namespace NetC3D
{
	/// <summary>The result of a kernel operation.</summary>
	public enum MbResultType
	{
		mrSuccess,
		/// <summary>Nothing was made (an empty mesh gives no solid).</summary>
		mrOperationNotDone,
		/// <summary>A Boolean operation left nothing.</summary>
		mrNewSolidIsEmpty,
		/// <summary>The collision detection found objects that collide.</summary>
		mrCollision,
		/// <summary>The kernel's solvers are not enabled (no licence).</summary>
		mrNotEnabled,
	}

	/// <summary>The licence activation of the kernel's solvers.</summary>
	public static class ToolEnabler
	{
		/// <summary>Enables the kernel's solvers with a licence key and its signature: never, here.</summary>
		public static bool EnableMathModules(string enablingString, string digitalSignature)
		{
			return false;
		}
	}

	/// <summary>
	/// Marks where the caller runs kernel calls on several threads; the stand-in keeps no state
	/// per thread, so entering and leaving it changes nothing.
	/// </summary>
	public static class ParallelRegion
	{
		public static void EnterParallelRegion()
		{
		}

		public static void ExitParallelRegion()
		{
		}
	}
}
