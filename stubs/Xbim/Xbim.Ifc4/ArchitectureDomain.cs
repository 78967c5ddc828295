// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of ArchitectureDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.ArchitectureDomain
{
	[ExpressType("IfcDoorLiningProperties")]
	public partial class IfcDoorLiningProperties : Xbim.Ifc4.Kernel.IfcPreDefinedPropertySet, IIfcDoorLiningProperties
	{
		/// <summary>
		/// Getters in this stub return the field directly. The generated Xbim.Ifc4 getters first
		/// call Activate() when the entity is not yet activated, so there the values are read in on
		/// demand.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _liningDepth;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? LiningDepth { get => _liningDepth; set => Set(v => _liningDepth = v, _liningDepth, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? _liningThickness;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? LiningThickness { get => _liningThickness; set => Set(v => _liningThickness = v, _liningThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _thresholdDepth;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? ThresholdDepth { get => _thresholdDepth; set => Set(v => _thresholdDepth = v, _thresholdDepth, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? _thresholdThickness;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? ThresholdThickness { get => _thresholdThickness; set => Set(v => _thresholdThickness = v, _thresholdThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? _transomThickness;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? TransomThickness { get => _transomThickness; set => Set(v => _transomThickness = v, _transomThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _transomOffset;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? TransomOffset { get => _transomOffset; set => Set(v => _transomOffset = v, _transomOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _liningOffset;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningOffset { get => _liningOffset; set => Set(v => _liningOffset = v, _liningOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _thresholdOffset;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ThresholdOffset { get => _thresholdOffset; set => Set(v => _thresholdOffset = v, _thresholdOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _casingThickness;
		[EntityAttribute(13, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? CasingThickness { get => _casingThickness; set => Set(v => _casingThickness = v, _casingThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _casingDepth;
		[EntityAttribute(14, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? CasingDepth { get => _casingDepth; set => Set(v => _casingDepth = v, _casingDepth, value); }
		/// <summary>
		/// Typed IPersistEntity, so any entity is accepted. In Xbim.Ifc4 this attribute is an
		/// IfcShapeAspect.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(15, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _liningToPanelOffsetX;
		[EntityAttribute(16, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetX { get => _liningToPanelOffsetX; set => Set(v => _liningToPanelOffsetX = v, _liningToPanelOffsetX, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _liningToPanelOffsetY;
		[EntityAttribute(17, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetY { get => _liningToPanelOffsetY; set => Set(v => _liningToPanelOffsetY = v, _liningToPanelOffsetY, value); }
	}

	[ExpressType("IfcDoorPanelProperties")]
	public partial class IfcDoorPanelProperties : Xbim.Ifc4.Kernel.IfcPreDefinedPropertySet, IIfcDoorPanelProperties
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _panelDepth;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? PanelDepth { get => _panelDepth; set => Set(v => _panelDepth = v, _panelDepth, value); }
		private Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum _panelOperation;
		[EntityAttribute(6)]
		public Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum PanelOperation { get => _panelOperation; set => Set(v => _panelOperation = v, _panelOperation, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _panelWidth;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? PanelWidth { get => _panelWidth; set => Set(v => _panelWidth = v, _panelWidth, value); }
		private Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum _panelPosition;
		[EntityAttribute(8)]
		public Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum PanelPosition { get => _panelPosition; set => Set(v => _panelPosition = v, _panelPosition, value); }
		/// <summary>
		/// As in the lining properties, the real type is IfcShapeAspect, not any IPersistEntity.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(9, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
	}

	[ExpressType("IfcDoorStyle")]
	public partial class IfcDoorStyle : Xbim.Ifc4.Kernel.IfcTypeProduct, IIfcDoorStyle
	{
		private Xbim.Ifc4.Interfaces.IfcDoorStyleOperationEnum _operationType;
		[EntityAttribute(9)]
		public Xbim.Ifc4.Interfaces.IfcDoorStyleOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc4.Interfaces.IfcDoorStyleConstructionEnum _constructionType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcDoorStyleConstructionEnum ConstructionType { get => _constructionType; set => Set(v => _constructionType = v, _constructionType, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _parameterTakesPrecedence;
		[EntityAttribute(11)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean ParameterTakesPrecedence { get => _parameterTakesPrecedence; set => Set(v => _parameterTakesPrecedence = v, _parameterTakesPrecedence, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _sizeable;
		[EntityAttribute(12)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean Sizeable { get => _sizeable; set => Set(v => _sizeable = v, _sizeable, value); }
	}

	[ExpressType("IfcWindowLiningProperties")]
	public partial class IfcWindowLiningProperties : Xbim.Ifc4.Kernel.IfcPreDefinedPropertySet, IIfcWindowLiningProperties
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _liningDepth;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? LiningDepth { get => _liningDepth; set => Set(v => _liningDepth = v, _liningDepth, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? _liningThickness;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? LiningThickness { get => _liningThickness; set => Set(v => _liningThickness = v, _liningThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? _transomThickness;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? TransomThickness { get => _transomThickness; set => Set(v => _transomThickness = v, _transomThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? _mullionThickness;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? MullionThickness { get => _mullionThickness; set => Set(v => _mullionThickness = v, _mullionThickness, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _firstTransomOffset;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? FirstTransomOffset { get => _firstTransomOffset; set => Set(v => _firstTransomOffset = v, _firstTransomOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _secondTransomOffset;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? SecondTransomOffset { get => _secondTransomOffset; set => Set(v => _secondTransomOffset = v, _secondTransomOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _firstMullionOffset;
		[EntityAttribute(11, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? FirstMullionOffset { get => _firstMullionOffset; set => Set(v => _firstMullionOffset = v, _firstMullionOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? _secondMullionOffset;
		[EntityAttribute(12, true)]
		public Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? SecondMullionOffset { get => _secondMullionOffset; set => Set(v => _secondMullionOffset = v, _secondMullionOffset, value); }
		/// <summary>
		/// In Xbim.Ifc4 this is typed IfcShapeAspect rather than any IPersistEntity.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(13, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _liningOffset;
		[EntityAttribute(14, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningOffset { get => _liningOffset; set => Set(v => _liningOffset = v, _liningOffset, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _liningToPanelOffsetX;
		[EntityAttribute(15, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetX { get => _liningToPanelOffsetX; set => Set(v => _liningToPanelOffsetX = v, _liningToPanelOffsetX, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure? _liningToPanelOffsetY;
		[EntityAttribute(16, true)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetY { get => _liningToPanelOffsetY; set => Set(v => _liningToPanelOffsetY = v, _liningToPanelOffsetY, value); }
	}

	[ExpressType("IfcWindowPanelProperties")]
	public partial class IfcWindowPanelProperties : Xbim.Ifc4.Kernel.IfcPreDefinedPropertySet, IIfcWindowPanelProperties
	{
		private Xbim.Ifc4.Interfaces.IfcWindowPanelOperationEnum _operationType;
		[EntityAttribute(5)]
		public Xbim.Ifc4.Interfaces.IfcWindowPanelOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc4.Interfaces.IfcWindowPanelPositionEnum _panelPosition;
		[EntityAttribute(6)]
		public Xbim.Ifc4.Interfaces.IfcWindowPanelPositionEnum PanelPosition { get => _panelPosition; set => Set(v => _panelPosition = v, _panelPosition, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _frameDepth;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? FrameDepth { get => _frameDepth; set => Set(v => _frameDepth = v, _frameDepth, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? _frameThickness;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? FrameThickness { get => _frameThickness; set => Set(v => _frameThickness = v, _frameThickness, value); }
		/// <summary>
		/// The real attribute is an IfcShapeAspect, where this stub takes any IPersistEntity.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(9, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
	}

	[ExpressType("IfcWindowStyle")]
	public partial class IfcWindowStyle : Xbim.Ifc4.Kernel.IfcTypeProduct, IIfcWindowStyle
	{
		private Xbim.Ifc4.Interfaces.IfcWindowStyleConstructionEnum _constructionType;
		[EntityAttribute(9)]
		public Xbim.Ifc4.Interfaces.IfcWindowStyleConstructionEnum ConstructionType { get => _constructionType; set => Set(v => _constructionType = v, _constructionType, value); }
		private Xbim.Ifc4.Interfaces.IfcWindowStyleOperationEnum _operationType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcWindowStyleOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _parameterTakesPrecedence;
		[EntityAttribute(11)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean ParameterTakesPrecedence { get => _parameterTakesPrecedence; set => Set(v => _parameterTakesPrecedence = v, _parameterTakesPrecedence, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _sizeable;
		[EntityAttribute(12)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean Sizeable { get => _sizeable; set => Set(v => _sizeable = v, _sizeable, value); }
	}
}
