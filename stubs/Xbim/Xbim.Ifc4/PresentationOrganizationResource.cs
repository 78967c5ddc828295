// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of PresentationOrganizationResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.PresentationOrganizationResource
{
	public partial interface IfcLayeredItem : Xbim.Ifc4.Interfaces.IIfcLayeredItem { }

	[ExpressType("IfcPresentationLayerAssignment")]
	public partial class IfcPresentationLayerAssignment : PersistEntity, IIfcPresentationLayerAssignment
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcLayeredItem> _assignedItems;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcLayeredItem> AssignedItems { get => _assignedItems ?? (_assignedItems = new ItemSet<Xbim.Ifc4.Interfaces.IIfcLayeredItem>(this)); private set => _assignedItems = (ItemSet<Xbim.Ifc4.Interfaces.IIfcLayeredItem>)value; }
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _identifier;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? Identifier { get => _identifier; set => Set(v => _identifier = v, _identifier, value); }
	}
}
