// Stand-in for the engine's insertion-point definitions (IPP) behind Pelvira.Mc3D.IppDefinition,
// CircArcIpp and RectArrIpp: where the parts of a bolted connection are inserted. A definition is
// an engine object (its native interfaces m3dIPPDef, m3dCircArrIPP, m3dRectArrIPP are the object's
// own pointer) that holds its positions as a grid (a count along the first and the second
// direction, a second count of 0 for a single row), the frame of its positions (IPP to world) and
// the depth through each part that it passes. The spacing of the positions and the parts were set
// by the host's interactive definition, which the console host does not have: a definition made
// here has its positions at its frame and passes no part. Compiled into the core.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Pelvira.Geometry;

internal struct m3dIPPDef { }
internal struct m3dCircArrIPP { }
internal struct m3dRectArrIPP { }

namespace Pelvira.Engine
{
	internal sealed partial class NativeIpp : EngineObject
	{
		/// <summary>The number of positions along the first and the second direction.</summary>
		public readonly int[] Counts = { 1, 0 };

		/// <summary>The frame of the positions: from the IPP's coordinates to the world.</summary>
		public Matrix3d Frame = Matrix3d.Identity;

		/// <summary>The depth through each part that the definition passes, in the order of its parts.</summary>
		public readonly List<double> Depths = new List<double>();

		/// <summary>Whether the indices name a position (0-based; a single row takes the second index 0).</summary>
		public bool HasPosition(int idx1, int idx2)
		{
			return idx1 >= 0 && idx1 < Counts[0] && idx2 >= 0 && idx2 < System.Math.Max(Counts[1], 1);
		}
	}
}

namespace Pelvira.Mc3D
{
	public partial class IppDefinition
	{
		private unsafe Pelvira.Engine.NativeIpp Native
		{
			get { return Pelvira.Engine.NativeObjects.Get(GetImpObj()) as Pelvira.Engine.NativeIpp; }
		}

		/// <summary>The number of insertion positions along the first (0) or the second (1) direction.</summary>
		public int GetNumPositions(int dim)
		{
			Pelvira.Engine.NativeIpp ipp = Native;
			return ipp == null || dim < 0 || dim > 1 ? 0 : ipp.Counts[dim];
		}

		/// <summary>The transformation from the IPP's coordinates to the world at the position (idx1, idx2).</summary>
		public hresult GetPosition(out Matrix3d tfmIppToWorld, int idx1, int idx2)
		{
			tfmIppToWorld = Matrix3d.Identity;
			Pelvira.Engine.NativeIpp ipp = Native;
			if (ipp == null || !ipp.HasPosition(idx1, idx2))
				return hresult.e_InvalidArg;
			tfmIppToWorld = ipp.Frame;
			return hresult.s_Ok;
		}

		/// <summary>The depth through the part at the index at the position (idx1, idx2); a part index of -1 gives the depth through all parts.</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDepth(out double depth, int idx1, int idx2, int partIdx)
		{
			depth = 0.0;
			Pelvira.Engine.NativeIpp ipp = Native;
			if (ipp == null || !ipp.HasPosition(idx1, idx2) || partIdx < -1 || partIdx >= ipp.Depths.Count)
				return false;
			depth = partIdx == -1 ? ipp.Depths.Sum() : ipp.Depths[partIdx];
			return true;
		}

		/// <summary>Sets the number of positions along the first (0) or the second (1) direction; true on an error.</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetNumPositions(int n, int dim)
		{
			Pelvira.Engine.NativeIpp ipp = Native;
			if (ipp == null || dim < 0 || dim > 1 || n < (dim == 0 ? 1 : 0))
				return true;
			ipp.Counts[dim] = n;
			return false;
		}
	}
}
