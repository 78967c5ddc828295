// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of PresentationResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.PresentationResource
{
	[ExpressType("IfcColourRgb")]
	public partial class IfcColourRgb : Xbim.Ifc2x3.PresentationResource.IfcColourSpecification, Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor, Xbim.Ifc4.Interfaces.IIfcColourRgb
	{
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure _red;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure Red { get => _red; set => Set(v => _red = v, _red, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure _green;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure Green { get => _green; set => Set(v => _green = v, _green, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure _blue;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure Blue { get => _blue; set => Set(v => _blue = v, _blue, value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure IIfcColourRgb.Red { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure>(Red); set => Red = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure IIfcColourRgb.Green { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure>(Green); set => Green = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure IIfcColourRgb.Blue { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure>(Blue); set => Blue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure>(value); }
	}

	[ExpressType("IfcColourSpecification")]
	public partial class IfcColourSpecification : PersistEntity, Xbim.Ifc4.Interfaces.IIfcColourSpecification
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcColourSpecification.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}
}
