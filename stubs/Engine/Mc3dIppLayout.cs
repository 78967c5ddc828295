// Stand-in for the rest of an engine insertion-point definition (IPP): how it was defined (its
// kind, its two parameters and sector, the parts it passes and those the user chose, the plane it
// targets, the places on edges it is tied to) and the layout of its positions (the two directions
// with their steps and reversals of a rectangular array, the centre and step angle of a circular
// one). The host's interactive definition set them; a definition made here keeps what is set on
// it. Compiled into the core.
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.Mc3D;

namespace Pelvira.Engine
{
	internal sealed partial class NativeIpp
	{
		public IppDefinitionType DefType = IppDefinitionType.Fixed;
		public double Param1, Param2;
		public byte Sector;
		public readonly List<McObjectId> Parts = new List<McObjectId>();
		public readonly List<McObjectId> UserParts = new List<McObjectId>();
		public McObjectId TargetPlane = McObjectId.Null;
		public readonly List<McGeomParam> AssocParams = new List<McGeomParam>();
		public readonly Vector3d[] Directions = { Vector3d.XAxis, Vector3d.YAxis };
		public readonly bool[] Reversed = new bool[2];
		public readonly double[] Steps = new double[2];
		public Point3d RotationCenter = Point3d.Origin;
		public double StepAngle;
	}
}
