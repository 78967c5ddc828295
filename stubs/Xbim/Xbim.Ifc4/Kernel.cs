// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of Kernel with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.Kernel
{
	public partial interface IfcDefinitionSelect : Xbim.Ifc4.Interfaces.IIfcDefinitionSelect { }

	public partial interface IfcProductSelect : Xbim.Ifc4.Interfaces.IIfcProductSelect { }

	public partial interface IfcPropertySetDefinitionSelect : Xbim.Ifc4.Interfaces.IIfcPropertySetDefinitionSelect { }

	[ExpressType("IfcPropertySetDefinitionSet")]
	public partial struct IfcPropertySetDefinitionSet : IExpressComplexType, Xbim.Ifc4.Kernel.IfcPropertySetDefinitionSelect
	{
		private readonly List<IPersistEntity> _value;
		public IfcPropertySetDefinitionSet(List<IPersistEntity> value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(List<IPersistEntity>);
		public IEnumerable<object> Properties => _value ?? new List<IPersistEntity>();
	}

	[ExpressType("IfcContext")]
	public partial class IfcContext : Xbim.Ifc4.Kernel.IfcObjectDefinition, IIfcContext
	{
		/// <summary>
		/// Getters in this stub read the backing field directly, unlike the generated Xbim.Ifc4
		/// classes, whose getters call Activate first so that an entity loaded lazily from a model
		/// store has its attributes read in before the value is returned.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel? _objectType;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ObjectType { get => _objectType; set => Set(v => _objectType = v, _objectType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _longName;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? LongName { get => _longName; set => Set(v => _longName = v, _longName, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _phase;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Phase { get => _phase; set => Set(v => _phase = v, _phase, value); }
		/// <summary>
		/// Here the item set is only built on the first read of the property, unlike Xbim.Ifc4,
		/// whose generated constructors create every aggregate up front, including an optional one
		/// such as RepresentationContexts, which is an OptionalItemSet there.
		/// </summary>
		private ItemSet<IIfcRepresentationContext> _representationContexts;
		[EntityAttribute(8, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcRepresentationContext> RepresentationContexts { get => _representationContexts ?? (_representationContexts = new ItemSet<IIfcRepresentationContext>(this)); private set => _representationContexts = (ItemSet<IIfcRepresentationContext>)value; }
		private IIfcUnitAssignment _unitsInContext;
		[EntityAttribute(9, true)]
		public IIfcUnitAssignment UnitsInContext { get => _unitsInContext; set => Set(v => _unitsInContext = v, _unitsInContext, value); }
	}

	[ExpressType("IfcGroup")]
	public partial class IfcGroup : Xbim.Ifc4.Kernel.IfcObject, IIfcGroup
	{
	}

	[ExpressType("IfcObject")]
	public partial class IfcObject : Xbim.Ifc4.Kernel.IfcObjectDefinition, IIfcObject
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel? _objectType;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? ObjectType { get => _objectType; set => Set(v => _objectType = v, _objectType, value); }
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy => Inverse<IIfcRelDefinesByProperties>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelDefinesByType> IsTypedBy => Inverse<IIfcRelDefinesByType>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelDefinesByObject> IsDeclaredBy => Inverse<IIfcRelDefinesByObject>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatingObject")]
		public IEnumerable<IIfcRelDefinesByObject> Declares => Inverse<IIfcRelDefinesByObject>(r => r.RelatingObject == this);
	}

	[ExpressType("IfcObjectDefinition")]
	public partial class IfcObjectDefinition : Xbim.Ifc4.Kernel.IfcRoot, IIfcObjectDefinition, Xbim.Ifc4.Kernel.IfcDefinitionSelect
	{
		[EntityAttribute(-1, inverseOf: "RelatingObject")]
		public IEnumerable<IIfcRelAggregates> IsDecomposedBy => Inverse<IIfcRelAggregates>(r => r.RelatingObject == this);
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelAggregates> Decomposes => Inverse<IIfcRelAggregates>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelAssociates> HasAssociations => Inverse<IIfcRelAssociates>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelAssigns> HasAssignments => Inverse<IIfcRelAssigns>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatingObject")]
		public IEnumerable<IIfcRelNests> IsNestedBy => Inverse<IIfcRelNests>(r => r.RelatingObject == this);
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<IIfcRelNests> Nests => Inverse<IIfcRelNests>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedDefinitions")]
		public IEnumerable<IIfcRelDeclares> HasContext => Inverse<IIfcRelDeclares>(r => r.RelatedDefinitions.Contains(this));
	}

	[ExpressType("IfcPreDefinedPropertySet")]
	public partial class IfcPreDefinedPropertySet : Xbim.Ifc4.Kernel.IfcPropertySetDefinition, IIfcPreDefinedPropertySet
	{
	}

	[ExpressType("IfcProcess")]
	public partial class IfcProcess : Xbim.Ifc4.Kernel.IfcObject, IIfcProcess
	{
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _identification;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? Identification { get => _identification; set => Set(v => _identification = v, _identification, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _longDescription;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? LongDescription { get => _longDescription; set => Set(v => _longDescription = v, _longDescription, value); }
	}

	[ExpressType("IfcProduct")]
	public partial class IfcProduct : Xbim.Ifc4.Kernel.IfcObject, IIfcProduct, Xbim.Ifc4.Kernel.IfcProductSelect
	{
		private IIfcObjectPlacement _objectPlacement;
		[EntityAttribute(6, true)]
		public IIfcObjectPlacement ObjectPlacement { get => _objectPlacement; set => Set(v => _objectPlacement = v, _objectPlacement, value); }
		private IIfcProductRepresentation _representation;
		[EntityAttribute(7, true)]
		public IIfcProductRepresentation Representation { get => _representation; set => Set(v => _representation = v, _representation, value); }
		[EntityAttribute(-1, inverseOf: "RelatingProduct")]
		public IEnumerable<IIfcRelAssignsToProduct> ReferencedBy => Inverse<IIfcRelAssignsToProduct>(r => r.RelatingProduct == this);
	}

	[ExpressType("IfcProject")]
	public partial class IfcProject : Xbim.Ifc4.Kernel.IfcContext, IIfcProject
	{
	}

	[ExpressType("IfcPropertyDefinition")]
	public partial class IfcPropertyDefinition : Xbim.Ifc4.Kernel.IfcRoot, IIfcPropertyDefinition, Xbim.Ifc4.Kernel.IfcDefinitionSelect
	{
	}

	[ExpressType("IfcPropertySet")]
	public partial class IfcPropertySet : Xbim.Ifc4.Kernel.IfcPropertySetDefinition, IIfcPropertySet
	{
		private ItemSet<IIfcProperty> _hasProperties;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcProperty> HasProperties { get => _hasProperties ?? (_hasProperties = new ItemSet<IIfcProperty>(this)); private set => _hasProperties = (ItemSet<IIfcProperty>)value; }
	}

	[ExpressType("IfcPropertySetDefinition")]
	public partial class IfcPropertySetDefinition : Xbim.Ifc4.Kernel.IfcPropertyDefinition, IIfcPropertySetDefinition, Xbim.Ifc4.Kernel.IfcPropertySetDefinitionSelect
	{
		[EntityAttribute(-1, inverseOf: "RelatingPropertyDefinition")]
		public IEnumerable<IIfcRelDefinesByProperties> DefinesOccurrence => Inverse<IIfcRelDefinesByProperties>(r => r.RelatingPropertyDefinition == this);
		[EntityAttribute(-1, inverseOf: "HasPropertySets")]
		public IEnumerable<IIfcTypeObject> DefinesType => Inverse<IIfcTypeObject>(r => r.HasPropertySets.Contains(this));
	}

	[ExpressType("IfcProxy")]
	public partial class IfcProxy : Xbim.Ifc4.Kernel.IfcProduct, IIfcProxy
	{
		private Xbim.Ifc4.Interfaces.IfcObjectTypeEnum _proxyType;
		[EntityAttribute(8)]
		public Xbim.Ifc4.Interfaces.IfcObjectTypeEnum ProxyType { get => _proxyType; set => Set(v => _proxyType = v, _proxyType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _tag;
		[EntityAttribute(9, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Tag { get => _tag; set => Set(v => _tag = v, _tag, value); }
	}

	[ExpressType("IfcQuantitySet")]
	public partial class IfcQuantitySet : Xbim.Ifc4.Kernel.IfcPropertySetDefinition, IIfcQuantitySet
	{
	}

	[ExpressType("IfcRelAggregates")]
	public partial class IfcRelAggregates : Xbim.Ifc4.Kernel.IfcRelDecomposes, IIfcRelAggregates
	{
		private IIfcObjectDefinition _relatingObject;
		[EntityAttribute(5)]
		public IIfcObjectDefinition RelatingObject { get => _relatingObject; set => Set(v => _relatingObject = v, _relatingObject, value); }
		private ItemSet<IIfcObjectDefinition> _relatedObjects;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcObjectDefinition> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<IIfcObjectDefinition>(this)); private set => _relatedObjects = (ItemSet<IIfcObjectDefinition>)value; }
	}

	[ExpressType("IfcRelAssigns")]
	public partial class IfcRelAssigns : Xbim.Ifc4.Kernel.IfcRelationship, IIfcRelAssigns
	{
		private ItemSet<IIfcObjectDefinition> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcObjectDefinition> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<IIfcObjectDefinition>(this)); private set => _relatedObjects = (ItemSet<IIfcObjectDefinition>)value; }
		private Xbim.Ifc4.Interfaces.IfcObjectTypeEnum? _relatedObjectsType;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.Interfaces.IfcObjectTypeEnum? RelatedObjectsType { get => _relatedObjectsType; set => Set(v => _relatedObjectsType = v, _relatedObjectsType, value); }
	}

	[ExpressType("IfcRelAssignsToProduct")]
	public partial class IfcRelAssignsToProduct : Xbim.Ifc4.Kernel.IfcRelAssigns, IIfcRelAssignsToProduct
	{
		private Xbim.Ifc4.Interfaces.IIfcProductSelect _relatingProduct;
		[EntityAttribute(7)]
		public Xbim.Ifc4.Interfaces.IIfcProductSelect RelatingProduct { get => _relatingProduct; set => Set(v => _relatingProduct = v, _relatingProduct, value); }
	}

	[ExpressType("IfcRelAssociates")]
	public partial class IfcRelAssociates : Xbim.Ifc4.Kernel.IfcRelationship, IIfcRelAssociates
	{
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect>(this)); private set => _relatedObjects = (ItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect>)value; }
	}

	[ExpressType("IfcRelConnects")]
	public partial class IfcRelConnects : Xbim.Ifc4.Kernel.IfcRelationship, IIfcRelConnects
	{
	}

	[ExpressType("IfcRelDeclares")]
	public partial class IfcRelDeclares : Xbim.Ifc4.Kernel.IfcRelationship, IIfcRelDeclares
	{
		private IIfcContext _relatingContext;
		[EntityAttribute(5)]
		public IIfcContext RelatingContext { get => _relatingContext; set => Set(v => _relatingContext = v, _relatingContext, value); }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> _relatedDefinitions;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> RelatedDefinitions { get => _relatedDefinitions ?? (_relatedDefinitions = new ItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect>(this)); private set => _relatedDefinitions = (ItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect>)value; }
	}

	[ExpressType("IfcRelDecomposes")]
	public partial class IfcRelDecomposes : Xbim.Ifc4.Kernel.IfcRelationship, IIfcRelDecomposes
	{
	}

	[ExpressType("IfcRelDefines")]
	public partial class IfcRelDefines : Xbim.Ifc4.Kernel.IfcRelationship, IIfcRelDefines
	{
	}

	[ExpressType("IfcRelDefinesByObject")]
	public partial class IfcRelDefinesByObject : Xbim.Ifc4.Kernel.IfcRelDefines, IIfcRelDefinesByObject
	{
		private ItemSet<IIfcObject> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcObject> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<IIfcObject>(this)); private set => _relatedObjects = (ItemSet<IIfcObject>)value; }
		private IIfcObject _relatingObject;
		[EntityAttribute(6)]
		public IIfcObject RelatingObject { get => _relatingObject; set => Set(v => _relatingObject = v, _relatingObject, value); }
	}

	[ExpressType("IfcRelDefinesByProperties")]
	public partial class IfcRelDefinesByProperties : Xbim.Ifc4.Kernel.IfcRelDefines, IIfcRelDefinesByProperties
	{
		private ItemSet<IIfcObjectDefinition> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcObjectDefinition> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<IIfcObjectDefinition>(this)); private set => _relatedObjects = (ItemSet<IIfcObjectDefinition>)value; }
		private Xbim.Ifc4.Interfaces.IIfcPropertySetDefinitionSelect _relatingPropertyDefinition;
		[EntityAttribute(6)]
		public Xbim.Ifc4.Interfaces.IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get => _relatingPropertyDefinition; set => Set(v => _relatingPropertyDefinition = v, _relatingPropertyDefinition, value); }
	}

	[ExpressType("IfcRelDefinesByType")]
	public partial class IfcRelDefinesByType : Xbim.Ifc4.Kernel.IfcRelDefines, IIfcRelDefinesByType
	{
		private ItemSet<IIfcObject> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcObject> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<IIfcObject>(this)); private set => _relatedObjects = (ItemSet<IIfcObject>)value; }
		private IIfcTypeObject _relatingType;
		[EntityAttribute(6)]
		public IIfcTypeObject RelatingType { get => _relatingType; set => Set(v => _relatingType = v, _relatingType, value); }
	}

	[ExpressType("IfcRelNests")]
	public partial class IfcRelNests : Xbim.Ifc4.Kernel.IfcRelDecomposes, IIfcRelNests
	{
		private IIfcObjectDefinition _relatingObject;
		[EntityAttribute(5)]
		public IIfcObjectDefinition RelatingObject { get => _relatingObject; set => Set(v => _relatingObject = v, _relatingObject, value); }
		private ItemSet<IIfcObjectDefinition> _relatedObjects;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcObjectDefinition> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<IIfcObjectDefinition>(this)); private set => _relatedObjects = (ItemSet<IIfcObjectDefinition>)value; }
	}

	[ExpressType("IfcRelationship")]
	public partial class IfcRelationship : Xbim.Ifc4.Kernel.IfcRoot, IIfcRelationship
	{
	}

	[ExpressType("IfcRoot")]
	public partial class IfcRoot : PersistEntity, IIfcRoot
	{
		private Xbim.Ifc4.UtilityResource.IfcGloballyUniqueId _globalId;
		[EntityAttribute(1)]
		public Xbim.Ifc4.UtilityResource.IfcGloballyUniqueId GlobalId { get => _globalId; set => Set(v => _globalId = v, _globalId, value); }
		private IIfcOwnerHistory _ownerHistory;
		[EntityAttribute(2, true)]
		public IIfcOwnerHistory OwnerHistory { get => _ownerHistory; set => Set(v => _ownerHistory = v, _ownerHistory, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _name;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
	}

	[ExpressType("IfcTypeObject")]
	public partial class IfcTypeObject : Xbim.Ifc4.Kernel.IfcObjectDefinition, IIfcTypeObject
	{
		private Xbim.Ifc4.MeasureResource.IfcIdentifier? _applicableOccurrence;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier? ApplicableOccurrence { get => _applicableOccurrence; set => Set(v => _applicableOccurrence = v, _applicableOccurrence, value); }
		private ItemSet<IIfcPropertySetDefinition> _hasPropertySets;
		[EntityAttribute(6, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcPropertySetDefinition> HasPropertySets { get => _hasPropertySets ?? (_hasPropertySets = new ItemSet<IIfcPropertySetDefinition>(this)); private set => _hasPropertySets = (ItemSet<IIfcPropertySetDefinition>)value; }
		[EntityAttribute(-1, inverseOf: "RelatingType")]
		public IEnumerable<IIfcRelDefinesByType> Types => Inverse<IIfcRelDefinesByType>(r => r.RelatingType == this);
	}

	[ExpressType("IfcTypeProduct")]
	public partial class IfcTypeProduct : Xbim.Ifc4.Kernel.IfcTypeObject, IIfcTypeProduct, Xbim.Ifc4.Kernel.IfcProductSelect
	{
		private ItemSet<IIfcRepresentationMap> _representationMaps;
		[EntityAttribute(7, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcRepresentationMap> RepresentationMaps { get => _representationMaps ?? (_representationMaps = new ItemSet<IIfcRepresentationMap>(this)); private set => _representationMaps = (ItemSet<IIfcRepresentationMap>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _tag;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? Tag { get => _tag; set => Set(v => _tag = v, _tag, value); }
	}
}
