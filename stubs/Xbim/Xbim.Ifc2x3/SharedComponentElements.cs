// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of SharedComponentElements with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.SharedComponentElements
{
	[ExpressType("IfcDiscreteAccessory")]
	public partial class IfcDiscreteAccessory : Xbim.Ifc2x3.SharedComponentElements.IfcElementComponent, Xbim.Ifc4.Interfaces.IIfcDiscreteAccessory
	{
		Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum? IIfcDiscreteAccessory.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcDiscreteAccessoryType")]
	public partial class IfcDiscreteAccessoryType : Xbim.Ifc2x3.SharedComponentElements.IfcElementComponentType, Xbim.Ifc4.Interfaces.IIfcDiscreteAccessoryType
	{
		Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum IIfcDiscreteAccessoryType.PredefinedType { get => default; set { } }
	}

	[ExpressType("IfcElementComponent")]
	public partial class IfcElementComponent : Xbim.Ifc2x3.ProductExtension.IfcElement, Xbim.Ifc4.Interfaces.IIfcElementComponent
	{
	}

	[ExpressType("IfcElementComponentType")]
	public partial class IfcElementComponentType : Xbim.Ifc2x3.ProductExtension.IfcElementType, Xbim.Ifc4.Interfaces.IIfcElementComponentType
	{
	}
}
