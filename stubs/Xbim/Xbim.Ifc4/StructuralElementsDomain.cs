// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of StructuralElementsDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.StructuralElementsDomain
{
	[ExpressType("IfcFooting")]
	public partial class IfcFooting : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcFooting
	{
		private Xbim.Ifc4.Interfaces.IfcFootingTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcFootingTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
	}

	[ExpressType("IfcPile")]
	public partial class IfcPile : Xbim.Ifc4.ProductExtension.IfcBuildingElement, IIfcPile
	{
		private Xbim.Ifc4.Interfaces.IfcPileTypeEnum? _predefinedType;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.Interfaces.IfcPileTypeEnum? PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc4.Interfaces.IfcPileConstructionEnum? _constructionType;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.Interfaces.IfcPileConstructionEnum? ConstructionType { get => _constructionType; set => Set(v => _constructionType = v, _constructionType, value); }
	}
}
