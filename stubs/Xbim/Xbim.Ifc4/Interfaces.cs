// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of Interfaces with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.Interfaces
{
	[ExpressType("IfcAddressTypeEnum")]
	public enum IfcAddressTypeEnum { OFFICE, SITE, HOME, DISTRIBUTIONPOINT, USERDEFINED }

	[ExpressType("IfcBSplineCurveForm")]
	public enum IfcBSplineCurveForm { POLYLINE_FORM, CIRCULAR_ARC, ELLIPTIC_ARC, PARABOLIC_ARC, HYPERBOLIC_ARC, UNSPECIFIED }

	[ExpressType("IfcBeamTypeEnum")]
	public enum IfcBeamTypeEnum { BEAM, JOIST, HOLLOWCORE, LINTEL, SPANDREL, T_BEAM, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcBooleanOperator")]
	public enum IfcBooleanOperator { UNION, INTERSECTION, DIFFERENCE }

	[ExpressType("IfcBuildingElementProxyTypeEnum")]
	public enum IfcBuildingElementProxyTypeEnum { COMPLEX, ELEMENT, PARTIAL, PROVISIONFORVOID, PROVISIONFORSPACE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCableCarrierFittingTypeEnum")]
	public enum IfcCableCarrierFittingTypeEnum { BEND, CROSS, REDUCER, TEE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCableCarrierSegmentTypeEnum")]
	public enum IfcCableCarrierSegmentTypeEnum { CABLELADDERSEGMENT, CABLETRAYSEGMENT, CABLETRUNKINGSEGMENT, CONDUITSEGMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCableSegmentTypeEnum")]
	public enum IfcCableSegmentTypeEnum { BUSBARSEGMENT, CABLESEGMENT, CONDUCTORSEGMENT, CORESEGMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcChangeActionEnum")]
	public enum IfcChangeActionEnum { NOCHANGE, MODIFIED, ADDED, DELETED, NOTDEFINED }

	[ExpressType("IfcColumnTypeEnum")]
	public enum IfcColumnTypeEnum { COLUMN, PILASTER, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCoveringTypeEnum")]
	public enum IfcCoveringTypeEnum { CEILING, FLOORING, CLADDING, ROOFING, MOLDING, SKIRTINGBOARD, INSULATION, MEMBRANE, SLEEVING, WRAPPING, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCurtainWallTypeEnum")]
	public enum IfcCurtainWallTypeEnum { USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCurveInterpolationEnum")]
	public enum IfcCurveInterpolationEnum { LINEAR, LOG_LINEAR, LOG_LOG, NOTDEFINED }

	[ExpressType("IfcDerivedUnitEnum")]
	public enum IfcDerivedUnitEnum { ANGULARVELOCITYUNIT, AREADENSITYUNIT, COMPOUNDPLANEANGLEUNIT, DYNAMICVISCOSITYUNIT, HEATFLUXDENSITYUNIT, INTEGERCOUNTRATEUNIT, ISOTHERMALMOISTURECAPACITYUNIT, KINEMATICVISCOSITYUNIT, LINEARVELOCITYUNIT, MASSDENSITYUNIT, MASSFLOWRATEUNIT, MOISTUREDIFFUSIVITYUNIT, MOLECULARWEIGHTUNIT, SPECIFICHEATCAPACITYUNIT, THERMALADMITTANCEUNIT, THERMALCONDUCTANCEUNIT, THERMALRESISTANCEUNIT, THERMALTRANSMITTANCEUNIT, VAPORPERMEABILITYUNIT, VOLUMETRICFLOWRATEUNIT, ROTATIONALFREQUENCYUNIT, TORQUEUNIT, MOMENTOFINERTIAUNIT, LINEARMOMENTUNIT, LINEARFORCEUNIT, PLANARFORCEUNIT, MODULUSOFELASTICITYUNIT, SHEARMODULUSUNIT, LINEARSTIFFNESSUNIT, ROTATIONALSTIFFNESSUNIT, MODULUSOFSUBGRADEREACTIONUNIT, ACCELERATIONUNIT, CURVATUREUNIT, HEATINGVALUEUNIT, IONCONCENTRATIONUNIT, LUMINOUSINTENSITYDISTRIBUTIONUNIT, MASSPERLENGTHUNIT, MODULUSOFLINEARSUBGRADEREACTIONUNIT, MODULUSOFROTATIONALSUBGRADEREACTIONUNIT, PHUNIT, ROTATIONALMASSUNIT, SECTIONAREAINTEGRALUNIT, SECTIONMODULUSUNIT, SOUNDPOWERLEVELUNIT, SOUNDPOWERUNIT, SOUNDPRESSURELEVELUNIT, SOUNDPRESSUREUNIT, TEMPERATUREGRADIENTUNIT, TEMPERATURERATEOFCHANGEUNIT, THERMALEXPANSIONCOEFFICIENTUNIT, WARPINGCONSTANTUNIT, WARPINGMOMENTUNIT, USERDEFINED }

	[ExpressType("IfcDirectionSenseEnum")]
	public enum IfcDirectionSenseEnum { POSITIVE, NEGATIVE }

	[ExpressType("IfcDiscreteAccessoryTypeEnum")]
	public enum IfcDiscreteAccessoryTypeEnum { ANCHORPLATE, BRACKET, SHOE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDistributionPortTypeEnum")]
	public enum IfcDistributionPortTypeEnum { CABLE, CABLECARRIER, DUCT, PIPE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDistributionSystemEnum")]
	public enum IfcDistributionSystemEnum { AIRCONDITIONING, AUDIOVISUAL, CHEMICAL, CHILLEDWATER, COMMUNICATION, COMPRESSEDAIR, CONDENSERWATER, CONTROL, CONVEYING, DATA, DISPOSAL, DOMESTICCOLDWATER, DOMESTICHOTWATER, DRAINAGE, EARTHING, ELECTRICAL, ELECTROACOUSTIC, EXHAUST, FIREPROTECTION, FUEL, GAS, HAZARDOUS, HEATING, LIGHTING, LIGHTNINGPROTECTION, MUNICIPALSOLIDWASTE, OIL, OPERATIONAL, POWERGENERATION, RAINWATER, REFRIGERATION, SECURITY, SEWAGE, SIGNAL, STORMWATER, TELEPHONE, TV, VACUUM, VENT, VENTILATION, WASTEWATER, WATERSUPPLY, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorPanelOperationEnum")]
	public enum IfcDoorPanelOperationEnum { SWINGING, DOUBLE_ACTING, SLIDING, FOLDING, REVOLVING, ROLLINGUP, FIXEDPANEL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorPanelPositionEnum")]
	public enum IfcDoorPanelPositionEnum { LEFT, MIDDLE, RIGHT, NOTDEFINED }

	[ExpressType("IfcDoorStyleConstructionEnum")]
	public enum IfcDoorStyleConstructionEnum { ALUMINIUM, HIGH_GRADE_STEEL, STEEL, WOOD, ALUMINIUM_WOOD, ALUMINIUM_PLASTIC, PLASTIC, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorStyleOperationEnum")]
	public enum IfcDoorStyleOperationEnum { SINGLE_SWING_LEFT, SINGLE_SWING_RIGHT, DOUBLE_DOOR_SINGLE_SWING, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT, DOUBLE_SWING_LEFT, DOUBLE_SWING_RIGHT, DOUBLE_DOOR_DOUBLE_SWING, SLIDING_TO_LEFT, SLIDING_TO_RIGHT, DOUBLE_DOOR_SLIDING, FOLDING_TO_LEFT, FOLDING_TO_RIGHT, DOUBLE_DOOR_FOLDING, REVOLVING, ROLLINGUP, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorTypeEnum")]
	public enum IfcDoorTypeEnum { DOOR, GATE, TRAPDOOR, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDoorTypeOperationEnum")]
	public enum IfcDoorTypeOperationEnum { SINGLE_SWING_LEFT, SINGLE_SWING_RIGHT, DOUBLE_DOOR_SINGLE_SWING, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_LEFT, DOUBLE_DOOR_SINGLE_SWING_OPPOSITE_RIGHT, DOUBLE_SWING_LEFT, DOUBLE_SWING_RIGHT, DOUBLE_DOOR_DOUBLE_SWING, SLIDING_TO_LEFT, SLIDING_TO_RIGHT, DOUBLE_DOOR_SLIDING, FOLDING_TO_LEFT, FOLDING_TO_RIGHT, DOUBLE_DOOR_FOLDING, REVOLVING, ROLLINGUP, SWING_FIXED_LEFT, SWING_FIXED_RIGHT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDuctFittingTypeEnum")]
	public enum IfcDuctFittingTypeEnum { BEND, CONNECTOR, ENTRY, EXIT, JUNCTION, OBSTRUCTION, TRANSITION, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDuctSegmentTypeEnum")]
	public enum IfcDuctSegmentTypeEnum { RIGIDSEGMENT, FLEXIBLESEGMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElectricApplianceTypeEnum")]
	public enum IfcElectricApplianceTypeEnum { DISHWASHER, ELECTRICCOOKER, FREESTANDINGELECTRICHEATER, FREESTANDINGFAN, FREESTANDINGWATERHEATER, FREESTANDINGWATERCOOLER, FREEZER, FRIDGE_FREEZER, HANDDRYER, KITCHENMACHINE, MICROWAVE, PHOTOCOPIER, REFRIGERATOR, TUMBLEDRYER, VENDINGMACHINE, WASHINGMACHINE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElectricMotorTypeEnum")]
	public enum IfcElectricMotorTypeEnum { DC, INDUCTION, POLYPHASE, RELUCTANCESYNCHRONOUS, SYNCHRONOUS, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElementCompositionEnum")]
	public enum IfcElementCompositionEnum { COMPLEX, ELEMENT, PARTIAL }

	[ExpressType("IfcFlowDirectionEnum")]
	public enum IfcFlowDirectionEnum { SOURCE, SINK, SOURCEANDSINK, NOTDEFINED }

	[ExpressType("IfcFootingTypeEnum")]
	public enum IfcFootingTypeEnum { CAISSON_FOUNDATION, FOOTING_BEAM, PAD_FOOTING, PILE_CAP, STRIP_FOOTING, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcGeometricProjectionEnum")]
	public enum IfcGeometricProjectionEnum { GRAPH_VIEW, SKETCH_VIEW, MODEL_VIEW, PLAN_VIEW, REFLECTED_PLAN_VIEW, SECTION_VIEW, ELEVATION_VIEW, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcGridTypeEnum")]
	public enum IfcGridTypeEnum { RECTANGULAR, RADIAL, TRIANGULAR, IRREGULAR, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcInternalOrExternalEnum")]
	public enum IfcInternalOrExternalEnum { INTERNAL, EXTERNAL, EXTERNAL_EARTH, EXTERNAL_WATER, EXTERNAL_FIRE, NOTDEFINED }

	[ExpressType("IfcLampTypeEnum")]
	public enum IfcLampTypeEnum { COMPACTFLUORESCENT, FLUORESCENT, HALOGEN, HIGHPRESSUREMERCURY, HIGHPRESSURESODIUM, LED, METALHALIDE, OLED, TUNGSTENFILAMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcLayerSetDirectionEnum")]
	public enum IfcLayerSetDirectionEnum { AXIS1, AXIS2, AXIS3 }

	[ExpressType("IfcLightFixtureTypeEnum")]
	public enum IfcLightFixtureTypeEnum { POINTSOURCE, DIRECTIONSOURCE, SECURITYLIGHTING, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcMemberTypeEnum")]
	public enum IfcMemberTypeEnum { BRACE, CHORD, COLLAR, MEMBER, MULLION, PLATE, POST, PURLIN, RAFTER, STRINGER, STRUT, STUD, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcObjectTypeEnum")]
	public enum IfcObjectTypeEnum { PRODUCT, PROCESS, CONTROL, RESOURCE, ACTOR, GROUP, PROJECT, NOTDEFINED }

	[ExpressType("IfcOpeningElementTypeEnum")]
	public enum IfcOpeningElementTypeEnum { OPENING, RECESS, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcOutletTypeEnum")]
	public enum IfcOutletTypeEnum { AUDIOVISUALOUTLET, COMMUNICATIONSOUTLET, POWEROUTLET, DATAOUTLET, TELEPHONEOUTLET, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPhysicalOrVirtualEnum")]
	public enum IfcPhysicalOrVirtualEnum { PHYSICAL, VIRTUAL, NOTDEFINED }

	[ExpressType("IfcPileConstructionEnum")]
	public enum IfcPileConstructionEnum { CAST_IN_PLACE, COMPOSITE, PRECAST_CONCRETE, PREFAB_STEEL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPileTypeEnum")]
	public enum IfcPileTypeEnum { BORED, DRIVEN, JETGROUTING, COHESION, FRICTION, SUPPORT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPipeFittingTypeEnum")]
	public enum IfcPipeFittingTypeEnum { BEND, CONNECTOR, ENTRY, EXIT, JUNCTION, OBSTRUCTION, TRANSITION, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPipeSegmentTypeEnum")]
	public enum IfcPipeSegmentTypeEnum { CULVERT, FLEXIBLESEGMENT, RIGIDSEGMENT, GUTTER, SPOOL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPlateTypeEnum")]
	public enum IfcPlateTypeEnum { CURTAIN_PANEL, SHEET, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcProfileTypeEnum")]
	public enum IfcProfileTypeEnum { CURVE, AREA }

	[ExpressType("IfcProjectionElementTypeEnum")]
	public enum IfcProjectionElementTypeEnum { USERDEFINED, NOTDEFINED }

	[ExpressType("IfcProtectiveDeviceTypeEnum")]
	public enum IfcProtectiveDeviceTypeEnum { CIRCUITBREAKER, EARTHLEAKAGECIRCUITBREAKER, EARTHINGSWITCH, FUSEDISCONNECTOR, RESIDUALCURRENTCIRCUITBREAKER, RESIDUALCURRENTSWITCH, VARISTOR, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcRailingTypeEnum")]
	public enum IfcRailingTypeEnum { HANDRAIL, GUARDRAIL, BALUSTRADE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcRampFlightTypeEnum")]
	public enum IfcRampFlightTypeEnum { STRAIGHT, SPIRAL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcRampTypeEnum")]
	public enum IfcRampTypeEnum { STRAIGHT_RUN_RAMP, TWO_STRAIGHT_RUN_RAMP, QUARTER_TURN_RAMP, TWO_QUARTER_TURN_RAMP, HALF_TURN_RAMP, SPIRAL_RAMP, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcReflectanceMethodEnum")]
	public enum IfcReflectanceMethodEnum { BLINN, FLAT, GLASS, MATT, METAL, MIRROR, PHONG, PLASTIC, STRAUSS, NOTDEFINED }

	[ExpressType("IfcRoofTypeEnum")]
	public enum IfcRoofTypeEnum { FLAT_ROOF, SHED_ROOF, GABLE_ROOF, HIP_ROOF, HIPPED_GABLE_ROOF, GAMBREL_ROOF, MANSARD_ROOF, BARREL_ROOF, RAINBOW_ROOF, BUTTERFLY_ROOF, PAVILION_ROOF, DOME_ROOF, FREEFORM, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcSIPrefix")]
	public enum IfcSIPrefix { EXA, PETA, TERA, GIGA, MEGA, KILO, HECTO, DECA, DECI, CENTI, MILLI, MICRO, NANO, PICO, FEMTO, ATTO }

	[ExpressType("IfcSIUnitName")]
	public enum IfcSIUnitName { AMPERE, BECQUEREL, CANDELA, COULOMB, CUBIC_METRE, DEGREE_CELSIUS, FARAD, GRAM, GRAY, HENRY, HERTZ, JOULE, KELVIN, LUMEN, LUX, METRE, MOLE, NEWTON, OHM, PASCAL, RADIAN, SECOND, SIEMENS, SIEVERT, SQUARE_METRE, STERADIAN, TESLA, VOLT, WATT, WEBER }

	[ExpressType("IfcSequenceEnum")]
	public enum IfcSequenceEnum { START_START, START_FINISH, FINISH_START, FINISH_FINISH, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcSlabTypeEnum")]
	public enum IfcSlabTypeEnum { FLOOR, ROOF, LANDING, BASESLAB, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcSpaceTypeEnum")]
	public enum IfcSpaceTypeEnum { SPACE, PARKING, GFA, INTERNAL, EXTERNAL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcStairFlightTypeEnum")]
	public enum IfcStairFlightTypeEnum { STRAIGHT, WINDER, SPIRAL, CURVED, FREEFORM, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcStairTypeEnum")]
	public enum IfcStairTypeEnum { STRAIGHT_RUN_STAIR, TWO_STRAIGHT_RUN_STAIR, QUARTER_WINDING_STAIR, QUARTER_TURN_STAIR, HALF_WINDING_STAIR, HALF_TURN_STAIR, TWO_QUARTER_WINDING_STAIR, TWO_QUARTER_TURN_STAIR, THREE_QUARTER_WINDING_STAIR, THREE_QUARTER_TURN_STAIR, SPIRAL_STAIR, DOUBLE_RETURN_STAIR, CURVED_RUN_STAIR, TWO_CURVED_RUN_STAIR, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcStateEnum")]
	public enum IfcStateEnum { READWRITE, READONLY, LOCKED, READWRITELOCKED, READONLYLOCKED }

	[ExpressType("IfcSurfaceSide")]
	public enum IfcSurfaceSide { POSITIVE, NEGATIVE, BOTH }

	[ExpressType("IfcTaskTypeEnum")]
	public enum IfcTaskTypeEnum { ATTENDANCE, CONSTRUCTION, DEMOLITION, DISMANTLE, DISPOSAL, INSTALLATION, LOGISTIC, MAINTENANCE, MOVE, OPERATION, REMOVAL, RENOVATION, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcTransformerTypeEnum")]
	public enum IfcTransformerTypeEnum { CURRENT, FREQUENCY, INVERTER, RECTIFIER, VOLTAGE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcTransitionCode")]
	public enum IfcTransitionCode { DISCONTINUOUS, CONTINUOUS, CONTSAMEGRADIENT, CONTSAMEGRADIENTSAMECURVATURE }

	[ExpressType("IfcTrimmingPreference")]
	public enum IfcTrimmingPreference { CARTESIAN, PARAMETER, UNSPECIFIED }

	[ExpressType("IfcUnitEnum")]
	public enum IfcUnitEnum { ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT, ELECTRICCHARGEUNIT, ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT, ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT, FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT, LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT, MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT, MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT, SOLIDANGLEUNIT, THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED }

	[ExpressType("IfcWallTypeEnum")]
	public enum IfcWallTypeEnum { MOVABLE, PARAPET, PARTITIONING, PLUMBINGWALL, SHEAR, SOLIDWALL, STANDARD, POLYGONAL, ELEMENTEDWALL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcWindowPanelOperationEnum")]
	public enum IfcWindowPanelOperationEnum { SIDEHUNGRIGHTHAND, SIDEHUNGLEFTHAND, TILTANDTURNRIGHTHAND, TILTANDTURNLEFTHAND, TOPHUNG, BOTTOMHUNG, PIVOTHORIZONTAL, PIVOTVERTICAL, SLIDINGHORIZONTAL, SLIDINGVERTICAL, REMOVABLECASEMENT, FIXEDCASEMENT, OTHEROPERATION, NOTDEFINED }

	[ExpressType("IfcWindowPanelPositionEnum")]
	public enum IfcWindowPanelPositionEnum { LEFT, MIDDLE, RIGHT, BOTTOM, TOP, NOTDEFINED }

	[ExpressType("IfcWindowStyleConstructionEnum")]
	public enum IfcWindowStyleConstructionEnum { ALUMINIUM, HIGH_GRADE_STEEL, STEEL, WOOD, ALUMINIUM_WOOD, PLASTIC, OTHER_CONSTRUCTION, NOTDEFINED }

	[ExpressType("IfcWindowStyleOperationEnum")]
	public enum IfcWindowStyleOperationEnum { SINGLE_PANEL, DOUBLE_PANEL_VERTICAL, DOUBLE_PANEL_HORIZONTAL, TRIPLE_PANEL_VERTICAL, TRIPLE_PANEL_BOTTOM, TRIPLE_PANEL_TOP, TRIPLE_PANEL_LEFT, TRIPLE_PANEL_RIGHT, TRIPLE_PANEL_HORIZONTAL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcWindowTypeEnum")]
	public enum IfcWindowTypeEnum { WINDOW, SKYLIGHT, LIGHTDOME, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcWindowTypePartitioningEnum")]
	public enum IfcWindowTypePartitioningEnum { SINGLE_PANEL, DOUBLE_PANEL_VERTICAL, DOUBLE_PANEL_HORIZONTAL, TRIPLE_PANEL_VERTICAL, TRIPLE_PANEL_BOTTOM, TRIPLE_PANEL_TOP, TRIPLE_PANEL_LEFT, TRIPLE_PANEL_RIGHT, TRIPLE_PANEL_HORIZONTAL, USERDEFINED, NOTDEFINED }

	public partial interface IIfcAxis2Placement : IPersistEntity { }

	public partial interface IIfcBooleanOperand : IPersistEntity { }

	public partial interface IIfcColourOrFactor : IExpressSelectType { }

	public partial interface IIfcCurveOrEdgeCurve : IPersistEntity { }

	public partial interface IIfcDefinitionSelect : IPersistEntity { }

	public partial interface IIfcDerivedMeasureValue : Xbim.Ifc4.Interfaces.IIfcValue, IExpressValueType { }

	public partial interface IIfcGridPlacementDirectionSelect : IPersistEntity { }

	public partial interface IIfcLayeredItem : IPersistEntity { }

	public partial interface IIfcMaterialSelect : IPersistEntity { }

	public partial interface IIfcMeasureValue : Xbim.Ifc4.Interfaces.IIfcValue, IExpressValueType { }

	public partial interface IIfcObjectReferenceSelect : IPersistEntity { }

	public partial interface IIfcPresentationStyleSelect : IExpressSelectType { }

	public partial interface IIfcProductSelect : IPersistEntity { }

	public partial interface IIfcPropertySetDefinitionSelect : IExpressSelectType { }

	public partial interface IIfcSimpleValue : Xbim.Ifc4.Interfaces.IIfcValue, IExpressValueType { }

	public partial interface IIfcSpaceBoundarySelect : IPersistEntity { }

	public partial interface IIfcSpecularHighlightSelect : IExpressValueType { }

	public partial interface IIfcStyleAssignmentSelect : IPersistEntity { }

	public partial interface IIfcSurfaceOrFaceSurface : IPersistEntity { }

	public partial interface IIfcSurfaceStyleElementSelect : IPersistEntity { }

	public partial interface IIfcTrimmingSelect : IExpressSelectType { }

	public partial interface IIfcUnit : IPersistEntity { }

	public partial interface IIfcValue : IExpressValueType { }

	public partial interface IIfcAddress : IPersistEntity, IIfcObjectReferenceSelect
	{
		Xbim.Ifc4.Interfaces.IfcAddressTypeEnum? Purpose { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedPurpose { get; set; }
	}

	public partial interface IIfcApplication : IPersistEntity
	{
		IIfcOrganization ApplicationDeveloper { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel Version { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel ApplicationFullName { get; set; }
		Xbim.Ifc4.MeasureResource.IfcIdentifier ApplicationIdentifier { get; set; }
	}

	public partial interface IIfcArbitraryClosedProfileDef : IIfcProfileDef
	{
		IIfcCurve OuterCurve { get; set; }
	}

	public partial interface IIfcArbitraryProfileDefWithVoids : IIfcArbitraryClosedProfileDef
	{
		IItemSet<IIfcCurve> InnerCurves { get; }
	}

	public partial interface IIfcAxis2Placement2D : IIfcPlacement, IIfcAxis2Placement
	{
		IIfcDirection RefDirection { get; set; }
	}

	public partial interface IIfcAxis2Placement3D : IIfcPlacement, IIfcAxis2Placement
	{
		IIfcDirection Axis { get; set; }
		IIfcDirection RefDirection { get; set; }
	}

	public partial interface IIfcBSplineCurve : IIfcBoundedCurve
	{
		Xbim.Ifc4.MeasureResource.IfcInteger Degree { get; set; }
		IItemSet<IIfcCartesianPoint> ControlPointsList { get; }
		Xbim.Ifc4.Interfaces.IfcBSplineCurveForm CurveForm { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLogical ClosedCurve { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get; set; }
	}

	public partial interface IIfcBeam : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcBeamTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcBooleanResult : IIfcGeometricRepresentationItem, IIfcBooleanOperand
	{
		Xbim.Ifc4.Interfaces.IfcBooleanOperator Operator { get; set; }
		Xbim.Ifc4.Interfaces.IIfcBooleanOperand FirstOperand { get; set; }
		Xbim.Ifc4.Interfaces.IIfcBooleanOperand SecondOperand { get; set; }
	}

	public partial interface IIfcBoundedCurve : IIfcCurve, IIfcCurveOrEdgeCurve
	{
	}

	public partial interface IIfcBoundedSurface : IIfcSurface
	{
	}

	public partial interface IIfcBuilding : IIfcSpatialStructureElement
	{
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ElevationOfRefHeight { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ElevationOfTerrain { get; set; }
		IIfcPostalAddress BuildingAddress { get; set; }
	}

	public partial interface IIfcBuildingElement : IIfcElement
	{
	}

	public partial interface IIfcBuildingElementProxy : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcBuildingElementProxyTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcBuildingElementType : IIfcElementType
	{
	}

	public partial interface IIfcBuildingStorey : IIfcSpatialStructureElement
	{
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? Elevation { get; set; }
	}

	public partial interface IIfcCableCarrierFittingType : IIfcFlowFittingType
	{
		Xbim.Ifc4.Interfaces.IfcCableCarrierFittingTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcCableCarrierSegmentType : IIfcFlowSegmentType
	{
		Xbim.Ifc4.Interfaces.IfcCableCarrierSegmentTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcCableSegmentType : IIfcFlowSegmentType
	{
		Xbim.Ifc4.Interfaces.IfcCableSegmentTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcCartesianPoint : IIfcPoint, IIfcTrimmingSelect
	{
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLengthMeasure> Coordinates { get; }
	}

	public partial interface IIfcCartesianTransformationOperator : IIfcGeometricRepresentationItem
	{
		IIfcDirection Axis1 { get; set; }
		IIfcDirection Axis2 { get; set; }
		IIfcCartesianPoint LocalOrigin { get; set; }
		Xbim.Ifc4.MeasureResource.IfcReal? Scale { get; set; }
	}

	public partial interface IIfcCartesianTransformationOperator2D : IIfcCartesianTransformationOperator
	{
	}

	public partial interface IIfcCartesianTransformationOperator2DnonUniform : IIfcCartesianTransformationOperator2D
	{
		Xbim.Ifc4.MeasureResource.IfcReal? Scale2 { get; set; }
	}

	public partial interface IIfcCartesianTransformationOperator3D : IIfcCartesianTransformationOperator
	{
		IIfcDirection Axis3 { get; set; }
	}

	public partial interface IIfcCartesianTransformationOperator3DnonUniform : IIfcCartesianTransformationOperator3D
	{
		Xbim.Ifc4.MeasureResource.IfcReal? Scale2 { get; set; }
		Xbim.Ifc4.MeasureResource.IfcReal? Scale3 { get; set; }
	}

	public partial interface IIfcCircle : IIfcConic
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure Radius { get; set; }
	}

	public partial interface IIfcCircleProfileDef : IIfcParameterizedProfileDef
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure Radius { get; set; }
	}

	public partial interface IIfcClosedShell : IIfcConnectedFaceSet
	{
	}

	public partial interface IIfcColourRgb : IIfcColourSpecification, IIfcColourOrFactor
	{
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure Red { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure Green { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure Blue { get; set; }
	}

	public partial interface IIfcColourSpecification : IIfcPresentationItem
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
	}

	public partial interface IIfcColumn : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcColumnTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcColumnType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcColumnTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcComplexProperty : IIfcProperty
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier UsageName { get; set; }
		IItemSet<IIfcProperty> HasProperties { get; }
	}

	public partial interface IIfcCompositeCurve : IIfcBoundedCurve
	{
		IItemSet<IIfcCompositeCurveSegment> Segments { get; }
		Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get; set; }
	}

	public partial interface IIfcCompositeCurveSegment : IIfcGeometricRepresentationItem
	{
		Xbim.Ifc4.Interfaces.IfcTransitionCode Transition { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean SameSense { get; set; }
		IIfcCurve ParentCurve { get; set; }
	}

	public partial interface IIfcConic : IIfcCurve
	{
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement Position { get; set; }
	}

	public partial interface IIfcConnectedFaceSet : IIfcTopologicalRepresentationItem
	{
		IItemSet<IIfcFace> CfsFaces { get; }
	}

	public partial interface IIfcConnectionCurveGeometry : IIfcConnectionGeometry
	{
		Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve CurveOnRelatingElement { get; set; }
		Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve CurveOnRelatedElement { get; set; }
	}

	public partial interface IIfcConnectionGeometry : IPersistEntity
	{
	}

	public partial interface IIfcConnectionSurfaceGeometry : IIfcConnectionGeometry
	{
		Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface SurfaceOnRelatingElement { get; set; }
		Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface SurfaceOnRelatedElement { get; set; }
	}

	public partial interface IIfcContext : IIfcObjectDefinition
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? ObjectType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? LongName { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Phase { get; set; }
		IItemSet<IIfcRepresentationContext> RepresentationContexts { get; }
		IIfcUnitAssignment UnitsInContext { get; set; }
	}

	public partial interface IIfcContextDependentUnit : IIfcNamedUnit
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
	}

	public partial interface IIfcConversionBasedUnit : IIfcNamedUnit
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
		IIfcMeasureWithUnit ConversionFactor { get; set; }
	}

	public partial interface IIfcCovering : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum? PredefinedType { get; set; }
		IEnumerable<IIfcRelCoversSpaces> CoversSpaces { get; }
		IEnumerable<IIfcRelCoversBldgElements> Covers { get; }
	}

	public partial interface IIfcCoveringType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcCoveringTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcCurtainWall : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcCurtainWallType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcCurtainWallTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcCurve : IIfcGeometricRepresentationItem
	{
	}

	public partial interface IIfcCurveBoundedPlane : IIfcBoundedSurface
	{
		IIfcPlane BasisSurface { get; set; }
		IIfcCurve OuterBoundary { get; set; }
		IItemSet<IIfcCurve> InnerBoundaries { get; }
	}

	public partial interface IIfcDerivedUnit : IPersistEntity, IIfcUnit
	{
		IItemSet<IIfcDerivedUnitElement> Elements { get; }
		Xbim.Ifc4.Interfaces.IfcDerivedUnitEnum UnitType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedType { get; set; }
	}

	public partial interface IIfcDerivedUnitElement : IPersistEntity
	{
		IIfcNamedUnit Unit { get; set; }
		long Exponent { get; set; }
	}

	public partial interface IIfcDimensionalExponents : IPersistEntity
	{
		long LengthExponent { get; set; }
		long MassExponent { get; set; }
		long TimeExponent { get; set; }
		long ElectricCurrentExponent { get; set; }
		long ThermodynamicTemperatureExponent { get; set; }
		long AmountOfSubstanceExponent { get; set; }
		long LuminousIntensityExponent { get; set; }
	}

	public partial interface IIfcDirection : IIfcGeometricRepresentationItem, IIfcGridPlacementDirectionSelect
	{
		IItemSet<Xbim.Ifc4.MeasureResource.IfcReal> DirectionRatios { get; }
	}

	public partial interface IIfcDiscreteAccessory : IIfcElementComponent
	{
		Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcDiscreteAccessoryType : IIfcElementComponentType
	{
		Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcDistributionElement : IIfcElement
	{
		IEnumerable<IIfcRelConnectsPortToElement> HasPorts { get; }
	}

	public partial interface IIfcDistributionElementType : IIfcElementType
	{
	}

	public partial interface IIfcDistributionFlowElement : IIfcDistributionElement
	{
		IEnumerable<IIfcRelFlowControlElements> HasControlElements { get; }
	}

	public partial interface IIfcDistributionFlowElementType : IIfcDistributionElementType
	{
	}

	public partial interface IIfcDistributionPort : IIfcPort
	{
		Xbim.Ifc4.Interfaces.IfcFlowDirectionEnum? FlowDirection { get; set; }
		Xbim.Ifc4.Interfaces.IfcDistributionPortTypeEnum? PredefinedType { get; set; }
		Xbim.Ifc4.Interfaces.IfcDistributionSystemEnum? SystemType { get; set; }
	}

	public partial interface IIfcDoor : IIfcBuildingElement
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallHeight { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallWidth { get; set; }
		Xbim.Ifc4.Interfaces.IfcDoorTypeEnum? PredefinedType { get; set; }
		Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum? OperationType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedOperationType { get; set; }
	}

	public partial interface IIfcDoorLiningProperties : IIfcPreDefinedPropertySet
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? LiningDepth { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? LiningThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? ThresholdDepth { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? ThresholdThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? TransomThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? TransomOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ThresholdOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? CasingThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? CasingDepth { get; set; }
		/// <summary>
		/// ShapeAspectStyle is typed as IPersistEntity here, so any entity can be assigned. Xbim's
		/// IIfcDoorLiningProperties types it as IIfcShapeAspect, the type the schema declares, so
		/// callers there can use shape aspect members without a cast.
		/// </summary>
		IPersistEntity ShapeAspectStyle { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetX { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetY { get; set; }
	}

	public partial interface IIfcDoorPanelProperties : IIfcPreDefinedPropertySet
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? PanelDepth { get; set; }
		Xbim.Ifc4.Interfaces.IfcDoorPanelOperationEnum PanelOperation { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? PanelWidth { get; set; }
		Xbim.Ifc4.Interfaces.IfcDoorPanelPositionEnum PanelPosition { get; set; }
		/// <summary>
		/// In this stub ShapeAspectStyle accepts any IPersistEntity. Xbim's IIfcDoorPanelProperties
		/// declares it as IIfcShapeAspect, so code written against this stub may assign entities
		/// the real interface would not accept.
		/// </summary>
		IPersistEntity ShapeAspectStyle { get; set; }
	}

	public partial interface IIfcDoorStyle : IIfcTypeProduct
	{
		Xbim.Ifc4.Interfaces.IfcDoorStyleOperationEnum OperationType { get; set; }
		Xbim.Ifc4.Interfaces.IfcDoorStyleConstructionEnum ConstructionType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean ParameterTakesPrecedence { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean Sizeable { get; set; }
	}

	public partial interface IIfcDoorType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcDoorTypeEnum PredefinedType { get; set; }
		Xbim.Ifc4.Interfaces.IfcDoorTypeOperationEnum OperationType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean? ParameterTakesPrecedence { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedOperationType { get; set; }
	}

	public partial interface IIfcDuctFitting : IIfcFlowFitting
	{
		Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcDuctFittingType : IIfcFlowFittingType
	{
		Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcDuctSegment : IIfcFlowSegment
	{
		Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcDuctSegmentType : IIfcFlowSegmentType
	{
		Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcEdge : IIfcTopologicalRepresentationItem
	{
		IIfcVertex EdgeStart { get; set; }
		IIfcVertex EdgeEnd { get; set; }
	}

	public partial interface IIfcEdgeLoop : IIfcLoop
	{
		IItemSet<IIfcOrientedEdge> EdgeList { get; }
	}

	public partial interface IIfcElectricApplianceType : IIfcFlowTerminalType
	{
		Xbim.Ifc4.Interfaces.IfcElectricApplianceTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcElectricMotorType : IIfcEnergyConversionDeviceType
	{
		Xbim.Ifc4.Interfaces.IfcElectricMotorTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcElement : IIfcProduct
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier? Tag { get; set; }
		IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure { get; }
		IEnumerable<IIfcRelFillsElement> FillsVoids { get; }
		IEnumerable<IIfcRelVoidsElement> HasOpenings { get; }
		IEnumerable<IIfcRelProjectsElement> HasProjections { get; }
		IEnumerable<IIfcRelConnectsElements> ConnectedTo { get; }
		IEnumerable<IIfcRelConnectsElements> ConnectedFrom { get; }
		IEnumerable<IIfcRelSpaceBoundary> ProvidesBoundaries { get; }
		IEnumerable<IIfcRelReferencedInSpatialStructure> ReferencedInStructures { get; }
		IEnumerable<IIfcRelConnectsPortToElement> HasPorts { get; }
		IEnumerable<IIfcRelCoversBldgElements> HasCoverings { get; }
		IEnumerable<IIfcRelInterferesElements> IsInterferedByElements { get; }
		IEnumerable<IIfcRelInterferesElements> InterferesElements { get; }
		IEnumerable<IIfcRelConnectsWithRealizingElements> IsConnectionRealization { get; }
	}

	public partial interface IIfcElementComponent : IIfcElement
	{
	}

	public partial interface IIfcElementComponentType : IIfcElementType
	{
	}

	public partial interface IIfcElementQuantity : IIfcQuantitySet
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? MethodOfMeasurement { get; set; }
		IItemSet<IIfcPhysicalQuantity> Quantities { get; }
	}

	public partial interface IIfcElementType : IIfcTypeProduct
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? ElementType { get; set; }
	}

	public partial interface IIfcElementarySurface : IIfcSurface
	{
		IIfcAxis2Placement3D Position { get; set; }
	}

	public partial interface IIfcEllipse : IIfcConic
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure SemiAxis1 { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure SemiAxis2 { get; set; }
	}

	public partial interface IIfcEnergyConversionDevice : IIfcDistributionFlowElement
	{
	}

	public partial interface IIfcEnergyConversionDeviceType : IIfcDistributionFlowElementType
	{
	}

	public partial interface IIfcExtrudedAreaSolid : IIfcSweptAreaSolid
	{
		IIfcDirection ExtrudedDirection { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure Depth { get; set; }
	}

	public partial interface IIfcFace : IIfcTopologicalRepresentationItem
	{
		IItemSet<IIfcFaceBound> Bounds { get; }
	}

	public partial interface IIfcFaceBasedSurfaceModel : IIfcGeometricRepresentationItem, IIfcSurfaceOrFaceSurface
	{
		IItemSet<IIfcConnectedFaceSet> FbsmFaces { get; }
	}

	public partial interface IIfcFaceBound : IIfcTopologicalRepresentationItem
	{
		IIfcLoop Bound { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean Orientation { get; set; }
	}

	public partial interface IIfcFaceOuterBound : IIfcFaceBound
	{
	}

	public partial interface IIfcFaceSurface : IIfcFace, IIfcSurfaceOrFaceSurface
	{
		IIfcSurface FaceSurface { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean SameSense { get; set; }
	}

	public partial interface IIfcFacetedBrep : IIfcManifoldSolidBrep
	{
	}

	public partial interface IIfcFeatureElement : IIfcElement
	{
	}

	public partial interface IIfcFeatureElementAddition : IIfcFeatureElement
	{
	}

	public partial interface IIfcFeatureElementSubtraction : IIfcFeatureElement
	{
		IIfcRelVoidsElement VoidsElements { get; }
	}

	public partial interface IIfcFlowController : IIfcDistributionFlowElement
	{
	}

	public partial interface IIfcFlowControllerType : IIfcDistributionFlowElementType
	{
	}

	public partial interface IIfcFlowFitting : IIfcDistributionFlowElement
	{
	}

	public partial interface IIfcFlowFittingType : IIfcDistributionFlowElementType
	{
	}

	public partial interface IIfcFlowSegment : IIfcDistributionFlowElement
	{
	}

	public partial interface IIfcFlowSegmentType : IIfcDistributionFlowElementType
	{
	}

	public partial interface IIfcFlowTerminal : IIfcDistributionFlowElement
	{
	}

	public partial interface IIfcFlowTerminalType : IIfcDistributionFlowElementType
	{
	}

	public partial interface IIfcFooting : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcFootingTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcFurnishingElement : IIfcElement
	{
	}

	public partial interface IIfcGeometricRepresentationContext : IIfcRepresentationContext
	{
		Xbim.Ifc4.MeasureResource.IfcDimensionCount CoordinateSpaceDimension { get; set; }
		Xbim.Ifc4.MeasureResource.IfcReal? Precision { get; set; }
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement WorldCoordinateSystem { get; set; }
		IIfcDirection TrueNorth { get; set; }
	}

	public partial interface IIfcGeometricRepresentationItem : IIfcRepresentationItem
	{
	}

	public partial interface IIfcGeometricRepresentationSubContext : IIfcGeometricRepresentationContext
	{
		IIfcGeometricRepresentationContext ParentContext { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveRatioMeasure? TargetScale { get; set; }
		Xbim.Ifc4.Interfaces.IfcGeometricProjectionEnum TargetView { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedTargetView { get; set; }
	}

	public partial interface IIfcGrid : IIfcProduct
	{
		IItemSet<IIfcGridAxis> UAxes { get; }
		IItemSet<IIfcGridAxis> VAxes { get; }
		IItemSet<IIfcGridAxis> WAxes { get; }
		Xbim.Ifc4.Interfaces.IfcGridTypeEnum? PredefinedType { get; set; }
		IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure { get; }
	}

	public partial interface IIfcGridAxis : IPersistEntity
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? AxisTag { get; set; }
		IIfcCurve AxisCurve { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean SameSense { get; set; }
		IEnumerable<IIfcGrid> PartOfW { get; }
		IEnumerable<IIfcGrid> PartOfV { get; }
		IEnumerable<IIfcGrid> PartOfU { get; }
	}

	public partial interface IIfcGridPlacement : IIfcObjectPlacement
	{
		/// <summary>
		/// PlacementLocation is a plain IPersistEntity in this stub. Xbim's IIfcGridPlacement types
		/// it as IIfcVirtualGridIntersection, so reading it there needs no cast and assigning other
		/// entity kinds does not compile.
		/// </summary>
		IPersistEntity PlacementLocation { get; set; }
		Xbim.Ifc4.Interfaces.IIfcGridPlacementDirectionSelect PlacementRefDirection { get; set; }
	}

	public partial interface IIfcGroup : IIfcObject
	{
	}

	public partial interface IIfcLampType : IIfcFlowTerminalType
	{
		Xbim.Ifc4.Interfaces.IfcLampTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcLightFixtureType : IIfcFlowTerminalType
	{
		Xbim.Ifc4.Interfaces.IfcLightFixtureTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcLine : IIfcCurve
	{
		IIfcCartesianPoint Pnt { get; set; }
		IIfcVector Dir { get; set; }
	}

	public partial interface IIfcLocalPlacement : IIfcObjectPlacement
	{
		IIfcObjectPlacement PlacementRelTo { get; set; }
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement RelativePlacement { get; set; }
	}

	public partial interface IIfcLoop : IIfcTopologicalRepresentationItem
	{
	}

	public partial interface IIfcManifoldSolidBrep : IIfcSolidModel
	{
		IIfcClosedShell Outer { get; set; }
	}

	public partial interface IIfcMappedItem : IIfcRepresentationItem
	{
		IIfcRepresentationMap MappingSource { get; set; }
		IIfcCartesianTransformationOperator MappingTarget { get; set; }
	}

	public partial interface IIfcMaterial : IIfcMaterialDefinition
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Category { get; set; }
		IEnumerable<IIfcMaterialDefinitionRepresentation> HasRepresentation { get; }
	}

	public partial interface IIfcMaterialConstituent : IIfcMaterialDefinition
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		IIfcMaterial Material { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? Fraction { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Category { get; set; }
	}

	public partial interface IIfcMaterialConstituentSet : IIfcMaterialDefinition
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		IItemSet<IIfcMaterialConstituent> MaterialConstituents { get; }
	}

	public partial interface IIfcMaterialDefinition : IPersistEntity, IIfcMaterialSelect, IIfcObjectReferenceSelect
	{
	}

	public partial interface IIfcMaterialDefinitionRepresentation : IIfcProductRepresentation
	{
		IIfcMaterial RepresentedMaterial { get; set; }
	}

	public partial interface IIfcMaterialLayer : IIfcMaterialDefinition
	{
		IIfcMaterial Material { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure LayerThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLogical? IsVentilated { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Category { get; set; }
		Xbim.Ifc4.MeasureResource.IfcInteger? Priority { get; set; }
		IIfcMaterialLayerSet ToMaterialLayerSet { get; }
	}

	public partial interface IIfcMaterialLayerSet : IIfcMaterialDefinition
	{
		IItemSet<IIfcMaterialLayer> MaterialLayers { get; }
		Xbim.Ifc4.MeasureResource.IfcLabel? LayerSetName { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
	}

	public partial interface IIfcMaterialLayerSetUsage : IIfcMaterialUsageDefinition
	{
		IIfcMaterialLayerSet ForLayerSet { get; set; }
		Xbim.Ifc4.Interfaces.IfcLayerSetDirectionEnum LayerSetDirection { get; set; }
		Xbim.Ifc4.Interfaces.IfcDirectionSenseEnum DirectionSense { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure OffsetFromReferenceLine { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? ReferenceExtent { get; set; }
	}

	public partial interface IIfcMaterialList : IPersistEntity, IIfcMaterialSelect
	{
		IItemSet<IIfcMaterial> Materials { get; }
	}

	public partial interface IIfcMaterialUsageDefinition : IPersistEntity, IIfcMaterialSelect
	{
	}

	public partial interface IIfcMeasureWithUnit : IPersistEntity
	{
		Xbim.Ifc4.Interfaces.IIfcValue ValueComponent { get; set; }
		Xbim.Ifc4.Interfaces.IIfcUnit UnitComponent { get; set; }
	}

	public partial interface IIfcMember : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcMemberTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcMonetaryUnit : IPersistEntity, IIfcUnit
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Currency { get; set; }
	}

	public partial interface IIfcNamedUnit : IPersistEntity, IIfcUnit
	{
		IIfcDimensionalExponents Dimensions { get; set; }
		Xbim.Ifc4.Interfaces.IfcUnitEnum UnitType { get; set; }
	}

	public partial interface IIfcObject : IIfcObjectDefinition
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? ObjectType { get; set; }
		IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get; }
		IEnumerable<IIfcRelDefinesByType> IsTypedBy { get; }
		IEnumerable<IIfcRelDefinesByObject> IsDeclaredBy { get; }
		IEnumerable<IIfcRelDefinesByObject> Declares { get; }
	}

	public partial interface IIfcObjectDefinition : IIfcRoot, IIfcDefinitionSelect
	{
		IEnumerable<IIfcRelAggregates> IsDecomposedBy { get; }
		IEnumerable<IIfcRelAggregates> Decomposes { get; }
		IEnumerable<IIfcRelAssociates> HasAssociations { get; }
		IEnumerable<IIfcRelAssigns> HasAssignments { get; }
		IEnumerable<IIfcRelNests> IsNestedBy { get; }
		IEnumerable<IIfcRelNests> Nests { get; }
		IEnumerable<IIfcRelDeclares> HasContext { get; }
	}

	public partial interface IIfcObjectPlacement : IPersistEntity
	{
		IEnumerable<IIfcProduct> PlacesObject { get; }
	}

	public partial interface IIfcOffsetCurve2D : IIfcCurve
	{
		IIfcCurve BasisCurve { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure Distance { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get; set; }
	}

	public partial interface IIfcOffsetCurve3D : IIfcCurve
	{
		IIfcCurve BasisCurve { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure Distance { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get; set; }
		IIfcDirection RefDirection { get; set; }
	}

	public partial interface IIfcOpeningElement : IIfcFeatureElementSubtraction
	{
		Xbim.Ifc4.Interfaces.IfcOpeningElementTypeEnum? PredefinedType { get; set; }
		IEnumerable<IIfcRelFillsElement> HasFillings { get; }
	}

	public partial interface IIfcOrganization : IPersistEntity, IIfcObjectReferenceSelect
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier? Identification { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		/// <summary>
		/// Roles holds bare IPersistEntity items in this stub. Xbim's IIfcOrganization exposes
		/// IItemSet&lt;IIfcActorRole&gt;, so items read from the real set already carry actor role
		/// members.
		/// </summary>
		IItemSet<IPersistEntity> Roles { get; }
		IItemSet<IIfcAddress> Addresses { get; }
	}

	public partial interface IIfcOrientedEdge : IIfcEdge
	{
		IIfcEdge EdgeElement { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean Orientation { get; set; }
	}

	public partial interface IIfcOutletType : IIfcFlowTerminalType
	{
		Xbim.Ifc4.Interfaces.IfcOutletTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcOwnerHistory : IPersistEntity
	{
		IIfcPersonAndOrganization OwningUser { get; set; }
		IIfcApplication OwningApplication { get; set; }
		Xbim.Ifc4.Interfaces.IfcStateEnum? State { get; set; }
		Xbim.Ifc4.Interfaces.IfcChangeActionEnum? ChangeAction { get; set; }
		Xbim.Ifc4.DateTimeResource.IfcTimeStamp? LastModifiedDate { get; set; }
		IIfcPersonAndOrganization LastModifyingUser { get; set; }
		IIfcApplication LastModifyingApplication { get; set; }
		Xbim.Ifc4.DateTimeResource.IfcTimeStamp CreationDate { get; set; }
	}

	public partial interface IIfcParameterizedProfileDef : IIfcProfileDef
	{
		IIfcAxis2Placement2D Position { get; set; }
	}

	public partial interface IIfcPerson : IPersistEntity, IIfcObjectReferenceSelect
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier? Identification { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? FamilyName { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? GivenName { get; set; }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> MiddleNames { get; }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> PrefixTitles { get; }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> SuffixTitles { get; }
		/// <summary>
		/// As on the organization, Roles here is an IItemSet of IPersistEntity. Xbim's IIfcPerson
		/// types the set as IIfcActorRole, so adding an entity of another kind compiles here but
		/// not against the library.
		/// </summary>
		IItemSet<IPersistEntity> Roles { get; }
		IItemSet<IIfcAddress> Addresses { get; }
	}

	public partial interface IIfcPersonAndOrganization : IPersistEntity, IIfcObjectReferenceSelect
	{
		IIfcPerson ThePerson { get; set; }
		IIfcOrganization TheOrganization { get; set; }
		/// <summary>
		/// Roles is loosened to IPersistEntity in this stub. In Xbim,
		/// IIfcPersonAndOrganization.Roles is IItemSet&lt;IIfcActorRole&gt;.
		/// </summary>
		IItemSet<IPersistEntity> Roles { get; }
	}

	public partial interface IIfcPhysicalComplexQuantity : IIfcPhysicalQuantity
	{
		IItemSet<IIfcPhysicalQuantity> HasQuantities { get; }
		Xbim.Ifc4.MeasureResource.IfcLabel Discrimination { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Quality { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Usage { get; set; }
	}

	public partial interface IIfcPhysicalQuantity : IPersistEntity
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		IEnumerable<IIfcPhysicalComplexQuantity> PartOfComplex { get; }
	}

	public partial interface IIfcPhysicalSimpleQuantity : IIfcPhysicalQuantity
	{
		IIfcNamedUnit Unit { get; set; }
	}

	public partial interface IIfcPile : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcPileTypeEnum? PredefinedType { get; set; }
		Xbim.Ifc4.Interfaces.IfcPileConstructionEnum? ConstructionType { get; set; }
	}

	public partial interface IIfcPipeFitting : IIfcFlowFitting
	{
		Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcPipeFittingType : IIfcFlowFittingType
	{
		Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcPipeSegment : IIfcFlowSegment
	{
		Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcPipeSegmentType : IIfcFlowSegmentType
	{
		Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcPlacement : IIfcGeometricRepresentationItem
	{
		IIfcCartesianPoint Location { get; set; }
	}

	public partial interface IIfcPlane : IIfcElementarySurface
	{
	}

	public partial interface IIfcPlate : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcPlateTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcPlateType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcPlateTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcPoint : IIfcGeometricRepresentationItem
	{
	}

	public partial interface IIfcPointOnCurve : IIfcPoint
	{
		IIfcCurve BasisCurve { get; set; }
		Xbim.Ifc4.MeasureResource.IfcParameterValue PointParameter { get; set; }
	}

	public partial interface IIfcPointOnSurface : IIfcPoint
	{
		IIfcSurface BasisSurface { get; set; }
		Xbim.Ifc4.MeasureResource.IfcParameterValue PointParameterU { get; set; }
		Xbim.Ifc4.MeasureResource.IfcParameterValue PointParameterV { get; set; }
	}

	public partial interface IIfcPolyLoop : IIfcLoop
	{
		IItemSet<IIfcCartesianPoint> Polygon { get; }
	}

	public partial interface IIfcPolyline : IIfcBoundedCurve
	{
		IItemSet<IIfcCartesianPoint> Points { get; }
	}

	public partial interface IIfcPort : IIfcProduct
	{
		IIfcRelConnectsPortToElement ContainedIn { get; }
		IIfcRelConnectsPorts ConnectedFrom { get; }
		IIfcRelConnectsPorts ConnectedTo { get; }
	}

	public partial interface IIfcPostalAddress : IIfcAddress
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? InternalLocation { get; set; }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> AddressLines { get; }
		Xbim.Ifc4.MeasureResource.IfcLabel? PostalBox { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Town { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Region { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? PostalCode { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Country { get; set; }
	}

	public partial interface IIfcPreDefinedPropertySet : IIfcPropertySetDefinition
	{
	}

	public partial interface IIfcPresentationItem : IPersistEntity
	{
	}

	public partial interface IIfcPresentationLayerAssignment : IPersistEntity
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcLayeredItem> AssignedItems { get; }
		Xbim.Ifc4.MeasureResource.IfcIdentifier? Identifier { get; set; }
	}

	public partial interface IIfcPresentationStyle : IPersistEntity, IIfcStyleAssignmentSelect
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
	}

	public partial interface IIfcPresentationStyleAssignment : IPersistEntity, IIfcStyleAssignmentSelect
	{
		IItemSet<Xbim.Ifc4.Interfaces.IIfcPresentationStyleSelect> Styles { get; }
	}

	public partial interface IIfcProcess : IIfcObject
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier? Identification { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? LongDescription { get; set; }
	}

	public partial interface IIfcProduct : IIfcObject, IIfcProductSelect
	{
		IIfcObjectPlacement ObjectPlacement { get; set; }
		IIfcProductRepresentation Representation { get; set; }
		IEnumerable<IIfcRelAssignsToProduct> ReferencedBy { get; }
	}

	public partial interface IIfcProductDefinitionShape : IIfcProductRepresentation
	{
	}

	public partial interface IIfcProductRepresentation : IPersistEntity
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		IItemSet<IIfcRepresentation> Representations { get; }
		IEnumerable<IIfcProduct> ShapeOfProduct { get; }
	}

	public partial interface IIfcProfileDef : IPersistEntity
	{
		Xbim.Ifc4.Interfaces.IfcProfileTypeEnum ProfileType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? ProfileName { get; set; }
	}

	public partial interface IIfcProject : IIfcContext
	{
	}

	public partial interface IIfcProjectionElement : IIfcFeatureElementAddition
	{
		Xbim.Ifc4.Interfaces.IfcProjectionElementTypeEnum? PredefinedType { get; set; }
		IIfcRelProjectsElement ProjectsElements { get; }
	}

	public partial interface IIfcProperty : IIfcPropertyAbstraction
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
		IEnumerable<IIfcPropertySet> PartOfPset { get; }
		IEnumerable<IIfcComplexProperty> PartOfComplex { get; }
	}

	public partial interface IIfcPropertyAbstraction : IPersistEntity
	{
	}

	public partial interface IIfcPropertyBoundedValue : IIfcSimpleProperty
	{
		Xbim.Ifc4.Interfaces.IIfcValue UpperBoundValue { get; set; }
		Xbim.Ifc4.Interfaces.IIfcValue LowerBoundValue { get; set; }
		Xbim.Ifc4.Interfaces.IIfcUnit Unit { get; set; }
		Xbim.Ifc4.Interfaces.IIfcValue SetPointValue { get; set; }
	}

	public partial interface IIfcPropertyDefinition : IIfcRoot, IIfcDefinitionSelect
	{
	}

	public partial interface IIfcPropertyEnumeratedValue : IIfcSimpleProperty
	{
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> EnumerationValues { get; }
		IIfcPropertyEnumeration EnumerationReference { get; set; }
	}

	public partial interface IIfcPropertyEnumeration : IIfcPropertyAbstraction
	{
		Xbim.Ifc4.MeasureResource.IfcLabel Name { get; set; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> EnumerationValues { get; }
		Xbim.Ifc4.Interfaces.IIfcUnit Unit { get; set; }
	}

	public partial interface IIfcPropertyListValue : IIfcSimpleProperty
	{
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> ListValues { get; }
		Xbim.Ifc4.Interfaces.IIfcUnit Unit { get; set; }
	}

	public partial interface IIfcPropertyReferenceValue : IIfcSimpleProperty
	{
		Xbim.Ifc4.MeasureResource.IfcText? UsageName { get; set; }
		Xbim.Ifc4.Interfaces.IIfcObjectReferenceSelect PropertyReference { get; set; }
	}

	public partial interface IIfcPropertySet : IIfcPropertySetDefinition
	{
		IItemSet<IIfcProperty> HasProperties { get; }
	}

	public partial interface IIfcPropertySetDefinition : IIfcPropertyDefinition, IIfcPropertySetDefinitionSelect
	{
		IEnumerable<IIfcRelDefinesByProperties> DefinesOccurrence { get; }
		IEnumerable<IIfcTypeObject> DefinesType { get; }
	}

	public partial interface IIfcPropertySingleValue : IIfcSimpleProperty
	{
		Xbim.Ifc4.Interfaces.IIfcValue NominalValue { get; set; }
		Xbim.Ifc4.Interfaces.IIfcUnit Unit { get; set; }
	}

	public partial interface IIfcPropertyTableValue : IIfcSimpleProperty
	{
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> DefiningValues { get; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> DefinedValues { get; }
		Xbim.Ifc4.MeasureResource.IfcText? Expression { get; set; }
		Xbim.Ifc4.Interfaces.IIfcUnit DefiningUnit { get; set; }
		Xbim.Ifc4.Interfaces.IIfcUnit DefinedUnit { get; set; }
		Xbim.Ifc4.Interfaces.IfcCurveInterpolationEnum? CurveInterpolation { get; set; }
	}

	public partial interface IIfcProtectiveDeviceType : IIfcFlowControllerType
	{
		Xbim.Ifc4.Interfaces.IfcProtectiveDeviceTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcProxy : IIfcProduct
	{
		Xbim.Ifc4.Interfaces.IfcObjectTypeEnum ProxyType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Tag { get; set; }
	}

	public partial interface IIfcQuantityArea : IIfcPhysicalSimpleQuantity
	{
		Xbim.Ifc4.MeasureResource.IfcAreaMeasure AreaValue { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get; set; }
	}

	public partial interface IIfcQuantityCount : IIfcPhysicalSimpleQuantity
	{
		Xbim.Ifc4.MeasureResource.IfcCountMeasure CountValue { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get; set; }
	}

	public partial interface IIfcQuantityLength : IIfcPhysicalSimpleQuantity
	{
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure LengthValue { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get; set; }
	}

	public partial interface IIfcQuantitySet : IIfcPropertySetDefinition
	{
	}

	public partial interface IIfcQuantityTime : IIfcPhysicalSimpleQuantity
	{
		Xbim.Ifc4.MeasureResource.IfcTimeMeasure TimeValue { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get; set; }
	}

	public partial interface IIfcQuantityVolume : IIfcPhysicalSimpleQuantity
	{
		Xbim.Ifc4.MeasureResource.IfcVolumeMeasure VolumeValue { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get; set; }
	}

	public partial interface IIfcQuantityWeight : IIfcPhysicalSimpleQuantity
	{
		Xbim.Ifc4.MeasureResource.IfcMassMeasure WeightValue { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Formula { get; set; }
	}

	public partial interface IIfcRailing : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcRailingTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcRamp : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcRampTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcRampFlight : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcRampFlightTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcRectangleProfileDef : IIfcParameterizedProfileDef
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure XDim { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure YDim { get; set; }
	}

	public partial interface IIfcRelAggregates : IIfcRelDecomposes
	{
		IIfcObjectDefinition RelatingObject { get; set; }
		IItemSet<IIfcObjectDefinition> RelatedObjects { get; }
	}

	public partial interface IIfcRelAssigns : IIfcRelationship
	{
		IItemSet<IIfcObjectDefinition> RelatedObjects { get; }
		Xbim.Ifc4.Interfaces.IfcObjectTypeEnum? RelatedObjectsType { get; set; }
	}

	public partial interface IIfcRelAssignsToProduct : IIfcRelAssigns
	{
		Xbim.Ifc4.Interfaces.IIfcProductSelect RelatingProduct { get; set; }
	}

	public partial interface IIfcRelAssociates : IIfcRelationship
	{
		IItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> RelatedObjects { get; }
	}

	public partial interface IIfcRelAssociatesMaterial : IIfcRelAssociates
	{
		Xbim.Ifc4.Interfaces.IIfcMaterialSelect RelatingMaterial { get; set; }
	}

	public partial interface IIfcRelConnects : IIfcRelationship
	{
	}

	public partial interface IIfcRelConnectsElements : IIfcRelConnects
	{
		IIfcConnectionGeometry ConnectionGeometry { get; set; }
		IIfcElement RelatingElement { get; set; }
		IIfcElement RelatedElement { get; set; }
	}

	public partial interface IIfcRelConnectsPortToElement : IIfcRelConnects
	{
		IIfcPort RelatingPort { get; set; }
		IIfcDistributionElement RelatedElement { get; set; }
	}

	public partial interface IIfcRelConnectsPorts : IIfcRelConnects
	{
		IIfcPort RelatingPort { get; set; }
		IIfcPort RelatedPort { get; set; }
		IIfcElement RealizingElement { get; set; }
	}

	public partial interface IIfcRelConnectsStructuralMember : IIfcRelConnects
	{
		/// <summary>
		/// RelatingStructuralMember is typed as IPersistEntity here. Xbim types it as
		/// IIfcStructuralMember, so this stub accepts any entity in that slot.
		/// </summary>
		IPersistEntity RelatingStructuralMember { get; set; }
		/// <summary>
		/// RelatedStructuralConnection is IPersistEntity in this stub. The Xbim interface declares
		/// it as IIfcStructuralConnection.
		/// </summary>
		IPersistEntity RelatedStructuralConnection { get; set; }
		/// <summary>
		/// AppliedCondition is typed as IPersistEntity here. Xbim declares it as
		/// IIfcBoundaryCondition.
		/// </summary>
		IPersistEntity AppliedCondition { get; set; }
		/// <summary>
		/// AdditionalConditions accepts any IPersistEntity in this stub. Xbim types it as
		/// IIfcStructuralConnectionCondition.
		/// </summary>
		IPersistEntity AdditionalConditions { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? SupportedLength { get; set; }
		IIfcAxis2Placement3D ConditionCoordinateSystem { get; set; }
	}

	public partial interface IIfcRelConnectsWithRealizingElements : IIfcRelConnectsElements
	{
		IItemSet<IIfcElement> RealizingElements { get; }
		Xbim.Ifc4.MeasureResource.IfcLabel? ConnectionType { get; set; }
	}

	public partial interface IIfcRelContainedInSpatialStructure : IIfcRelConnects
	{
		IItemSet<IIfcProduct> RelatedElements { get; }
		IIfcSpatialElement RelatingStructure { get; set; }
	}

	public partial interface IIfcRelCoversBldgElements : IIfcRelConnects
	{
		IIfcElement RelatingBuildingElement { get; set; }
		IItemSet<IIfcCovering> RelatedCoverings { get; }
	}

	public partial interface IIfcRelCoversSpaces : IIfcRelConnects
	{
		IIfcSpace RelatingSpace { get; set; }
		IItemSet<IIfcCovering> RelatedCoverings { get; }
	}

	public partial interface IIfcRelDeclares : IIfcRelationship
	{
		IIfcContext RelatingContext { get; set; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> RelatedDefinitions { get; }
	}

	public partial interface IIfcRelDecomposes : IIfcRelationship
	{
	}

	public partial interface IIfcRelDefines : IIfcRelationship
	{
	}

	public partial interface IIfcRelDefinesByObject : IIfcRelDefines
	{
		IItemSet<IIfcObject> RelatedObjects { get; }
		IIfcObject RelatingObject { get; set; }
	}

	public partial interface IIfcRelDefinesByProperties : IIfcRelDefines
	{
		IItemSet<IIfcObjectDefinition> RelatedObjects { get; }
		Xbim.Ifc4.Interfaces.IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; set; }
	}

	public partial interface IIfcRelDefinesByType : IIfcRelDefines
	{
		IItemSet<IIfcObject> RelatedObjects { get; }
		IIfcTypeObject RelatingType { get; set; }
	}

	public partial interface IIfcRelFillsElement : IIfcRelConnects
	{
		IIfcOpeningElement RelatingOpeningElement { get; set; }
		IIfcElement RelatedBuildingElement { get; set; }
	}

	public partial interface IIfcRelFlowControlElements : IIfcRelConnects
	{
		/// <summary>
		/// The stub's set holds bare IPersistEntity items. Xbim's
		/// IIfcRelFlowControlElements.RelatedControlElements is
		/// IItemSet&lt;IIfcDistributionControlElement&gt;, so code that adds other entity kinds
		/// compiles only against this stub.
		/// </summary>
		IItemSet<IPersistEntity> RelatedControlElements { get; }
		IIfcDistributionFlowElement RelatingFlowElement { get; set; }
	}

	public partial interface IIfcRelInterferesElements : IIfcRelConnects
	{
		IIfcElement RelatingElement { get; set; }
		IIfcElement RelatedElement { get; set; }
		IIfcConnectionGeometry InterferenceGeometry { get; set; }
		Xbim.Ifc4.MeasureResource.IfcIdentifier? InterferenceType { get; set; }
		bool? ImpliedOrder { get; set; }
	}

	public partial interface IIfcRelNests : IIfcRelDecomposes
	{
		IIfcObjectDefinition RelatingObject { get; set; }
		IItemSet<IIfcObjectDefinition> RelatedObjects { get; }
	}

	public partial interface IIfcRelProjectsElement : IIfcRelDecomposes
	{
		IIfcElement RelatingElement { get; set; }
		IIfcFeatureElementAddition RelatedFeatureElement { get; set; }
	}

	public partial interface IIfcRelReferencedInSpatialStructure : IIfcRelConnects
	{
		IItemSet<IIfcProduct> RelatedElements { get; }
		IIfcSpatialElement RelatingStructure { get; set; }
	}

	public partial interface IIfcRelSequence : IIfcRelConnects
	{
		IIfcProcess RelatingProcess { get; set; }
		IIfcProcess RelatedProcess { get; set; }
		/// <summary>
		/// TimeLag is a plain IPersistEntity here. Xbim's IIfcRelSequence types it as IIfcLagTime,
		/// so reading the lag's duration there needs no cast.
		/// </summary>
		IPersistEntity TimeLag { get; set; }
		Xbim.Ifc4.Interfaces.IfcSequenceEnum? SequenceType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedSequenceType { get; set; }
	}

	public partial interface IIfcRelServicesBuildings : IIfcRelConnects
	{
		IIfcSystem RelatingSystem { get; set; }
		IItemSet<IIfcSpatialElement> RelatedBuildings { get; }
	}

	public partial interface IIfcRelSpaceBoundary : IIfcRelConnects
	{
		Xbim.Ifc4.Interfaces.IIfcSpaceBoundarySelect RelatingSpace { get; set; }
		IIfcElement RelatedBuildingElement { get; set; }
		IIfcConnectionGeometry ConnectionGeometry { get; set; }
		Xbim.Ifc4.Interfaces.IfcPhysicalOrVirtualEnum PhysicalOrVirtualBoundary { get; set; }
		Xbim.Ifc4.Interfaces.IfcInternalOrExternalEnum InternalOrExternalBoundary { get; set; }
	}

	public partial interface IIfcRelVoidsElement : IIfcRelDecomposes
	{
		IIfcElement RelatingBuildingElement { get; set; }
		IIfcFeatureElementSubtraction RelatedOpeningElement { get; set; }
	}

	public partial interface IIfcRelationship : IIfcRoot
	{
	}

	public partial interface IIfcRepresentation : IPersistEntity, IIfcLayeredItem
	{
		IIfcRepresentationContext ContextOfItems { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? RepresentationIdentifier { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? RepresentationType { get; set; }
		IItemSet<IIfcRepresentationItem> Items { get; }
		IEnumerable<IIfcProductRepresentation> OfProductRepresentation { get; }
		IEnumerable<IIfcRepresentationMap> RepresentationMap { get; }
		IEnumerable<IIfcPresentationLayerAssignment> LayerAssignments { get; }
	}

	public partial interface IIfcRepresentationContext : IPersistEntity
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? ContextIdentifier { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? ContextType { get; set; }
	}

	public partial interface IIfcRepresentationItem : IPersistEntity, IIfcLayeredItem
	{
		IEnumerable<IIfcStyledItem> StyledByItem { get; }
		IEnumerable<IIfcPresentationLayerAssignment> LayerAssignment { get; }
	}

	public partial interface IIfcRepresentationMap : IPersistEntity
	{
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement MappingOrigin { get; set; }
		IIfcRepresentation MappedRepresentation { get; set; }
	}

	public partial interface IIfcRoof : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcRoofTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcRoot : IPersistEntity
	{
		Xbim.Ifc4.UtilityResource.IfcGloballyUniqueId GlobalId { get; set; }
		IIfcOwnerHistory OwnerHistory { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
		Xbim.Ifc4.MeasureResource.IfcText? Description { get; set; }
	}

	public partial interface IIfcSIUnit : IIfcNamedUnit
	{
		Xbim.Ifc4.Interfaces.IfcSIPrefix? Prefix { get; set; }
		Xbim.Ifc4.Interfaces.IfcSIUnitName Name { get; set; }
	}

	public partial interface IIfcShapeModel : IIfcRepresentation
	{
	}

	public partial interface IIfcShapeRepresentation : IIfcShapeModel
	{
	}

	public partial interface IIfcSimpleProperty : IIfcProperty
	{
	}

	public partial interface IIfcSite : IIfcSpatialStructureElement
	{
		Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? RefLatitude { get; set; }
		Xbim.Ifc4.MeasureResource.IfcCompoundPlaneAngleMeasure? RefLongitude { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? RefElevation { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? LandTitleNumber { get; set; }
		IIfcPostalAddress SiteAddress { get; set; }
	}

	public partial interface IIfcSlab : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcSlabTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcSlabType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcSlabTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcSolidModel : IIfcGeometricRepresentationItem, IIfcBooleanOperand
	{
	}

	public partial interface IIfcSpace : IIfcSpatialStructureElement, IIfcSpaceBoundarySelect
	{
		Xbim.Ifc4.Interfaces.IfcSpaceTypeEnum? PredefinedType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? ElevationWithFlooring { get; set; }
		IEnumerable<IIfcRelCoversSpaces> HasCoverings { get; }
	}

	public partial interface IIfcSpatialElement : IIfcProduct
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? LongName { get; set; }
		IEnumerable<IIfcRelContainedInSpatialStructure> ContainsElements { get; }
		IEnumerable<IIfcRelSpaceBoundary> BoundedBy { get; }
		IEnumerable<IIfcRelReferencedInSpatialStructure> ReferencesElements { get; }
		IEnumerable<IIfcRelServicesBuildings> ServicedBySystems { get; }
	}

	public partial interface IIfcSpatialStructureElement : IIfcSpatialElement
	{
		Xbim.Ifc4.Interfaces.IfcElementCompositionEnum? CompositionType { get; set; }
	}

	public partial interface IIfcStair : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcStairTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcStairFlight : IIfcBuildingElement
	{
		Xbim.Ifc4.MeasureResource.IfcInteger? NumberOfRisers { get; set; }
		Xbim.Ifc4.MeasureResource.IfcInteger? NumberOfTreads { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? RiserHeight { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? TreadLength { get; set; }
		Xbim.Ifc4.Interfaces.IfcStairFlightTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcStyleModel : IIfcRepresentation
	{
	}

	public partial interface IIfcStyledItem : IIfcRepresentationItem
	{
		IIfcRepresentationItem Item { get; set; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcStyleAssignmentSelect> Styles { get; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Name { get; set; }
	}

	public partial interface IIfcStyledRepresentation : IIfcStyleModel
	{
	}

	public partial interface IIfcSurface : IIfcGeometricRepresentationItem, IIfcSurfaceOrFaceSurface
	{
	}

	public partial interface IIfcSurfaceStyle : IIfcPresentationStyle, IIfcPresentationStyleSelect
	{
		Xbim.Ifc4.Interfaces.IfcSurfaceSide Side { get; set; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcSurfaceStyleElementSelect> Styles { get; }
	}

	public partial interface IIfcSurfaceStyleRendering : IIfcSurfaceStyleShading
	{
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor DiffuseColour { get; set; }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor TransmissionColour { get; set; }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor DiffuseTransmissionColour { get; set; }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor ReflectionColour { get; set; }
		Xbim.Ifc4.Interfaces.IIfcColourOrFactor SpecularColour { get; set; }
		Xbim.Ifc4.Interfaces.IIfcSpecularHighlightSelect SpecularHighlight { get; set; }
		Xbim.Ifc4.Interfaces.IfcReflectanceMethodEnum ReflectanceMethod { get; set; }
	}

	public partial interface IIfcSurfaceStyleShading : IIfcPresentationItem, IIfcSurfaceStyleElementSelect
	{
		IIfcColourRgb SurfaceColour { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? Transparency { get; set; }
	}

	public partial interface IIfcSweptAreaSolid : IIfcSolidModel
	{
		IIfcProfileDef SweptArea { get; set; }
		IIfcAxis2Placement3D Position { get; set; }
	}

	public partial interface IIfcSystem : IIfcGroup
	{
	}

	public partial interface IIfcTask : IIfcProcess
	{
		Xbim.Ifc4.MeasureResource.IfcLabel? Status { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? WorkMethod { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean IsMilestone { get; set; }
		Xbim.Ifc4.MeasureResource.IfcInteger? Priority { get; set; }
		/// <summary>
		/// TaskTime is typed as IPersistEntity in this stub. Xbim's IIfcTask declares it as
		/// IIfcTaskTime, which gives direct access to the task's schedule values.
		/// </summary>
		IPersistEntity TaskTime { get; set; }
		Xbim.Ifc4.Interfaces.IfcTaskTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcTopologicalRepresentationItem : IIfcRepresentationItem
	{
	}

	public partial interface IIfcTransformerType : IIfcEnergyConversionDeviceType
	{
		Xbim.Ifc4.Interfaces.IfcTransformerTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcTrimmedCurve : IIfcBoundedCurve
	{
		IIfcCurve BasisCurve { get; set; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> Trim1 { get; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> Trim2 { get; }
		Xbim.Ifc4.MeasureResource.IfcBoolean SenseAgreement { get; set; }
		Xbim.Ifc4.Interfaces.IfcTrimmingPreference MasterRepresentation { get; set; }
	}

	public partial interface IIfcTypeObject : IIfcObjectDefinition
	{
		Xbim.Ifc4.MeasureResource.IfcIdentifier? ApplicableOccurrence { get; set; }
		IItemSet<IIfcPropertySetDefinition> HasPropertySets { get; }
		IEnumerable<IIfcRelDefinesByType> Types { get; }
	}

	public partial interface IIfcTypeProduct : IIfcTypeObject, IIfcProductSelect
	{
		IItemSet<IIfcRepresentationMap> RepresentationMaps { get; }
		Xbim.Ifc4.MeasureResource.IfcLabel? Tag { get; set; }
	}

	public partial interface IIfcUnitAssignment : IPersistEntity
	{
		IItemSet<Xbim.Ifc4.Interfaces.IIfcUnit> Units { get; }
	}

	public partial interface IIfcVector : IIfcGeometricRepresentationItem
	{
		IIfcDirection Orientation { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure Magnitude { get; set; }
	}

	public partial interface IIfcVertex : IIfcTopologicalRepresentationItem
	{
	}

	public partial interface IIfcVertexLoop : IIfcLoop
	{
		IIfcVertex LoopVertex { get; set; }
	}

	public partial interface IIfcVertexPoint : IIfcVertex
	{
		IIfcPoint VertexGeometry { get; set; }
	}

	public partial interface IIfcVirtualElement : IIfcElement
	{
	}

	public partial interface IIfcWall : IIfcBuildingElement
	{
		Xbim.Ifc4.Interfaces.IfcWallTypeEnum? PredefinedType { get; set; }
	}

	public partial interface IIfcWallStandardCase : IIfcWall
	{
	}

	public partial interface IIfcWallType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcWallTypeEnum PredefinedType { get; set; }
	}

	public partial interface IIfcWindow : IIfcBuildingElement
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallHeight { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? OverallWidth { get; set; }
		Xbim.Ifc4.Interfaces.IfcWindowTypeEnum? PredefinedType { get; set; }
		Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum? PartitioningType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedPartitioningType { get; set; }
	}

	public partial interface IIfcWindowLiningProperties : IIfcPreDefinedPropertySet
	{
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? LiningDepth { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? LiningThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? TransomThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNonNegativeLengthMeasure? MullionThickness { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? FirstTransomOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? SecondTransomOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? FirstMullionOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcNormalisedRatioMeasure? SecondMullionOffset { get; set; }
		/// <summary>
		/// ShapeAspectStyle accepts any IPersistEntity in this stub. Xbim's
		/// IIfcWindowLiningProperties types it as IIfcShapeAspect.
		/// </summary>
		IPersistEntity ShapeAspectStyle { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningOffset { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetX { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure? LiningToPanelOffsetY { get; set; }
	}

	public partial interface IIfcWindowPanelProperties : IIfcPreDefinedPropertySet
	{
		Xbim.Ifc4.Interfaces.IfcWindowPanelOperationEnum OperationType { get; set; }
		Xbim.Ifc4.Interfaces.IfcWindowPanelPositionEnum PanelPosition { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? FrameDepth { get; set; }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure? FrameThickness { get; set; }
		/// <summary>
		/// In this stub ShapeAspectStyle is a plain IPersistEntity. Xbim's
		/// IIfcWindowPanelProperties declares it as IIfcShapeAspect, so assignments of other entity
		/// kinds compile here but not against the library.
		/// </summary>
		IPersistEntity ShapeAspectStyle { get; set; }
	}

	public partial interface IIfcWindowStyle : IIfcTypeProduct
	{
		Xbim.Ifc4.Interfaces.IfcWindowStyleConstructionEnum ConstructionType { get; set; }
		Xbim.Ifc4.Interfaces.IfcWindowStyleOperationEnum OperationType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean ParameterTakesPrecedence { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean Sizeable { get; set; }
	}

	public partial interface IIfcWindowType : IIfcBuildingElementType
	{
		Xbim.Ifc4.Interfaces.IfcWindowTypeEnum PredefinedType { get; set; }
		Xbim.Ifc4.Interfaces.IfcWindowTypePartitioningEnum PartitioningType { get; set; }
		Xbim.Ifc4.MeasureResource.IfcBoolean? ParameterTakesPrecedence { get; set; }
		Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedPartitioningType { get; set; }
	}
}
