// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of SharedBldgServiceElements with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.SharedBldgServiceElements
{
	[ExpressType("IfcFlowDirectionEnum")]
	public enum IfcFlowDirectionEnum { SOURCE, SINK, SOURCEANDSINK, NOTDEFINED }

	[ExpressType("IfcDistributionFlowElement")]
	public partial class IfcDistributionFlowElement : Xbim.Ifc2x3.ProductExtension.IfcDistributionElement, Xbim.Ifc4.Interfaces.IIfcDistributionFlowElement
	{
		[EntityAttribute(-1, inverseOf: "RelatingFlowElement")]
		public IEnumerable<Xbim.Ifc2x3.SharedBldgServiceElements.IfcRelFlowControlElements> HasControlElements => Inverse<Xbim.Ifc2x3.SharedBldgServiceElements.IfcRelFlowControlElements>(r => r.RelatingFlowElement == this);
		IEnumerable<IIfcRelFlowControlElements> IIfcDistributionFlowElement.HasControlElements => HasControlElements.OfType<IIfcRelFlowControlElements>();
	}

	[ExpressType("IfcDistributionFlowElementType")]
	public partial class IfcDistributionFlowElementType : Xbim.Ifc2x3.ProductExtension.IfcDistributionElementType, Xbim.Ifc4.Interfaces.IIfcDistributionFlowElementType
	{
	}

	[ExpressType("IfcDistributionPort")]
	public partial class IfcDistributionPort : Xbim.Ifc2x3.ProductExtension.IfcPort, Xbim.Ifc4.Interfaces.IIfcDistributionPort
	{
		private Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowDirectionEnum? _flowDirection;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowDirectionEnum? FlowDirection { get => _flowDirection; set => Set(v => _flowDirection = v, _flowDirection, value); }
		Xbim.Ifc4.Interfaces.IfcFlowDirectionEnum? IIfcDistributionPort.FlowDirection { get => Cross.To<Xbim.Ifc4.Interfaces.IfcFlowDirectionEnum?>(FlowDirection); set => FlowDirection = Cross.To<Xbim.Ifc2x3.SharedBldgServiceElements.IfcFlowDirectionEnum?>(value); }
		/// <summary>
		/// In this stub the Ifc4 view's PredefinedType here and SystemType below always read null,
		/// and any value assigned through IIfcDistributionPort is discarded. Xbim instead keeps
		/// such a value in memory on the entity, so code that writes one of these and reads it back
		/// gets a different result under this stub.
		/// </summary>
		Xbim.Ifc4.Interfaces.IfcDistributionPortTypeEnum? IIfcDistributionPort.PredefinedType { get => default; set { } }
		Xbim.Ifc4.Interfaces.IfcDistributionSystemEnum? IIfcDistributionPort.SystemType { get => default; set { } }
	}

	[ExpressType("IfcEnergyConversionDevice")]
	public partial class IfcEnergyConversionDevice : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement, Xbim.Ifc4.Interfaces.IIfcEnergyConversionDevice
	{
	}

	[ExpressType("IfcEnergyConversionDeviceType")]
	public partial class IfcEnergyConversionDeviceType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElementType, Xbim.Ifc4.Interfaces.IIfcEnergyConversionDeviceType
	{
	}

	[ExpressType("IfcFlowController")]
	public partial class IfcFlowController : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement, Xbim.Ifc4.Interfaces.IIfcFlowController
	{
	}

	[ExpressType("IfcFlowControllerType")]
	public partial class IfcFlowControllerType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElementType, Xbim.Ifc4.Interfaces.IIfcFlowControllerType
	{
	}

	[ExpressType("IfcFlowFitting")]
	public partial class IfcFlowFitting : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement, Xbim.Ifc4.Interfaces.IIfcFlowFitting
	{
	}

	[ExpressType("IfcFlowFittingType")]
	public partial class IfcFlowFittingType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElementType, Xbim.Ifc4.Interfaces.IIfcFlowFittingType
	{
	}

	[ExpressType("IfcFlowSegment")]
	public partial class IfcFlowSegment : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement, Xbim.Ifc4.Interfaces.IIfcFlowSegment
	{
	}

	[ExpressType("IfcFlowSegmentType")]
	public partial class IfcFlowSegmentType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElementType, Xbim.Ifc4.Interfaces.IIfcFlowSegmentType
	{
	}

	[ExpressType("IfcFlowTerminal")]
	public partial class IfcFlowTerminal : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement, Xbim.Ifc4.Interfaces.IIfcFlowTerminal
	{
	}

	[ExpressType("IfcFlowTerminalType")]
	public partial class IfcFlowTerminalType : Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElementType, Xbim.Ifc4.Interfaces.IIfcFlowTerminalType
	{
	}

	[ExpressType("IfcRelFlowControlElements")]
	public partial class IfcRelFlowControlElements : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelFlowControlElements
	{
		private ItemSet<IPersistEntity> _relatedControlElements;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IPersistEntity> RelatedControlElements { get => _relatedControlElements ?? (_relatedControlElements = new ItemSet<IPersistEntity>(this)); private set => _relatedControlElements = (ItemSet<IPersistEntity>)value; }
		private Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement _relatingFlowElement;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement RelatingFlowElement { get => _relatingFlowElement; set => Set(v => _relatingFlowElement = v, _relatingFlowElement, value); }
		IItemSet<IPersistEntity> IIfcRelFlowControlElements.RelatedControlElements => Cross.List<IPersistEntity>(RelatedControlElements);
		IIfcDistributionFlowElement IIfcRelFlowControlElements.RelatingFlowElement { get => Cross.To<IIfcDistributionFlowElement>(RelatingFlowElement); set => RelatingFlowElement = Cross.To<Xbim.Ifc2x3.SharedBldgServiceElements.IfcDistributionFlowElement>(value); }
	}
}
