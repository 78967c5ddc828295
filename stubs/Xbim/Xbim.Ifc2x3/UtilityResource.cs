// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of UtilityResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.UtilityResource
{
	[ExpressType("IfcChangeActionEnum")]
	public enum IfcChangeActionEnum { NOCHANGE, MODIFIED, ADDED, DELETED, MODIFIEDADDED, MODIFIEDDELETED }

	[ExpressType("IfcStateEnum")]
	public enum IfcStateEnum { READWRITE, READONLY, LOCKED, READWRITELOCKED, READONLYLOCKED }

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
	public partial class IfcApplication : PersistEntity, Xbim.Ifc4.Interfaces.IIfcApplication
	{
		private Xbim.Ifc2x3.ActorResource.IfcOrganization _applicationDeveloper;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.ActorResource.IfcOrganization ApplicationDeveloper { get => _applicationDeveloper; set => Set(v => _applicationDeveloper = v, _applicationDeveloper, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _version;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Version { get => _version; set => Set(v => _version = v, _version, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _applicationFullName;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel ApplicationFullName { get => _applicationFullName; set => Set(v => _applicationFullName = v, _applicationFullName, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier _applicationIdentifier;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier ApplicationIdentifier { get => _applicationIdentifier; set => Set(v => _applicationIdentifier = v, _applicationIdentifier, value); }
		IIfcOrganization IIfcApplication.ApplicationDeveloper { get => Cross.To<IIfcOrganization>(ApplicationDeveloper); set => ApplicationDeveloper = Cross.To<Xbim.Ifc2x3.ActorResource.IfcOrganization>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcApplication.Version { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Version); set => Version = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcApplication.ApplicationFullName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(ApplicationFullName); set => ApplicationFullName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		Xbim.Ifc4.MeasureResource.IfcIdentifier IIfcApplication.ApplicationIdentifier { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcIdentifier>(ApplicationIdentifier); set => ApplicationIdentifier = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcIdentifier>(value); }
	}

	[ExpressType("IfcOwnerHistory")]
	public partial class IfcOwnerHistory : PersistEntity, Xbim.Ifc4.Interfaces.IIfcOwnerHistory
	{
		private Xbim.Ifc2x3.ActorResource.IfcPersonAndOrganization _owningUser;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.ActorResource.IfcPersonAndOrganization OwningUser { get => _owningUser; set => Set(v => _owningUser = v, _owningUser, value); }
		private Xbim.Ifc2x3.UtilityResource.IfcApplication _owningApplication;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.UtilityResource.IfcApplication OwningApplication { get => _owningApplication; set => Set(v => _owningApplication = v, _owningApplication, value); }
		private Xbim.Ifc2x3.UtilityResource.IfcStateEnum? _state;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.UtilityResource.IfcStateEnum? State { get => _state; set => Set(v => _state = v, _state, value); }
		private Xbim.Ifc2x3.UtilityResource.IfcChangeActionEnum _changeAction;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.UtilityResource.IfcChangeActionEnum ChangeAction { get => _changeAction; set => Set(v => _changeAction = v, _changeAction, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcTimeStamp? _lastModifiedDate;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcTimeStamp? LastModifiedDate { get => _lastModifiedDate; set => Set(v => _lastModifiedDate = v, _lastModifiedDate, value); }
		private Xbim.Ifc2x3.ActorResource.IfcPersonAndOrganization _lastModifyingUser;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.ActorResource.IfcPersonAndOrganization LastModifyingUser { get => _lastModifyingUser; set => Set(v => _lastModifyingUser = v, _lastModifyingUser, value); }
		private Xbim.Ifc2x3.UtilityResource.IfcApplication _lastModifyingApplication;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.UtilityResource.IfcApplication LastModifyingApplication { get => _lastModifyingApplication; set => Set(v => _lastModifyingApplication = v, _lastModifyingApplication, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcTimeStamp _creationDate;
		[EntityAttribute(8)]
		public Xbim.Ifc2x3.MeasureResource.IfcTimeStamp CreationDate { get => _creationDate; set => Set(v => _creationDate = v, _creationDate, value); }
		IIfcPersonAndOrganization IIfcOwnerHistory.OwningUser { get => Cross.To<IIfcPersonAndOrganization>(OwningUser); set => OwningUser = Cross.To<Xbim.Ifc2x3.ActorResource.IfcPersonAndOrganization>(value); }
		IIfcApplication IIfcOwnerHistory.OwningApplication { get => Cross.To<IIfcApplication>(OwningApplication); set => OwningApplication = Cross.To<Xbim.Ifc2x3.UtilityResource.IfcApplication>(value); }
		Xbim.Ifc4.Interfaces.IfcStateEnum? IIfcOwnerHistory.State { get => Cross.To<Xbim.Ifc4.Interfaces.IfcStateEnum?>(State); set => State = Cross.To<Xbim.Ifc2x3.UtilityResource.IfcStateEnum?>(value); }
		Xbim.Ifc4.Interfaces.IfcChangeActionEnum? IIfcOwnerHistory.ChangeAction { get => Cross.To<Xbim.Ifc4.Interfaces.IfcChangeActionEnum?>(ChangeAction); set => ChangeAction = Cross.To<Xbim.Ifc2x3.UtilityResource.IfcChangeActionEnum>(value); }
		Xbim.Ifc4.DateTimeResource.IfcTimeStamp? IIfcOwnerHistory.LastModifiedDate { get => Cross.To<Xbim.Ifc4.DateTimeResource.IfcTimeStamp?>(LastModifiedDate); set => LastModifiedDate = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcTimeStamp?>(value); }
		IIfcPersonAndOrganization IIfcOwnerHistory.LastModifyingUser { get => Cross.To<IIfcPersonAndOrganization>(LastModifyingUser); set => LastModifyingUser = Cross.To<Xbim.Ifc2x3.ActorResource.IfcPersonAndOrganization>(value); }
		IIfcApplication IIfcOwnerHistory.LastModifyingApplication { get => Cross.To<IIfcApplication>(LastModifyingApplication); set => LastModifyingApplication = Cross.To<Xbim.Ifc2x3.UtilityResource.IfcApplication>(value); }
		Xbim.Ifc4.DateTimeResource.IfcTimeStamp IIfcOwnerHistory.CreationDate { get => Cross.To<Xbim.Ifc4.DateTimeResource.IfcTimeStamp>(CreationDate); set => CreationDate = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcTimeStamp>(value); }
	}
}
