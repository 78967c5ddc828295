// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of HvacDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.HvacDomain
{
	[ExpressType("IfcDuctFitting")]
	public partial class IfcDuctFitting : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowFitting, IIfcDuctFitting
	{
		private Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum? _predefinedType;
		/// <summary>
		/// The getter returns the field directly. Xbim's generated property instead calls Activate
		/// on an entity that is not yet activated before returning the field, so its lazily loaded
		/// attributes are read first.
		/// </summary>
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcDuctFittingType")]
	public partial class IfcDuctFittingType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowFittingType, IIfcDuctFittingType
	{
		private Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcDuctFittingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcDuctSegment")]
	public partial class IfcDuctSegment : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowSegment, IIfcDuctSegment
	{
		private Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcDuctSegmentType")]
	public partial class IfcDuctSegmentType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowSegmentType, IIfcDuctSegmentType
	{
		private Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcDuctSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPipeFitting")]
	public partial class IfcPipeFitting : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowFitting, IIfcPipeFitting
	{
		private Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPipeFittingType")]
	public partial class IfcPipeFittingType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowFittingType, IIfcPipeFittingType
	{
		private Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcPipeFittingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPipeSegment")]
	public partial class IfcPipeSegment : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowSegment, IIfcPipeSegment
	{
		private Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPipeSegmentType")]
	public partial class IfcPipeSegmentType : Xbim.Ifc4.SharedBldgServiceElements.IfcFlowSegmentType, IIfcPipeSegmentType
	{
		private Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcPipeSegmentTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}
}
