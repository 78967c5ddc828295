// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of ActorResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.ActorResource
{
	[ExpressType("IfcAddressTypeEnum")]
	public enum IfcAddressTypeEnum { OFFICE, SITE, HOME, DISTRIBUTIONPOINT, USERDEFINED }

	[ExpressType("IfcAddress")]
	public partial class IfcAddress : PersistEntity, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcAddress
	{
		private Xbim.Ifc2x3.ActorResource.IfcAddressTypeEnum? _purpose;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.ActorResource.IfcAddressTypeEnum? Purpose { get => _purpose; set => Set(v => _purpose = v, _purpose, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _userDefinedPurpose;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? UserDefinedPurpose { get => _userDefinedPurpose; set => Set(v => _userDefinedPurpose = v, _userDefinedPurpose, value); }
		Xbim.Ifc4.Interfaces.IfcAddressTypeEnum? IIfcAddress.Purpose { get => Cross.To<Xbim.Ifc4.Interfaces.IfcAddressTypeEnum?>(Purpose); set => Purpose = Cross.To<Xbim.Ifc2x3.ActorResource.IfcAddressTypeEnum?>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcAddress.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcAddress.UserDefinedPurpose { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(UserDefinedPurpose); set => UserDefinedPurpose = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcOrganization")]
	public partial class IfcOrganization : PersistEntity, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcOrganization
	{
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier? _id;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier? Id { get => _id; set => Set(v => _id = v, _id, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _name;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		/// <summary>
		/// Roles holds any entity in this stub, whereas xBIM's IFC2x3 IfcOrganization types it as a
		/// set of IfcActorRole.
		/// </summary>
		private ItemSet<IPersistEntity> _roles;
		[EntityAttribute(4, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IPersistEntity> Roles { get => _roles ?? (_roles = new ItemSet<IPersistEntity>(this)); private set => _roles = (ItemSet<IPersistEntity>)value; }
		private ItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress> _addresses;
		[EntityAttribute(5, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress> Addresses { get => _addresses ?? (_addresses = new ItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress>(this)); private set => _addresses = (ItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress>)value; }
		/// <summary>
		/// Through the IFC4 interface, Identification reads as null and a value set on it is
		/// dropped in this stub, while xBIM maps it onto the IFC2x3 Id attribute.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcIdentifier? IIfcOrganization.Identification { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcOrganization.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcOrganization.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		IItemSet<IPersistEntity> IIfcOrganization.Roles => Cross.List<IPersistEntity>(Roles);
		IItemSet<IIfcAddress> IIfcOrganization.Addresses => Cross.List<IIfcAddress>(Addresses);
	}

	[ExpressType("IfcPerson")]
	public partial class IfcPerson : PersistEntity, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcPerson
	{
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier? _id;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier? Id { get => _id; set => Set(v => _id = v, _id, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _familyName;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? FamilyName { get => _familyName; set => Set(v => _familyName = v, _familyName, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _givenName;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? GivenName { get => _givenName; set => Set(v => _givenName = v, _givenName, value); }
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> _middleNames;
		[EntityAttribute(4, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> MiddleNames { get => _middleNames ?? (_middleNames = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>(this)); private set => _middleNames = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>)value; }
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> _prefixTitles;
		[EntityAttribute(5, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> PrefixTitles { get => _prefixTitles ?? (_prefixTitles = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>(this)); private set => _prefixTitles = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>)value; }
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> _suffixTitles;
		[EntityAttribute(6, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> SuffixTitles { get => _suffixTitles ?? (_suffixTitles = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>(this)); private set => _suffixTitles = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>)value; }
		/// <summary>
		/// As with IfcOrganization, Roles is typed here as any entity rather than as IfcActorRole.
		/// </summary>
		private ItemSet<IPersistEntity> _roles;
		[EntityAttribute(7, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IPersistEntity> Roles { get => _roles ?? (_roles = new ItemSet<IPersistEntity>(this)); private set => _roles = (ItemSet<IPersistEntity>)value; }
		private ItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress> _addresses;
		[EntityAttribute(8, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress> Addresses { get => _addresses ?? (_addresses = new ItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress>(this)); private set => _addresses = (ItemSet<Xbim.Ifc2x3.ActorResource.IfcAddress>)value; }
		/// <summary>
		/// Identification reads as null and ignores writes in this stub, unlike xBIM, which maps it
		/// onto Id.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcIdentifier? IIfcPerson.Identification { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPerson.FamilyName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(FamilyName); set => FamilyName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPerson.GivenName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(GivenName); set => GivenName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> IIfcPerson.MiddleNames => Cross.List<Xbim.Ifc4.MeasureResource.IfcLabel>(MiddleNames);
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> IIfcPerson.PrefixTitles => Cross.List<Xbim.Ifc4.MeasureResource.IfcLabel>(PrefixTitles);
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> IIfcPerson.SuffixTitles => Cross.List<Xbim.Ifc4.MeasureResource.IfcLabel>(SuffixTitles);
		IItemSet<IPersistEntity> IIfcPerson.Roles => Cross.List<IPersistEntity>(Roles);
		IItemSet<IIfcAddress> IIfcPerson.Addresses => Cross.List<IIfcAddress>(Addresses);
	}

	[ExpressType("IfcPersonAndOrganization")]
	public partial class IfcPersonAndOrganization : PersistEntity, Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect, Xbim.Ifc4.Interfaces.IIfcPersonAndOrganization
	{
		private Xbim.Ifc2x3.ActorResource.IfcPerson _thePerson;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.ActorResource.IfcPerson ThePerson { get => _thePerson; set => Set(v => _thePerson = v, _thePerson, value); }
		private Xbim.Ifc2x3.ActorResource.IfcOrganization _theOrganization;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.ActorResource.IfcOrganization TheOrganization { get => _theOrganization; set => Set(v => _theOrganization = v, _theOrganization, value); }
		/// <summary>
		/// Roles takes any entity here, while xBIM types it as a set of IfcActorRole.
		/// </summary>
		private ItemSet<IPersistEntity> _roles;
		[EntityAttribute(3, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IPersistEntity> Roles { get => _roles ?? (_roles = new ItemSet<IPersistEntity>(this)); private set => _roles = (ItemSet<IPersistEntity>)value; }
		IIfcPerson IIfcPersonAndOrganization.ThePerson { get => Cross.To<IIfcPerson>(ThePerson); set => ThePerson = Cross.To<Xbim.Ifc2x3.ActorResource.IfcPerson>(value); }
		IIfcOrganization IIfcPersonAndOrganization.TheOrganization { get => Cross.To<IIfcOrganization>(TheOrganization); set => TheOrganization = Cross.To<Xbim.Ifc2x3.ActorResource.IfcOrganization>(value); }
		IItemSet<IPersistEntity> IIfcPersonAndOrganization.Roles => Cross.List<IPersistEntity>(Roles);
	}

	[ExpressType("IfcPostalAddress")]
	public partial class IfcPostalAddress : Xbim.Ifc2x3.ActorResource.IfcAddress, Xbim.Ifc4.Interfaces.IIfcPostalAddress
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _internalLocation;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? InternalLocation { get => _internalLocation; set => Set(v => _internalLocation = v, _internalLocation, value); }
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> _addressLines;
		[EntityAttribute(5, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel> AddressLines { get => _addressLines ?? (_addressLines = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>(this)); private set => _addressLines = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLabel>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _postalBox;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? PostalBox { get => _postalBox; set => Set(v => _postalBox = v, _postalBox, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _town;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Town { get => _town; set => Set(v => _town = v, _town, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _region;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Region { get => _region; set => Set(v => _region = v, _region, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _postalCode;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? PostalCode { get => _postalCode; set => Set(v => _postalCode = v, _postalCode, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _country;
		[EntityAttribute(10, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Country { get => _country; set => Set(v => _country = v, _country, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPostalAddress.InternalLocation { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(InternalLocation); set => InternalLocation = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLabel> IIfcPostalAddress.AddressLines => Cross.List<Xbim.Ifc4.MeasureResource.IfcLabel>(AddressLines);
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPostalAddress.PostalBox { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(PostalBox); set => PostalBox = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPostalAddress.Town { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Town); set => Town = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPostalAddress.Region { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Region); set => Region = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPostalAddress.PostalCode { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(PostalCode); set => PostalCode = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcPostalAddress.Country { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Country); set => Country = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}
}
