// Stand-in for Xbim.Ifc4 (not served): the derived attributes and helpers of the IFC4 entities that
// the callers use (point and direction coordinates, placement axes, scales, closed curves, the
// surface styles of a style assignment, a project's contexts, a length unit).
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
	public partial interface IIfcCartesianPoint
	{
		IfcDimensionCount Dim { get; }
		double X { get; }
		double Y { get; }
		double Z { get; }
		void SetXY(double x, double y);
		void SetXYZ(double x, double y, double z);
	}

	public partial interface IIfcDirection
	{
		IfcDimensionCount Dim { get; }
		double X { get; }
		double Y { get; }
		double Z { get; }
		void SetXYZ(double x, double y, double z);
	}

	public partial interface IIfcAxis2Placement3D
	{
		/// <summary>The placement's X, Y and Z axes as unit vectors.</summary>
		List<XbimVector3D> P { get; }
	}

	public partial interface IIfcAxis2Placement2D
	{
		/// <summary>The placement's X and Y axes as unit vectors.</summary>
		List<XbimVector3D> P { get; }
	}

	public partial interface IIfcCartesianTransformationOperator { double Scl { get; } }
	public partial interface IIfcCartesianTransformationOperator2DnonUniform { double Scl2 { get; } }
	public partial interface IIfcCartesianTransformationOperator3DnonUniform { double Scl2 { get; } double Scl3 { get; } }
	public partial interface IIfcCompositeCurve { bool? ClosedCurve { get; } }
	public partial interface IIfcStyleAssignmentSelect { IEnumerable<IIfcSurfaceStyle> SurfaceStyles { get; } }

	/// <summary>Geometry helpers over any schema's entities.</summary>
	public static class IfcGeometry
	{
		public static XbimPoint3D XbimPoint3D(this IIfcCartesianPoint point) => new XbimPoint3D(point.X, point.Y, point.Z);

		public static double Coordinate(IEnumerable<double> values, int index) => values.Skip(index).Select(v => (double?)v).FirstOrDefault() ?? 0.0;

		public static XbimVector3D Vector(IIfcDirection d, XbimVector3D dflt) => d == null ? dflt : new XbimVector3D(d.X, d.Y, d.Z).Normalized();

		/// <summary>The axes of a 3D placement: Z from Axis, X from RefDirection made normal to Z, Y = Z x X.</summary>
		public static List<XbimVector3D> Axes3D(IIfcDirection axis, IIfcDirection refDirection)
		{
			var z = Vector(axis, new XbimVector3D(0, 0, 1));
			// Without RefDirection, the IFC schema falls back to (0,1,0) only when Z is exactly
			// (1,0,0). This stub already switches when |Z.X| > 0.9, so a tilted Z such as (0.95,
			// 0, 0.31) gets a different X axis here.
			var r = Vector(refDirection, Math.Abs(z.X) > 0.9 ? new XbimVector3D(0, 1, 0) : new XbimVector3D(1, 0, 0));
			var x = (r + z * -r.DotProduct(z)).Normalized();
			return new List<XbimVector3D> { x, z.CrossProduct(x), z };
		}

		public static List<XbimVector3D> Axes2D(IIfcDirection refDirection)
		{
			var x = Vector(refDirection, new XbimVector3D(1, 0, 0));
			return new List<XbimVector3D> { x, new XbimVector3D(-x.Y, x.X, 0) };
		}

		/// <summary>The project's geometric context of the given type (Model, Plan).</summary>
		static IIfcGeometricRepresentationContext Context(IIfcProject project, string type)
			=> project.RepresentationContexts.OfType<IIfcGeometricRepresentationContext>()
				.FirstOrDefault(c => c.ContextType.HasValue && string.Equals(c.ContextType.Value, type, StringComparison.OrdinalIgnoreCase));

		public static IIfcGeometricRepresentationContext ModelContext(this IIfcProject project) => Context(project, "Model");
		public static IIfcGeometricRepresentationContext PlanContext(this IIfcProject project) => Context(project, "Plan");

		/// <summary>The length unit of the assignment, or null.</summary>
		public static IIfcNamedUnit LengthUnit(this IIfcUnitAssignment units)
			=> units.Units.OfType<IIfcNamedUnit>().FirstOrDefault(u => u.UnitType == IfcUnitEnum.LENGTHUNIT);

		/// <summary>Makes the length unit the SI unit with that prefix; false when the length unit is no SI unit.</summary>
		public static bool SetSiLengthUnits(this IIfcUnitAssignment units, IfcSIUnitName name, IfcSIPrefix? prefix)
		{
			if (!(units.LengthUnit() is IIfcSIUnit si)) return false;
			si.Name = name;
			si.Prefix = prefix;
			return true;
		}

		/// <summary>Sets the SI unit of that kind, adding one when the assignment has none.</summary>
		public static void SetOrChangeSiUnit(this IIfcUnitAssignment units, IfcUnitEnum type, IfcSIUnitName name, IfcSIPrefix? prefix)
		{
			var si = units.Units.OfType<IIfcSIUnit>().FirstOrDefault(u => u.UnitType == type);
			if (si == null)
			{
				si = new Create(units.Model).SIUnit(u => u.UnitType = type);
				units.Units.Add(si);
			}
			si.Name = name;
			si.Prefix = prefix;
		}
	}
}

