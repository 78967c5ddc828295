// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of SharedBldgElements with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.SharedBldgElements
{
	[ExpressType("IfcBeam")]
	public partial class IfcBeam : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcBeam
	{
		private Xbim.Ifc4.Interfaces.IfcBeamTypeEnum? _predefinedType;
		/// <summary>
		/// As elsewhere in these stubs, the getter returns the field without the activation step
		/// the library's getters take for lazily loaded entities.
		/// </summary>
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcBeamTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcBuildingElementProxy")]
	public partial class IfcBuildingElementProxy : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcBuildingElementProxy
	{
		private Xbim.Ifc4.Interfaces.IfcBuildingElementProxyTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcBuildingElementProxyTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcColumn")]
	public partial class IfcColumn : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcColumn
	{
		private Xbim.Ifc4.Interfaces.IfcColumnTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcColumnTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcColumnType")]
	public partial class IfcColumnType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcColumnType
	{
		private Xbim.Ifc4.Interfaces.IfcColumnTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcColumnTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcCovering")]
	public partial class IfcCovering : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcCovering
	{
		private Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		[EntityAttribute(-1, inverseOf: "RelatedCoverings")]
		public IEnumerable<IIfcRelCoversSpaces> CoversSpaces => Inverse<IIfcRelCoversSpaces>(r => r.RelatedCoverings.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedCoverings")]
		public IEnumerable<IIfcRelCoversBldgElements> Covers => Inverse<IIfcRelCoversBldgElements>(r => r.RelatedCoverings.Contains(this));
	}

	[ExpressType("IfcCoveringType")]
	public partial class IfcCoveringType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcCoveringType
	{
		private Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcCurtainWall")]
	public partial class IfcCurtainWall : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcCurtainWall
	{
		private Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcCurtainWallType")]
	public partial class IfcCurtainWallType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcCurtainWallType
	{
		private Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcDoor")]
	public partial class IfcDoor : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcDoor
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _overallHeight;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallHeight { get => _overallHeight; set => Set(v => _overallHeight = v, _overallHeight, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _overallWidth;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallWidth { get => _overallWidth; set => Set(v => _overallWidth = v, _overallWidth, value); }
		private Xbim.Ifc4.Interfaces.IfcDoorTypeEnum? _predefinedType;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.Interfaces.IfcDoorTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum? _operationType;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum? OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedOperationType;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedOperationType { get => _userDefinedOperationType; set => Set(v => _userDefinedOperationType = v, _userDefinedOperationType, value); }
	}

	[ExpressType("IfcDoorType")]
	public partial class IfcDoorType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcDoorType
	{
		private Xbim.Ifc4.Interfaces.IfcDoorTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcDoorTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum _operationType;
		[EntityAttribute(11)]
		public Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean? _parameterTakesPrecedence;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean? ParameterTakesPrecedence { get => _parameterTakesPrecedence; set => Set(v => _parameterTakesPrecedence = v, _parameterTakesPrecedence, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedOperationType;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedOperationType { get => _userDefinedOperationType; set => Set(v => _userDefinedOperationType = v, _userDefinedOperationType, value); }
	}

	[ExpressType("IfcMember")]
	public partial class IfcMember : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcMember
	{
		private Xbim.Ifc4.Interfaces.IfcMemberTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcMemberTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPlate")]
	public partial class IfcPlate : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcPlate
	{
		private Xbim.Ifc4.Interfaces.IfcPlateTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcPlateTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPlateType")]
	public partial class IfcPlateType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcPlateType
	{
		private Xbim.Ifc4.Interfaces.IfcPlateTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcPlateTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcRailing")]
	public partial class IfcRailing : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcRailing
	{
		private Xbim.Ifc4.Interfaces.IfcRailingTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcRailingTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcRamp")]
	public partial class IfcRamp : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcRamp
	{
		private Xbim.Ifc4.Interfaces.IfcRampTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcRampTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcRampFlight")]
	public partial class IfcRampFlight : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcRampFlight
	{
		private Xbim.Ifc4.Interfaces.IfcRampFlightTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcRampFlightTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcRelCoversBldgElements")]
	public partial class IfcRelCoversBldgElements : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelCoversBldgElements
	{
		private IIfcElement _relatingBuildingElement;
		[EntityAttribute(5)]
		public IIfcElement RelatingBuildingElement { get => _relatingBuildingElement; set => Set(v => _relatingBuildingElement = v, _relatingBuildingElement, value); }
		private ItemSet<IIfcCovering> _relatedCoverings;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCovering> RelatedCoverings { get => _relatedCoverings ?? (_relatedCoverings = new ItemSet<IIfcCovering>(this)); private set => _relatedCoverings = (ItemSet<IIfcCovering>)value; }
	}

	[ExpressType("IfcRelCoversSpaces")]
	public partial class IfcRelCoversSpaces : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelCoversSpaces
	{
		private IIfcSpace _relatingSpace;
		[EntityAttribute(5)]
		public IIfcSpace RelatingSpace { get => _relatingSpace; set => Set(v => _relatingSpace = v, _relatingSpace, value); }
		private ItemSet<IIfcCovering> _relatedCoverings;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCovering> RelatedCoverings { get => _relatedCoverings ?? (_relatedCoverings = new ItemSet<IIfcCovering>(this)); private set => _relatedCoverings = (ItemSet<IIfcCovering>)value; }
	}

	[ExpressType("IfcRoof")]
	public partial class IfcRoof : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcRoof
	{
		private Xbim.Ifc4.Interfaces.IfcRoofTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcRoofTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcSlab")]
	public partial class IfcSlab : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcSlab
	{
		private Xbim.Ifc4.Interfaces.IfcSlabTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcSlabTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcSlabType")]
	public partial class IfcSlabType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcSlabType
	{
		private Xbim.Ifc4.Interfaces.IfcSlabTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcSlabTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcStair")]
	public partial class IfcStair : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcStair
	{
		private Xbim.Ifc4.Interfaces.IfcStairTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcStairTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcStairFlight")]
	public partial class IfcStairFlight : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcStairFlight
	{
		private Xbim.Ifc4.MeasureResource.IfcInteger? _numberOfRisers;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcInteger? NumberOfRisers { get => _numberOfRisers; set => Set(v => _numberOfRisers = v, _numberOfRisers, value); }
		private Xbim.Ifc4.MeasureResource.IfcInteger? _numberOfTreads;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcInteger? NumberOfTreads { get => _numberOfTreads; set => Set(v => _numberOfTreads = v, _numberOfTreads, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _riserHeight;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? RiserHeight { get => _riserHeight; set => Set(v => _riserHeight = v, _riserHeight, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _treadLength;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? TreadLength { get => _treadLength; set => Set(v => _treadLength = v, _treadLength, value); }
		private Xbim.Ifc4.Interfaces.IfcStairFlightTypeEnum? _predefinedType;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.Interfaces.IfcStairFlightTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcWall")]
	public partial class IfcWall : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcWall
	{
		private Xbim.Ifc4.Interfaces.IfcWallTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcWallTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcWallStandardCase")]
	public partial class IfcWallStandardCase : Xbim.Ifc4.SharedBldgElements.IfcWall, IIfcWallStandardCase
	{
	}

	[ExpressType("IfcWallType")]
	public partial class IfcWallType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcWallType
	{
		private Xbim.Ifc4.Interfaces.IfcWallTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcWallTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcWindow")]
	public partial class IfcWindow : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcWindow
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _overallHeight;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallHeight { get => _overallHeight; set => Set(v => _overallHeight = v, _overallHeight, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _overallWidth;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallWidth { get => _overallWidth; set => Set(v => _overallWidth = v, _overallWidth, value); }
		private Xbim.Ifc4.Interfaces.IfcWindowTypeEnum? _predefinedType;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.Interfaces.IfcWindowTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum? _partitioningType;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum? PartitioningType { get => _partitioningType; set => Set(v => _partitioningType = v, _partitioningType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedPartitioningType;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedPartitioningType { get => _userDefinedPartitioningType; set => Set(v => _userDefinedPartitioningType = v, _userDefinedPartitioningType, value); }
	}

	[ExpressType("IfcWindowType")]
	public partial class IfcWindowType : Xbim.Ifc4.ProductExtension.IfcBuildingElementType, IIfcWindowType
	{
		private Xbim.Ifc4.Interfaces.IfcWindowTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcWindowTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum _partitioningType;
		[EntityAttribute(11)]
		public Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum PartitioningType { get => _partitioningType; set => Set(v => _partitioningType = v, _partitioningType, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean? _parameterTakesPrecedence;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean? ParameterTakesPrecedence { get => _parameterTakesPrecedence; set => Set(v => _parameterTakesPrecedence = v, _parameterTakesPrecedence, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedPartitioningType;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedPartitioningType { get => _userDefinedPartitioningType; set => Set(v => _userDefinedPartitioningType = v, _userDefinedPartitioningType, value); }
	}
}
