// Stand-in for the native axis grid's families of axes (the X and Y axes of a rectangular grid,
// the radial and angular ones of a polar grid): each family's axis entities and the way its
// markers are named, kept by the native grid under "Grid axes <kind>" and "Grid naming <kind>".
// Compiled into the core.
using System.Collections.Generic;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
	public partial class McEntitySpdsGrid
	{
		/// <summary>The axis entities of one family of the grid.</summary>
		internal List<McObjectId> GridAxes(AxisGridKind kind)
		{
			string key = "Grid axes " + (int)kind;
			List<McObjectId> axes = NativeGet<List<McObjectId>>(key, null);
			if (axes == null)
				NativeSet(key, axes = new List<McObjectId>());
			return axes;
		}

		/// <summary>How the markers of a family's axes are named (counting up by default).</summary>
		internal Chunk_naming_mode GridNamingMode(AxisGridKind kind)
		{
			return NativeGet("Grid naming " + (int)kind, Chunk_naming_mode.Chunk_naming_mode_inc);
		}

		internal void SetGridNamingMode(AxisGridKind kind, Chunk_naming_mode mode)
		{
			NativeSet("Grid naming " + (int)kind, mode);
		}
	}
}
