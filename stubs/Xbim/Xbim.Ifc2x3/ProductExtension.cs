// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of ProductExtension with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.ProductExtension
{
	[ExpressType("IfcElementCompositionEnum")]
	public enum IfcElementCompositionEnum { COMPLEX, ELEMENT, PARTIAL }

	[ExpressType("IfcInternalOrExternalEnum")]
	public enum IfcInternalOrExternalEnum { INTERNAL, EXTERNAL, NOTDEFINED }

	[ExpressType("IfcPhysicalOrVirtualEnum")]
	public enum IfcPhysicalOrVirtualEnum { PHYSICAL, VIRTUAL, NOTDEFINED }

	[ExpressType("IfcBuilding")]
	public partial class IfcBuilding : Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement, Xbim.Ifc4.Interfaces.IIfcBuilding
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _elevationOfRefHeight;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? ElevationOfRefHeight { get => _elevationOfRefHeight; set => Set(v => _elevationOfRefHeight = v, _elevationOfRefHeight, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _elevationOfTerrain;
		[EntityAttribute(11, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? ElevationOfTerrain { get => _elevationOfTerrain; set => Set(v => _elevationOfTerrain = v, _elevationOfTerrain, value); }
		private Xbim.Ifc2x3.ActorResource.IfcPostalAddress _buildingAddress;
		[EntityAttribute(12, true)]
		public Xbim.Ifc2x3.ActorResource.IfcPostalAddress BuildingAddress { get => _buildingAddress; set => Set(v => _buildingAddress = v, _buildingAddress, value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcBuilding.ElevationOfRefHeight { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(ElevationOfRefHeight); set => ElevationOfRefHeight = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcBuilding.ElevationOfTerrain { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(ElevationOfTerrain); set => ElevationOfTerrain = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		IIfcPostalAddress IIfcBuilding.BuildingAddress { get => Cross.To<IIfcPostalAddress>(BuildingAddress); set => BuildingAddress = Cross.To<Xbim.Ifc2x3.ActorResource.IfcPostalAddress>(value); }
	}

	[ExpressType("IfcBuildingElement")]
	public partial class IfcBuildingElement : Xbim.Ifc2x3.ProductExtension.IfcElement, Xbim.Ifc4.Interfaces.IIfcBuildingElement
	{
	}

	[ExpressType("IfcBuildingElementType")]
	public partial class IfcBuildingElementType : Xbim.Ifc2x3.ProductExtension.IfcElementType, Xbim.Ifc4.Interfaces.IIfcBuildingElementType
	{
	}

	[ExpressType("IfcBuildingStorey")]
	public partial class IfcBuildingStorey : Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement, Xbim.Ifc4.Interfaces.IIfcBuildingStorey
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _elevation;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? Elevation { get => _elevation; set => Set(v => _elevation = v, _elevation, value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcBuildingStorey.Elevation { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(Elevation); set => Elevation = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
	}

	[ExpressType("IfcDistributionElement")]
	public partial class IfcDistributionElement : Xbim.Ifc2x3.ProductExtension.IfcElement, Xbim.Ifc4.Interfaces.IIfcDistributionElement
	{
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPortToElement> HasPorts => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPortToElement>(r => r.RelatedElement == this);
		IEnumerable<IIfcRelConnectsPortToElement> IIfcDistributionElement.HasPorts => HasPorts.OfType<IIfcRelConnectsPortToElement>();
	}

	[ExpressType("IfcDistributionElementType")]
	public partial class IfcDistributionElementType : Xbim.Ifc2x3.ProductExtension.IfcElementType, Xbim.Ifc4.Interfaces.IIfcDistributionElementType
	{
	}

	[ExpressType("IfcElement")]
	public partial class IfcElement : Xbim.Ifc2x3.Kernel.IfcProduct, Xbim.Ifc4.Interfaces.IIfcElement
	{
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier? _tag;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier? Tag { get => _tag; set => Set(v => _tag = v, _tag, value); }
		[EntityAttribute(-1, inverseOf: "RelatedElements")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelContainedInSpatialStructure> ContainedInStructure => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelContainedInSpatialStructure>(r => r.RelatedElements.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedBuildingElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelFillsElement> FillsVoids => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelFillsElement>(r => r.RelatedBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingBuildingElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelVoidsElement> HasOpenings => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelVoidsElement>(r => r.RelatingBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelProjectsElement> HasProjections => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelProjectsElement>(r => r.RelatingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsElements> ConnectedTo => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsElements>(r => r.RelatingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsElements> ConnectedFrom => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsElements>(r => r.RelatedElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedBuildingElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelSpaceBoundary> ProvidesBoundaries => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelSpaceBoundary>(r => r.RelatedBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatedElements")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelReferencedInSpatialStructure> ReferencedInStructures => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelReferencedInSpatialStructure>(r => r.RelatedElements.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPortToElement> HasPorts => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPortToElement>(r => r.RelatedElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingBuildingElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelCoversBldgElements> HasCoverings => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelCoversBldgElements>(r => r.RelatingBuildingElement == this);
		[EntityAttribute(-1, inverseOf: "RelatingElement")]
		public IEnumerable<Xbim.Ifc2x3.StructuralAnalysisDomain.IfcRelConnectsStructuralElement> HasStructuralMember => Inverse<Xbim.Ifc2x3.StructuralAnalysisDomain.IfcRelConnectsStructuralElement>(r => r.RelatingElement == this);
		[EntityAttribute(-1, inverseOf: "RealizingElements")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsWithRealizingElements> IsConnectionRealization => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsWithRealizingElements>(r => r.RealizingElements.Contains(this));
		Xbim.Ifc4.MeasureResource.IfcIdentifier? IIfcElement.Tag { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcIdentifier?>(Tag); set => Tag = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcIdentifier?>(value); }
		IEnumerable<IIfcRelContainedInSpatialStructure> IIfcElement.ContainedInStructure => ContainedInStructure.OfType<IIfcRelContainedInSpatialStructure>();
		IEnumerable<IIfcRelFillsElement> IIfcElement.FillsVoids => FillsVoids.OfType<IIfcRelFillsElement>();
		IEnumerable<IIfcRelVoidsElement> IIfcElement.HasOpenings => HasOpenings.OfType<IIfcRelVoidsElement>();
		IEnumerable<IIfcRelProjectsElement> IIfcElement.HasProjections => HasProjections.OfType<IIfcRelProjectsElement>();
		IEnumerable<IIfcRelConnectsElements> IIfcElement.ConnectedTo => ConnectedTo.OfType<IIfcRelConnectsElements>();
		IEnumerable<IIfcRelConnectsElements> IIfcElement.ConnectedFrom => ConnectedFrom.OfType<IIfcRelConnectsElements>();
		IEnumerable<IIfcRelSpaceBoundary> IIfcElement.ProvidesBoundaries => ProvidesBoundaries.OfType<IIfcRelSpaceBoundary>();
		IEnumerable<IIfcRelReferencedInSpatialStructure> IIfcElement.ReferencedInStructures => ReferencedInStructures.OfType<IIfcRelReferencedInSpatialStructure>();
		IEnumerable<IIfcRelConnectsPortToElement> IIfcElement.HasPorts => HasPorts.OfType<IIfcRelConnectsPortToElement>();
		IEnumerable<IIfcRelCoversBldgElements> IIfcElement.HasCoverings => HasCoverings.OfType<IIfcRelCoversBldgElements>();
		IEnumerable<IIfcRelInterferesElements> IIfcElement.IsInterferedByElements => Enumerable.Empty<IIfcRelInterferesElements>();
		IEnumerable<IIfcRelInterferesElements> IIfcElement.InterferesElements => Enumerable.Empty<IIfcRelInterferesElements>();
		IEnumerable<IIfcRelConnectsWithRealizingElements> IIfcElement.IsConnectionRealization => IsConnectionRealization.OfType<IIfcRelConnectsWithRealizingElements>();
	}

	[ExpressType("IfcElementQuantity")]
	public partial class IfcElementQuantity : Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition, Xbim.Ifc4.Interfaces.IIfcElementQuantity
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _methodOfMeasurement;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? MethodOfMeasurement { get => _methodOfMeasurement; set => Set(v => _methodOfMeasurement = v, _methodOfMeasurement, value); }
		private ItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity> _quantities;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity> Quantities { get => _quantities ?? (_quantities = new ItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity>(this)); private set => _quantities = (ItemSet<Xbim.Ifc2x3.QuantityResource.IfcPhysicalQuantity>)value; }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcElementQuantity.MethodOfMeasurement { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(MethodOfMeasurement); set => MethodOfMeasurement = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IItemSet<IIfcPhysicalQuantity> IIfcElementQuantity.Quantities => Cross.List<IIfcPhysicalQuantity>(Quantities);
	}

	[ExpressType("IfcElementType")]
	public partial class IfcElementType : Xbim.Ifc2x3.Kernel.IfcTypeProduct, Xbim.Ifc4.Interfaces.IIfcElementType
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _elementType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ElementType { get => _elementType; set => Set(v => _elementType = v, _elementType, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcElementType.ElementType { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ElementType); set => ElementType = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcFeatureElement")]
	public partial class IfcFeatureElement : Xbim.Ifc2x3.ProductExtension.IfcElement, Xbim.Ifc4.Interfaces.IIfcFeatureElement
	{
	}

	[ExpressType("IfcFeatureElementAddition")]
	public partial class IfcFeatureElementAddition : Xbim.Ifc2x3.ProductExtension.IfcFeatureElement, Xbim.Ifc4.Interfaces.IIfcFeatureElementAddition
	{
	}

	[ExpressType("IfcFeatureElementSubtraction")]
	public partial class IfcFeatureElementSubtraction : Xbim.Ifc2x3.ProductExtension.IfcFeatureElement, Xbim.Ifc4.Interfaces.IIfcFeatureElementSubtraction
	{
		[EntityAttribute(-1, inverseOf: "RelatedOpeningElement")]
		public Xbim.Ifc2x3.ProductExtension.IfcRelVoidsElement VoidsElements => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelVoidsElement>(r => r.RelatedOpeningElement == this).FirstOrDefault();
		IIfcRelVoidsElement IIfcFeatureElementSubtraction.VoidsElements => VoidsElements as IIfcRelVoidsElement;
	}

	[ExpressType("IfcFurnishingElement")]
	public partial class IfcFurnishingElement : Xbim.Ifc2x3.ProductExtension.IfcElement, Xbim.Ifc4.Interfaces.IIfcFurnishingElement
	{
	}

	[ExpressType("IfcGrid")]
	public partial class IfcGrid : Xbim.Ifc2x3.Kernel.IfcProduct, Xbim.Ifc4.Interfaces.IIfcGrid
	{
		private ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis> _uAxes;
		[EntityAttribute(8, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis> UAxes { get => _uAxes ?? (_uAxes = new ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis>(this)); private set => _uAxes = (ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis>)value; }
		private ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis> _vAxes;
		[EntityAttribute(9, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis> VAxes { get => _vAxes ?? (_vAxes = new ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis>(this)); private set => _vAxes = (ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis>)value; }
		private ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis> _wAxes;
		[EntityAttribute(10, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis> WAxes { get => _wAxes ?? (_wAxes = new ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis>(this)); private set => _wAxes = (ItemSet<Xbim.Ifc2x3.ProductExtension.IfcGridAxis>)value; }
		[EntityAttribute(-1, inverseOf: "RelatedElements")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelContainedInSpatialStructure> ContainedInStructure => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelContainedInSpatialStructure>(r => r.RelatedElements.Contains(this));
		IItemSet<IIfcGridAxis> IIfcGrid.UAxes => Cross.List<IIfcGridAxis>(UAxes);
		IItemSet<IIfcGridAxis> IIfcGrid.VAxes => Cross.List<IIfcGridAxis>(VAxes);
		IItemSet<IIfcGridAxis> IIfcGrid.WAxes => Cross.List<IIfcGridAxis>(WAxes);
		Xbim.Ifc4.Interfaces.IfcGridTypeEnum? IIfcGrid.PredefinedType { get => default; set { } }
		IEnumerable<IIfcRelContainedInSpatialStructure> IIfcGrid.ContainedInStructure => ContainedInStructure.OfType<IIfcRelContainedInSpatialStructure>();
	}

	[ExpressType("IfcGridAxis")]
	public partial class IfcGridAxis : PersistEntity, Xbim.Ifc4.Interfaces.IIfcGridAxis
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _axisTag;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? AxisTag { get => _axisTag; set => Set(v => _axisTag = v, _axisTag, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _axisCurve;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve AxisCurve { get => _axisCurve; set => Set(v => _axisCurve = v, _axisCurve, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcBoolean _sameSense;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcBoolean SameSense { get => _sameSense; set => Set(v => _sameSense = v, _sameSense, value); }
		[EntityAttribute(-1, inverseOf: "WAxes")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcGrid> PartOfW => Inverse<Xbim.Ifc2x3.ProductExtension.IfcGrid>(r => r.WAxes.Contains(this));
		[EntityAttribute(-1, inverseOf: "VAxes")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcGrid> PartOfV => Inverse<Xbim.Ifc2x3.ProductExtension.IfcGrid>(r => r.VAxes.Contains(this));
		[EntityAttribute(-1, inverseOf: "UAxes")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcGrid> PartOfU => Inverse<Xbim.Ifc2x3.ProductExtension.IfcGrid>(r => r.UAxes.Contains(this));
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcGridAxis.AxisTag { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(AxisTag); set => AxisTag = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IIfcCurve IIfcGridAxis.AxisCurve { get => Cross.To<IIfcCurve>(AxisCurve); set => AxisCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcGridAxis.SameSense { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(SameSense); set => SameSense = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcBoolean>(value); }
		IEnumerable<IIfcGrid> IIfcGridAxis.PartOfW => PartOfW.OfType<IIfcGrid>();
		IEnumerable<IIfcGrid> IIfcGridAxis.PartOfV => PartOfV.OfType<IIfcGrid>();
		IEnumerable<IIfcGrid> IIfcGridAxis.PartOfU => PartOfU.OfType<IIfcGrid>();
	}

	[ExpressType("IfcOpeningElement")]
	public partial class IfcOpeningElement : Xbim.Ifc2x3.ProductExtension.IfcFeatureElementSubtraction, Xbim.Ifc4.Interfaces.IIfcOpeningElement
	{
		[EntityAttribute(-1, inverseOf: "RelatingOpeningElement")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelFillsElement> HasFillings => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelFillsElement>(r => r.RelatingOpeningElement == this);
		Xbim.Ifc4.Interfaces.IfcOpeningElementTypeEnum? IIfcOpeningElement.PredefinedType { get => default; set { } }
		IEnumerable<IIfcRelFillsElement> IIfcOpeningElement.HasFillings => HasFillings.OfType<IIfcRelFillsElement>();
	}

	[ExpressType("IfcPort")]
	public partial class IfcPort : Xbim.Ifc2x3.Kernel.IfcProduct, Xbim.Ifc4.Interfaces.IIfcPort
	{
		[EntityAttribute(-1, inverseOf: "RelatingPort")]
		public Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPortToElement ContainedIn => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPortToElement>(r => r.RelatingPort == this).FirstOrDefault();
		[EntityAttribute(-1, inverseOf: "RelatedPort")]
		public Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPorts ConnectedFrom => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPorts>(r => r.RelatedPort == this).FirstOrDefault();
		[EntityAttribute(-1, inverseOf: "RelatingPort")]
		public Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPorts ConnectedTo => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelConnectsPorts>(r => r.RelatingPort == this).FirstOrDefault();
		IIfcRelConnectsPortToElement IIfcPort.ContainedIn => ContainedIn as IIfcRelConnectsPortToElement;
		IIfcRelConnectsPorts IIfcPort.ConnectedFrom => ConnectedFrom as IIfcRelConnectsPorts;
		IIfcRelConnectsPorts IIfcPort.ConnectedTo => ConnectedTo as IIfcRelConnectsPorts;
	}

	[ExpressType("IfcProjectionElement")]
	public partial class IfcProjectionElement : Xbim.Ifc2x3.ProductExtension.IfcFeatureElementAddition, Xbim.Ifc4.Interfaces.IIfcProjectionElement
	{
		[EntityAttribute(-1, inverseOf: "RelatedFeatureElement")]
		public Xbim.Ifc2x3.ProductExtension.IfcRelProjectsElement ProjectsElements => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelProjectsElement>(r => r.RelatedFeatureElement == this).FirstOrDefault();
		Xbim.Ifc4.Interfaces.IfcProjectionElementTypeEnum? IIfcProjectionElement.PredefinedType { get => default; set { } }
		IIfcRelProjectsElement IIfcProjectionElement.ProjectsElements => ProjectsElements as IIfcRelProjectsElement;
	}

	[ExpressType("IfcRelAssociatesMaterial")]
	public partial class IfcRelAssociatesMaterial : Xbim.Ifc2x3.Kernel.IfcRelAssociates, Xbim.Ifc4.Interfaces.IIfcRelAssociatesMaterial
	{
		private Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect _relatingMaterial;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect RelatingMaterial { get => _relatingMaterial; set => Set(v => _relatingMaterial = v, _relatingMaterial, value); }
		Xbim.Ifc4.Interfaces.IIfcMaterialSelect IIfcRelAssociatesMaterial.RelatingMaterial { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcMaterialSelect>(RelatingMaterial); set => RelatingMaterial = Cross.To<Xbim.Ifc2x3.MaterialResource.IfcMaterialSelect>(value); }
	}

	[ExpressType("IfcRelConnectsElements")]
	public partial class IfcRelConnectsElements : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelConnectsElements
	{
		private Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry _connectionGeometry;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry ConnectionGeometry { get => _connectionGeometry; set => Set(v => _connectionGeometry = v, _connectionGeometry, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatingElement;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatingElement { get => _relatingElement; set => Set(v => _relatingElement = v, _relatingElement, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatedElement;
		[EntityAttribute(7)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatedElement { get => _relatedElement; set => Set(v => _relatedElement = v, _relatedElement, value); }
		IIfcConnectionGeometry IIfcRelConnectsElements.ConnectionGeometry { get => Cross.To<IIfcConnectionGeometry>(ConnectionGeometry); set => ConnectionGeometry = Cross.To<Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry>(value); }
		IIfcElement IIfcRelConnectsElements.RelatingElement { get => Cross.To<IIfcElement>(RelatingElement); set => RelatingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
		IIfcElement IIfcRelConnectsElements.RelatedElement { get => Cross.To<IIfcElement>(RelatedElement); set => RelatedElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
	}

	[ExpressType("IfcRelConnectsPortToElement")]
	public partial class IfcRelConnectsPortToElement : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelConnectsPortToElement
	{
		private Xbim.Ifc2x3.ProductExtension.IfcPort _relatingPort;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcPort RelatingPort { get => _relatingPort; set => Set(v => _relatingPort = v, _relatingPort, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatedElement;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatedElement { get => _relatedElement; set => Set(v => _relatedElement = v, _relatedElement, value); }
		IIfcPort IIfcRelConnectsPortToElement.RelatingPort { get => Cross.To<IIfcPort>(RelatingPort); set => RelatingPort = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcPort>(value); }
		IIfcDistributionElement IIfcRelConnectsPortToElement.RelatedElement { get => Cross.To<IIfcDistributionElement>(RelatedElement); set => RelatedElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
	}

	[ExpressType("IfcRelConnectsPorts")]
	public partial class IfcRelConnectsPorts : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelConnectsPorts
	{
		private Xbim.Ifc2x3.ProductExtension.IfcPort _relatingPort;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcPort RelatingPort { get => _relatingPort; set => Set(v => _relatingPort = v, _relatingPort, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcPort _relatedPort;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcPort RelatedPort { get => _relatedPort; set => Set(v => _relatedPort = v, _relatedPort, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElement _realizingElement;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RealizingElement { get => _realizingElement; set => Set(v => _realizingElement = v, _realizingElement, value); }
		IIfcPort IIfcRelConnectsPorts.RelatingPort { get => Cross.To<IIfcPort>(RelatingPort); set => RelatingPort = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcPort>(value); }
		IIfcPort IIfcRelConnectsPorts.RelatedPort { get => Cross.To<IIfcPort>(RelatedPort); set => RelatedPort = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcPort>(value); }
		IIfcElement IIfcRelConnectsPorts.RealizingElement { get => Cross.To<IIfcElement>(RealizingElement); set => RealizingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
	}

	[ExpressType("IfcRelConnectsWithRealizingElements")]
	public partial class IfcRelConnectsWithRealizingElements : Xbim.Ifc2x3.ProductExtension.IfcRelConnectsElements, Xbim.Ifc4.Interfaces.IIfcRelConnectsWithRealizingElements
	{
		private ItemSet<Xbim.Ifc2x3.ProductExtension.IfcElement> _realizingElements;
		[EntityAttribute(8, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.ProductExtension.IfcElement> RealizingElements { get => _realizingElements ?? (_realizingElements = new ItemSet<Xbim.Ifc2x3.ProductExtension.IfcElement>(this)); private set => _realizingElements = (ItemSet<Xbim.Ifc2x3.ProductExtension.IfcElement>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _connectionType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ConnectionType { get => _connectionType; set => Set(v => _connectionType = v, _connectionType, value); }
		IItemSet<IIfcElement> IIfcRelConnectsWithRealizingElements.RealizingElements => Cross.List<IIfcElement>(RealizingElements);
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRelConnectsWithRealizingElements.ConnectionType { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ConnectionType); set => ConnectionType = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcRelContainedInSpatialStructure")]
	public partial class IfcRelContainedInSpatialStructure : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelContainedInSpatialStructure
	{
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcProduct> _relatedElements;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcProduct> RelatedElements { get => _relatedElements ?? (_relatedElements = new ItemSet<Xbim.Ifc2x3.Kernel.IfcProduct>(this)); private set => _relatedElements = (ItemSet<Xbim.Ifc2x3.Kernel.IfcProduct>)value; }
		private Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement _relatingStructure;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement RelatingStructure { get => _relatingStructure; set => Set(v => _relatingStructure = v, _relatingStructure, value); }
		IItemSet<IIfcProduct> IIfcRelContainedInSpatialStructure.RelatedElements => Cross.List<IIfcProduct>(RelatedElements);
		IIfcSpatialElement IIfcRelContainedInSpatialStructure.RelatingStructure { get => Cross.To<IIfcSpatialElement>(RelatingStructure); set => RelatingStructure = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement>(value); }
	}

	[ExpressType("IfcRelCoversBldgElements")]
	public partial class IfcRelCoversBldgElements : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelCoversBldgElements
	{
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatingBuildingElement;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatingBuildingElement { get => _relatingBuildingElement; set => Set(v => _relatingBuildingElement = v, _relatingBuildingElement, value); }
		private ItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering> _relatedCoverings;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering> RelatedCoverings { get => _relatedCoverings ?? (_relatedCoverings = new ItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering>(this)); private set => _relatedCoverings = (ItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering>)value; }
		IIfcElement IIfcRelCoversBldgElements.RelatingBuildingElement { get => Cross.To<IIfcElement>(RelatingBuildingElement); set => RelatingBuildingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
		IItemSet<IIfcCovering> IIfcRelCoversBldgElements.RelatedCoverings => Cross.List<IIfcCovering>(RelatedCoverings);
	}

	[ExpressType("IfcRelCoversSpaces")]
	public partial class IfcRelCoversSpaces : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelCoversSpaces
	{
		private Xbim.Ifc2x3.ProductExtension.IfcSpace _relatedSpace;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcSpace RelatedSpace { get => _relatedSpace; set => Set(v => _relatedSpace = v, _relatedSpace, value); }
		private ItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering> _relatedCoverings;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering> RelatedCoverings { get => _relatedCoverings ?? (_relatedCoverings = new ItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering>(this)); private set => _relatedCoverings = (ItemSet<Xbim.Ifc2x3.SharedBldgElements.IfcCovering>)value; }
		/// <summary>
		/// The interface's RelatingSpace always reads as null here, and the setter discards what it
		/// is given. In Xbim's own Ifc2x3 class, this member is mapped onto the Ifc2x3 RelatedSpace
		/// attribute, so reading and writing it reaches that space.
		/// </summary>
		IIfcSpace IIfcRelCoversSpaces.RelatingSpace { get => default; set { } }
		IItemSet<IIfcCovering> IIfcRelCoversSpaces.RelatedCoverings => Cross.List<IIfcCovering>(RelatedCoverings);
	}

	[ExpressType("IfcRelFillsElement")]
	public partial class IfcRelFillsElement : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelFillsElement
	{
		private Xbim.Ifc2x3.ProductExtension.IfcOpeningElement _relatingOpeningElement;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcOpeningElement RelatingOpeningElement { get => _relatingOpeningElement; set => Set(v => _relatingOpeningElement = v, _relatingOpeningElement, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatedBuildingElement;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatedBuildingElement { get => _relatedBuildingElement; set => Set(v => _relatedBuildingElement = v, _relatedBuildingElement, value); }
		IIfcOpeningElement IIfcRelFillsElement.RelatingOpeningElement { get => Cross.To<IIfcOpeningElement>(RelatingOpeningElement); set => RelatingOpeningElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcOpeningElement>(value); }
		IIfcElement IIfcRelFillsElement.RelatedBuildingElement { get => Cross.To<IIfcElement>(RelatedBuildingElement); set => RelatedBuildingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
	}

	[ExpressType("IfcRelProjectsElement")]
	public partial class IfcRelProjectsElement : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelProjectsElement
	{
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatingElement;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatingElement { get => _relatingElement; set => Set(v => _relatingElement = v, _relatingElement, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcFeatureElementAddition _relatedFeatureElement;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcFeatureElementAddition RelatedFeatureElement { get => _relatedFeatureElement; set => Set(v => _relatedFeatureElement = v, _relatedFeatureElement, value); }
		IIfcElement IIfcRelProjectsElement.RelatingElement { get => Cross.To<IIfcElement>(RelatingElement); set => RelatingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
		IIfcFeatureElementAddition IIfcRelProjectsElement.RelatedFeatureElement { get => Cross.To<IIfcFeatureElementAddition>(RelatedFeatureElement); set => RelatedFeatureElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcFeatureElementAddition>(value); }
	}

	[ExpressType("IfcRelReferencedInSpatialStructure")]
	public partial class IfcRelReferencedInSpatialStructure : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelReferencedInSpatialStructure
	{
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcProduct> _relatedElements;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcProduct> RelatedElements { get => _relatedElements ?? (_relatedElements = new ItemSet<Xbim.Ifc2x3.Kernel.IfcProduct>(this)); private set => _relatedElements = (ItemSet<Xbim.Ifc2x3.Kernel.IfcProduct>)value; }
		private Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement _relatingStructure;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement RelatingStructure { get => _relatingStructure; set => Set(v => _relatingStructure = v, _relatingStructure, value); }
		IItemSet<IIfcProduct> IIfcRelReferencedInSpatialStructure.RelatedElements => Cross.List<IIfcProduct>(RelatedElements);
		IIfcSpatialElement IIfcRelReferencedInSpatialStructure.RelatingStructure { get => Cross.To<IIfcSpatialElement>(RelatingStructure); set => RelatingStructure = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement>(value); }
	}

	[ExpressType("IfcRelServicesBuildings")]
	public partial class IfcRelServicesBuildings : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelServicesBuildings
	{
		private Xbim.Ifc2x3.ProductExtension.IfcSystem _relatingSystem;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcSystem RelatingSystem { get => _relatingSystem; set => Set(v => _relatingSystem = v, _relatingSystem, value); }
		private ItemSet<Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement> _relatedBuildings;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement> RelatedBuildings { get => _relatedBuildings ?? (_relatedBuildings = new ItemSet<Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement>(this)); private set => _relatedBuildings = (ItemSet<Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement>)value; }
		IIfcSystem IIfcRelServicesBuildings.RelatingSystem { get => Cross.To<IIfcSystem>(RelatingSystem); set => RelatingSystem = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcSystem>(value); }
		IItemSet<IIfcSpatialElement> IIfcRelServicesBuildings.RelatedBuildings => Cross.List<IIfcSpatialElement>(RelatedBuildings);
	}

	[ExpressType("IfcRelSpaceBoundary")]
	public partial class IfcRelSpaceBoundary : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelSpaceBoundary
	{
		private Xbim.Ifc2x3.ProductExtension.IfcSpace _relatingSpace;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcSpace RelatingSpace { get => _relatingSpace; set => Set(v => _relatingSpace = v, _relatingSpace, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatedBuildingElement;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatedBuildingElement { get => _relatedBuildingElement; set => Set(v => _relatedBuildingElement = v, _relatedBuildingElement, value); }
		private Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry _connectionGeometry;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry ConnectionGeometry { get => _connectionGeometry; set => Set(v => _connectionGeometry = v, _connectionGeometry, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcPhysicalOrVirtualEnum _physicalOrVirtualBoundary;
		[EntityAttribute(8)]
		public Xbim.Ifc2x3.ProductExtension.IfcPhysicalOrVirtualEnum PhysicalOrVirtualBoundary { get => _physicalOrVirtualBoundary; set => Set(v => _physicalOrVirtualBoundary = v, _physicalOrVirtualBoundary, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcInternalOrExternalEnum _internalOrExternalBoundary;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.ProductExtension.IfcInternalOrExternalEnum InternalOrExternalBoundary { get => _internalOrExternalBoundary; set => Set(v => _internalOrExternalBoundary = v, _internalOrExternalBoundary, value); }
		Xbim.Ifc4.Interfaces.IIfcSpaceBoundarySelect IIfcRelSpaceBoundary.RelatingSpace { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcSpaceBoundarySelect>(RelatingSpace); set => RelatingSpace = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcSpace>(value); }
		IIfcElement IIfcRelSpaceBoundary.RelatedBuildingElement { get => Cross.To<IIfcElement>(RelatedBuildingElement); set => RelatedBuildingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
		IIfcConnectionGeometry IIfcRelSpaceBoundary.ConnectionGeometry { get => Cross.To<IIfcConnectionGeometry>(ConnectionGeometry); set => ConnectionGeometry = Cross.To<Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry>(value); }
		Xbim.Ifc4.Interfaces.IfcPhysicalOrVirtualEnum IIfcRelSpaceBoundary.PhysicalOrVirtualBoundary { get => Cross.To<Xbim.Ifc4.Interfaces.IfcPhysicalOrVirtualEnum>(PhysicalOrVirtualBoundary); set => PhysicalOrVirtualBoundary = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcPhysicalOrVirtualEnum>(value); }
		Xbim.Ifc4.Interfaces.IfcInternalOrExternalEnum IIfcRelSpaceBoundary.InternalOrExternalBoundary { get => Cross.To<Xbim.Ifc4.Interfaces.IfcInternalOrExternalEnum>(InternalOrExternalBoundary); set => InternalOrExternalBoundary = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcInternalOrExternalEnum>(value); }
	}

	[ExpressType("IfcRelVoidsElement")]
	public partial class IfcRelVoidsElement : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelVoidsElement
	{
		private Xbim.Ifc2x3.ProductExtension.IfcElement _relatingBuildingElement;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.ProductExtension.IfcElement RelatingBuildingElement { get => _relatingBuildingElement; set => Set(v => _relatingBuildingElement = v, _relatingBuildingElement, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcFeatureElementSubtraction _relatedOpeningElement;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.ProductExtension.IfcFeatureElementSubtraction RelatedOpeningElement { get => _relatedOpeningElement; set => Set(v => _relatedOpeningElement = v, _relatedOpeningElement, value); }
		IIfcElement IIfcRelVoidsElement.RelatingBuildingElement { get => Cross.To<IIfcElement>(RelatingBuildingElement); set => RelatingBuildingElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElement>(value); }
		IIfcFeatureElementSubtraction IIfcRelVoidsElement.RelatedOpeningElement { get => Cross.To<IIfcFeatureElementSubtraction>(RelatedOpeningElement); set => RelatedOpeningElement = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcFeatureElementSubtraction>(value); }
	}

	[ExpressType("IfcSite")]
	public partial class IfcSite : Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement, Xbim.Ifc4.Interfaces.IIfcSite
	{
		private Xbim.Ifc2x3.MeasureResource.IfcCompoundPlaneAngleMeasure? _refLatitude;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcCompoundPlaneAngleMeasure? RefLatitude { get => _refLatitude; set => Set(v => _refLatitude = v, _refLatitude, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcCompoundPlaneAngleMeasure? _refLongitude;
		[EntityAttribute(11, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcCompoundPlaneAngleMeasure? RefLongitude { get => _refLongitude; set => Set(v => _refLongitude = v, _refLongitude, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _refElevation;
		[EntityAttribute(12, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? RefElevation { get => _refElevation; set => Set(v => _refElevation = v, _refElevation, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _landTitleNumber;
		[EntityAttribute(13, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? LandTitleNumber { get => _landTitleNumber; set => Set(v => _landTitleNumber = v, _landTitleNumber, value); }
		private Xbim.Ifc2x3.ActorResource.IfcPostalAddress _siteAddress;
		[EntityAttribute(14, true)]
		public Xbim.Ifc2x3.ActorResource.IfcPostalAddress SiteAddress { get => _siteAddress; set => Set(v => _siteAddress = v, _siteAddress, value); }
		Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? IIfcSite.RefLatitude { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure?>(RefLatitude); set => RefLatitude = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcCompoundPlaneAngleMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? IIfcSite.RefLongitude { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure?>(RefLongitude); set => RefLongitude = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcCompoundPlaneAngleMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcSite.RefElevation { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(RefElevation); set => RefElevation = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcSite.LandTitleNumber { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(LandTitleNumber); set => LandTitleNumber = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IIfcPostalAddress IIfcSite.SiteAddress { get => Cross.To<IIfcPostalAddress>(SiteAddress); set => SiteAddress = Cross.To<Xbim.Ifc2x3.ActorResource.IfcPostalAddress>(value); }
	}

	[ExpressType("IfcSpace")]
	public partial class IfcSpace : Xbim.Ifc2x3.ProductExtension.IfcSpatialStructureElement, Xbim.Ifc4.Interfaces.IIfcSpace
	{
		private Xbim.Ifc2x3.ProductExtension.IfcInternalOrExternalEnum _interiorOrExteriorSpace;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ProductExtension.IfcInternalOrExternalEnum InteriorOrExteriorSpace { get => _interiorOrExteriorSpace; set => Set(v => _interiorOrExteriorSpace = v, _interiorOrExteriorSpace, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _elevationWithFlooring;
		[EntityAttribute(11, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? ElevationWithFlooring { get => _elevationWithFlooring; set => Set(v => _elevationWithFlooring = v, _elevationWithFlooring, value); }
		[EntityAttribute(-1, inverseOf: "RelatingSpace")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelSpaceBoundary> BoundedBy => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelSpaceBoundary>(r => r.RelatingSpace == this);
		Xbim.Ifc4.Interfaces.IfcSpaceTypeEnum? IIfcSpace.PredefinedType { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcSpace.ElevationWithFlooring { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(ElevationWithFlooring); set => ElevationWithFlooring = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		/// <summary>
		/// The stub always yields an empty sequence, however many IfcRelCoversSpaces entities point
		/// at this space. Xbim's own Ifc2x3 IfcSpace instead returns the covering relations found
		/// for this space in the model.
		/// </summary>
		IEnumerable<IIfcRelCoversSpaces> IIfcSpace.HasCoverings => Enumerable.Empty<IIfcRelCoversSpaces>();
	}

	[ExpressType("IfcSpatialStructureElement")]
	public partial class IfcSpatialStructureElement : Xbim.Ifc2x3.Kernel.IfcProduct, Xbim.Ifc4.Interfaces.IIfcSpatialStructureElement
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _longName;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? LongName { get => _longName; set => Set(v => _longName = v, _longName, value); }
		private Xbim.Ifc2x3.ProductExtension.IfcElementCompositionEnum _compositionType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.ProductExtension.IfcElementCompositionEnum CompositionType { get => _compositionType; set => Set(v => _compositionType = v, _compositionType, value); }
		[EntityAttribute(-1, inverseOf: "RelatingStructure")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelContainedInSpatialStructure> ContainsElements => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelContainedInSpatialStructure>(r => r.RelatingStructure == this);
		[EntityAttribute(-1, inverseOf: "RelatingSpace")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelSpaceBoundary> BoundedBy => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelSpaceBoundary>(r => r.RelatingSpace == this);
		[EntityAttribute(-1, inverseOf: "RelatingStructure")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelReferencedInSpatialStructure> ReferencesElements => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelReferencedInSpatialStructure>(r => r.RelatingStructure == this);
		[EntityAttribute(-1, inverseOf: "RelatedBuildings")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelServicesBuildings> ServicedBySystems => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelServicesBuildings>(r => r.RelatedBuildings.Contains(this));
		Xbim.Ifc4.Interfaces.IfcElementCompositionEnum? IIfcSpatialStructureElement.CompositionType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcElementCompositionEnum?>(CompositionType); set => CompositionType = Cross.To<Xbim.Ifc2x3.ProductExtension.IfcElementCompositionEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcSpatialElement.LongName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(LongName); set => LongName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IEnumerable<IIfcRelContainedInSpatialStructure> IIfcSpatialElement.ContainsElements => ContainsElements.OfType<IIfcRelContainedInSpatialStructure>();
		IEnumerable<IIfcRelSpaceBoundary> IIfcSpatialElement.BoundedBy => BoundedBy.OfType<IIfcRelSpaceBoundary>();
		IEnumerable<IIfcRelReferencedInSpatialStructure> IIfcSpatialElement.ReferencesElements => ReferencesElements.OfType<IIfcRelReferencedInSpatialStructure>();
		IEnumerable<IIfcRelServicesBuildings> IIfcSpatialElement.ServicedBySystems => ServicedBySystems.OfType<IIfcRelServicesBuildings>();
	}

	[ExpressType("IfcSystem")]
	public partial class IfcSystem : Xbim.Ifc2x3.Kernel.IfcGroup, Xbim.Ifc4.Interfaces.IIfcSystem
	{
	}

	[ExpressType("IfcVirtualElement")]
	public partial class IfcVirtualElement : Xbim.Ifc2x3.ProductExtension.IfcElement, Xbim.Ifc4.Interfaces.IIfcVirtualElement
	{
	}
}
