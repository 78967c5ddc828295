// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of PresentationAppearanceResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.PresentationAppearanceResource
{
	public partial interface IfcColourOrFactor : Xbim.Ifc4.Interfaces.IIfcColourOrFactor { }

	public partial interface IfcPresentationStyleSelect : Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect { }

	public partial interface IfcSpecularHighlightSelect : Xbim.Ifc4.Interfaces.IIfcSpecularHighlightSelect { }

	public partial interface IfcStyleAssignmentSelect : Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect { }

	public partial interface IfcSurfaceStyleElementSelect : Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect { }

	[ExpressType("IfcColourRgb")]
	public partial class IfcColourRgb : Xbim.Ifc4.PresentationAppearanceResource.IfcColourSpecification, IIfcColourRgb, Xbim.Ifc4.PresentationAppearanceResource.IfcColourOrFactor
	{
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure _red;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure Red { get => _red; set => Set(v => _red = v, _red, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure _green;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure Green { get => _green; set => Set(v => _green = v, _green, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure _blue;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure Blue { get => _blue; set => Set(v => _blue = v, _blue, value); }
	}

	[ExpressType("IfcColourSpecification")]
	public partial class IfcColourSpecification : Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationItem, IIfcColourSpecification
	{
		/// <summary>
		/// IfcColourSpecification is not declared abstract in this stub, unlike Xbim.Ifc4, where it
		/// is an abstract class.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
	}

	[ExpressType("IfcPresentationItem")]
	public partial class IfcPresentationItem : PersistEntity, IIfcPresentationItem
	{
	}

	[ExpressType("IfcPresentationStyle")]
	public partial class IfcPresentationStyle : PersistEntity, IIfcPresentationStyle, Xbim.Ifc4.PresentationAppearanceResource.IfcStyleAssignmentSelect
	{
		/// <summary>
		/// IfcPresentationStyle is not declared abstract in this stub, unlike Xbim.Ifc4, where it
		/// is an abstract class.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
	}

	[ExpressType("IfcPresentationStyleAssignment")]
	public partial class IfcPresentationStyleAssignment : PersistEntity, IIfcPresentationStyleAssignment, Xbim.Ifc4.PresentationAppearanceResource.IfcStyleAssignmentSelect
	{
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect> _styles;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect> Styles { get => _styles ?? (_styles = new ItemSet<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect>(this)); private set => _styles = (ItemSet<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect>)value; }
	}

	[ExpressType("IfcStyledItem")]
	public partial class IfcStyledItem : Xbim.Ifc4.RepresentationResource.IfcRepresentationItem, IIfcStyledItem
	{
		private IIfcRepresentationItem _item;
		[EntityAttribute(1, true)]
		public IIfcRepresentationItem Item { get => _item; set => Set(v => _item = v, _item, value); }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect> _styles;
		[EntityAttribute(2, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect> Styles { get => _styles ?? (_styles = new ItemSet<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect>(this)); private set => _styles = (ItemSet<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
	}

	[ExpressType("IfcSurfaceStyle")]
	public partial class IfcSurfaceStyle : Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyle, IIfcSurfaceStyle, Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationStyleSelect
	{
		private Xbim.Ifc4.Interfaces.IfcSurfaceSide _side;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IfcSurfaceSide Side { get => _side; set => Set(v => _side = v, _side, value); }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect> _styles;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect> Styles { get => _styles ?? (_styles = new ItemSet<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect>(this)); private set => _styles = (ItemSet<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect>)value; }
	}

	[ExpressType("IfcSurfaceStyleRendering")]
	public partial class IfcSurfaceStyleRendering : Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleShading, IIfcSurfaceStyleRendering
	{
		private Xbim.Ifc4.Interfaces.IIfcColourOrFactor _diffuseColour;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.Interfaces.IIfcColourOrFactor DiffuseColour { get => _diffuseColour; set => Set(v => _diffuseColour = v, _diffuseColour, value); }
		private Xbim.Ifc4.Interfaces.IIfcColourOrFactor _transmissionColour;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.Interfaces.IIfcColourOrFactor TransmissionColour { get => _transmissionColour; set => Set(v => _transmissionColour = v, _transmissionColour, value); }
		private Xbim.Ifc4.Interfaces.IIfcColourOrFactor _diffuseTransmissionColour;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.Interfaces.IIfcColourOrFactor DiffuseTransmissionColour { get => _diffuseTransmissionColour; set => Set(v => _diffuseTransmissionColour = v, _diffuseTransmissionColour, value); }
		private Xbim.Ifc4.Interfaces.IIfcColourOrFactor _reflectionColour;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.Interfaces.IIfcColourOrFactor ReflectionColour { get => _reflectionColour; set => Set(v => _reflectionColour = v, _reflectionColour, value); }
		private Xbim.Ifc4.Interfaces.IIfcColourOrFactor _specularColour;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.Interfaces.IIfcColourOrFactor SpecularColour { get => _specularColour; set => Set(v => _specularColour = v, _specularColour, value); }
		private Xbim.Ifc4.Interfaces.IIfcSpecularHighlightSelect _specularHighlight;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.Interfaces.IIfcSpecularHighlightSelect SpecularHighlight { get => _specularHighlight; set => Set(v => _specularHighlight = v, _specularHighlight, value); }
		private Xbim.Ifc4.Interfaces.IfcReflectanceMethodEnum _reflectanceMethod;
		[EntityAttribute(9)]
		public Xbim.Ifc4.Interfaces.IfcReflectanceMethodEnum ReflectanceMethod { get => _reflectanceMethod; set => Set(v => _reflectanceMethod = v, _reflectanceMethod, value); }
	}

	[ExpressType("IfcSurfaceStyleShading")]
	public partial class IfcSurfaceStyleShading : Xbim.Ifc4.PresentationAppearanceResource.IfcPresentationItem, IIfcSurfaceStyleShading, Xbim.Ifc4.PresentationAppearanceResource.IfcSurfaceStyleElementSelect
	{
		private IIfcColourRgb _surfaceColour;
		[EntityAttribute(1)]
		public IIfcColourRgb SurfaceColour { get => _surfaceColour; set => Set(v => _surfaceColour = v, _surfaceColour, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _transparency;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? Transparency { get => _transparency; set => Set(v => _transparency = v, _transparency, value); }
	}
}
