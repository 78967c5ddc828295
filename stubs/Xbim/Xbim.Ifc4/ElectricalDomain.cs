// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of ElectricalDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.ElectricalDomain
{
	[ExpressType("IfcCableCarrierFittingType")]
	public partial class IfcCableCarrierFittingType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowFittingType, IIfcCableCarrierFittingType
	{
		/// <summary>
		/// The getter returns the field as it stands, whereas xBIM's generated getters first call
		/// Activate so that an entity of a lazily loaded model reads its attributes in; every
		/// PredefinedType getter in this file reads its field the same way.
		/// </summary>
		private Xbim.Ifc4.Interfaces.IfcCableCarrierFittingTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcCableCarrierFittingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcCableCarrierSegmentType")]
	public partial class IfcCableCarrierSegmentType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowSegmentType, IIfcCableCarrierSegmentType
	{
		private Xbim.Ifc4.Interfaces.IfcCableCarrierSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcCableCarrierSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcCableSegmentType")]
	public partial class IfcCableSegmentType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowSegmentType, IIfcCableSegmentType
	{
		private Xbim.Ifc4.Interfaces.IfcCableSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcCableSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcElectricApplianceType")]
	public partial class IfcElectricApplianceType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowTerminalType, IIfcElectricApplianceType
	{
		private Xbim.Ifc4.Interfaces.IfcElectricApplianceTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcElectricApplianceTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcElectricMotorType")]
	public partial class IfcElectricMotorType : Xbim.Ifc4.SharedBldgServiceElements.IfcEnergyConversionDeviceType, IIfcElectricMotorType
	{
		private Xbim.Ifc4.Interfaces.IfcElectricMotorTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcElectricMotorTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcLampType")]
	public partial class IfcLampType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowTerminalType, IIfcLampType
	{
		private Xbim.Ifc4.Interfaces.IfcLampTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcLampTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcLightFixtureType")]
	public partial class IfcLightFixtureType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowTerminalType, IIfcLightFixtureType
	{
		private Xbim.Ifc4.Interfaces.IfcLightFixtureTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcLightFixtureTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcOutletType")]
	public partial class IfcOutletType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowTerminalType, IIfcOutletType
	{
		private Xbim.Ifc4.Interfaces.IfcOutletTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcOutletTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcProtectiveDeviceType")]
	public partial class IfcProtectiveDeviceType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowControllerType, IIfcProtectiveDeviceType
	{
		private Xbim.Ifc4.Interfaces.IfcProtectiveDeviceTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcProtectiveDeviceTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcTransformerType")]
	public partial class IfcTransformerType : Xbim.Ifc4.SharedBldgServiceElements.IfcEnergyConversionDeviceType, IIfcTransformerType
	{
		private Xbim.Ifc4.Interfaces.IfcTransformerTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcTransformerTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}
}
