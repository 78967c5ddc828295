// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of MaterialResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.MaterialResource
{
	public partial interface IfcMaterialSelect : Xbim.Ifc4.Interfaces.IIfcMaterialSelect { }

	[ExpressType("IfcMaterial")]
	public partial class IfcMaterial : Xbim.Ifc4.MaterialResource.IfcMaterialDefinition, IIfcMaterial
	{
		/// <summary>
		/// In this stub the getters read the backing field directly. Xbim's generated getters first
		/// call Activate on an entity that is not yet activated, so its attributes are loaded from
		/// the model before the field is returned.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _category;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Category { get => _category; set => Set(v => _category = v, _category, value); }
		[EntityAttribute(-1, inverseOf: "RepresentedMaterial")]
		public IEnumerable<IIfcMaterialDefinitionRepresentation> HasRepresentation => Inverse<IIfcMaterialDefinitionRepresentation>(r => r.RepresentedMaterial == this);
	}

	[ExpressType("IfcMaterialConstituent")]
	public partial class IfcMaterialConstituent : Xbim.Ifc4.MaterialResource.IfcMaterialDefinition, IIfcMaterialConstituent
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private IIfcMaterial _material;
		[EntityAttribute(3)]
		public IIfcMaterial Material { get => _material; set => Set(v => _material = v, _material, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _fraction;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? Fraction { get => _fraction; set => Set(v => _fraction = v, _fraction, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _category;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Category { get => _category; set => Set(v => _category = v, _category, value); }
	}

	[ExpressType("IfcMaterialConstituentSet")]
	public partial class IfcMaterialConstituentSet : Xbim.Ifc4.MaterialResource.IfcMaterialDefinition, IIfcMaterialConstituentSet
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private ItemSet<IIfcMaterialConstituent> _materialConstituents;
		[EntityAttribute(3, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcMaterialConstituent> MaterialConstituents { get => _materialConstituents ?? (_materialConstituents = new ItemSet<IIfcMaterialConstituent>(this)); private set => _materialConstituents = (ItemSet<IIfcMaterialConstituent>)value; }
	}

	[ExpressType("IfcMaterialDefinition")]
	public partial class IfcMaterialDefinition : PersistEntity, IIfcMaterialDefinition, Xbim.Ifc4.MaterialResource.IfcMaterialSelect, Xbim.Ifc4.PropertyResource.IfcObjectReferenceSelect
	{
	}

	[ExpressType("IfcMaterialLayer")]
	public partial class IfcMaterialLayer : Xbim.Ifc4.MaterialResource.IfcMaterialDefinition, IIfcMaterialLayer
	{
		private IIfcMaterial _material;
		[EntityAttribute(1, true)]
		public IIfcMaterial Material { get => _material; set => Set(v => _material = v, _material, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure _layerThickness;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure LayerThickness { get => _layerThickness; set => Set(v => _layerThickness = v, _layerThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcLogical? _isVentilated;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLogical? IsVentilated { get => _isVentilated; set => Set(v => _isVentilated = v, _isVentilated, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _category;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Category { get => _category; set => Set(v => _category = v, _category, value); }
		private Xbim.Ifc4.MeasureResource.IfcInteger? _priority;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcInteger? Priority { get => _priority; set => Set(v => _priority = v, _priority, value); }
		[EntityAttribute(-1, inverseOf: "MaterialLayers")]
		public IIfcMaterialLayerSet ToMaterialLayerSet => Inverse<IIfcMaterialLayerSet>(r => r.MaterialLayers.Contains(this)).FirstOrDefault();
	}

	[ExpressType("IfcMaterialLayerSet")]
	public partial class IfcMaterialLayerSet : Xbim.Ifc4.MaterialResource.IfcMaterialDefinition, IIfcMaterialLayerSet
	{
		private ItemSet<IIfcMaterialLayer> _materialLayers;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcMaterialLayer> MaterialLayers { get => _materialLayers ?? (_materialLayers = new ItemSet<IIfcMaterialLayer>(this)); private set => _materialLayers = (ItemSet<IIfcMaterialLayer>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _layerSetName;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? LayerSetName { get => _layerSetName; set => Set(v => _layerSetName = v, _layerSetName, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
	}

	[ExpressType("IfcMaterialLayerSetUsage")]
	public partial class IfcMaterialLayerSetUsage : Xbim.Ifc4.MaterialResource.IfcMaterialUsageDefinition, IIfcMaterialLayerSetUsage
	{
		private IIfcMaterialLayerSet _forLayerSet;
		[EntityAttribute(1)]
		public IIfcMaterialLayerSet ForLayerSet { get => _forLayerSet; set => Set(v => _forLayerSet = v, _forLayerSet, value); }
		private Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum _layerSetDirection;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum LayerSetDirection { get => _layerSetDirection; set => Set(v => _layerSetDirection = v, _layerSetDirection, value); }
		private Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum _directionSense;
		[EntityAttribute(3)]
		public Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum DirectionSense { get => _directionSense; set => Set(v => _directionSense = v, _directionSense, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure _offsetFromReferenceLine;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure OffsetFromReferenceLine { get => _offsetFromReferenceLine; set => Set(v => _offsetFromReferenceLine = v, _offsetFromReferenceLine, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _referenceExtent;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? ReferenceExtent { get => _referenceExtent; set => Set(v => _referenceExtent = v, _referenceExtent, value); }
	}

	[ExpressType("IfcMaterialList")]
	public partial class IfcMaterialList : PersistEntity, IIfcMaterialList, Xbim.Ifc4.MaterialResource.IfcMaterialSelect
	{
		private ItemSet<IIfcMaterial> _materials;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcMaterial> Materials { get => _materials ?? (_materials = new ItemSet<IIfcMaterial>(this)); private set => _materials = (ItemSet<IIfcMaterial>)value; }
	}

	[ExpressType("IfcMaterialUsageDefinition")]
	public partial class IfcMaterialUsageDefinition : PersistEntity, IIfcMaterialUsageDefinition, Xbim.Ifc4.MaterialResource.IfcMaterialSelect
	{
	}
}
