// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of ActorResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.ActorResource
{
	[ExpressType("IfcAddress")]
	public partial class IfcAddress : PersistEntity, IIfcAddress, Xbim.Ifc4.PropertyResource.IfcObjectReferenceSelect
	{
		/// <summary>
		/// Only the explicit attributes appear here. The stub has no inverse attributes, whereas
		/// IfcAddress in Xbim.Ifc4 also offers OfPerson and OfOrganization, which are found from
		/// the entities whose Addresses list holds it.
		/// </summary>
		private Xbim.Ifc4.Interfaces.IfcAddressTypeEnum? _purpose;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.Interfaces.IfcAddressTypeEnum? Purpose { get => _purpose; set => Set(v => _purpose = v, _purpose, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedPurpose;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedPurpose { get => _userDefinedPurpose; set => Set(v => _userDefinedPurpose = v, _userDefinedPurpose, value); }
	}

	[ExpressType("IfcOrganization")]
	public partial class IfcOrganization : PersistEntity, IIfcOrganization, Xbim.Ifc4.PropertyResource.IfcObjectReferenceSelect
	{
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _identification;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? Identification { get => _identification; set => Set(v => _identification = v, _identification, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		/// <summary>
		/// Elements are typed IPersistEntity here, so any entity can be added. In Xbim.Ifc4 this
		/// list holds IfcActorRole.
		/// </summary>
		private ItemSet<IPersistEntity> _roles;
		[EntityAttribute(4, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IPersistEntity> Roles { get => _roles ?? (_roles = new ItemSet<IPersistEntity>(this)); private set => _roles = (ItemSet<IPersistEntity>)value; }
		private ItemSet<IIfcAddress> _addresses;
		[EntityAttribute(5, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcAddress> Addresses { get => _addresses ?? (_addresses = new ItemSet<IIfcAddress>(this)); private set => _addresses = (ItemSet<IIfcAddress>)value; }
	}

	[ExpressType("IfcPerson")]
	public partial class IfcPerson : PersistEntity, IIfcPerson, Xbim.Ifc4.PropertyResource.IfcObjectReferenceSelect
	{
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _identification;
		[EntityAttribute(1, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? Identification { get => _identification; set => Set(v => _identification = v, _identification, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _familyName;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? FamilyName { get => _familyName; set => Set(v => _familyName = v, _familyName, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _givenName;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? GivenName { get => _givenName; set => Set(v => _givenName = v, _givenName, value); }
		private ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> _middleNames;
		[EntityAttribute(4, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> MiddleNames { get => _middleNames ?? (_middleNames = new ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>(this)); private set => _middleNames = (ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>)value; }
		private ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> _prefixTitles;
		[EntityAttribute(5, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> PrefixTitles { get => _prefixTitles ?? (_prefixTitles = new ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>(this)); private set => _prefixTitles = (ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>)value; }
		private ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> _suffixTitles;
		[EntityAttribute(6, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> SuffixTitles { get => _suffixTitles ?? (_suffixTitles = new ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>(this)); private set => _suffixTitles = (ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>)value; }
		/// <summary>
		/// As on IfcOrganization, the real list holds IfcActorRole rather than any IPersistEntity.
		/// </summary>
		private ItemSet<IPersistEntity> _roles;
		[EntityAttribute(7, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IPersistEntity> Roles { get => _roles ?? (_roles = new ItemSet<IPersistEntity>(this)); private set => _roles = (ItemSet<IPersistEntity>)value; }
		private ItemSet<IIfcAddress> _addresses;
		[EntityAttribute(8, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcAddress> Addresses { get => _addresses ?? (_addresses = new ItemSet<IIfcAddress>(this)); private set => _addresses = (ItemSet<IIfcAddress>)value; }
	}

	[ExpressType("IfcPersonAndOrganization")]
	public partial class IfcPersonAndOrganization : PersistEntity, IIfcPersonAndOrganization, Xbim.Ifc4.PropertyResource.IfcObjectReferenceSelect
	{
		private IIfcPerson _thePerson;
		[EntityAttribute(1)]
		public IIfcPerson ThePerson { get => _thePerson; set => Set(v => _thePerson = v, _thePerson, value); }
		private IIfcOrganization _theOrganization;
		[EntityAttribute(2)]
		public IIfcOrganization TheOrganization { get => _theOrganization; set => Set(v => _theOrganization = v, _theOrganization, value); }
		/// <summary>
		/// In Xbim.Ifc4 these roles are also typed IfcActorRole, not IPersistEntity.
		/// </summary>
		private ItemSet<IPersistEntity> _roles;
		[EntityAttribute(3, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IPersistEntity> Roles { get => _roles ?? (_roles = new ItemSet<IPersistEntity>(this)); private set => _roles = (ItemSet<IPersistEntity>)value; }
	}

	[ExpressType("IfcPostalAddress")]
	public partial class IfcPostalAddress : Xbim.Ifc4.ActorResource.IfcAddress, IIfcPostalAddress
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _internalLocation;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? InternalLocation { get => _internalLocation; set => Set(v => _internalLocation = v, _internalLocation, value); }
		private ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> _addressLines;
		[EntityAttribute(5, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> AddressLines { get => _addressLines ?? (_addressLines = new ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>(this)); private set => _addressLines = (ItemSet<Xbim.Ifc4.MeasureResource.IfcLabel>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _postalBox;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? PostalBox { get => _postalBox; set => Set(v => _postalBox = v, _postalBox, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _town;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Town { get => _town; set => Set(v => _town = v, _town, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _region;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Region { get => _region; set => Set(v => _region = v, _region, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _postalCode;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? PostalCode { get => _postalCode; set => Set(v => _postalCode = v, _postalCode, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _country;
		[EntityAttribute(10, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Country { get => _country; set => Set(v => _country = v, _country, value); }
	}
}
