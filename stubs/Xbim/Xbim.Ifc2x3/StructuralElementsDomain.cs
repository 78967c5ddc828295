// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of StructuralElementsDomain with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.StructuralElementsDomain
{
	[ExpressType("IfcFootingTypeEnum")]
	public enum IfcFootingTypeEnum { FOOTING_BEAM, PAD_FOOTING, PILE_CAP, STRIP_FOOTING, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPileConstructionEnum")]
	public enum IfcPileConstructionEnum { CAST_IN_PLACE, COMPOSITE, PRECAST_CONCRETE, PREFAB_STEEL, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcPileTypeEnum")]
	public enum IfcPileTypeEnum { COHESION, FRICTION, SUPPORT, USERDEFINED, NOTDEFINED }

	[ExpressType("IfcFooting")]
	public partial class IfcFooting : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcFooting
	{
		private Xbim.Ifc2x3.StructuralElementsDomain.IfcFootingTypeEnum _predefinedType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.StructuralElementsDomain.IfcFootingTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		Xbim.Ifc4.Interfaces.IfcFootingTypeEnum? IIfcFooting.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcFootingTypeEnum?>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.StructuralElementsDomain.IfcFootingTypeEnum>(value); }
	}

	[ExpressType("IfcPile")]
	public partial class IfcPile : Xbim.Ifc2x3.ProductExtension.IfcBuildingElement, Xbim.Ifc4.Interfaces.IIfcPile
	{
		private Xbim.Ifc2x3.StructuralElementsDomain.IfcPileTypeEnum _predefinedType;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.StructuralElementsDomain.IfcPileTypeEnum PredefinedType { get => _predefinedType; set => Set(v => _predefinedType = v, _predefinedType, value); }
		private Xbim.Ifc2x3.StructuralElementsDomain.IfcPileConstructionEnum? _constructionType;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.StructuralElementsDomain.IfcPileConstructionEnum? ConstructionType { get => _constructionType; set => Set(v => _constructionType = v, _constructionType, value); }
		Xbim.Ifc4.Interfaces.IfcPileTypeEnum? IIfcPile.PredefinedType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcPileTypeEnum?>(PredefinedType); set => PredefinedType = Cross.To<Xbim.Ifc2x3.StructuralElementsDomain.IfcPileTypeEnum>(value); }
		Xbim.Ifc4.Interfaces.IfcPileConstructionEnum? IIfcPile.ConstructionType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcPileConstructionEnum?>(ConstructionType); set => ConstructionType = Cross.To<Xbim.Ifc2x3.StructuralElementsDomain.IfcPileConstructionEnum?>(value); }
	}
}
