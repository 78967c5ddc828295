// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of HVACDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.HVACDomain
{
	[ExpressType("IfcDuctFittingTypeEnum")]
	public enum IfcDuctFittingTypeEnum { BEND, CONNECTOR, ENTRY, EXIT, JUNCTION, OBSTRUCTION, TRANSITION, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDuctSegmentTypeEnum")]
	public enum IfcDuctSegmentTypeEnum { RIGIDSEGMENT, FLEXIBLESEGMENT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPipeFittingTypeEnum")]
	public enum IfcPipeFittingTypeEnum { BEND, CONNECTOR, ENTRY, EXIT, JUNCTION, OBSTRUCTION, TRANSITION, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPipeSegmentTypeEnum")]
	public enum IfcPipeSegmentTypeEnum { FLEXIBLESEGMENT, RIGIDSEGMENT, GUTTER, SPOOL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcDuctFittingType")]
	public partial class IfcDuctFittingType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowFittingType, Xbim.Ifc4.Interfaces.IIfcDuctFittingType
	{
		private Xbim.Ifc2x3.HVACDomain.IfcDuctFittingTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.HVACDomain.IfcDuctFittingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum IIfcDuctFittingType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.HVACDomain.IfcDuctFittingTypeEnum>(value); }
	}

	[ExpressType("IfcDuctSegmentType")]
	public partial class IfcDuctSegmentType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowSegmentType, Xbim.Ifc4.Interfaces.IIfcDuctSegmentType
	{
		private Xbim.Ifc2x3.HVACDomain.IfcDuctSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.HVACDomain.IfcDuctSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum IIfcDuctSegmentType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.HVACDomain.IfcDuctSegmentTypeEnum>(value); }
	}

	[ExpressType("IfcPipeFittingType")]
	public partial class IfcPipeFittingType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowFittingType, Xbim.Ifc4.Interfaces.IIfcPipeFittingType
	{
		private Xbim.Ifc2x3.HVACDomain.IfcPipeFittingTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.HVACDomain.IfcPipeFittingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum IIfcPipeFittingType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.HVACDomain.IfcPipeFittingTypeEnum>(value); }
	}

	[ExpressType("IfcPipeSegmentType")]
	public partial class IfcPipeSegmentType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowSegmentType, Xbim.Ifc4.Interfaces.IIfcPipeSegmentType
	{
		private Xbim.Ifc2x3.HVACDomain.IfcPipeSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc2x3.HVACDomain.IfcPipeSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum IIfcPipeSegmentType.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.HVACDomain.IfcPipeSegmentTypeEnum>(value); }
	}
}