namespace Xbim.Common
{
	/// <summary>The powers of the base quantities in a unit.</summary>
	public class XbimDimensionalExponents
	{
		public XbimDimensionalExponents(int length, int mass, int time, int electricCurrent, int temperature, int amountOfSubstance, int luminousIntensity)
		{
			LengthExponent = length; MassExponent = mass; TimeExponent = time; ElectricCurrentExponent = electricCurrent;
			ThermodynamicTemperatureExponent = temperature; AmountOfSubstanceExponent = amountOfSubstance; LuminousIntensityExponent = luminousIntensity;
		}
		public int LengthExponent { get; }
		public int MassExponent { get; }
		public int TimeExponent { get; }
		public int ElectricCurrentExponent { get; }
		public int ThermodynamicTemperatureExponent { get; }
		public int AmountOfSubstanceExponent { get; }
		public int LuminousIntensityExponent { get; }

		/// <summary>The dimensions of an SI unit, or null for none.</summary>
		public static XbimDimensionalExponents DimensionsForSiUnit(Xbim.Ifc4.Interfaces.IfcSIUnitName? name)
		{
			switch (name)
			{
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.METRE: return new XbimDimensionalExponents(1, 0, 0, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.SQUARE_METRE: return new XbimDimensionalExponents(2, 0, 0, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.CUBIC_METRE: return new XbimDimensionalExponents(3, 0, 0, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.GRAM: return new XbimDimensionalExponents(0, 1, 0, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.SECOND: return new XbimDimensionalExponents(0, 0, 1, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.AMPERE: return new XbimDimensionalExponents(0, 0, 0, 1, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.KELVIN:
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.DEGREE_CELSIUS: return new XbimDimensionalExponents(0, 0, 0, 0, 1, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.MOLE: return new XbimDimensionalExponents(0, 0, 0, 0, 0, 1, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.CANDELA: return new XbimDimensionalExponents(0, 0, 0, 0, 0, 0, 1);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.RADIAN:
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.STERADIAN: return new XbimDimensionalExponents(0, 0, 0, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.HERTZ: return new XbimDimensionalExponents(0, 0, -1, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.NEWTON: return new XbimDimensionalExponents(1, 1, -2, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.PASCAL: return new XbimDimensionalExponents(-1, 1, -2, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.JOULE: return new XbimDimensionalExponents(2, 1, -2, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.WATT: return new XbimDimensionalExponents(2, 1, -3, 0, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.VOLT: return new XbimDimensionalExponents(2, 1, -3, -1, 0, 0, 0);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.LUMEN: return new XbimDimensionalExponents(0, 0, 0, 0, 0, 0, 1);
				case Xbim.Ifc4.Interfaces.IfcSIUnitName.LUX: return new XbimDimensionalExponents(-2, 0, 0, 0, 0, 0, 1);
				default: return null;
			}
		}
	}
}

namespace Xbim.Ifc4.GeometryResource
{
	public partial class IfcCartesianPoint
	{
		public IfcDimensionCount Dim => Coordinates.Count;
		public double X => Interfaces.IfcGeometry.Coordinate(Coordinates.Select(c => (double)c), 0);
		public double Y => Interfaces.IfcGeometry.Coordinate(Coordinates.Select(c => (double)c), 1);
		public double Z => Interfaces.IfcGeometry.Coordinate(Coordinates.Select(c => (double)c), 2);
		public void SetXY(double x, double y) { Coordinates.Clear(); Coordinates.AddRange(new IfcLengthMeasure[] { x, y }); }
		public void SetXYZ(double x, double y, double z) { Coordinates.Clear(); Coordinates.AddRange(new IfcLengthMeasure[] { x, y, z }); }
	}

	public partial class IfcDirection
	{
		public IfcDimensionCount Dim => DirectionRatios.Count;
		public double X => Interfaces.IfcGeometry.Coordinate(DirectionRatios.Select(c => (double)c), 0);
		public double Y => Interfaces.IfcGeometry.Coordinate(DirectionRatios.Select(c => (double)c), 1);
		public double Z => Interfaces.IfcGeometry.Coordinate(DirectionRatios.Select(c => (double)c), 2);
		public void SetXYZ(double x, double y, double z) { DirectionRatios.Clear(); DirectionRatios.AddRange(new IfcReal[] { x, y, z }); }
	}

	public partial class IfcAxis2Placement3D { public List<XbimVector3D> P => Interfaces.IfcGeometry.Axes3D(Axis, RefDirection); }
	public partial class IfcAxis2Placement2D { public List<XbimVector3D> P => Interfaces.IfcGeometry.Axes2D(RefDirection); }
	public partial class IfcCartesianTransformationOperator { public double Scl => Scale.HasValue ? (double)Scale.Value : 1.0; }
	public partial class IfcCartesianTransformationOperator2DnonUniform { public double Scl2 => Scale2.HasValue ? (double)Scale2.Value : Scl; }
	public partial class IfcCartesianTransformationOperator3DnonUniform
	{
		public double Scl2 => Scale2.HasValue ? (double)Scale2.Value : Scl;
		public double Scl3 => Scale3.HasValue ? (double)Scale3.Value : Scl;
	}
	public partial class IfcCompositeCurve
	{
		public bool? ClosedCurve => Segments.Count == 0 ? (bool?)null : Segments.Last().Transition != Interfaces.IfcTransitionCode.DISCONTINUOUS;
	}
}

namespace Xbim.Ifc4.PresentationAppearanceResource
{
	public partial class IfcPresentationStyle { public IEnumerable<Interfaces.IIfcSurfaceStyle> SurfaceStyles => this is Interfaces.IIfcSurfaceStyle s ? new[] { s } : Enumerable.Empty<Interfaces.IIfcSurfaceStyle>(); }
	public partial class IfcPresentationStyleAssignment { public IEnumerable<Interfaces.IIfcSurfaceStyle> SurfaceStyles => Styles.OfType<Interfaces.IIfcSurfaceStyle>(); }
}

namespace Xbim.Ifc4.Kernel
{
	public partial struct IfcPropertySetDefinitionSet
	{
		public IEnumerable<Interfaces.IIfcPropertySetDefinition> PropertySetDefinitions => (_value ?? new List<IPersistEntity>()).OfType<Interfaces.IIfcPropertySetDefinition>();
	}
}

namespace Xbim.Ifc4.DateTimeResource
{
	public partial struct IfcTimeStamp
	{
		/// <summary>A time as seconds since 1970 (UTC).</summary>
		public static explicit operator IfcTimeStamp(DateTime time) => new IfcTimeStamp((long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
	}
}
