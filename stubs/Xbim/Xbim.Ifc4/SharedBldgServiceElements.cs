// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of SharedBldgServiceElements with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.SharedBldgServiceElements
{
	[ExpressType("IfcDistributionFlowElement")]
	public partial class IfcDistributionFlowElement : Xbim.Ifc4.ProductExtension.IfcDistributionElement, IIfcDistributionFlowElement
	{
		[EntityAttribute(-1, inverseOf: "RelatingFlowElement")]
		public IEnumerable<IIfcRelFlowControlElements> HasControlElements => Inverse<IIfcRelFlowControlElements>(r => r.RelatingFlowElement == this);
	}

	[ExpressType("IfcDistributionFlowElementType")]
	public partial class IfcDistributionFlowElementType : Xbim.Ifc4.ProductExtension.IfcDistributionElementType, IIfcDistributionFlowElementType
	{
	}

	[ExpressType("IfcDistributionPort")]
	public partial class IfcDistributionPort : Xbim.Ifc4.ProductExtension.IfcPort, IIfcDistributionPort
	{
		private Xbim.Ifc4.Interfaces.IfcFlowDirectionEnum? _flowDirection;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.Interfaces.IfcFlowDirectionEnum? FlowDirection { get => _flowDirection; set => Set(v => _flowDirection = v, _flowDirection, value); }
		private Xbim.Ifc4.Interfaces.IfcDistributionPortTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcDistributionPortTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.Interfaces.IfcDistributionSystemEnum? _systemType;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.Interfaces.IfcDistributionSystemEnum? SystemType { get => _systemType; set => Set(v => _systemType = v, _systemType, value); }
	}

	[ExpressType("IfcEnergyConversionDevice")]
	public partial class IfcEnergyConversionDevice : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElement, IIfcEnergyConversionDevice
	{
	}

	[ExpressType("IfcEnergyConversionDeviceType")]
	public partial class IfcEnergyConversionDeviceType : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElementType, IIfcEnergyConversionDeviceType
	{
	}

	[ExpressType("IfcFlowController")]
	public partial class IfcFlowController : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElement, IIfcFlowController
	{
	}

	[ExpressType("IfcFlowControllerType")]
	public partial class IfcFlowControllerType : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElementType, IIfcFlowControllerType
	{
	}

	[ExpressType("IfcFlowFitting")]
	public partial class IfcFlowFitting : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElement, IIfcFlowFitting
	{
	}

	[ExpressType("IfcFlowFittingType")]
	public partial class IfcFlowFittingType : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElementType, IIfcFlowFittingType
	{
	}

	[ExpressType("IfcFlowSegment")]
	public partial class IfcFlowSegment : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElement, IIfcFlowSegment
	{
	}

	[ExpressType("IfcFlowSegmentType")]
	public partial class IfcFlowSegmentType : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElementType, IIfcFlowSegmentType
	{
	}

	[ExpressType("IfcFlowTerminal")]
	public partial class IfcFlowTerminal : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElement, IIfcFlowTerminal
	{
	}

	[ExpressType("IfcFlowTerminalType")]
	public partial class IfcFlowTerminalType : Xbim.Ifc4.SharedBldgServiceElements.IfcDistributionFlowElementType, IIfcFlowTerminalType
	{
	}

	[ExpressType("IfcRelFlowControlElements")]
	public partial class IfcRelFlowControlElements : Xbim.Ifc4.Kernel.IfcRelConnects, IIfcRelFlowControlElements
	{
		private ItemSet<IPersistEntity> _relatedControlElements;
		/// <summary>
		/// The schema and the library type this set as distribution control elements, but the
		/// stub's set takes any IPersistEntity, so entities of other types can be added without the
		/// compile error the library's typed set would give.
		/// </summary>
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IPersistEntity> RelatedControlElements { get => _relatedControlElements ?? (_relatedControlElements = new ItemSet<IPersistEntity>(this)); private set => _relatedControlElements = (ItemSet<IPersistEntity>)value; }
		private IIfcDistributionFlowElement _relatingFlowElement;
		[EntityAttribute(6)]
		public IIfcDistributionFlowElement RelatingFlowElement { get => _relatingFlowElement; set => Set(v => _relatingFlowElement = v, _relatingFlowElement, value); }
	}
}
