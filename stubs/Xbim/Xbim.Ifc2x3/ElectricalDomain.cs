// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of ElectricalDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.ElectricalDomain
{
	[ExpressType("IfcCableCarrierFittingTypeEnum")]
	public enum IfcCableCarrierFittingTypeEnum { BEND, CROSS, REDUCER, TEE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCableCarrierSegmentTypeEnum")]
	public enum IfcCableCarrierSegmentTypeEnum { CABLELADDERSEGMENT, CABLETRAYSEGMENT, CABLETRUNKINGSEGMENT, CONDUITSEGMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCableSegmentTypeEnum")]
	public enum IfcCableSegmentTypeEnum { CABLESEGMENT, CONDUCTORSEGMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElectricApplianceTypeEnum")]
	public enum IfcElectricApplianceTypeEnum { COMPUTER, DIRECTWATERHEATER, DISHWASHER, ELECTRICCOOKER, ELECTRICHEATER, FACSIMILE, FREESTANDINGFAN, FREEZER, FRIDGE_FREEZER, HANDDRYER, INDIRECTWATERHEATER, MICROWAVE, PHOTOCOPIER, PRINTER, REFRIGERATOR, RADIANTHEATER, SCANNER, TELEPHONE, TUMBLEDRYER, TV, VENDINGMACHINE, WASHINGMACHINE, WATERHEATER, WATERCOOLER, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElectricDistributionPointFunctionEnum")]
	public enum IfcElectricDistributionPointFunctionEnum { ALARMPANEL, CONSUMERUNIT, CONTROLPANEL, DISTRIBUTIONBOARD, GASDETECTORPANEL, INDICATORPANEL, MIMICPANEL, MOTORCONTROLCENTRE, SWITCHBOARD, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElectricHeaterTypeEnum")]
	public enum IfcElectricHeaterTypeEnum { ELECTRICPOINTHEATER, ELECTRICCABLEHEATER, ELECTRICMATHEATER, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcElectricMotorTypeEnum")]
	public enum IfcElectricMotorTypeEnum { DC, INDUCTION, POLYPHASE, RELUCTANCESYNCHRONOUS, SYNCHRONOUS, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcLampTypeEnum")]
	public enum IfcLampTypeEnum { COMPACTFLUORESCENT, FLUORESCENT, HIGHPRESSUREMERCURY, HIGHPRESSURESODIUM, METALHALIDE, TUNGSTENFILAMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcLightFixtureTypeEnum")]
	public enum IfcLightFixtureTypeEnum { POINTSOURCE, DIRECTIONSOURCE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcOutletTypeEnum")]
	public enum IfcOutletTypeEnum { AUDIOVISUALOUTLET, COMMUNICATIONSOUTLET, POWEROUTLET, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcProtectiveDeviceTypeEnum")]
	public enum IfcProtectiveDeviceTypeEnum { FUSEDISCONNECTOR, CIRCUITBREAKER, EARTHFAILUREDEVICE, RESIDUALCURRENTCIRCUITBREAKER, RESIDUALCURRENTSWITCH, VARISTOR, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcTransformerTypeEnum")]
	public enum IfcTransformerTypeEnum { CURRENT, FREQUENCY, VOLTAGE, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcCableCarrierFittingType")]
	public partial class IfcCableCarrierFittingType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowFittingType, Xbim.Ifc4.Interfaces.IIfcCableCarrierFittingType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcCableCarrierFittingTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcCableCarrierFittingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcCableCarrierFittingTypeEnum IIfcCableCarrierFittingType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcCableCarrierFittingTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcCableCarrierFittingTypeEnum>(value); }
	}

	[ExpressType("IfcCableCarrierSegmentType")]
	public partial class IfcCableCarrierSegmentType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowSegmentType, Xbim.Ifc4.Interfaces.IIfcCableCarrierSegmentType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcCableCarrierSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcCableCarrierSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcCableCarrierSegmentTypeEnum IIfcCableCarrierSegmentType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcCableCarrierSegmentTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcCableCarrierSegmentTypeEnum>(value); }
	}

	[ExpressType("IfcCableSegmentType")]
	public partial class IfcCableSegmentType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowSegmentType, Xbim.Ifc4.Interfaces.IIfcCableSegmentType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcCableSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcCableSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcCableSegmentTypeEnum IIfcCableSegmentType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcCableSegmentTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcCableSegmentTypeEnum>(value); }
	}

	[ExpressType("IfcElectricApplianceType")]
	public partial class IfcElectricApplianceType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowTerminalType, Xbim.Ifc4.Interfaces.IIfcElectricApplianceType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcElectricApplianceTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcElectricApplianceTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcElectricApplianceTypeEnum IIfcElectricApplianceType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcElectricApplianceTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcElectricApplianceTypeEnum>(value); }
	}

	[ExpressType("IfcElectricDistributionPoint")]
	public partial class IfcElectricDistributionPoint : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowController
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcElectricDistributionPointFunctionEnum _distributionPointFunction;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcElectricDistributionPointFunctionEnum DistributionPointFunction { get => _distributionPointFunction; set => Set(v => _distributionPointFunction = v, _distributionPointFunction, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _userDefinedFunction;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? UserDefinedFunction { get => _userDefinedFunction; set => Set(v => _userDefinedFunction = v, _userDefinedFunction, value); }
	}

	[ExpressType("IfcElectricHeaterType")]
	public partial class IfcElectricHeaterType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowTerminalType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcElectricHeaterTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcElectricHeaterTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcElectricMotorType")]
	public partial class IfcElectricMotorType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcEnergyConversionDeviceType, Xbim.Ifc4.Interfaces.IIfcElectricMotorType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcElectricMotorTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcElectricMotorTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcElectricMotorTypeEnum IIfcElectricMotorType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcElectricMotorTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcElectricMotorTypeEnum>(value); }
	}

	[ExpressType("IfcElectricalElement")]
	public partial class IfcElectricalElement : Xbim.Ifc2x3.ProductExtension.IfcElement
	{
	}

	[ExpressType("IfcLampType")]
	public partial class IfcLampType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowTerminalType, Xbim.Ifc4.Interfaces.IIfcLampType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcLampTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcLampTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcLampTypeEnum IIfcLampType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcLampTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcLampTypeEnum>(value); }
	}

	[ExpressType("IfcLightFixtureType")]
	public partial class IfcLightFixtureType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowTerminalType, Xbim.Ifc4.Interfaces.IIfcLightFixtureType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcLightFixtureTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcLightFixtureTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcLightFixtureTypeEnum IIfcLightFixtureType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcLightFixtureTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcLightFixtureTypeEnum>(value); }
	}

	[ExpressType("IfcOutletType")]
	public partial class IfcOutletType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowTerminalType, Xbim.Ifc4.Interfaces.IIfcOutletType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcOutletTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcOutletTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcOutletTypeEnum IIfcOutletType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcOutletTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcOutletTypeEnum>(value); }
	}

	[ExpressType("IfcProtectiveDeviceType")]
	public partial class IfcProtectiveDeviceType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowControllerType, Xbim.Ifc4.Interfaces.IIfcProtectiveDeviceType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcProtectiveDeviceTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcProtectiveDeviceTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcProtectiveDeviceTypeEnum IIfcProtectiveDeviceType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcProtectiveDeviceTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcProtectiveDeviceTypeEnum>(value); }
	}

	[ExpressType("IfcTransformerType")]
	public partial class IfcTransformerType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcEnergyConversionDeviceType, Xbim.Ifc4.Interfaces.IIfcTransformerType
	{
		private Xbim.Ifc2x3.ElectricalDomain.IfcTransformerTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.ElectricalDomain.IfcTransformerTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcTransformerTypeEnum IIfcTransformerType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcTransformerTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.ElectricalDomain.IfcTransformerTypeEnum>(value); }
	}
}
