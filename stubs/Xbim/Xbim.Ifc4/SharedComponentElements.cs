// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of SharedComponentElements with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.SharedComponentElements
{
	[ExpressType("IfcDiscreteAccessory")]
	public partial class IfcDiscreteAccessory : Xbim.Ifc4.ProductExtension.IfcElementComponent, IIfcDiscreteAccessory
	{
		private Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcDiscreteAccessoryType")]
	public partial class IfcDiscreteAccessoryType : Xbim.Ifc4.ProductExtension.IfcElementComponentType, IIfcDiscreteAccessoryType
	{
		private Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum _predefinedType;
		[EntityAttribute(10)]
		public Xbim.Ifc4.Interfaces.IfcDiscreteAccessoryTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}
}
