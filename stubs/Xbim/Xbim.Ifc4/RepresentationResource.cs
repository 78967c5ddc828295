// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of RepresentationResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.RepresentationResource
{
	[ExpressType("IfcGeometricRepresentationContext")]
	public partial class IfcGeometricRepresentationContext : Xbim.Ifc4.RepresentationResource.IfcRepresentationContext, IIfcGeometricRepresentationContext
	{
		/// <summary>
		/// Getters here return the stored field directly, while the library's generated getters
		/// first activate an entity that its model loaded lazily, so reading a stub property never
		/// triggers that loading.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcDimensionCount _coordinateSpaceDimension;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcDimensionCount CoordinateSpaceDimension { get => _coordinateSpaceDimension; set => Set(v => _coordinateSpaceDimension = v, _coordinateSpaceDimension, value); }
		private Xbim.Ifc4.MeasureResource.IfcReal? _precision;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcReal? Precision { get => _precision; set => Set(v => _precision = v, _precision, value); }
		private Xbim.Ifc4.Interfaces.IIfcAxis2Placement _worldCoordinateSystem;
		[EntityAttribute(5)]
		public Xbim.Ifc4.Interfaces.IIfcAxis2Placement WorldCoordinateSystem { get => _worldCoordinateSystem; set => Set(v => _worldCoordinateSystem = v, _worldCoordinateSystem, value); }
		private IIfcDirection _trueNorth;
		/// <summary>
		/// The library's class also exposes the schema's inverse HasSubContexts, the sub-contexts
		/// whose ParentContext is this context; the stub has no such property.
		/// </summary>
		[EntityAttribute(6, true)]
		public IIfcDirection TrueNorth { get => _trueNorth; set => Set(v => _trueNorth = v, _trueNorth, value); }
	}

	[ExpressType("IfcGeometricRepresentationSubContext")]
	[DerivedAttributes(3, 4, 5, 6)]
	public partial class IfcGeometricRepresentationSubContext : Xbim.Ifc4.RepresentationResource.IfcGeometricRepresentationContext, IIfcGeometricRepresentationSubContext
	{
		/// <summary>
		/// Attributes 3 to 6 are only marked derived here, and the sub-context keeps and returns
		/// its own inherited fields for them; in the library they are computed from ParentContext,
		/// as the schema derives them, rather than stored.
		/// </summary>
		private IIfcGeometricRepresentationContext _parentContext;
		[EntityAttribute(7)]
		public IIfcGeometricRepresentationContext ParentContext { get => _parentContext; set => Set(v => _parentContext = v, _parentContext, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveRatioMeasure? _targetScale;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveRatioMeasure? TargetScale { get => _targetScale; set => Set(v => _targetScale = v, _targetScale, value); }
		private Xbim.Ifc4.Interfaces.IfcGeometricProjectionEnum _targetView;
		[EntityAttribute(9)]
		public Xbim.Ifc4.Interfaces.IfcGeometricProjectionEnum TargetView { get => _targetView; set => Set(v => _targetView = v, _targetView, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedTargetView;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedTargetView { get => _userDefinedTargetView; set => Set(v => _userDefinedTargetView = v, _userDefinedTargetView, value); }
	}

	[ExpressType("IfcMappedItem")]
	public partial class IfcMappedItem : Xbim.Ifc4.RepresentationResource.IfcRepresentationItem, IIfcMappedItem
	{
		private IIfcRepresentationMap _mappingSource;
		[EntityAttribute(1)]
		public IIfcRepresentationMap MappingSource { get => _mappingSource; set => Set(v => _mappingSource = v, _mappingSource, value); }
		private IIfcCartesianTransformationOperator _mappingTarget;
		[EntityAttribute(2)]
		public IIfcCartesianTransformationOperator MappingTarget { get => _mappingTarget; set => Set(v => _mappingTarget = v, _mappingTarget, value); }
	}

	[ExpressType("IfcMaterialDefinitionRepresentation")]
	public partial class IfcMaterialDefinitionRepresentation : Xbim.Ifc4.RepresentationResource.IfcProductRepresentation, IIfcMaterialDefinitionRepresentation
	{
		private IIfcMaterial _representedMaterial;
		[EntityAttribute(4)]
		public IIfcMaterial RepresentedMaterial { get => _representedMaterial; set => Set(v => _representedMaterial = v, _representedMaterial, value); }
	}

	[ExpressType("IfcProductDefinitionShape")]
	public partial class IfcProductDefinitionShape : Xbim.Ifc4.RepresentationResource.IfcProductRepresentation, IIfcProductDefinitionShape
	{
	}

	[ExpressType("IfcProductRepresentation")]
	public partial class IfcProductRepresentation : PersistEntity, IIfcProductRepresentation
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private ItemSet<IIfcRepresentation> _representations;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcRepresentation> Representations { get => _representations ?? (_representations = new ItemSet<IIfcRepresentation>(this)); private set => _representations = (ItemSet<IIfcRepresentation>)value; }
		[EntityAttribute(-1, inverseOf: "Representation")]
		public IEnumerable<IIfcProduct> ShapeOfProduct => Inverse<IIfcProduct>(r => r.Representation == this);
	}

	[ExpressType("IfcRepresentation")]
	public partial class IfcRepresentation : PersistEntity, IIfcRepresentation, Xbim.Ifc4.PresentationOrganizationResource.IfcLayeredItem
	{
		private IIfcRepresentationContext _contextOfItems;
		[EntityAttribute(1)]
		public IIfcRepresentationContext ContextOfItems { get => _contextOfItems; set => Set(v => _contextOfItems = v, _contextOfItems, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _representationIdentifier;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? RepresentationIdentifier { get => _representationIdentifier; set => Set(v => _representationIdentifier = v, _representationIdentifier, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _representationType;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? RepresentationType { get => _representationType; set => Set(v => _representationType = v, _representationType, value); }
		private ItemSet<IIfcRepresentationItem> _items;
		[EntityAttribute(4, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcRepresentationItem> Items { get => _items ?? (_items = new ItemSet<IIfcRepresentationItem>(this)); private set => _items = (ItemSet<IIfcRepresentationItem>)value; }
		[EntityAttribute(-1, inverseOf: "Representations")]
		public IEnumerable<IIfcProductRepresentation> OfProductRepresentation => Inverse<IIfcProductRepresentation>(r => r.Representations.Contains(this));
		[EntityAttribute(-1, inverseOf: "MappedRepresentation")]
		public IEnumerable<IIfcRepresentationMap> RepresentationMap => Inverse<IIfcRepresentationMap>(r => r.MappedRepresentation == this);
		[EntityAttribute(-1, inverseOf: "AssignedItems")]
		public IEnumerable<IIfcPresentationLayerAssignment> LayerAssignments => Inverse<IIfcPresentationLayerAssignment>(r => r.AssignedItems.Contains(this));
	}

	[ExpressType("IfcRepresentationContext")]
	public partial class IfcRepresentationContext : PersistEntity, IIfcRepresentationContext
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _contextIdentifier;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ContextIdentifier { get => _contextIdentifier; set => Set(v => _contextIdentifier = v, _contextIdentifier, value); }
		/// <summary>
		/// The library also has the schema's inverse RepresentationsInContext, the representations
		/// whose ContextOfItems is this context; the stub does not.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel? _contextType;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ContextType { get => _contextType; set => Set(v => _contextType = v, _contextType, value); }
	}

	[ExpressType("IfcRepresentationItem")]
	public partial class IfcRepresentationItem : PersistEntity, IIfcRepresentationItem, Xbim.Ifc4.PresentationOrganizationResource.IfcLayeredItem
	{
		[EntityAttribute(-1, inverseOf: "Item")]
		public IEnumerable<IIfcStyledItem> StyledByItem => Inverse<IIfcStyledItem>(r => r.Item == this);
		[EntityAttribute(-1, inverseOf: "AssignedItems")]
		public IEnumerable<IIfcPresentationLayerAssignment> LayerAssignment => Inverse<IIfcPresentationLayerAssignment>(r => r.AssignedItems.Contains(this));
	}

	[ExpressType("IfcRepresentationMap")]
	public partial class IfcRepresentationMap : PersistEntity, IIfcRepresentationMap
	{
		private Xbim.Ifc4.Interfaces.IIfcAxis2Placement _mappingOrigin;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IIfcAxis2Placement MappingOrigin { get => _mappingOrigin; set => Set(v => _mappingOrigin = v, _mappingOrigin, value); }
		private IIfcRepresentation _mappedRepresentation;
		/// <summary>
		/// The library also has the schema's inverse MapUsage, the mapped items whose MappingSource
		/// is this map; the stub does not.
		/// </summary>
		[EntityAttribute(2)]
		public IIfcRepresentation MappedRepresentation { get => _mappedRepresentation; set => Set(v => _mappedRepresentation = v, _mappedRepresentation, value); }
	}

	[ExpressType("IfcShapeModel")]
	public partial class IfcShapeModel : Xbim.Ifc4.RepresentationResource.IfcRepresentation, IIfcShapeModel
	{
	}

	[ExpressType("IfcShapeRepresentation")]
	public partial class IfcShapeRepresentation : Xbim.Ifc4.RepresentationResource.IfcShapeModel, IIfcShapeRepresentation
	{
	}

	[ExpressType("IfcStyleModel")]
	public partial class IfcStyleModel : Xbim.Ifc4.RepresentationResource.IfcRepresentation, IIfcStyleModel
	{
	}

	[ExpressType("IfcStyledRepresentation")]
	public partial class IfcStyledRepresentation : Xbim.Ifc4.RepresentationResource.IfcStyleModel, IIfcStyledRepresentation
	{
	}
}
