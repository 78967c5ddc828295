// Stand-in for Xbim.Ifc4.Interfaces (not served): the kinds of physical quantities, and a new
// project's units and representation contexts, made in the project's own schema.
using System;
using System.Linq;
using Xbim.Common;

namespace Xbim.Ifc4.Interfaces
{
	public enum XbimQuantityTypeEnum { AREA, COUNT, LENGTH, TIME, VOLUME, WEIGHT }

	/// <summary>The units a new project is given: SI, with lengths in millimetres (UK) or metres.</summary>
	public enum ProjectUnits { SIUnitsUK, SIUnitsUS }

	public static class IfcProjectExtensions
	{
		/// <summary>Gives the project SI units and its 3D model and 2D plan representation contexts.</summary>
		public static void Initialize(this IIfcProject project, ProjectUnits units)
		{
			var create = new Create(project.Model);
			var assignment = create.UnitAssignment();
			void Si(IfcUnitEnum type, IfcSIUnitName name, IfcSIPrefix? prefix = null)
				=> assignment.Units.Add(create.SIUnit(u => { u.UnitType = type; u.Name = name; u.Prefix = prefix; }));
			Si(IfcUnitEnum.LENGTHUNIT, IfcSIUnitName.METRE, units == ProjectUnits.SIUnitsUK ? IfcSIPrefix.MILLI : (IfcSIPrefix?)null);
			Si(IfcUnitEnum.AREAUNIT, IfcSIUnitName.SQUARE_METRE);
			Si(IfcUnitEnum.VOLUMEUNIT, IfcSIUnitName.CUBIC_METRE);
			Si(IfcUnitEnum.SOLIDANGLEUNIT, IfcSIUnitName.STERADIAN);
			Si(IfcUnitEnum.PLANEANGLEUNIT, IfcSIUnitName.RADIAN);
			Si(IfcUnitEnum.MASSUNIT, IfcSIUnitName.GRAM, IfcSIPrefix.KILO);
			Si(IfcUnitEnum.TIMEUNIT, IfcSIUnitName.SECOND);
			Si(IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, IfcSIUnitName.DEGREE_CELSIUS);
			Si(IfcUnitEnum.LUMINOUSINTENSITYUNIT, IfcSIUnitName.LUMEN);
			project.UnitsInContext = assignment;

			IIfcAxis2Placement3D Origin() => create.Axis2Placement3D(a => a.Location = create.CartesianPoint(p => p.Coordinates.AddRange(new Xbim.Ifc4.MeasureResource.IfcLengthMeasure[] { 0, 0, 0 })));
			project.RepresentationContexts.Add(create.GeometricRepresentationContext(c =>
			{
				c.ContextType = "Model"; c.ContextIdentifier = "Building Model"; c.CoordinateSpaceDimension = 3; c.Precision = 1e-5; c.WorldCoordinateSystem = Origin();
			}));
			project.RepresentationContexts.Add(create.GeometricRepresentationContext(c =>
			{
				c.ContextType = "Plan"; c.ContextIdentifier = "Building Plan View"; c.CoordinateSpaceDimension = 2; c.Precision = 1e-5; c.WorldCoordinateSystem = Origin();
			}));
		}
	}

}
