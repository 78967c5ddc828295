// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of SharedBldgElements with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.SharedBldgElements
{
	[ExpressType("IfcColumnTypeEnum")]
	public enum IfcColumnTypeEnum { COLUMN, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCoveringTypeEnum")]
	public enum IfcCoveringTypeEnum { CEILING, FLOORING, CLADDING, ROOFING, INSULATION, MEMBRANE, SLEEVING, WRAPPING, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCurtainWallTypeEnum")]
	public enum IfcCurtainWallTypeEnum { USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorPanelOperationEnum")]
	public enum IfcDoorPanelOperationEnum { SWINGING, DOUBLE_ACTING, SLIDING, FOLDING, REVOLVING, ROLLINGUP, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorPanelPositionEnum")]
	public enum IfcDoorPanelPositionEnum { LEFT, MIDDLE, RIGHT, NOTDEFINED }

	[ExpressType("IfcDoorStyleConstructionEnum")]
	public enum IfcDoorStyleConstructionEnum { ALUMINIUM, HIGH_GRADE_STEEL, STEEL, WOOD, ALUMINIUM_WOOD, ALUMINIUM_PLASTIC, PLASTIC, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorStyleOperationEnum")]
	public enum IfcDoorStyleOperationEnum { SINGLE_SWING_LEFT, SINGLE_SWING_RIGHT, DOUBLE_DOOR_SINGLE_SWING, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT, DOUBLE_SWING_LEFT, DOUBLE_SWING_RIGHT, DOUBLE_DOOR_DOUBLE_SWING, SLIDING_TO_LEFT, SLIDING_TO_RIGHT, DOUBLE_DOOR_SLIDING, FOLDING_TO_LEFT, FOLDING_TO_RIGHT, DOUBLE_DOOR_FOLDING, REVOLVING, ROLLINGUP, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPlateTypeEnum")]
	public enum IfcPlateTypeEnum { CURTAIN_PANEL, SHEET, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcRailingTypeEnum")]
	public enum IfcRailingTypeEnum { HANDRAIL, GUARDRAIL, BALUSTRADE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcRampTypeEnum")]
	public enum IfcRampTypeEnum { STRAIGHT_RUN_RAMP, TWO_STRAIGHT_RUN_RAMP, QUARTER_TURN_RAMP, TWO_QUARTER_TURN_RAMP, HALF_TURN_RAMP, SPIRAL_RAMP, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcRoofTypeEnum")]
	public enum IfcRoofTypeEnum { FLAT_ROOF, SHED_ROOF, GABLE_ROOF, HIP_ROOF, HIPPED_GABLE_ROOF, GAMBREL_ROOF, MANSARD_ROOF, BARREL_ROOF, RAINBOW_ROOF, BUTTERFLY_ROOF, PAVILION_ROOF, DOME_ROOF, FREEFORM, NOTDEFINED }

	[ExpressType("IfcSlabTypeEnum")]
	public enum IfcSlabTypeEnum { FLOOR, ROOF, LANDING, BASESLAB, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcStairTypeEnum")]
	public enum IfcStairTypeEnum { STRAIGHT_RUN_STAIR, TWO_STRAIGHT_RUN_STAIR, QUARTER_WINDING_STAIR, QUARTER_TURN_STAIR, HALF_WINDING_STAIR, HALF_TURN_STAIR, TWO_QUARTER_WINDING_STAIR, TWO_QUARTER_TURN_STAIR, THREE_QUARTER_WINDING_STAIR, THREE_QUARTER_TURN_STAIR, SPIRAL_STAIR, DOUBLE_RETURN_STAIR, CURVED_RUN_STAIR, TWO_CURVED_RUN_STAIR, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcWallTypeEnum")]
	public enum IfcWallTypeEnum { STANDARD, POLYGONAL, SHEAR, ELEMENTEDWALL, PLUMBINGWALL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcWindowPanelOperationEnum")]
	public enum IfcWindowPanelOperationEnum { SIDEHUNGRIGHTHAND, SIDEHUNGLEFTHAND, TILTANDTURNRIGHTHAND, TILTANDTURNLEFTHAND, TOPHUNG, BOTTOMHUNG, PIVOTHORIZONTAL, PIVOTVERTICAL, SLIDINGHORIZONTAL, SLIDINGVERTICAL, REMOVABLECASEMENT, FIXEDCASEMENT, OTHEROPERATION, NOTDEFINED }

	[ExpressType("IfcWindowPanelPositionEnum")]
	public enum IfcWindowPanelPositionEnum { LEFT, MIDDLE, RIGHT, BOTTOM, TOP, NOTDEFINED }

	[ExpressType("IfcWindowStyleConstructionEnum")]
	public enum IfcWindowStyleConstructionEnum { ALUMINIUM, HIGH_GRADE_STEEL, STEEL, WOOD, ALUMINIUM_WOOD, PLASTIC, OTHER_CONSTRUCTION, NOTDEFINED }

	[ExpressType("IfcWindowStyleOperationEnum")]
	public enum IfcWindowStyleOperationEnum { SINGLE_PANEL, DOUBLE_PANEL_VERTICAL, DOUBLE_PANEL_HORIZONTAL, TRIPLE_PANEL_VERTICAL, TRIPLE_PANEL_BOTTOM, TRIPLE_PANEL_TOP, TRIPLE_PANEL_LEFT, TRIPLE_PANEL_RIGHT, TRIPLE_PANEL_HORIZONTAL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcBeam")]
	public partial class IfcBeam : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcBeam
	{
		Xbim.Ifc4.Interfaces.IfcBeamTypeEnum? IIfcBeam.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcBuildingElementProxy")]
	public partial class IfcBuildingElementProxy : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcBuildingElementProxy
	{
		/// <summary>
		/// As elsewhere in this stub, the getter reads the field directly, without the activation
		/// from the model that the real class performs before returning a value.
		/// </summary>
		private Xbim.Ifc2x3.ProductExtension.IfcElementCompositionEnum? _compositionType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.ProductExtension.IfcElementCompositionEnum? CompositionType { get => _compositionType; set => Set(v => _compositionType = v, _compositionType, value); }
		Xbim.Ifc4.Interfaces.IfcBuildingElementProxyTypeEnum? IIfcBuildingElementProxy.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcColumn")]
	public partial class IfcColumn : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcColumn
	{
		Xbim.Ifc4.Interfaces.IfcColumnTypeEnum? IIfcColumn.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcColumnType")]
	public partial class IfcColumnType : Xbim.Ifc2x3.ProductExtension.IfcBuildingElementType, Xbim.Ifc4.Interfaces.IIfcColumnType
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcColumnTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcColumnTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcColumnTypeEnum IIfcColumnType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcColumnTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcColumnTypeEnum>(value); }
	}

	[ExpressType("IfcCovering")]
	public partial class IfcCovering : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcCovering
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcCoveringTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcCoveringTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		[EntityAttribute(-1, inverseOf: "RelatedCoverings")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelCoversSpaces> CoversSpaces => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelCoversSpaces>(r => r.RelatedCoverings.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedCoverings")]
		public IEnumerable<Xbim.Ifc2x3.ProductExtension.IfcRelCoversBldgElements> Covers => Inverse<Xbim.Ifc2x3.ProductExtension.IfcRelCoversBldgElements>(r => r.RelatedCoverings.Contains(this));
		Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum? IIfcCovering.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum?>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcCoveringTypeEnum?>(value); }
		IEnumerable<IIfcRelCoversSpaces> IIfcCovering.CoversSpaces => CoversSpaces.OfType<IIfcRelCoversSpaces>();
		IEnumerable<IIfcRelCoversBldgElements> IIfcCovering.Covers => Covers.OfType<IIfcRelCoversBldgElements>();
	}

	[ExpressType("IfcCoveringType")]
	public partial class IfcCoveringType : Xbim.Ifc2x3.ProductExtension.IfcBuildingElementType, Xbim.Ifc4.Interfaces.IIfcCoveringType
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcCoveringTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcCoveringTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum IIfcCoveringType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcCoveringTypeEnum>(value); }
	}

	[ExpressType("IfcCurtainWall")]
	public partial class IfcCurtainWall : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcCurtainWall
	{
		Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum? IIfcCurtainWall.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcCurtainWallType")]
	public partial class IfcCurtainWallType : Xbim.Ifc2x3.ProductExtension.IfcBuildingElementType, Xbim.Ifc4.Interfaces.IIfcCurtainWallType
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcCurtainWallTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcCurtainWallTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum IIfcCurtainWallType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcCurtainWallTypeEnum>(value); }
	}

	[ExpressType("IfcDoor")]
	public partial class IfcDoor : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcDoor
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _overallHeight;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? OverallHeight { get => _overallHeight; set => Set(v => _overallHeight = v, _overallHeight, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _overallWidth;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? OverallWidth { get => _overallWidth; set => Set(v => _overallWidth = v, _overallWidth, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoor.OverallHeight { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(OverallHeight); set => OverallHeight = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoor.OverallWidth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(OverallWidth); set => OverallWidth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.Interfaces.IfcDoorTypeEnum? IIfcDoor.PredefinedType { get => default; set { } }
		Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum? IIfcDoor.OperationType { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcDoor.UserDefinedOperationType { get => default; set { } }
	}

	[ExpressType("IfcDoorLiningProperties")]
	public partial class IfcDoorLiningProperties : Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition, Xbim.Ifc4.Interfaces.IIfcDoorLiningProperties
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _liningDepth;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? LiningDepth { get => _liningDepth; set => Set(v => _liningDepth = v, _liningDepth, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _liningThickness;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? LiningThickness { get => _liningThickness; set => Set(v => _liningThickness = v, _liningThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _thresholdDepth;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? ThresholdDepth { get => _thresholdDepth; set => Set(v => _thresholdDepth = v, _thresholdDepth, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _thresholdThickness;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? ThresholdThickness { get => _thresholdThickness; set => Set(v => _thresholdThickness = v, _thresholdThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _transomThickness;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? TransomThickness { get => _transomThickness; set => Set(v => _transomThickness = v, _transomThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _transomOffset;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? TransomOffset { get => _transomOffset; set => Set(v => _transomOffset = v, _transomOffset, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _liningOffset;
		[EntityAttribute(11, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? LiningOffset { get => _liningOffset; set => Set(v => _liningOffset = v, _liningOffset, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? _thresholdOffset;
		[EntityAttribute(12, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure? ThresholdOffset { get => _thresholdOffset; set => Set(v => _thresholdOffset = v, _thresholdOffset, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _casingThickness;
		[EntityAttribute(13, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? CasingThickness { get => _casingThickness; set => Set(v => _casingThickness = v, _casingThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _casingDepth;
		[EntityAttribute(14, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? CasingDepth { get => _casingDepth; set => Set(v => _casingDepth = v, _casingDepth, value); }
		/// <summary>
		/// Typed as IPersistEntity here, but the schema and the real class type it as
		/// IfcShapeAspect. This stub therefore accepts any entity, while the real class accepts
		/// only a shape aspect.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(15, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoorLiningProperties.LiningDepth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(LiningDepth); set => LiningDepth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? IIfcDoorLiningProperties.LiningThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure?>(LiningThickness); set => LiningThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoorLiningProperties.ThresholdDepth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(ThresholdDepth); set => ThresholdDepth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? IIfcDoorLiningProperties.ThresholdThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure?>(ThresholdThickness); set => ThresholdThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? IIfcDoorLiningProperties.TransomThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure?>(TransomThickness); set => TransomThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcDoorLiningProperties.TransomOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(TransomOffset); set => TransomOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcDoorLiningProperties.LiningOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(LiningOffset); set => LiningOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcDoorLiningProperties.ThresholdOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure?>(ThresholdOffset); set => ThresholdOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoorLiningProperties.CasingThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(CasingThickness); set => CasingThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoorLiningProperties.CasingDepth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(CasingDepth); set => CasingDepth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		IPersistEntity IIfcDoorLiningProperties.ShapeAspectStyle { get => Cross.To<IPersistEntity>(ShapeAspectStyle); set => ShapeAspectStyle = Cross.To<IPersistEntity>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcDoorLiningProperties.LiningToPanelOffsetX { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcDoorLiningProperties.LiningToPanelOffsetY { get => default; set { } }
	}

	[ExpressType("IfcDoorPanelProperties")]
	public partial class IfcDoorPanelProperties : Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition, Xbim.Ifc4.Interfaces.IIfcDoorPanelProperties
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _panelDepth;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? PanelDepth { get => _panelDepth; set => Set(v => _panelDepth = v, _panelDepth, value); }
		private Xbim.Ifc2x3.SharedBldgElements.IfcDoorPanelOperationEnum _panelOperation;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcDoorPanelOperationEnum PanelOperation { get => _panelOperation; set => Set(v => _panelOperation = v, _panelOperation, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? _panelWidth;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? PanelWidth { get => _panelWidth; set => Set(v => _panelWidth = v, _panelWidth, value); }
		private Xbim.Ifc2x3.SharedBldgElements.IfcDoorPanelPositionEnum _panelPosition;
		[EntityAttribute(8)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcDoorPanelPositionEnum PanelPosition { get => _panelPosition; set => Set(v => _panelPosition = v, _panelPosition, value); }
		/// <summary>
		/// Typed as IPersistEntity rather than IfcShapeAspect, as in the lining properties above,
		/// so any entity can be stored.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(9, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcDoorPanelProperties.PanelDepth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(PanelDepth); set => PanelDepth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum IIfcDoorPanelProperties.PanelOperation { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum>(PanelOperation); set => PanelOperation = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcDoorPanelOperationEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? IIfcDoorPanelProperties.PanelWidth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure?>(PanelWidth); set => PanelWidth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure?>(value); }
		Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum IIfcDoorPanelProperties.PanelPosition { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum>(PanelPosition); set => PanelPosition = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcDoorPanelPositionEnum>(value); }
		IPersistEntity IIfcDoorPanelProperties.ShapeAspectStyle { get => Cross.To<IPersistEntity>(ShapeAspectStyle); set => ShapeAspectStyle = Cross.To<IPersistEntity>(value); }
	}

	[ExpressType("IfcDoorStyle")]
	public partial class IfcDoorStyle : Xbim.Ifc2x3.Kernel.IfcTypeProduct, Xbim.Ifc4.Interfaces.IIfcDoorStyle
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcDoorStyleOperationEnum _operationType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcDoorStyleOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc2x3.SharedBldgElements.IfcDoorStyleConstructionEnum _constructionType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcDoorStyleConstructionEnum ConstructionType { get => _constructionType; set => Set(v => _constructionType = v, _constructionType, value); }
		private bool _parameterTakesPrecedence;
		[EntityAttribute(11)]
		public bool ParameterTakesPrecedence { get => _parameterTakesPrecedence; set => Set(v => _parameterTakesPrecedence = v, _parameterTakesPrecedence, value); }
		private bool _sizeable;
		[EntityAttribute(12)]
		public bool Sizeable { get => _sizeable; set => Set(v => _sizeable = v, _sizeable, value); }
		Xbim.Ifc4.Interfaces.IfcDoorStyleOperationEnum IIfcDoorStyle.OperationType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDoorStyleOperationEnum>(OperationType); set => OperationType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcDoorStyleOperationEnum>(value); }
		Xbim.Ifc4.Interfaces.IfcDoorStyleConstructionEnum IIfcDoorStyle.ConstructionType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDoorStyleConstructionEnum>(ConstructionType); set => ConstructionType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcDoorStyleConstructionEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcDoorStyle.ParameterTakesPrecedence { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(ParameterTakesPrecedence); set => ParameterTakesPrecedence = Cross.To<bool>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcDoorStyle.Sizeable { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(Sizeable); set => Sizeable = Cross.To<bool>(value); }
	}

	[ExpressType("IfcMember")]
	public partial class IfcMember : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcMember
	{
		Xbim.Ifc4.Interfaces.IfcMemberTypeEnum? IIfcMember.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcPlate")]
	public partial class IfcPlate : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcPlate
	{
		Xbim.Ifc4.Interfaces.IfcPlateTypeEnum? IIfcPlate.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcPlateType")]
	public partial class IfcPlateType : Xbim.Ifc2x3.ProductExtension.IfcBuildingElementType, Xbim.Ifc4.Interfaces.IIfcPlateType
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcPlateTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcPlateTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcPlateTypeEnum IIfcPlateType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcPlateTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcPlateTypeEnum>(value); }
	}

	[ExpressType("IfcRailing")]
	public partial class IfcRailing : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcRailing
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcRailingTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcRailingTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcRailingTypeEnum? IIfcRailing.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcRailingTypeEnum?>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcRailingTypeEnum?>(value); }
	}

	[ExpressType("IfcRamp")]
	public partial class IfcRamp : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcRamp
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcRampTypeEnum _shapeType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcRampTypeEnum ShapeType { get => _shapeType; set => Set(v => _shapeType = v, _shapeType, value); }
		Xbim.Ifc4.Interfaces.IfcRampTypeEnum? IIfcRamp.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcRampFlight")]
	public partial class IfcRampFlight : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcRampFlight
	{
		Xbim.Ifc4.Interfaces.IfcRampFlightTypeEnum? IIfcRampFlight.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcRoof")]
	public partial class IfcRoof : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcRoof
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcRoofTypeEnum _shapeType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcRoofTypeEnum ShapeType { get => _shapeType; set => Set(v => _shapeType = v, _shapeType, value); }
		Xbim.Ifc4.Interfaces.IfcRoofTypeEnum? IIfcRoof.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcSlab")]
	public partial class IfcSlab : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcSlab
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcSlabTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcSlabTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcSlabTypeEnum? IIfcSlab.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcSlabTypeEnum?>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcSlabTypeEnum?>(value); }
	}

	[ExpressType("IfcSlabType")]
	public partial class IfcSlabType : Xbim.Ifc2x3.ProductExtension.IfcBuildingElementType, Xbim.Ifc4.Interfaces.IIfcSlabType
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcSlabTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcSlabTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcSlabTypeEnum IIfcSlabType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcSlabTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcSlabTypeEnum>(value); }
	}

	[ExpressType("IfcStair")]
	public partial class IfcStair : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcStair
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcStairTypeEnum _shapeType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcStairTypeEnum ShapeType { get => _shapeType; set => Set(v => _shapeType = v, _shapeType, value); }
		Xbim.Ifc4.Interfaces.IfcStairTypeEnum? IIfcStair.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcStairFlight")]
	public partial class IfcStairFlight : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcStairFlight
	{
		/// <summary>
		/// Held as double? here, where the schema declares the riser and tread counts as INTEGER
		/// and the real class stores a whole number, so this stub also accepts fractional counts.
		/// </summary>
		private double? _numberOfRiser;
		[EntityAttribute(9, true)]
		public double? NumberOfRiser { get => _numberOfRiser; set => Set(v => _numberOfRiser = v, _numberOfRiser, value); }
		private double? _numberOfTreads;
		[EntityAttribute(10, true)]
		public double? NumberOfTreads { get => _numberOfTreads; set => Set(v => _numberOfTreads = v, _numberOfTreads, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _riserHeight;
		[EntityAttribute(11, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? RiserHeight { get => _riserHeight; set => Set(v => _riserHeight = v, _riserHeight, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _treadLength;
		[EntityAttribute(12, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? TreadLength { get => _treadLength; set => Set(v => _treadLength = v, _treadLength, value); }
		Xbim.Ifc4.MeasureResource.IfcInteger? IIfcStairFlight.NumberOfRisers { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcInteger? IIfcStairFlight.NumberOfTreads { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcInteger?>(NumberOfTreads); set => NumberOfTreads = Cross.To<double?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcStairFlight.RiserHeight { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(RiserHeight); set => RiserHeight = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcStairFlight.TreadLength { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(TreadLength); set => TreadLength = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.Interfaces.IfcStairFlightTypeEnum? IIfcStairFlight.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcWall")]
	public partial class IfcWall : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcWall
	{
		Xbim.Ifc4.Interfaces.IfcWallTypeEnum? IIfcWall.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcWallStandardCase")]
	public partial class IfcWallStandardCase : Xbim.Ifc2x3.SharedBldgElements.IfcWall, Xbim.Ifc4.Interfaces.IIfcWallStandardCase
	{
	}

	[ExpressType("IfcWallType")]
	public partial class IfcWallType : Xbim.Ifc2x3.ProductExtension.IfcBuildingElementType, Xbim.Ifc4.Interfaces.IIfcWallType
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcWallTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcWallTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcWallTypeEnum IIfcWallType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcWallTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcWallTypeEnum>(value); }
	}

	[ExpressType("IfcWindow")]
	public partial class IfcWindow : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcWindow
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _overallHeight;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? OverallHeight { get => _overallHeight; set => Set(v => _overallHeight = v, _overallHeight, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _overallWidth;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? OverallWidth { get => _overallWidth; set => Set(v => _overallWidth = v, _overallWidth, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcWindow.OverallHeight { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(OverallHeight); set => OverallHeight = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcWindow.OverallWidth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(OverallWidth); set => OverallWidth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.Interfaces.IfcWindowTypeEnum? IIfcWindow.PredefinedType { get => default; set { } }
		Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum? IIfcWindow.PartitioningType { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcWindow.UserDefinedPartitioningType { get => default; set { } }
	}

	[ExpressType("IfcWindowLiningProperties")]
	public partial class IfcWindowLiningProperties : Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition, Xbim.Ifc4.Interfaces.IIfcWindowLiningProperties
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _liningDepth;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? LiningDepth { get => _liningDepth; set => Set(v => _liningDepth = v, _liningDepth, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _liningThickness;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? LiningThickness { get => _liningThickness; set => Set(v => _liningThickness = v, _liningThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _transomThickness;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? TransomThickness { get => _transomThickness; set => Set(v => _transomThickness = v, _transomThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _mullionThickness;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? MullionThickness { get => _mullionThickness; set => Set(v => _mullionThickness = v, _mullionThickness, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? _firstTransomOffset;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? FirstTransomOffset { get => _firstTransomOffset; set => Set(v => _firstTransomOffset = v, _firstTransomOffset, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? _secondTransomOffset;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? SecondTransomOffset { get => _secondTransomOffset; set => Set(v => _secondTransomOffset = v, _secondTransomOffset, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? _firstMullionOffset;
		[EntityAttribute(11, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? FirstMullionOffset { get => _firstMullionOffset; set => Set(v => _firstMullionOffset = v, _firstMullionOffset, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? _secondMullionOffset;
		[EntityAttribute(12, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure? SecondMullionOffset { get => _secondMullionOffset; set => Set(v => _secondMullionOffset = v, _secondMullionOffset, value); }
		/// <summary>
		/// Typed as IPersistEntity rather than IfcShapeAspect, unlike the real class, so the stub
		/// stores any entity it is given.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(13, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcWindowLiningProperties.LiningDepth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(LiningDepth); set => LiningDepth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? IIfcWindowLiningProperties.LiningThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure?>(LiningThickness); set => LiningThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? IIfcWindowLiningProperties.TransomThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure?>(TransomThickness); set => TransomThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? IIfcWindowLiningProperties.MullionThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure?>(MullionThickness); set => MullionThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? IIfcWindowLiningProperties.FirstTransomOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure?>(FirstTransomOffset); set => FirstTransomOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? IIfcWindowLiningProperties.SecondTransomOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure?>(SecondTransomOffset); set => SecondTransomOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? IIfcWindowLiningProperties.FirstMullionOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure?>(FirstMullionOffset); set => FirstMullionOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? IIfcWindowLiningProperties.SecondMullionOffset { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure?>(SecondMullionOffset); set => SecondMullionOffset = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcNormalisedRatioMeasure?>(value); }
		IPersistEntity IIfcWindowLiningProperties.ShapeAspectStyle { get => Cross.To<IPersistEntity>(ShapeAspectStyle); set => ShapeAspectStyle = Cross.To<IPersistEntity>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcWindowLiningProperties.LiningOffset { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcWindowLiningProperties.LiningToPanelOffsetX { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? IIfcWindowLiningProperties.LiningToPanelOffsetY { get => default; set { } }
	}

	[ExpressType("IfcWindowPanelProperties")]
	public partial class IfcWindowPanelProperties : Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition, Xbim.Ifc4.Interfaces.IIfcWindowPanelProperties
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcWindowPanelOperationEnum _operationType;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcWindowPanelOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private Xbim.Ifc2x3.SharedBldgElements.IfcWindowPanelPositionEnum _panelPosition;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcWindowPanelPositionEnum PanelPosition { get => _panelPosition; set => Set(v => _panelPosition = v, _panelPosition, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _frameDepth;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? FrameDepth { get => _frameDepth; set => Set(v => _frameDepth = v, _frameDepth, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? _frameThickness;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure? FrameThickness { get => _frameThickness; set => Set(v => _frameThickness = v, _frameThickness, value); }
		/// <summary>
		/// Typed as IPersistEntity rather than the schema's IfcShapeAspect, so any entity can be
		/// stored here.
		/// </summary>
		private IPersistEntity _shapeAspectStyle;
		[EntityAttribute(9, true)]
		public IPersistEntity ShapeAspectStyle { get => _shapeAspectStyle; set => Set(v => _shapeAspectStyle = v, _shapeAspectStyle, value); }
		Xbim.Ifc4.Interfaces.IfcWindowPanelOperationEnum IIfcWindowPanelProperties.OperationType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcWindowPanelOperationEnum>(OperationType); set => OperationType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcWindowPanelOperationEnum>(value); }
		Xbim.Ifc4.Interfaces.IfcWindowPanelPositionEnum IIfcWindowPanelProperties.PanelPosition { get => Cross.To<Xbim.Ifc4.Interfaces.IfcWindowPanelPositionEnum>(PanelPosition); set => PanelPosition = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcWindowPanelPositionEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcWindowPanelProperties.FrameDepth { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(FrameDepth); set => FrameDepth = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? IIfcWindowPanelProperties.FrameThickness { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure?>(FrameThickness); set => FrameThickness = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure?>(value); }
		IPersistEntity IIfcWindowPanelProperties.ShapeAspectStyle { get => Cross.To<IPersistEntity>(ShapeAspectStyle); set => ShapeAspectStyle = Cross.To<IPersistEntity>(value); }
	}

	[ExpressType("IfcWindowStyle")]
	public partial class IfcWindowStyle : Xbim.Ifc2x3.Kernel.IfcTypeProduct, Xbim.Ifc4.Interfaces.IIfcWindowStyle
	{
		private Xbim.Ifc2x3.SharedBldgElements.IfcWindowStyleConstructionEnum _constructionType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcWindowStyleConstructionEnum ConstructionType { get => _constructionType; set => Set(v => _constructionType = v, _constructionType, value); }
		private Xbim.Ifc2x3.SharedBldgElements.IfcWindowStyleOperationEnum _operationType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.SharedBldgElements.IfcWindowStyleOperationEnum OperationType { get => _operationType; set => Set(v => _operationType = v, _operationType, value); }
		private bool _parameterTakesPrecedence;
		[EntityAttribute(11)]
		public bool ParameterTakesPrecedence { get => _parameterTakesPrecedence; set => Set(v => _parameterTakesPrecedence = v, _parameterTakesPrecedence, value); }
		private bool _sizeable;
		[EntityAttribute(12)]
		public bool Sizeable { get => _sizeable; set => Set(v => _sizeable = v, _sizeable, value); }
		Xbim.Ifc4.Interfaces.IfcWindowStyleConstructionEnum IIfcWindowStyle.ConstructionType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcWindowStyleConstructionEnum>(ConstructionType); set => ConstructionType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcWindowStyleConstructionEnum>(value); }
		Xbim.Ifc4.Interfaces.IfcWindowStyleOperationEnum IIfcWindowStyle.OperationType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcWindowStyleOperationEnum>(OperationType); set => OperationType = Cross.To<Xbim.Ifc2x3.SharedBldgElements.IfcWindowStyleOperationEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcWindowStyle.ParameterTakesPrecedence { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(ParameterTakesPrecedence); set => ParameterTakesPrecedence = Cross.To<bool>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcWindowStyle.Sizeable { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(Sizeable); set => Sizeable = Cross.To<bool>(value); }
	}
}
