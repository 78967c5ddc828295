// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of MaterialResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.MaterialResource
{
	[ExpressType("IfcDirectionSenseEnum")]
	public enum IfcDirectionSenseEnum { POSITIVE, NEGATIVE }

	[ExpressType("IfcLayerSetDirectionEnum")]
	public enum IfcLayerSetDirectionEnum { AXIS1, AXIS2, AXIS3 }

	public partial interface IfcMaterialSelect : IPersistEntity { }

	[ExpressType("IfcMaterial")]
	public partial class IfcMaterial : PersistEntity, Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcMaterial
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		[EntityAttribute(-1, inverseOf: "RepresentedMaterial")]
		public IEnumerable<Xbim.Ifc2x3.RepresentationResource.IfcMaterialDefinitionRepresentation> HasRepresentation => Inverse<Xbim.Ifc2x3.RepresentationResource.IfcMaterialDefinitionRepresentation>(r => r.RepresentedMaterial == this);
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcMaterial.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		/// <summary>
		/// These IFC4-only attributes give null in this stub, and the setters drop what they are
		/// given. The library keeps a value set through the interface on the instance, though
		/// IFC2x3 has no attribute to store it.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcText? IIfcMaterial.Description { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcMaterial.Category { get => default; set { } }
		IEnumerable<IIfcMaterialDefinitionRepresentation> IIfcMaterial.HasRepresentation => HasRepresentation.OfType<IIfcMaterialDefinitionRepresentation>();
	}

	[ExpressType("IfcMaterialLayer")]
	public partial class IfcMaterialLayer : PersistEntity, Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcMaterialLayer
	{
		private Xbim.Ifc2x3.MaterialResource.IfcMaterial _material;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MaterialResource.IfcMaterial Material { get => _material; set => Set(v => _material = v, _material, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _layerThickness;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure LayerThickness { get => _layerThickness; set => Set(v => _layerThickness = v, _layerThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLogical? _isVentilated;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLogical? IsVentilated { get => _isVentilated; set => Set(v => _isVentilated = v, _isVentilated, value); }
		[EntityAttribute(-1, inverseOf: "MaterialLayers")]
		public Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSet ToMaterialLayerSet => Inverse<Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSet>(r => r.MaterialLayers.Contains(this)).FirstOrDefault();
		IIfcMaterial IIfcMaterialLayer.Material { get => Cross.To<IIfcMaterial>(Material); set => Material = Cross.To<Xbim.Ifc2x3.MaterialResource.IfcMaterial>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure IIfcMaterialLayer.LayerThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure>(LayerThickness); set => LayerThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLogical? IIfcMaterialLayer.IsVentilated { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLogical?>(IsVentilated); set => IsVentilated = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLogical?>(value); }
		/// <summary>
		/// Name, Description, Category and Priority all read as null here, and a set is ignored.
		/// The library holds such values on the instance instead.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcMaterialLayer.Name { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcMaterialLayer.Description { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcMaterialLayer.Category { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcInteger? IIfcMaterialLayer.Priority { get => default; set { } }
		IIfcMaterialLayerSet IIfcMaterialLayer.ToMaterialLayerSet => ToMaterialLayerSet as IIfcMaterialLayerSet;
	}

	[ExpressType("IfcMaterialLayerSet")]
	public partial class IfcMaterialLayerSet : PersistEntity, Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect, Xbim.Ifc4.Interfaces.IIfcMaterialLayerSet
	{
		private ItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterialLayer> _materialLayers;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterialLayer> MaterialLayers { get => _materialLayers ?? (_materialLayers = new ItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterialLayer>(this)); private set => _materialLayers = (ItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterialLayer>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _layerSetName;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? LayerSetName { get => _layerSetName; set => Set(v => _layerSetName = v, _layerSetName, value); }
		IItemSet<IIfcMaterialLayer> IIfcMaterialLayerSet.MaterialLayers => Cross.List<IIfcMaterialLayer>(MaterialLayers);
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcMaterialLayerSet.LayerSetName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(LayerSetName); set => LayerSetName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		/// <summary>
		/// Reads as null and ignores a set in this stub. The library keeps the value on the
		/// instance.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcText? IIfcMaterialLayerSet.Description { get => default; set { } }
	}

	[ExpressType("IfcMaterialLayerSetUsage")]
	public partial class IfcMaterialLayerSetUsage : PersistEntity, Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect, Xbim.Ifc4.Interfaces.IIfcMaterialLayerSetUsage
	{
		private Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSet _forLayerSet;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSet ForLayerSet { get => _forLayerSet; set => Set(v => _forLayerSet = v, _forLayerSet, value); }
		private Xbim.Ifc2x3.MaterialResource.IfcLayerSetDirectionEnum _layerSetDirection;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MaterialResource.IfcLayerSetDirectionEnum LayerSetDirection { get => _layerSetDirection; set => Set(v => _layerSetDirection = v, _layerSetDirection, value); }
		private Xbim.Ifc2x3.MaterialResource.IfcDirectionSenseEnum _directionSense;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MaterialResource.IfcDirectionSenseEnum DirectionSense { get => _directionSense; set => Set(v => _directionSense = v, _directionSense, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure _offsetFromReferenceLine;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure OffsetFromReferenceLine { get => _offsetFromReferenceLine; set => Set(v => _offsetFromReferenceLine = v, _offsetFromReferenceLine, value); }
		IIfcMaterialLayerSet IIfcMaterialLayerSetUsage.ForLayerSet { get => Cross.To<IIfcMaterialLayerSet>(ForLayerSet); set => ForLayerSet = Cross.To<Xbim.Ifc2x3.MaterialResource.IfcMaterialLayerSet>(value); }
		Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum IIfcMaterialLayerSetUsage.LayerSetDirection { get => Cross.To<Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum>(LayerSetDirection); set => LayerSetDirection = Cross.To<Xbim.Ifc2x3.MaterialResource.IfcLayerSetDirectionEnum>(value); }
		Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum IIfcMaterialLayerSetUsage.DirectionSense { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum>(DirectionSense); set => DirectionSense = Cross.To<Xbim.Ifc2x3.MaterialResource.IfcDirectionSenseEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure IIfcMaterialLayerSetUsage.OffsetFromReferenceLine { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(OffsetFromReferenceLine); set => OffsetFromReferenceLine = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>(value); }
		/// <summary>
		/// Always null in this stub, and a set is dropped. The library keeps a value set through
		/// the interface on the instance.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcMaterialLayerSetUsage.ReferenceExtent { get => default; set { } }
	}

	[ExpressType("IfcMaterialList")]
	public partial class IfcMaterialList : PersistEntity, Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcMaterialList
	{
		private ItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterial> _materials;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterial> Materials { get => _materials ?? (_materials = new ItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterial>(this)); private set => _materials = (ItemSet<Xbim.Ifc2x3.MaterialResource.IfcMaterial>)value; }
		IItemSet<IIfcMaterial> IIfcMaterialList.Materials => Cross.List<IIfcMaterial>(Materials);
	}
}
