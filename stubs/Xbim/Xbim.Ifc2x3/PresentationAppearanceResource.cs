// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of PresentationAppearanceResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.PresentationAppearanceResource
{
	[ExpressType("IfcReflectanceMethodEnum")]
	public enum IfcReflectanceMethodEnum { BLINN, FLAT, GLASS, MATT, METAL, MIRROR, PHONG, PLASTIC, STRAUSS, NOTDEFINED }

	[ExpressType("IfcSurfaceSide")]
	public enum IfcSurfaceSide { POSITIVE, NEGATIVE, BOTH }

	public partial interface IfcColourOrFactor : IExpressSelectType { }

	public partial interface IfcPresentationStyleSelect : IExpressSelectType { }

	public partial interface IfcSpecularHighlightSelect : IExpressValueType { }

	public partial interface IfcSurfaceStyleElementSelect : IPersistEntity { }

	[ExpressType("IfcPresentationStyle")]
	public partial class IfcPresentationStyle : PersistEntity, Xbim.Ifc4.Interfaces.IIfcPresentationStyle
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPresentationStyle.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcPresentationStyleAssignment")]
	public partial class IfcPresentationStyleAssignment : PersistEntity, Xbim.Ifc4.Interfaces.IIfcPresentationStyleAssignment
	{
		private ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleSelect> _styles;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleSelect> Styles { get => _styles ?? (_styles = new ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleSelect>(this)); private set => _styles = (ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleSelect>)value; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect> IIfcPresentationStyleAssignment.Styles => Cross.List<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect>(Styles);
	}

	[ExpressType("IfcStyledItem")]
	public partial class IfcStyledItem : Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem, Xbim.Ifc4.Interfaces.IIfcStyledItem
	{
		private Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem _item;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem Item { get => _item; set => Set(v => _item = v, _item, value); }
		private ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleAssignment> _styles;
		[EntityAttribute(2, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleAssignment> Styles { get => _styles ?? (_styles = new ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleAssignment>(this)); private set => _styles = (ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleAssignment>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _name;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		IIfcRepresentationItem IIfcStyledItem.Item { get => Cross.To<IIfcRepresentationItem>(Item); set => Item = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem>(value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect> IIfcStyledItem.Styles => Cross.List<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect>(Styles);
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcStyledItem.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcSurfaceStyle")]
	public partial class IfcSurfaceStyle : Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyle, Xbim.Ifc2x3.PresentationAppearanceResource.IfcPresentationStyleSelect, Xbim.Ifc4.Interfaces.IIfcSurfaceStyle
	{
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceSide _side;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceSide Side { get => _side; set => Set(v => _side = v, _side, value); }
		private ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceStyleElementSelect> _styles;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceStyleElementSelect> Styles { get => _styles ?? (_styles = new ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceStyleElementSelect>(this)); private set => _styles = (ItemSet<Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceStyleElementSelect>)value; }
		Xbim.Ifc4.Interfaces.IfcSurfaceSide IIfcSurfaceStyle.Side { get => Cross.To<Xbim.Ifc4.Interfaces.IfcSurfaceSide>(Side); set => Side = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceSide>(value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect> IIfcSurfaceStyle.Styles => Cross.List<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect>(Styles);
	}

	[ExpressType("IfcSurfaceStyleRendering")]
	public partial class IfcSurfaceStyleRendering : Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceStyleShading, Xbim.Ifc4.Interfaces.IIfcSurfaceStyleRendering
	{
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? _transparency;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? Transparency { get => _transparency; set => Set(v => _transparency = v, _transparency, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor _diffuseColour;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor DiffuseColour { get => _diffuseColour; set => Set(v => _diffuseColour = v, _diffuseColour, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor _transmissionColour;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor TransmissionColour { get => _transmissionColour; set => Set(v => _transmissionColour = v, _transmissionColour, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor _diffuseTransmissionColour;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor DiffuseTransmissionColour { get => _diffuseTransmissionColour; set => Set(v => _diffuseTransmissionColour = v, _diffuseTransmissionColour, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor _reflectionColour;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor ReflectionColour { get => _reflectionColour; set => Set(v => _reflectionColour = v, _reflectionColour, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor _specularColour;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor SpecularColour { get => _specularColour; set => Set(v => _specularColour = v, _specularColour, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcSpecularHighlightSelect _specularHighlight;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcSpecularHighlightSelect SpecularHighlight { get => _specularHighlight; set => Set(v => _specularHighlight = v, _specularHighlight, value); }
		private Xbim.Ifc2x3.PresentationAppearanceResource.IfcReflectanceMethodEnum _reflectanceMethod;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.PresentationAppearanceResource.IfcReflectanceMethodEnum ReflectanceMethod { get => _reflectanceMethod; set => Set(v => _reflectanceMethod = v, _reflectanceMethod, value); }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor IIfcSurfaceStyleRendering.DiffuseColour { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcColourOrFactor>(DiffuseColour); set => DiffuseColour = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor>(value); }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor IIfcSurfaceStyleRendering.TransmissionColour { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcColourOrFactor>(TransmissionColour); set => TransmissionColour = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor>(value); }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor IIfcSurfaceStyleRendering.DiffuseTransmissionColour { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcColourOrFactor>(DiffuseTransmissionColour); set => DiffuseTransmissionColour = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor>(value); }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor IIfcSurfaceStyleRendering.ReflectionColour { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcColourOrFactor>(ReflectionColour); set => ReflectionColour = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor>(value); }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor IIfcSurfaceStyleRendering.SpecularColour { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcColourOrFactor>(SpecularColour); set => SpecularColour = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcColourOrFactor>(value); }
		Xbim.Ifc4.Interfaces.IIfcSpecularHighlightSelect IIfcSurfaceStyleRendering.SpecularHighlight { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcSpecularHighlightSelect>(SpecularHighlight); set => SpecularHighlight = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcSpecularHighlightSelect>(value); }
		Xbim.Ifc4.Interfaces.IfcReflectanceMethodEnum IIfcSurfaceStyleRendering.ReflectanceMethod { get => Cross.To<Xbim.Ifc4.Interfaces.IfcReflectanceMethodEnum>(ReflectanceMethod); set => ReflectanceMethod = Cross.To<Xbim.Ifc2x3.PresentationAppearanceResource.IfcReflectanceMethodEnum>(value); }
	}

	[ExpressType("IfcSurfaceStyleShading")]
	public partial class IfcSurfaceStyleShading : PersistEntity, Xbim.Ifc2x3.PresentationAppearanceResource.IfcSurfaceStyleElementSelect, Xbim.Ifc4.Interfaces.IIfcSurfaceStyleShading
	{
		private Xbim.Ifc2x3.PresentationResource.IfcColourRgb _surfaceColour;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.PresentationResource.IfcColourRgb SurfaceColour { get => _surfaceColour; set => Set(v => _surfaceColour = v, _surfaceColour, value); }
		IIfcColourRgb IIfcSurfaceStyleShading.SurfaceColour { get => Cross.To<IIfcColourRgb>(SurfaceColour); set => SurfaceColour = Cross.To<Xbim.Ifc2x3.PresentationResource.IfcColourRgb>(value); }
		/// <summary>
		/// In this stub, reading Transparency through the Ifc4 interface always gives null, and any
		/// value set through it is discarded. Xbim's own Ifc2x3 class instead keeps a value set
		/// this way, so a later read returns it.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? IIfcSurfaceStyleShading.Transparency { get => default; set { } }
	}
}
