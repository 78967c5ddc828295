// Stand-in for Xbim.Ifc2x3 (not served): the derived attributes and helpers of the IFC2x3 entities
// that the callers use, the same as the IFC4 ones.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;
using G = Xbim.Ifc4.Interfaces.IfcGeometry;

namespace Xbim.Ifc2x3.GeometryResource
{
	public partial class IfcCartesianPoint
	{
		public Xbim.Ifc4.MeasureResource.IfcDimensionCount Dim => Coordinates.Count;
		public double X => G.Coordinate(Coordinates.Select(c => (double)c), 0);
		public double Y => G.Coordinate(Coordinates.Select(c => (double)c), 1);
		public double Z => G.Coordinate(Coordinates.Select(c => (double)c), 2);
		public void SetXY(double x, double y) { Coordinates.Clear(); Coordinates.AddRange(new MeasureResource.IfcLengthMeasure[] { x, y }); }
		public void SetXYZ(double x, double y, double z) { Coordinates.Clear(); Coordinates.AddRange(new MeasureResource.IfcLengthMeasure[] { x, y, z }); }
	}

	public partial class IfcDirection
	{
		public Xbim.Ifc4.MeasureResource.IfcDimensionCount Dim => DirectionRatios.Count;
		public double X => G.Coordinate(DirectionRatios, 0);
		public double Y => G.Coordinate(DirectionRatios, 1);
		public double Z => G.Coordinate(DirectionRatios, 2);
		public void SetXYZ(double x, double y, double z) { DirectionRatios.Clear(); DirectionRatios.AddRange(new[] { x, y, z }); }
	}

	public partial class IfcAxis2Placement3D { public List<XbimVector3D> P => G.Axes3D(Axis, RefDirection); }
	public partial class IfcAxis2Placement2D { public List<XbimVector3D> P => G.Axes2D(RefDirection); }
	public partial class IfcCartesianTransformationOperator { public double Scl => Scale ?? 1.0; }
	public partial class IfcCartesianTransformationOperator2DnonUniform { public double Scl2 => Scale2 ?? Scl; }
	public partial class IfcCartesianTransformationOperator3DnonUniform
	{
		public double Scl2 => Scale2 ?? Scl;
		public double Scl3 => Scale3 ?? Scl;
	}
	public partial class IfcCompositeCurve
	{
		public bool? ClosedCurve => Segments.Count == 0 ? (bool?)null : Segments.Last().Transition != IfcTransitionCode.DISCONTINUOUS;
	}
}

namespace Xbim.Ifc2x3.PresentationAppearanceResource
{
	public partial class IfcPresentationStyle { public IEnumerable<IIfcSurfaceStyle> SurfaceStyles => this is IIfcSurfaceStyle s ? new[] { s } : Enumerable.Empty<IIfcSurfaceStyle>(); }
	public partial class IfcPresentationStyleAssignment { public IEnumerable<IIfcSurfaceStyle> SurfaceStyles => Styles.OfType<IIfcSurfaceStyle>(); }
}

namespace Xbim.Ifc2x3.Kernel
{
	public partial class IfcObject
	{
		public IEnumerable<IfcRelDefinesByProperties> IsDefinedByProperties => IsDefinedBy.OfType<IfcRelDefinesByProperties>();
	}
}
