// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of Kernel with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.Kernel
{
	[ExpressType("IfcObjectTypeEnum")]
	public enum IfcObjectTypeEnum { PRODUCT, PROCESS, CONTROL, RESOURCE, ACTOR, GROUP, PROJECT, NOTDEFINED }

	[ExpressType("IfcSequenceEnum")]
	public enum IfcSequenceEnum { START_START, START_FINISH, FINISH_START, FINISH_FINISH, NOTDEFINED }

	[ExpressType("IfcGroup")]
	public partial class IfcGroup : Xbim.Ifc2x3.Kernel.IfcObject, Xbim.Ifc4.Interfaces.IIfcGroup
	{
	}

	[ExpressType("IfcObject")]
	public partial class IfcObject : Xbim.Ifc2x3.Kernel.IfcObjectDefinition, Xbim.Ifc4.Interfaces.IIfcObject
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _objectType;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ObjectType { get => _objectType; set => Set(v => _objectType = v, _objectType, value); }
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelDefines> IsDefinedBy => Inverse<Xbim.Ifc2x3.Kernel.IfcRelDefines>(r => r.RelatedObjects.Contains(this));
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcObject.ObjectType { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ObjectType); set => ObjectType = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IEnumerable<IIfcRelDefinesByProperties> IIfcObject.IsDefinedBy => IsDefinedBy.OfType<IIfcRelDefinesByProperties>();
		/// <summary>
		/// Always empty in this stub, even when an IfcRelDefinesByType lists this object in
		/// RelatedObjects and IsDefinedBy yields it. The library finds those relations in the
		/// model.
		/// </summary>
		IEnumerable<IIfcRelDefinesByType> IIfcObject.IsTypedBy => Enumerable.Empty<IIfcRelDefinesByType>();
		IEnumerable<IIfcRelDefinesByObject> IIfcObject.IsDeclaredBy => Enumerable.Empty<IIfcRelDefinesByObject>();
		IEnumerable<IIfcRelDefinesByObject> IIfcObject.Declares => Enumerable.Empty<IIfcRelDefinesByObject>();
	}

	[ExpressType("IfcObjectDefinition")]
	public partial class IfcObjectDefinition : Xbim.Ifc2x3.Kernel.IfcRoot, Xbim.Ifc4.Interfaces.IIfcObjectDefinition
	{
		/// <summary>
		/// In the IFC2x3 schema this inverse takes every IfcRelDecomposes whose RelatingObject is
		/// this object, and the library returns IfcRelNests as well as IfcRelAggregates. This stub
		/// looks only for IfcRelAggregates, so nesting relations never appear here or through
		/// IIfcObjectDefinition.IsDecomposedBy.
		/// </summary>
		[EntityAttribute(-1, inverseOf: "RelatingObject")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelAggregates> IsDecomposedBy => Inverse<Xbim.Ifc2x3.Kernel.IfcRelAggregates>(r => r.RelatingObject == this);
		/// <summary>
		/// The library follows IfcRelDecomposes here, the type the IFC2x3 schema gives this
		/// inverse. This stub looks only for IfcRelAggregates, so an object that only an
		/// IfcRelNests lists gives an empty sequence.
		/// </summary>
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelAggregates> Decomposes => Inverse<Xbim.Ifc2x3.Kernel.IfcRelAggregates>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelAssociates> HasAssociations => Inverse<Xbim.Ifc2x3.Kernel.IfcRelAssociates>(r => r.RelatedObjects.Contains(this));
		[EntityAttribute(-1, inverseOf: "RelatedObjects")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelAssigns> HasAssignments => Inverse<Xbim.Ifc2x3.Kernel.IfcRelAssigns>(r => r.RelatedObjects.Contains(this));
		IEnumerable<IIfcRelAggregates> IIfcObjectDefinition.IsDecomposedBy => IsDecomposedBy.OfType<IIfcRelAggregates>();
		IEnumerable<IIfcRelAggregates> IIfcObjectDefinition.Decomposes => Decomposes.OfType<IIfcRelAggregates>();
		IEnumerable<IIfcRelAssociates> IIfcObjectDefinition.HasAssociations => HasAssociations.OfType<IIfcRelAssociates>();
		IEnumerable<IIfcRelAssigns> IIfcObjectDefinition.HasAssignments => HasAssignments.OfType<IIfcRelAssigns>();
		/// <summary>
		/// Both nesting inverses are always empty in this stub, even when an IfcRelNests names this
		/// object. The library finds such relations in the model by RelatingObject and
		/// RelatedObjects.
		/// </summary>
		IEnumerable<IIfcRelNests> IIfcObjectDefinition.IsNestedBy => Enumerable.Empty<IIfcRelNests>();
		IEnumerable<IIfcRelNests> IIfcObjectDefinition.Nests => Enumerable.Empty<IIfcRelNests>();
		IEnumerable<IIfcRelDeclares> IIfcObjectDefinition.HasContext => Enumerable.Empty<IIfcRelDeclares>();
	}

	[ExpressType("IfcProcess")]
	public partial class IfcProcess : Xbim.Ifc2x3.Kernel.IfcObject, Xbim.Ifc4.Interfaces.IIfcProcess
	{
		/// <summary>
		/// In this stub the setters drop the value and the getters always give null. The library
		/// keeps a value set through the IFC4 interface on the instance, because IFC2x3 has no
		/// attribute to hold it.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcIdentifier? IIfcProcess.Identification { get => default; set { } }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcProcess.LongDescription { get => default; set { } }
	}

	[ExpressType("IfcProduct")]
	public partial class IfcProduct : Xbim.Ifc2x3.Kernel.IfcObject, Xbim.Ifc4.Interfaces.IIfcProduct
	{
		private Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement _objectPlacement;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement ObjectPlacement { get => _objectPlacement; set => Set(v => _objectPlacement = v, _objectPlacement, value); }
		private Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation _representation;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation Representation { get => _representation; set => Set(v => _representation = v, _representation, value); }
		[EntityAttribute(-1, inverseOf: "RelatingProduct")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelAssignsToProduct> ReferencedBy => Inverse<Xbim.Ifc2x3.Kernel.IfcRelAssignsToProduct>(r => r.RelatingProduct == this);
		IIfcObjectPlacement IIfcProduct.ObjectPlacement { get => Cross.To<IIfcObjectPlacement>(ObjectPlacement); set => ObjectPlacement = Cross.To<Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement>(value); }
		IIfcProductRepresentation IIfcProduct.Representation { get => Cross.To<IIfcProductRepresentation>(Representation); set => Representation = Cross.To<Xbim.Ifc2x3.RepresentationResource.IfcProductRepresentation>(value); }
		IEnumerable<IIfcRelAssignsToProduct> IIfcProduct.ReferencedBy => ReferencedBy.OfType<IIfcRelAssignsToProduct>();
	}

	[ExpressType("IfcProject")]
	public partial class IfcProject : Xbim.Ifc2x3.Kernel.IfcObject, Xbim.Ifc4.Interfaces.IIfcProject
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _longName;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? LongName { get => _longName; set => Set(v => _longName = v, _longName, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _phase;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Phase { get => _phase; set => Set(v => _phase = v, _phase, value); }
		private ItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext> _representationContexts;
		[EntityAttribute(8, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext> RepresentationContexts { get => _representationContexts ?? (_representationContexts = new ItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext>(this)); private set => _representationContexts = (ItemSet<Xbim.Ifc2x3.RepresentationResource.IfcRepresentationContext>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcUnitAssignment _unitsInContext;
		[EntityAttribute(9)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnitAssignment UnitsInContext { get => _unitsInContext; set => Set(v => _unitsInContext = v, _unitsInContext, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcContext.ObjectType { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(ObjectType); set => ObjectType = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcContext.LongName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(LongName); set => LongName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcContext.Phase { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Phase); set => Phase = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IItemSet<IIfcRepresentationContext> IIfcContext.RepresentationContexts => Cross.List<IIfcRepresentationContext>(RepresentationContexts);
		IIfcUnitAssignment IIfcContext.UnitsInContext { get => Cross.To<IIfcUnitAssignment>(UnitsInContext); set => UnitsInContext = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnitAssignment>(value); }
	}

	[ExpressType("IfcPropertyDefinition")]
	public partial class IfcPropertyDefinition : Xbim.Ifc2x3.Kernel.IfcRoot, Xbim.Ifc4.Interfaces.IIfcPropertyDefinition
	{
	}

	[ExpressType("IfcPropertySet")]
	public partial class IfcPropertySet : Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition, Xbim.Ifc4.Interfaces.IIfcPropertySet
	{
		private ItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty> _hasProperties;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty> HasProperties { get => _hasProperties ?? (_hasProperties = new ItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty>(this)); private set => _hasProperties = (ItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty>)value; }
		IItemSet<IIfcProperty> IIfcPropertySet.HasProperties => Cross.List<IIfcProperty>(HasProperties);
	}

	[ExpressType("IfcPropertySetDefinition")]
	public partial class IfcPropertySetDefinition : Xbim.Ifc2x3.Kernel.IfcPropertyDefinition, Xbim.Ifc4.Interfaces.IIfcPropertySetDefinition
	{
		[EntityAttribute(-1, inverseOf: "RelatingPropertyDefinition")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelDefinesByProperties> PropertyDefinitionOf => Inverse<Xbim.Ifc2x3.Kernel.IfcRelDefinesByProperties>(r => r.RelatingPropertyDefinition == this);
		[EntityAttribute(-1, inverseOf: "HasPropertySets")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcTypeObject> DefinesType => Inverse<Xbim.Ifc2x3.Kernel.IfcTypeObject>(r => r.HasPropertySets.Contains(this));
		/// <summary>
		/// Always empty in this stub, while PropertyDefinitionOf above yields the same relations.
		/// The library returns every IfcRelDefinesByProperties whose RelatingPropertyDefinition is
		/// this set.
		/// </summary>
		IEnumerable<IIfcRelDefinesByProperties> IIfcPropertySetDefinition.DefinesOccurrence => Enumerable.Empty<IIfcRelDefinesByProperties>();
		IEnumerable<IIfcTypeObject> IIfcPropertySetDefinition.DefinesType => DefinesType.OfType<IIfcTypeObject>();
	}

	[ExpressType("IfcProxy")]
	public partial class IfcProxy : Xbim.Ifc2x3.Kernel.IfcProduct, Xbim.Ifc4.Interfaces.IIfcProxy
	{
		private Xbim.Ifc2x3.Kernel.IfcObjectTypeEnum _proxyType;
		[EntityAttribute(8)]
		public Xbim.Ifc2x3.Kernel.IfcObjectTypeEnum ProxyType { get => _proxyType; set => Set(v => _proxyType = v, _proxyType, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _tag;
		[EntityAttribute(9, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Tag { get => _tag; set => Set(v => _tag = v, _tag, value); }
		Xbim.Ifc4.Interfaces.IfcObjectTypeEnum IIfcProxy.ProxyType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcObjectTypeEnum>(ProxyType); set => ProxyType = Cross.To<Xbim.Ifc2x3.Kernel.IfcObjectTypeEnum>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcProxy.Tag { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Tag); set => Tag = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}

	[ExpressType("IfcRelAggregates")]
	public partial class IfcRelAggregates : Xbim.Ifc2x3.Kernel.IfcRelDecomposes, Xbim.Ifc4.Interfaces.IIfcRelAggregates
	{
		IIfcObjectDefinition IIfcRelAggregates.RelatingObject { get => Cross.To<IIfcObjectDefinition>(RelatingObject); set => RelatingObject = Cross.To<Xbim.Ifc2x3.Kernel.IfcObjectDefinition>(value); }
		IItemSet<IIfcObjectDefinition> IIfcRelAggregates.RelatedObjects => Cross.List<IIfcObjectDefinition>(RelatedObjects);
	}

	[ExpressType("IfcRelAssigns")]
	public partial class IfcRelAssigns : Xbim.Ifc2x3.Kernel.IfcRelationship, Xbim.Ifc4.Interfaces.IIfcRelAssigns
	{
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition>(this)); private set => _relatedObjects = (ItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition>)value; }
		private Xbim.Ifc2x3.Kernel.IfcObjectTypeEnum? _relatedObjectsType;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.Kernel.IfcObjectTypeEnum? RelatedObjectsType { get => _relatedObjectsType; set => Set(v => _relatedObjectsType = v, _relatedObjectsType, value); }
		IItemSet<IIfcObjectDefinition> IIfcRelAssigns.RelatedObjects => Cross.List<IIfcObjectDefinition>(RelatedObjects);
		Xbim.Ifc4.Interfaces.IfcObjectTypeEnum? IIfcRelAssigns.RelatedObjectsType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcObjectTypeEnum?>(RelatedObjectsType); set => RelatedObjectsType = Cross.To<Xbim.Ifc2x3.Kernel.IfcObjectTypeEnum?>(value); }
	}

	[ExpressType("IfcRelAssignsToProduct")]
	public partial class IfcRelAssignsToProduct : Xbim.Ifc2x3.Kernel.IfcRelAssigns, Xbim.Ifc4.Interfaces.IIfcRelAssignsToProduct
	{
		private Xbim.Ifc2x3.Kernel.IfcProduct _relatingProduct;
		[EntityAttribute(7)]
		public Xbim.Ifc2x3.Kernel.IfcProduct RelatingProduct { get => _relatingProduct; set => Set(v => _relatingProduct = v, _relatingProduct, value); }
		Xbim.Ifc4.Interfaces.IIfcProductSelect IIfcRelAssignsToProduct.RelatingProduct { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcProductSelect>(RelatingProduct); set => RelatingProduct = Cross.To<Xbim.Ifc2x3.Kernel.IfcProduct>(value); }
	}

	[ExpressType("IfcRelAssociates")]
	public partial class IfcRelAssociates : Xbim.Ifc2x3.Kernel.IfcRelationship, Xbim.Ifc4.Interfaces.IIfcRelAssociates
	{
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcRoot> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcRoot> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<Xbim.Ifc2x3.Kernel.IfcRoot>(this)); private set => _relatedObjects = (ItemSet<Xbim.Ifc2x3.Kernel.IfcRoot>)value; }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect> IIfcRelAssociates.RelatedObjects => Cross.List<Xbim.Ifc4.Interfaces.IIfcDefinitionSelect>(RelatedObjects);
	}

	[ExpressType("IfcRelConnects")]
	public partial class IfcRelConnects : Xbim.Ifc2x3.Kernel.IfcRelationship, Xbim.Ifc4.Interfaces.IIfcRelConnects
	{
	}

	[ExpressType("IfcRelDecomposes")]
	public partial class IfcRelDecomposes : Xbim.Ifc2x3.Kernel.IfcRelationship, Xbim.Ifc4.Interfaces.IIfcRelDecomposes
	{
		private Xbim.Ifc2x3.Kernel.IfcObjectDefinition _relatingObject;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.Kernel.IfcObjectDefinition RelatingObject { get => _relatingObject; set => Set(v => _relatingObject = v, _relatingObject, value); }
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition> _relatedObjects;
		[EntityAttribute(6, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition>(this)); private set => _relatedObjects = (ItemSet<Xbim.Ifc2x3.Kernel.IfcObjectDefinition>)value; }
	}

	[ExpressType("IfcRelDefines")]
	public partial class IfcRelDefines : Xbim.Ifc2x3.Kernel.IfcRelationship, Xbim.Ifc4.Interfaces.IIfcRelDefines
	{
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcObject> _relatedObjects;
		[EntityAttribute(5, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcObject> RelatedObjects { get => _relatedObjects ?? (_relatedObjects = new ItemSet<Xbim.Ifc2x3.Kernel.IfcObject>(this)); private set => _relatedObjects = (ItemSet<Xbim.Ifc2x3.Kernel.IfcObject>)value; }
	}

	[ExpressType("IfcRelDefinesByProperties")]
	public partial class IfcRelDefinesByProperties : Xbim.Ifc2x3.Kernel.IfcRelDefines, Xbim.Ifc4.Interfaces.IIfcRelDefinesByProperties
	{
		private Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition _relatingPropertyDefinition;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition RelatingPropertyDefinition { get => _relatingPropertyDefinition; set => Set(v => _relatingPropertyDefinition = v, _relatingPropertyDefinition, value); }
		IItemSet<IIfcObjectDefinition> IIfcRelDefinesByProperties.RelatedObjects => Cross.List<IIfcObjectDefinition>(RelatedObjects);
		Xbim.Ifc4.Interfaces.IIfcPropertySetDefinitionSelect IIfcRelDefinesByProperties.RelatingPropertyDefinition { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcPropertySetDefinitionSelect>(RelatingPropertyDefinition); set => RelatingPropertyDefinition = Cross.To<Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition>(value); }
	}

	[ExpressType("IfcRelDefinesByType")]
	public partial class IfcRelDefinesByType : Xbim.Ifc2x3.Kernel.IfcRelDefines, Xbim.Ifc4.Interfaces.IIfcRelDefinesByType
	{
		private Xbim.Ifc2x3.Kernel.IfcTypeObject _relatingType;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.Kernel.IfcTypeObject RelatingType { get => _relatingType; set => Set(v => _relatingType = v, _relatingType, value); }
		IItemSet<IIfcObject> IIfcRelDefinesByType.RelatedObjects => Cross.List<IIfcObject>(RelatedObjects);
		IIfcTypeObject IIfcRelDefinesByType.RelatingType { get => Cross.To<IIfcTypeObject>(RelatingType); set => RelatingType = Cross.To<Xbim.Ifc2x3.Kernel.IfcTypeObject>(value); }
	}

	[ExpressType("IfcRelNests")]
	public partial class IfcRelNests : Xbim.Ifc2x3.Kernel.IfcRelDecomposes, Xbim.Ifc4.Interfaces.IIfcRelNests
	{
		IIfcObjectDefinition IIfcRelNests.RelatingObject { get => Cross.To<IIfcObjectDefinition>(RelatingObject); set => RelatingObject = Cross.To<Xbim.Ifc2x3.Kernel.IfcObjectDefinition>(value); }
		IItemSet<IIfcObjectDefinition> IIfcRelNests.RelatedObjects => Cross.List<IIfcObjectDefinition>(RelatedObjects);
	}

	[ExpressType("IfcRelSequence")]
	public partial class IfcRelSequence : Xbim.Ifc2x3.Kernel.IfcRelConnects, Xbim.Ifc4.Interfaces.IIfcRelSequence
	{
		private Xbim.Ifc2x3.Kernel.IfcProcess _relatingProcess;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.Kernel.IfcProcess RelatingProcess { get => _relatingProcess; set => Set(v => _relatingProcess = v, _relatingProcess, value); }
		private Xbim.Ifc2x3.Kernel.IfcProcess _relatedProcess;
		[EntityAttribute(6)]
		public Xbim.Ifc2x3.Kernel.IfcProcess RelatedProcess { get => _relatedProcess; set => Set(v => _relatedProcess = v, _relatedProcess, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure _timeLag;
		[EntityAttribute(7)]
		public Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure TimeLag { get => _timeLag; set => Set(v => _timeLag = v, _timeLag, value); }
		private Xbim.Ifc2x3.Kernel.IfcSequenceEnum _sequenceType;
		[EntityAttribute(8)]
		public Xbim.Ifc2x3.Kernel.IfcSequenceEnum SequenceType { get => _sequenceType; set => Set(v => _sequenceType = v, _sequenceType, value); }
		IIfcProcess IIfcRelSequence.RelatingProcess { get => Cross.To<IIfcProcess>(RelatingProcess); set => RelatingProcess = Cross.To<Xbim.Ifc2x3.Kernel.IfcProcess>(value); }
		IIfcProcess IIfcRelSequence.RelatedProcess { get => Cross.To<IIfcProcess>(RelatedProcess); set => RelatedProcess = Cross.To<Xbim.Ifc2x3.Kernel.IfcProcess>(value); }
		IPersistEntity IIfcRelSequence.TimeLag { get => Cross.To<IPersistEntity>(TimeLag); set => TimeLag = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcTimeMeasure>(value); }
		Xbim.Ifc4.Interfaces.IfcSequenceEnum? IIfcRelSequence.SequenceType { get => Cross.To<Xbim.Ifc4.Interfaces.IfcSequenceEnum?>(SequenceType); set => SequenceType = Cross.To<Xbim.Ifc2x3.Kernel.IfcSequenceEnum>(value); }
		/// <summary>
		/// The setter drops the value and the getter always gives null in this stub. The library
		/// keeps a value set through the interface on the instance.
		/// </summary>
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRelSequence.UserDefinedSequenceType { get => default; set { } }
	}

	[ExpressType("IfcRelationship")]
	public partial class IfcRelationship : Xbim.Ifc2x3.Kernel.IfcRoot, Xbim.Ifc4.Interfaces.IIfcRelationship
	{
	}

	[ExpressType("IfcRoot")]
	public partial class IfcRoot : PersistEntity, Xbim.Ifc4.Interfaces.IIfcRoot
	{
		private Xbim.Ifc2x3.UtilityResource.IfcGloballyUniqueId _globalId;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.UtilityResource.IfcGloballyUniqueId GlobalId { get => _globalId; set => Set(v => _globalId = v, _globalId, value); }
		private Xbim.Ifc2x3.UtilityResource.IfcOwnerHistory _ownerHistory;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.UtilityResource.IfcOwnerHistory OwnerHistory { get => _ownerHistory; set => Set(v => _ownerHistory = v, _ownerHistory, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _name;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		Xbim.Ifc4.UtilityResource.IfcGloballyUniqueId IIfcRoot.GlobalId { get => Cross.To<Xbim.Ifc4.UtilityResource.IfcGloballyUniqueId>(GlobalId); set => GlobalId = Cross.To<Xbim.Ifc2x3.UtilityResource.IfcGloballyUniqueId>(value); }
		IIfcOwnerHistory IIfcRoot.OwnerHistory { get => Cross.To<IIfcOwnerHistory>(OwnerHistory); set => OwnerHistory = Cross.To<Xbim.Ifc2x3.UtilityResource.IfcOwnerHistory>(value); }
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcRoot.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcRoot.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
	}

	[ExpressType("IfcTypeObject")]
	public partial class IfcTypeObject : Xbim.Ifc2x3.Kernel.IfcObjectDefinition, Xbim.Ifc4.Interfaces.IIfcTypeObject
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _applicableOccurrence;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? ApplicableOccurrence { get => _applicableOccurrence; set => Set(v => _applicableOccurrence = v, _applicableOccurrence, value); }
		private ItemSet<Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition> _hasPropertySets;
		[EntityAttribute(6, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition> HasPropertySets { get => _hasPropertySets ?? (_hasPropertySets = new ItemSet<Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition>(this)); private set => _hasPropertySets = (ItemSet<Xbim.Ifc2x3.Kernel.IfcPropertySetDefinition>)value; }
		[EntityAttribute(-1, inverseOf: "RelatingType")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcRelDefinesByType> ObjectTypeOf => Inverse<Xbim.Ifc2x3.Kernel.IfcRelDefinesByType>(r => r.RelatingType == this);
		Xbim.Ifc4.MeasureResource.IfcIdentifier? IIfcTypeObject.ApplicableOccurrence { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcIdentifier?>(ApplicableOccurrence); set => ApplicableOccurrence = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		IItemSet<IIfcPropertySetDefinition> IIfcTypeObject.HasPropertySets => Cross.List<IIfcPropertySetDefinition>(HasPropertySets);
		/// <summary>
		/// Always empty in this stub, even when ObjectTypeOf above finds relations. The library
		/// returns the IfcRelDefinesByType whose RelatingType is this type.
		/// </summary>
		IEnumerable<IIfcRelDefinesByType> IIfcTypeObject.Types => Enumerable.Empty<IIfcRelDefinesByType>();
	}

	[ExpressType("IfcTypeProduct")]
	public partial class IfcTypeProduct : Xbim.Ifc2x3.Kernel.IfcTypeObject, Xbim.Ifc4.Interfaces.IIfcTypeProduct
	{
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap> _representationMaps;
		[EntityAttribute(7, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap> RepresentationMaps { get => _representationMaps ?? (_representationMaps = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap>(this)); private set => _representationMaps = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _tag;
		[EntityAttribute(8, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? Tag { get => _tag; set => Set(v => _tag = v, _tag, value); }
		IItemSet<IIfcRepresentationMap> IIfcTypeProduct.RepresentationMaps => Cross.List<IIfcRepresentationMap>(RepresentationMaps);
		Xbim.Ifc4.MeasureResource.IfcLabel? IIfcTypeProduct.Tag { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel?>(Tag); set => Tag = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
	}
}
