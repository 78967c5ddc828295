// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of PresentationOrganizationResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.PresentationOrganizationResource
{
	public partial interface IfcLayeredItem : IPersistEntity { }

	[ExpressType("IfcPresentationLayerAssignment")]
	public partial class IfcPresentationLayerAssignment : PersistEntity, Xbim.Ifc4.Interfaces.IIfcPresentationLayerAssignment
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private ItemSet<Xbim.Ifc2x3.PresentationOrganizationResource.IfcLayeredItem> _assignedItems;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.PresentationOrganizationResource.IfcLayeredItem> AssignedItems { get => _assignedItems ?? (_assignedItems = new ItemSet<Xbim.Ifc2x3.PresentationOrganizationResource.IfcLayeredItem>(this)); private set => _assignedItems = (ItemSet<Xbim.Ifc2x3.PresentationOrganizationResource.IfcLayeredItem>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier? _identifier;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier? Identifier { get => _identifier; set => Set(v => _identifier = v, _identifier, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcPresentationLayerAssignment.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcPresentationLayerAssignment.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcLayeredItem> IIfcPresentationLayerAssignment.AssignedItems => Cross.List<Xbim.Ifc4.Interfaces.IIfcLayeredItem>(AssignedItems);
		Xbim.Ifc4.MeasureResource.IfcIdentifier? IIfcPresentationLayerAssignment.Identifier { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcIdentifier?>(Identifier); set => Identifier = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcIdentifier?>(value); }
	}
}
