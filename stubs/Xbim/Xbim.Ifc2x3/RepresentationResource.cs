// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of RepresentationResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.RepresentationResource
{
	[ExpressType("IfcGeometricProjectionEnum")]
	public enum IfcGeometricProjectionEnum { GRAPH_VIEW, SKETCH_VIEW, MODEL_VIEW, PLAN_VIEW, REFLECTED_PLAN_VIEW, SECTION_VIEW, ELEVATION_VIEW, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcGeometricRepresentationContext")]
	public partial class IfcGeometricRepresentationContext : Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext, Xbim.Ifc4.Interfaces.IIfcGeometricRepresentationContext
	{
		private Xbim.Ifc2x3.MeasureResource.IfcDimensionCount _coordinateSpaceDimension;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcDimensionCount CoordinateSpaceDimension { get => _coordinateSpaceDimension; set => Set(v => _coordinateSpaceDimension = v, _coordinateSpaceDimension, value); }
		private double? _precision;
		[EntityAttribute(4, true)]
		public double? Precision { get => _precision; set => Set(v => _precision = v, _precision, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement _worldCoordinateSystem;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement WorldCoordinateSystem { get => _worldCoordinateSystem; set => Set(v => _worldCoordinateSystem = v, _worldCoordinateSystem, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _trueNorth;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection TrueNorth { get => _trueNorth; set => Set(v => _trueNorth = v, _trueNorth, value); }
		Xbim.Ifc4.MeasureResource.IfcDimensionCount IIfcGeometricRepresentationContext.CoordinateSpaceDimension { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcDimensionCount>(CoordinateSpaceDimension); set => CoordinateSpaceDimension = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcDimensionCount>(value); }
		Xbim.Ifc4.MeasureResource.IfcReal? IIfcGeometricRepresentationContext.Precision { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcReal?>(Precision); set => Precision = Cross.To<double?>(value); }
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement IIfcGeometricRepresentationContext.WorldCoordinateSystem { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcAxis2Placement>(WorldCoordinateSystem); set => WorldCoordinateSystem = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement>(value); }
		IIfcDirection IIfcGeometricRepresentationContext.TrueNorth { get => Cross.To<IIfcDirection>(TrueNorth); set => TrueNorth = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
	}

	[ExpressType("IfcGeometricRepresentationSubContext")]
	[DerivedAttributes(3, 4, 5, 6)]
	public partial class IfcGeometricRepresentationSubContext : Xbim.Ifc2x3.RepresentationResource.IfcGeometricRepresentationContext, Xbim.Ifc4.Interfaces.IIfcGeometricRepresentationSubContext
	{
		/// <summary>
		/// Attributes 3 to 6 are marked derived, and the schema derives them from ParentContext.
		/// This stub adds no override, so on a sub-context they read and write the sub-context's
		/// own fields, not the parent's.
		/// </summary>
		private Xbim.Ifc2x3.RepresentationResource.IfcGeometricRepresentationContext _parentContext;
		[EntityAttribute(7)]
		public Xbim.Ifc2x3.RepresentationResource.IfcGeometricRepresentationContext ParentContext { get => _parentContext; set => Set(v => _parentContext = v, _parentContext, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveRatioMeasure? _targetScale;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveRatioMeasure? TargetScale { get => _targetScale; set => Set(v => _targetScale = v, _targetScale, value); }
		private Xbim.Ifc2x3.RepresentationResource.IfcGeometricProjectionEnum _targetView;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.RepresentationResource.IfcGeometricProjectionEnum TargetView { get => _targetView; set => Set(v => _targetView = v, _targetView, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _userDefinedTargetView;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? UserDefinedTargetView { get => _userDefinedTargetView; set => Set(v => _userDefinedTargetView = v, _userDefinedTargetView, value); }
		IIfcGeometricRepresentationContext IIfcGeometricRepresentationSubContext.ParentContext { get => Cross.To<IIfcGeometricRepresentationContext>(ParentContext); set => ParentContext = Cross.To<Xbim.Ifc2x3.RepresentationResource.IfcGeometricRepresentationContext>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveRatioMeasure? IIfcGeometricRepresentationSubContext.TargetScale { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveRatioMeasure?>(TargetScale); set => TargetScale = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveRatioMeasure?>(value); }
		Xbim.Ifc4.Interfaces.IfcGeometricProjectionEnum IIfcGeometricRepresentationSubContext.TargetView { get => Cross.To<Xbim.Ifc4.Interfaces.IfcGeometricProjectionEnum>(TargetView); set => TargetView = Cross.To<Xbim.Ifc2x3.RepresentationResource.IfcGeometricProjectionEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcGeometricRepresentationSubContext.UserDefinedTargetView { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(UserDefinedTargetView); set => UserDefinedTargetView = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcMaterialDefinitionRepresentation")]
	public partial class IfcMaterialDefinitionRepresentation : Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation, Xbim.Ifc4.Interfaces.IIfcMaterialDefinitionRepresentation
	{
		private Xbim.Ifc2x3.MaterialResource.IfcMaterial _representedMaterial;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MaterialResource.IfcMaterial RepresentedMaterial { get => _representedMaterial; set => Set(v => _representedMaterial = v, _representedMaterial, value); }
		IIfcMaterial IIfcMaterialDefinitionRepresentation.RepresentedMaterial { get => Cross.To<IIfcMaterial>(RepresentedMaterial); set => RepresentedMaterial = Cross.To<Xbim.Ifc2x3.MaterialResource.IfcMaterial>(value); }
	}

	[ExpressType("IfcProductDefinitionShape")]
	public partial class IfcProductDefinitionShape : Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation, Xbim.Ifc4.Interfaces.IIfcProductDefinitionShape
	{
	}

	[ExpressType("IfcProductRepresentation")]
	public partial class IfcProductRepresentation : PersistEntity, Xbim.Ifc4.Interfaces.IIfcProductRepresentation
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private ItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentation> _representations;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentation> Representations { get => _representations ?? (_representations = new ItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentation>(this)); private set => _representations = (ItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentation>)value; }
		[EntityAttribute(-1, inverseOf: "Representation")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcProduct> ShapeOfProduct => Inverse<Xbim.Ifc2x3.Kernel.IfcProduct>(r => r.Representation == this);
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcProductRepresentation.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcProductRepresentation.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		IItemSet<IIfcRepresentation> IIfcProductRepresentation.Representations => Cross.List<IIfcRepresentation>(Representations);
		IEnumerable<IIfcProduct> IIfcProductRepresentation.ShapeOfProduct => ShapeOfProduct.OfType<IIfcProduct>();
	}

	[ExpressType("IfcRepresentation")]
	public partial class IfcRepresentation : PersistEntity, Xbim.Ifc2x3.PresentationOrganizationResource.IfcLayeredItem, Xbim.Ifc4.Interfaces.IIfcRepresentation
	{
		private Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext _contextOfItems;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext ContextOfItems { get => _contextOfItems; set => Set(v => _contextOfItems = v, _contextOfItems, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _representationIdentifier;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? RepresentationIdentifier { get => _representationIdentifier; set => Set(v => _representationIdentifier = v, _representationIdentifier, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _representationType;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? RepresentationType { get => _representationType; set => Set(v => _representationType = v, _representationType, value); }
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem> _items;
		[EntityAttribute(4, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem> Items { get => _items ?? (_items = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem>(this)); private set => _items = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem>)value; }
		[EntityAttribute(-1, inverseOf: "Representations")]
		public IEnumerable<Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation> OfProductRepresentation => Inverse<Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation>(r => r.Representations.Contains(this));
		[EntityAttribute(-1, inverseOf: "MappedRepresentation")]
		public IEnumerable<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap> RepresentationMap => Inverse<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap>(r => r.MappedRepresentation == this);
		[EntityAttribute(-1, inverseOf: "AssignedItems")]
		public IEnumerable<Xbim.Ifc2x3.PresentationOrganizationResource.IfcPresentationLayerAssignment> LayerAssignments => Inverse<Xbim.Ifc2x3.PresentationOrganizationResource.IfcPresentationLayerAssignment>(r => r.AssignedItems.Contains(this));
		IIfcRepresentationContext IIfcRepresentation.ContextOfItems { get => Cross.To<IIfcRepresentationContext>(ContextOfItems); set => ContextOfItems = Cross.To<Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRepresentation.RepresentationIdentifier { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(RepresentationIdentifier); set => RepresentationIdentifier = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRepresentation.RepresentationType { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(RepresentationType); set => RepresentationType = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IItemSet<IIfcRepresentationItem> IIfcRepresentation.Items => Cross.List<IIfcRepresentationItem>(Items);
		IEnumerable<IIfcProductRepresentation> IIfcRepresentation.OfProductRepresentation => OfProductRepresentation.OfType<IIfcProductRepresentation>();
		IEnumerable<IIfcRepresentationMap> IIfcRepresentation.RepresentationMap => RepresentationMap.OfType<IIfcRepresentationMap>();
		IEnumerable<IIfcPresentationLayerAssignment> IIfcRepresentation.LayerAssignments => LayerAssignments.OfType<IIfcPresentationLayerAssignment>();
	}

	[ExpressType("IfcRepresentationContext")]
	public partial class IfcRepresentationContext : PersistEntity, Xbim.Ifc4.Interfaces.IIfcRepresentationContext
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _contextIdentifier;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ContextIdentifier { get => _contextIdentifier; set => Set(v => _contextIdentifier = v, _contextIdentifier, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _contextType;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ContextType { get => _contextType; set => Set(v => _contextType = v, _contextType, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRepresentationContext.ContextIdentifier { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ContextIdentifier); set => ContextIdentifier = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRepresentationContext.ContextType { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ContextType); set => ContextType = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcShapeModel")]
	public partial class IfcShapeModel : Xbim.Ifc2x3.RepresentationResource.IfcRepresentation, Xbim.Ifc4.Interfaces.IIfcShapeModel
	{
	}

	[ExpressType("IfcShapeRepresentation")]
	public partial class IfcShapeRepresentation : Xbim.Ifc2x3.RepresentationResource.IfcShapeModel, Xbim.Ifc4.Interfaces.IIfcShapeRepresentation
	{
	}

	[ExpressType("IfcStyleModel")]
	public partial class IfcStyleModel : Xbim.Ifc2x3.RepresentationResource.IfcRepresentation, Xbim.Ifc4.Interfaces.IIfcStyleModel
	{
	}

	[ExpressType("IfcStyledRepresentation")]
	public partial class IfcStyledRepresentation : Xbim.Ifc2x3.RepresentationResource.IfcStyleModel, Xbim.Ifc4.Interfaces.IIfcStyledRepresentation
	{
	}
}
