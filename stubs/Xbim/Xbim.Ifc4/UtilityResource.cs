// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of UtilityResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.UtilityResource
{
	[ExpressType("IfcGloballyUniqueId")]
	public partial struct IfcGloballyUniqueId : IExpressValueType
	{
		private readonly string _value;
		public IfcGloballyUniqueId(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcGloballyUniqueId(string value) => new IfcGloballyUniqueId(value);
		public static implicit operator string(IfcGloballyUniqueId value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcApplication")]
	public partial class IfcApplication : PersistEntity, IIfcApplication
	{
		/// <summary>
		/// This stub types its attributes by interface, so any IIfcOrganization is accepted here.
		/// Xbim.Ifc4 stores them as its own concrete classes and exposes the interfaces only
		/// through explicit implementation.
		/// </summary>
		private IIfcOrganization _applicationDeveloper;
		[EntityAttribute(1)]
		public IIfcOrganization ApplicationDeveloper { get => _applicationDeveloper; set => Set(v => _applicationDeveloper = v, _applicationDeveloper, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel _version;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Version { get => _version; set => Set(v => _version = v, _version, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel _applicationFullName;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcLabel ApplicationFullName { get => _applicationFullName; set => Set(v => _applicationFullName = v, _applicationFullName, value); }
		private Xbim.Ifc4.MeasureResource.IfcIdentifier _applicationIdentifier;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier ApplicationIdentifier { get => _applicationIdentifier; set => Set(v => _applicationIdentifier = v, _applicationIdentifier, value); }
	}

	[ExpressType("IfcOwnerHistory")]
	public partial class IfcOwnerHistory : PersistEntity, IIfcOwnerHistory
	{
		private IIfcPersonAndOrganization _owningUser;
		[EntityAttribute(1)]
		public IIfcPersonAndOrganization OwningUser { get => _owningUser; set => Set(v => _owningUser = v, _owningUser, value); }
		private IIfcApplication _owningApplication;
		[EntityAttribute(2)]
		public IIfcApplication OwningApplication { get => _owningApplication; set => Set(v => _owningApplication = v, _owningApplication, value); }
		private Xbim.Ifc4.Interfaces.IfcStateEnum? _state;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.Interfaces.IfcStateEnum? State { get => _state; set => Set(v => _state = v, _state, value); }
		private Xbim.Ifc4.Interfaces.IfcChangeActionEnum? _changeAction;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.Interfaces.IfcChangeActionEnum? ChangeAction { get => _changeAction; set => Set(v => _changeAction = v, _changeAction, value); }
		private Xbim.Ifc4.DateTimeResource.IfcTimeStamp? _lastModifiedDate;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.DateTimeResource.IfcTimeStamp? LastModifiedDate { get => _lastModifiedDate; set => Set(v => _lastModifiedDate = v, _lastModifiedDate, value); }
		private IIfcPersonAndOrganization _lastModifyingUser;
		[EntityAttribute(6, true)]
		public IIfcPersonAndOrganization LastModifyingUser { get => _lastModifyingUser; set => Set(v => _lastModifyingUser = v, _lastModifyingUser, value); }
		private IIfcApplication _lastModifyingApplication;
		[EntityAttribute(7, true)]
		public IIfcApplication LastModifyingApplication { get => _lastModifyingApplication; set => Set(v => _lastModifyingApplication = v, _lastModifyingApplication, value); }
		private Xbim.Ifc4.DateTimeResource.IfcTimeStamp _creationDate;
		[EntityAttribute(8)]
		public Xbim.Ifc4.DateTimeResource.IfcTimeStamp CreationDate { get => _creationDate; set => Set(v => _creationDate = v, _creationDate, value); }
	}
}
