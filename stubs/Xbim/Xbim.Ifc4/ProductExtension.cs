// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of ProductExtension with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.ProductExtension
{
	public partial interface IfcSpaceBoundarySelect : Xbim.Ifc4.Interfaces.IIfcSpaceBoundarySelect { }

	[ExpressType("IfcBuilding")]
	public partial class IfcBuilding : Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcBuilding
	{
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _elevationOfRefHeight;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ElevationOfRefHeight { get => _elevationOfRefHeight; set => Set(v => _elevationOfRefHeight = v, _elevationOfRefHeight, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _elevationOfTerrain;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ElevationOfTerrain { get => _elevationOfTerrain; set => Set(v => _elevationOfTerrain = v, _elevationOfTerrain, value); }
		private IIfcPostalAddress _buildingAddress;
		[EntityAttribute(12, true)]
		public IIfcPostalAddress BuildingAddress { get => _buildingAddress; set => Set(v => _buildingAddress = v, _buildingAddress, value); }
	}

	[ExpressType("IfcBuildingElement")]
	public partial class IfcBuildingElement : Xbim.Ifc4.ProductExtension.IfcElement, IIfcBuildingElement
	{
	}

	[ExpressType("IfcBuildingElementType")]
	public partial class IfcBuildingElementType : Xbim.Ifc4.ProductExtension.IfcElementType, IIfcBuildingElementType
	{
	}

	[ExpressType("IfcBuildingStorey")]
	public partial class IfcBuildingStorey : Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcBuildingStorey
	{
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _elevation;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? Elevation { get => _elevation; set => Set(v => _elevation = v, _elevation, value); }
	}

	[ExpressType("IfcDistributionElement")]
	public partial class IfcDistributionElement : Xbim.Ifc4.ProductExtension.IfcElement, IIfcDistributionElement
	{
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<IIfcRelConnectsPortToElement> HasPorts => Inverse<IIfcRelConnectsPortToElement>(r => r.RelatedElement == this);
	}

	[ExpressType("IfcDistributionElementType")]
	public partial class IfcDistributionElementType : Xbim.Ifc4.ProductExtension.IfcElementType, IIfcDistributionElementType
	{
	}

	[ExpressType("IfcElement")]
	public partial class IfcElement : Xbim.Ifc4.Kernel.IfcProduct, IIfcElement
	{
		/// <summary>
		/// IfcElement is not declared abstract in this stub, unlike Xbim.Ifc4, where it is an
		/// abstract class.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _tag;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? Tag { get => _tag; set => Set(v => _tag = v, _tag, value); }
		[EntityAttribute(-1, inverseOf: "RelatedElements")]
		public IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure => Inverse<IIfcRelContainedInSpatialStructure>(r => r.RelatedElements.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedBuildingElement")]
		public IEnumerable<IIfcRelFillsElement> FillsVoids => Inverse<IIfcRelFillsElement>(r => r.RelatedBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingBuildingElement")]
		public IEnumerable<IIfcRelVoidsElement> HasOpenings => Inverse<IIfcRelVoidsElement>(r => r.RelatingBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingElement")]
		public IEnumerable<IIfcRelProjectsElement> HasProjections => Inverse<IIfcRelProjectsElement>(r => r.RelatingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingElement")]
		public IEnumerable<IIfcRelConnectsElements> ConnectedTo => Inverse<IIfcRelConnectsElements>(r => r.RelatingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<IIfcRelConnectsElements> ConnectedFrom => Inverse<IIfcRelConnectsElements>(r => r.RelatedElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedBuildingElement")]
		public IEnumerable<IIfcRelSpaceBoundary> ProvidesBoundaries => Inverse<IIfcRelSpaceBoundary>(r => r.RelatedBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedElements")]
		public IEnumerable<IIfcRelReferencedInSpatialStructure> ReferencedInStructures => Inverse<IIfcRelReferencedInSpatialStructure>(r => r.RelatedElements.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<IIfcRelConnectsPortToElement> HasPorts => Inverse<IIfcRelConnectsPortToElement>(r => r.RelatedElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingBuildingElement")]
		public IEnumerable<IIfcRelCoversBldgElements> HasCoverings => Inverse<IIfcRelCoversBldgElements>(r => r.RelatingBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<IIfcRelInterferesElements> IsInterferedByElements => Inverse<IIfcRelInterferesElements>(r => r.RelatedElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingElement")]
		public IEnumerable<IIfcRelInterferesElements> InterferesElements => Inverse<IIfcRelInterferesElements>(r => r.RelatingElement == this);
		[EntityAttribute(-1, inverseOf: "RealizingElements")]
		public IEnumerable<IIfcRelConnectsWithRealizingElements> IsConnectionRealization => Inverse<IIfcRelConnectsWithRealizingElements>(r => r.RealizingElements.Contains(this));
	}

	[ExpressType("IfcElementComponent")]
	public partial class IfcElementComponent : Xbim.Ifc4.ProductExtension.IfcElement, IIfcElementComponent
	{
	}

	[ExpressType("IfcElementComponentType")]
	public partial class IfcElementComponentType : Xbim.Ifc4.ProductExtension.IfcElementType, IIfcElementComponentType
	{
	}

	[ExpressType("IfcElementQuantity")]
	public partial class IfcElementQuantity : Xbim.Ifc4.Kernel.IfcQuantitySet, IIfcElementQuantity
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _methodOfMeasurement;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? MethodOfMeasurement { get => _methodOfMeasurement; set => Set(v => _methodOfMeasurement = v, _methodOfMeasurement, value); }
		private ItemSet<IIfcPhysicalQuantity> _quantities;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcPhysicalQuantity> Quantities { get => _quantities ?? (_quantities = new ItemSet<IIfcPhysicalQuantity>(this)); private set => _quantities = (ItemSet<IIfcPhysicalQuantity>)value; }
	}

	[ExpressType("IfcElementType")]
	public partial class IfcElementType : Xbim.Ifc4.Kernel.IfcTypeProduct, IIfcElementType
	{
		/// <summary>
		/// IfcElementType is not declared abstract in this stub, unlike Xbim.Ifc4, where it is an
		/// abstract class.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel? _elementType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ElementType { get => _elementType; set => Set(v => _elementType = v, _elementType, value); }
	}

	[ExpressType("IfcFeatureElement")]
	public partial class IfcFeatureElement : Xbim.Ifc4.ProductExtension.IfcElement, IIfcFeatureElement
	{
	}

	[ExpressType("IfcFeatureElementAddition")]
	public partial class IfcFeatureElementAddition : Xbim.Ifc4.ProductExtension.IfcFeatureElement, IIfcFeatureElementAddition
	{
	}

	[ExpressType("IfcFeatureElementSubtraction")]
	public partial class IfcFeatureElementSubtraction : Xbim.Ifc4.ProductExtension.IfcFeatureElement, IIfcFeatureElementSubtraction
	{
		/// <summary>
		/// IfcFeatureElementSubtraction is not declared abstract in this stub, unlike Xbim.Ifc4,
		/// where it is an abstract class.
		/// </summary>
		[EntityAttribute(-1, inverseOf: "RelatedOpeningElement")]
		public IIfcRelVoidsElement VoidsElements => Inverse<IIfcRelVoidsElement>(r => r.RelatedOpeningElement == this).FirstOrDefault();
	}

	[ExpressType("IfcFurnishingElement")]
	public partial class IfcFurnishingElement : Xbim.Ifc4.ProductExtension.IfcElement, IIfcFurnishingElement
	{
	}

	[ExpressType("IfcGrid")]
	public partial class IfcGrid : Xbim.Ifc4.Kernel.IfcProduct, IIfcGrid
	{
		private ItemSet<IIfcGridAxis> _uAxes;
		[EntityAttribute(8, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcGridAxis> UAxes { get => _uAxes ?? (_uAxes = new ItemSet<IIfcGridAxis>(this)); private set => _uAxes = (ItemSet<IIfcGridAxis>)value; }
		private ItemSet<IIfcGridAxis> _vAxes;
		[EntityAttribute(9, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcGridAxis> VAxes { get => _vAxes ?? (_vAxes = new ItemSet<IIfcGridAxis>(this)); private set => _vAxes = (ItemSet<IIfcGridAxis>)value; }
		private ItemSet<IIfcGridAxis> _wAxes;
		[EntityAttribute(10, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcGridAxis> WAxes { get => _wAxes ?? (_wAxes = new ItemSet<IIfcGridAxis>(this)); private set => _wAxes = (ItemSet<IIfcGridAxis>)value; }
		private Xbim.Ifc4.Interfaces.IfcGridTypeEnum? _predefinedType;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.Interfaces.IfcGridTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		[EntityAttribute(-1, inverseOf: "RelatedElements")]
		public IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure => Inverse<IIfcRelContainedInSpatialStructure>(r => r.RelatedElements.Contains(this));
	}

	[ExpressType("IfcGridAxis")]
	public partial class IfcGridAxis : PersistEntity, IIfcGridAxis
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _axisTag;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? AxisTag { get => _axisTag; set => Set(v => _axisTag = v, _axisTag, value); }
		private IIfcCurve _axisCurve;
		[EntityAttribute(2)]
		public IIfcCurve AxisCurve { get => _axisCurve; set => Set(v => _axisCurve = v, _axisCurve, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _sameSense;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean SameSense { get => _sameSense; set => Set(v => _sameSense = v, _sameSense, value); }
		[EntityAttribute(-1, inverseOf: "WAxes")]
		public IEnumerable<IIfcGrid> PartOfW => Inverse<IIfcGrid>(r => r.WAxes.Contains(this));
		[EntityAttribute(-1, inverseOf: "VAxes")]
		public IEnumerable<IIfcGrid> PartOfV => Inverse<IIfcGrid>(r => r.VAxes.Contains(this));
		[EntityAttribute(-1, inverseOf: "UAxes")]
		public IEnumerable<IIfcGrid> PartOfU => Inverse<IIfcGrid>(r => r.UAxes.Contains(this));
	}

	[ExpressType("IfcOpeningElement")]
	public partial class IfcOpeningElement : Xbim.Ifc4.ProductExtension.IfcFeatureElementSubtraction, IIfcOpeningElement
	{
		private Xbim.Ifc4.Interfaces.IfcOpeningElementTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcOpeningElementTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		[EntityAttribute(-1, inverseOf: "RelatingOpeningElement")]
		public IEnumerable<IIfcRelFillsElement> HasFillings => Inverse<IIfcRelFillsElement>(r => r.RelatingOpeningElement == this);
	}

	[ExpressType("IfcPort")]
	public partial class IfcPort : Xbim.Ifc4.Kernel.IfcProduct, IIfcPort
	{
		[EntityAttribute(-1, inverseOf: "RelatingPort")]
		public IIfcRelConnectsPortToElement ContainedIn => Inverse<IIfcRelConnectsPortToElement>(r => r.RelatingPort == this).FirstOrDefault();
		[EntityAttribute(-1, inverseOf: "RelatedPort")]
		public IIfcRelConnectsPorts ConnectedFrom => Inverse<IIfcRelConnectsPorts>(r => r.RelatedPort == this).FirstOrDefault();
		[EntityAttribute(-1, inverseOf: "RelatingPort")]
		public IIfcRelConnectsPorts ConnectedTo => Inverse<IIfcRelConnectsPorts>(r => r.RelatingPort == this).FirstOrDefault();
	}

	[ExpressType("IfcProjectionElement")]
	public partial class IfcProjectionElement : Xbim.Ifc4.ProductExtension.IfcFeatureElementAddition, IIfcProjectionElement
	{
		private Xbim.Ifc4.Interfaces.IfcProjectionElementTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcProjectionElementTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		[EntityAttribute(-1, inverseOf: "RelatedFeatureElement")]
		public IIfcRelProjectsElement ProjectsElements => Inverse<IIfcRelProjectsElement>(r => r.RelatedFeatureElement == this).FirstOrDefault();
	}

	[ExpressType("IfcRelAssociatesMaterial")]
	public partial class IfcRelAssociatesMaterial : Xbim.Ifc4.Kernel.IfcRelAssociates, IIfcRelAssociatesMaterial
	{
		private Xbim.Ifc4.Interfaces.IIfcMaterialSelect _relatingMaterial;
		[EntityAttribute(6)]
		public Xbim.Ifc4.Interfaces.IIfcMaterialSelect RelatingMaterial { get => _relatingMaterial; set => Set(v => _relatingMaterial = v, _relatingMaterial, value); }
	}

	[ExpressType("IfcRelConnectsElements")]
	public partial class IfcRelConnectsElements : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelConnectsElements
	{
		private IIfcConnectionGeometry _connectionGeometry;
		[EntityAttribute(5, true)]
		public IIfcConnectionGeometry ConnectionGeometry { get => _connectionGeometry; set => Set(v => _connectionGeometry = v, _connectionGeometry, value); }
		private IIfcElement _relatingElement;
		[EntityAttribute(6)]
		public IIfcElement RelatingElement { get => _relatingElement; set => Set(v => _relatingElement = v, _relatingElement, value); }
		private IIfcElement _relatedElement;
		[EntityAttribute(7)]
		public IIfcElement RelatedElement { get => _relatedElement; set => Set(v => _relatedElement = v, _relatedElement, value); }
	}

	[ExpressType("IfcRelConnectsPortToElement")]
	public partial class IfcRelConnectsPortToElement : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelConnectsPortToElement
	{
		private IIfcPort _relatingPort;
		[EntityAttribute(5)]
		public IIfcPort RelatingPort { get => _relatingPort; set => Set(v => _relatingPort = v, _relatingPort, value); }
		private IIfcDistributionElement _relatedElement;
		[EntityAttribute(6)]
		public IIfcDistributionElement RelatedElement { get => _relatedElement; set => Set(v => _relatedElement = v, _relatedElement, value); }
	}

	[ExpressType("IfcRelConnectsPorts")]
	public partial class IfcRelConnectsPorts : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelConnectsPorts
	{
		private IIfcPort _relatingPort;
		[EntityAttribute(5)]
		public IIfcPort RelatingPort { get => _relatingPort; set => Set(v => _relatingPort = v, _relatingPort, value); }
		private IIfcPort _relatedPort;
		[EntityAttribute(6)]
		public IIfcPort RelatedPort { get => _relatedPort; set => Set(v => _relatedPort = v, _relatedPort, value); }
		private IIfcElement _realizingElement;
		[EntityAttribute(7, true)]
		public IIfcElement RealizingElement { get => _realizingElement; set => Set(v => _realizingElement = v, _realizingElement, value); }
	}

	[ExpressType("IfcRelConnectsWithRealizingElements")]
	public partial class IfcRelConnectsWithRealizingElements : Xbim.Ifc4.ProductExtension.IfcRelConnectsElements, IIfcRelConnectsWithRealizingElements
	{
		private ItemSet<IIfcElement> _realizingElements;
		[EntityAttribute(8, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcElement> RealizingElements { get => _realizingElements ?? (_realizingElements = new ItemSet<IIfcElement>(this)); private set => _realizingElements = (ItemSet<IIfcElement>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _connectionType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ConnectionType { get => _connectionType; set => Set(v => _connectionType = v, _connectionType, value); }
	}

	[ExpressType("IfcRelContainedInSpatialStructure")]
	public partial class IfcRelContainedInSpatialStructure : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelContainedInSpatialStructure
	{
		private ItemSet<IIfcProduct> _relatedElements;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcProduct> RelatedElements { get => _relatedElements ?? (_relatedElements = new ItemSet<IIfcProduct>(this)); private set => _relatedElements = (ItemSet<IIfcProduct>)value; }
		private IIfcSpatialElement _relatingStructure;
		[EntityAttribute(6)]
		public IIfcSpatialElement RelatingStructure { get => _relatingStructure; set => Set(v => _relatingStructure = v, _relatingStructure, value); }
	}

	[ExpressType("IfcRelFillsElement")]
	public partial class IfcRelFillsElement : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelFillsElement
	{
		private IIfcOpeningElement _relatingOpeningElement;
		[EntityAttribute(5)]
		public IIfcOpeningElement RelatingOpeningElement { get => _relatingOpeningElement; set => Set(v => _relatingOpeningElement = v, _relatingOpeningElement, value); }
		private IIfcElement _relatedBuildingElement;
		[EntityAttribute(6)]
		public IIfcElement RelatedBuildingElement { get => _relatedBuildingElement; set => Set(v => _relatedBuildingElement = v, _relatedBuildingElement, value); }
	}

	[ExpressType("IfcRelInterferesElements")]
	public partial class IfcRelInterferesElements : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelInterferesElements
	{
		private IIfcElement _relatingElement;
		[EntityAttribute(5)]
		public IIfcElement RelatingElement { get => _relatingElement; set => Set(v => _relatingElement = v, _relatingElement, value); }
		private IIfcElement _relatedElement;
		[EntityAttribute(6)]
		public IIfcElement RelatedElement { get => _relatedElement; set => Set(v => _relatedElement = v, _relatedElement, value); }
		private IIfcConnectionGeometry _interferenceGeometry;
		[EntityAttribute(7, true)]
		public IIfcConnectionGeometry InterferenceGeometry { get => _interferenceGeometry; set => Set(v => _interferenceGeometry = v, _interferenceGeometry, value); }
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _interferenceType;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? InterferenceType { get => _interferenceType; set => Set(v => _interferenceType = v, _interferenceType, value); }
		private bool? _impliedOrder;
		[EntityAttribute(9)]
		public bool? ImpliedOrder { get => _impliedOrder; set => Set(v => _impliedOrder = v, _impliedOrder, value); }
	}

	[ExpressType("IfcRelProjectsElement")]
	public partial class IfcRelProjectsElement : Xbim.Ifc4.Kernel.IfcRelDecomposes, IIfcRelProjectsElement
	{
		private IIfcElement _relatingElement;
		[EntityAttribute(5)]
		public IIfcElement RelatingElement { get => _relatingElement; set => Set(v => _relatingElement = v, _relatingElement, value); }
		private IIfcFeatureElementAddition _relatedFeatureElement;
		[EntityAttribute(6)]
		public IIfcFeatureElementAddition RelatedFeatureElement { get => _relatedFeatureElement; set => Set(v => _relatedFeatureElement = v, _relatedFeatureElement, value); }
	}

	[ExpressType("IfcRelReferencedInSpatialStructure")]
	public partial class IfcRelReferencedInSpatialStructure : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelReferencedInSpatialStructure
	{
		private ItemSet<IIfcProduct> _relatedElements;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcProduct> RelatedElements { get => _relatedElements ?? (_relatedElements = new ItemSet<IIfcProduct>(this)); private set => _relatedElements = (ItemSet<IIfcProduct>)value; }
		private IIfcSpatialElement _relatingStructure;
		[EntityAttribute(6)]
		public IIfcSpatialElement RelatingStructure { get => _relatingStructure; set => Set(v => _relatingStructure = v, _relatingStructure, value); }
	}

	[ExpressType("IfcRelServicesBuildings")]
	public partial class IfcRelServicesBuildings : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelServicesBuildings
	{
		private IIfcSystem _relatingSystem;
		[EntityAttribute(5)]
		public IIfcSystem RelatingSystem { get => _relatingSystem; set => Set(v => _relatingSystem = v, _relatingSystem, value); }
		private ItemSet<IIfcSpatialElement> _relatedBuildings;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcSpatialElement> RelatedBuildings { get => _relatedBuildings ?? (_relatedBuildings = new ItemSet<IIfcSpatialElement>(this)); private set => _relatedBuildings = (ItemSet<IIfcSpatialElement>)value; }
	}

	[ExpressType("IfcRelSpaceBoundary")]
	public partial class IfcRelSpaceBoundary : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelSpaceBoundary
	{
		private Xbim.Ifc4.Interfaces.IIfcSpaceBoundarySelect _relatingSpace;
		[EntityAttribute(5)]
		public Xbim.Ifc4.Interfaces.IIfcSpaceBoundarySelect RelatingSpace { get => _relatingSpace; set => Set(v => _relatingSpace = v, _relatingSpace, value); }
		private IIfcElement _relatedBuildingElement;
		[EntityAttribute(6)]
		public IIfcElement RelatedBuildingElement { get => _relatedBuildingElement; set => Set(v => _relatedBuildingElement = v, _relatedBuildingElement, value); }
		private IIfcConnectionGeometry _connectionGeometry;
		[EntityAttribute(7, true)]
		public IIfcConnectionGeometry ConnectionGeometry { get => _connectionGeometry; set => Set(v => _connectionGeometry = v, _connectionGeometry, value); }
		private Xbim.Ifc4.Interfaces.IfcPhysicalOrVirtualEnum _physicalOrVirtualBoundary;
		[EntityAttribute(8)]
		public Xbim.Ifc4.Interfaces.IfcPhysicalOrVirtualEnum PhysicalOrVirtualBoundary { get => _physicalOrVirtualBoundary; set => Set(v => _physicalOrVirtualBoundary = v, _physicalOrVirtualBoundary, value); }
		private Xbim.Ifc4.Interfaces.IfcInternalOrExternalEnum _internalOrExternalBoundary;
		[EntityAttribute(9)]
		public Xbim.Ifc4.Interfaces.IfcInternalOrExternalEnum InternalOrExternalBoundary { get => _internalOrExternalBoundary; set => Set(v => _internalOrExternalBoundary = v, _internalOrExternalBoundary, value); }
	}

	[ExpressType("IfcRelVoidsElement")]
	public partial class IfcRelVoidsElement : Xbim.Ifc4.Kernel.IfcRelDecomposes, IIfcRelVoidsElement
	{
		private IIfcElement _relatingBuildingElement;
		[EntityAttribute(5)]
		public IIfcElement RelatingBuildingElement { get => _relatingBuildingElement; set => Set(v => _relatingBuildingElement = v, _relatingBuildingElement, value); }
		private IIfcFeatureElementSubtraction _relatedOpeningElement;
		[EntityAttribute(6)]
		public IIfcFeatureElementSubtraction RelatedOpeningElement { get => _relatedOpeningElement; set => Set(v => _relatedOpeningElement = v, _relatedOpeningElement, value); }
	}

	[ExpressType("IfcSite")]
	public partial class IfcSite : Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcSite
	{
		private Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? _refLatitude;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? RefLatitude { get => _refLatitude; set => Set(v => _refLatitude = v, _refLatitude, value); }
		private Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? _refLongitude;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? RefLongitude { get => _refLongitude; set => Set(v => _refLongitude = v, _refLongitude, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _refElevation;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? RefElevation { get => _refElevation; set => Set(v => _refElevation = v, _refElevation, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _landTitleNumber;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? LandTitleNumber { get => _landTitleNumber; set => Set(v => _landTitleNumber = v, _landTitleNumber, value); }
		private IIfcPostalAddress _siteAddress;
		[EntityAttribute(14, true)]
		public IIfcPostalAddress SiteAddress { get => _siteAddress; set => Set(v => _siteAddress = v, _siteAddress, value); }
	}

	[ExpressType("IfcSpace")]
	public partial class IfcSpace : Xbim.Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcSpace, Xbim.Ifc4.ProductExtension.IfcSpaceBoundarySelect
	{
		private Xbim.Ifc4.Interfaces.IfcSpaceTypeEnum? _predefinedType;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.Interfaces.IfcSpaceTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _elevationWithFlooring;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ElevationWithFlooring { get => _elevationWithFlooring; set => Set(v => _elevationWithFlooring = v, _elevationWithFlooring, value); }
		[EntityAttribute(-1, inverseOf: "RelatingSpace")]
		public IEnumerable<IIfcRelCoversSpaces> HasCoverings => Inverse<IIfcRelCoversSpaces>(r => r.RelatingSpace == this);
	}

	[ExpressType("IfcSpatialElement")]
	public partial class IfcSpatialElement : Xbim.Ifc4.Kernel.IfcProduct, IIfcSpatialElement
	{
		/// <summary>
		/// IfcSpatialElement is not declared abstract in this stub, unlike Xbim.Ifc4, where it is
		/// an abstract class.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel? _longName;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? LongName { get => _longName; set => Set(v => _longName = v, _longName, value); }
		[EntityAttribute(-1, inverseOf: "RelatingStructure")]
		public IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements => Inverse<IIfcRelContainedInSpatialStructure>(r => r.RelatingStructure == this);
		[EntityAttribute(-1, inverseOf: "RelatingSpace")]
		public IEnumerable<IIfcRelSpaceBoundary> BoundedBy => Inverse<IIfcRelSpaceBoundary>(r => r.RelatingSpace == this);
		[EntityAttribute(-1, inverseOf: "RelatingStructure")]
		public IEnumerable<IIfcRelReferencedInSpatialStructure> ReferencesElements => Inverse<IIfcRelReferencedInSpatialStructure>(r => r.RelatingStructure == this);
		[EntityAttribute(-1, inverseOf: "RelatedBuildings")]
		public IEnumerable<IIfcRelServicesBuildings> ServicedBySystems => Inverse<IIfcRelServicesBuildings>(r => r.RelatedBuildings.Contains(this));
	}

	[ExpressType("IfcSpatialStructureElement")]
	public partial class IfcSpatialStructureElement : Xbim.Ifc4.ProductExtension.IfcSpatialElement, IIfcSpatialStructureElement
	{
		/// <summary>
		/// IfcSpatialStructureElement is not declared abstract in this stub, unlike Xbim.Ifc4,
		/// where it is an abstract class.
		/// </summary>
		private Xbim.Ifc4.Interfaces.IfcElementCompositionEnum? _compositionType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcElementCompositionEnum? CompositionType { get => _compositionType; set => Set(v => _compositionType = v, _compositionType, value); }
	}

	[ExpressType("IfcSystem")]
	public partial class IfcSystem : Xbim.Ifc4.Kernel.IfcGroup, IIfcSystem
	{
	}

	[ExpressType("IfcVirtualElement")]
	public partial class IfcVirtualElement : Xbim.Ifc4.ProductExtension.IfcElement, IIfcVirtualElement
	{
	}
}
