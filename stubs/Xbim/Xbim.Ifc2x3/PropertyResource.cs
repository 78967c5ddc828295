// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of PropertyResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.PropertyResource
{
	public partial interface IfcObjectReferenceSelect : IPersistEntity { }

	[ExpressType("IfcComplexProperty")]
	public partial class IfcComplexProperty : Xbim.Ifc2x3.PropertyResource.IfcProperty, Xbim.Ifc4.Interfaces.IIfcComplexProperty
	{
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier _usageName;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier UsageName { get => _usageName; set => Set(v => _usageName = v, _usageName, value); }
		private ItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty> _hasProperties;
		[EntityAttribute(4, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty> HasProperties { get => _hasProperties ?? (_hasProperties = new ItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty>(this)); private set => _hasProperties = (ItemSet<Xbim.Ifc2x3.PropertyResource.IfcProperty>)value; }
		Xbim.Ifc4.MeasureResource.IfcIdentifier IIfcComplexProperty.UsageName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcIdentifier>(UsageName); set => UsageName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcIdentifier>(value); }
		IItemSet<IIfcProperty> IIfcComplexProperty.HasProperties => Cross.List<IIfcProperty>(HasProperties);
	}

	[ExpressType("IfcProperty")]
	public partial class IfcProperty : PersistEntity, Xbim.Ifc4.Interfaces.IIfcProperty
	{
		private Xbim.Ifc2x3.MeasureResource.IfcIdentifier _name;
		/// <summary>
		/// The getter reads the field as it stands, with no activation step, whereas Xbim's
		/// generated getters call Activate first when the entity has not yet been loaded from the
		/// model.
		/// </summary>
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.MeasureResource.IfcIdentifier Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		[EntityAttribute(-1, inverseOf: "HasProperties")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcPropertySet> PartOfPset => Inverse<Xbim.Ifc2x3.Kernel.IfcPropertySet>(r => r.HasProperties.Contains(this));
		[EntityAttribute(-1, inverseOf: "HasProperties")]
		public IEnumerable<Xbim.Ifc2x3.PropertyResource.IfcComplexProperty> PartOfComplex => Inverse<Xbim.Ifc2x3.PropertyResource.IfcComplexProperty>(r => r.HasProperties.Contains(this));
		Xbim.Ifc4.MeasureResource.IfcIdentifier IIfcProperty.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcIdentifier>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcIdentifier>(value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcProperty.Description { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Description); set => Description = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		IEnumerable<IIfcPropertySet> IIfcProperty.PartOfPset => PartOfPset.OfType<IIfcPropertySet>();
		IEnumerable<IIfcComplexProperty> IIfcProperty.PartOfComplex => PartOfComplex.OfType<IIfcComplexProperty>();
	}

	[ExpressType("IfcPropertyBoundedValue")]
	public partial class IfcPropertyBoundedValue : Xbim.Ifc2x3.PropertyResource.IfcSimpleProperty, Xbim.Ifc4.Interfaces.IIfcPropertyBoundedValue
	{
		private Xbim.Ifc2x3.MeasureResource.IfcValue _upperBoundValue;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcValue UpperBoundValue { get => _upperBoundValue; set => Set(v => _upperBoundValue = v, _upperBoundValue, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcValue _lowerBoundValue;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcValue LowerBoundValue { get => _lowerBoundValue; set => Set(v => _lowerBoundValue = v, _lowerBoundValue, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcUnit _unit;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		Xbim.Ifc4.Interfaces.IIfcValue IIfcPropertyBoundedValue.UpperBoundValue { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcValue>(UpperBoundValue); set => UpperBoundValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcValue>(value); }
		Xbim.Ifc4.Interfaces.IIfcValue IIfcPropertyBoundedValue.LowerBoundValue { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcValue>(LowerBoundValue); set => LowerBoundValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcValue>(value); }
		Xbim.Ifc4.Interfaces.IIfcUnit IIfcPropertyBoundedValue.Unit { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcUnit>(Unit); set => Unit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnit>(value); }
		Xbim.Ifc4.Interfaces.IIfcValue IIfcPropertyBoundedValue.SetPointValue { get => default; set { } }
	}

	[ExpressType("IfcPropertyEnumeratedValue")]
	public partial class IfcPropertyEnumeratedValue : Xbim.Ifc2x3.PropertyResource.IfcSimpleProperty, Xbim.Ifc4.Interfaces.IIfcPropertyEnumeratedValue
	{
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> _enumerationValues;
		[EntityAttribute(3, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> EnumerationValues { get => _enumerationValues ?? (_enumerationValues = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>(this)); private set => _enumerationValues = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>)value; }
		private Xbim.Ifc2x3.PropertyResource.IfcPropertyEnumeration _enumerationReference;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.PropertyResource.IfcPropertyEnumeration EnumerationReference { get => _enumerationReference; set => Set(v => _enumerationReference = v, _enumerationReference, value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> IIfcPropertyEnumeratedValue.EnumerationValues => Cross.List<Xbim.Ifc4.Interfaces.IIfcValue>(EnumerationValues);
		IIfcPropertyEnumeration IIfcPropertyEnumeratedValue.EnumerationReference { get => Cross.To<IIfcPropertyEnumeration>(EnumerationReference); set => EnumerationReference = Cross.To<Xbim.Ifc2x3.PropertyResource.IfcPropertyEnumeration>(value); }
	}

	[ExpressType("IfcPropertyEnumeration")]
	public partial class IfcPropertyEnumeration : PersistEntity, Xbim.Ifc4.Interfaces.IIfcPropertyEnumeration
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> _enumerationValues;
		[EntityAttribute(2, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> EnumerationValues { get => _enumerationValues ?? (_enumerationValues = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>(this)); private set => _enumerationValues = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcUnit _unit;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		Xbim.Ifc4.MeasureResource.IfcLabel IIfcPropertyEnumeration.Name { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLabel>(Name); set => Name = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel>(value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> IIfcPropertyEnumeration.EnumerationValues => Cross.List<Xbim.Ifc4.Interfaces.IIfcValue>(EnumerationValues);
		Xbim.Ifc4.Interfaces.IIfcUnit IIfcPropertyEnumeration.Unit { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcUnit>(Unit); set => Unit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnit>(value); }
	}

	[ExpressType("IfcPropertyListValue")]
	public partial class IfcPropertyListValue : Xbim.Ifc2x3.PropertyResource.IfcSimpleProperty, Xbim.Ifc4.Interfaces.IIfcPropertyListValue
	{
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> _listValues;
		[EntityAttribute(3, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> ListValues { get => _listValues ?? (_listValues = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>(this)); private set => _listValues = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcUnit _unit;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> IIfcPropertyListValue.ListValues => Cross.List<Xbim.Ifc4.Interfaces.IIfcValue>(ListValues);
		Xbim.Ifc4.Interfaces.IIfcUnit IIfcPropertyListValue.Unit { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcUnit>(Unit); set => Unit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnit>(value); }
	}

	[ExpressType("IfcPropertyReferenceValue")]
	public partial class IfcPropertyReferenceValue : Xbim.Ifc2x3.PropertyResource.IfcSimpleProperty, Xbim.Ifc4.Interfaces.IIfcPropertyReferenceValue
	{
		private Xbim.Ifc2x3.MeasureResource.IfcLabel? _usageName;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcLabel? UsageName { get => _usageName; set => Set(v => _usageName = v, _usageName, value); }
		private Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect _propertyReference;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect PropertyReference { get => _propertyReference; set => Set(v => _propertyReference = v, _propertyReference, value); }
		Xbim.Ifc4.MeasureResource.IfcText? IIfcPropertyReferenceValue.UsageName { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(UsageName); set => UsageName = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLabel?>(value); }
		Xbim.Ifc4.Interfaces.IIfcObjectReferenceSelect IIfcPropertyReferenceValue.PropertyReference { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcObjectReferenceSelect>(PropertyReference); set => PropertyReference = Cross.To<Xbim.Ifc2x3.PropertyResource.IfcObjectReferenceSelect>(value); }
	}

	[ExpressType("IfcPropertySingleValue")]
	public partial class IfcPropertySingleValue : Xbim.Ifc2x3.PropertyResource.IfcSimpleProperty, Xbim.Ifc4.Interfaces.IIfcPropertySingleValue
	{
		private Xbim.Ifc2x3.MeasureResource.IfcValue _nominalValue;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcValue NominalValue { get => _nominalValue; set => Set(v => _nominalValue = v, _nominalValue, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcUnit _unit;
		[EntityAttribute(4, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		Xbim.Ifc4.Interfaces.IIfcValue IIfcPropertySingleValue.NominalValue { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcValue>(NominalValue); set => NominalValue = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcValue>(value); }
		Xbim.Ifc4.Interfaces.IIfcUnit IIfcPropertySingleValue.Unit { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcUnit>(Unit); set => Unit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnit>(value); }
	}

	[ExpressType("IfcPropertyTableValue")]
	public partial class IfcPropertyTableValue : Xbim.Ifc2x3.PropertyResource.IfcSimpleProperty, Xbim.Ifc4.Interfaces.IIfcPropertyTableValue
	{
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> _definingValues;
		[EntityAttribute(3, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> DefiningValues { get => _definingValues ?? (_definingValues = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>(this)); private set => _definingValues = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>)value; }
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> _definedValues;
		[EntityAttribute(4, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue> DefinedValues { get => _definedValues ?? (_definedValues = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>(this)); private set => _definedValues = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcValue>)value; }
		private Xbim.Ifc2x3.MeasureResource.IfcText? _expression;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcText? Expression { get => _expression; set => Set(v => _expression = v, _expression, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcUnit _definingUnit;
		[EntityAttribute(6, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnit DefiningUnit { get => _definingUnit; set => Set(v => _definingUnit = v, _definingUnit, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcUnit _definedUnit;
		[EntityAttribute(7, true)]
		public Xbim.Ifc2x3.MeasureResource.IfcUnit DefinedUnit { get => _definedUnit; set => Set(v => _definedUnit = v, _definedUnit, value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> IIfcPropertyTableValue.DefiningValues => Cross.List<Xbim.Ifc4.Interfaces.IIfcValue>(DefiningValues);
		IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> IIfcPropertyTableValue.DefinedValues => Cross.List<Xbim.Ifc4.Interfaces.IIfcValue>(DefinedValues);
		Xbim.Ifc4.MeasureResource.IfcText? IIfcPropertyTableValue.Expression { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcText?>(Expression); set => Expression = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcText?>(value); }
		Xbim.Ifc4.Interfaces.IIfcUnit IIfcPropertyTableValue.DefiningUnit { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcUnit>(DefiningUnit); set => DefiningUnit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnit>(value); }
		Xbim.Ifc4.Interfaces.IIfcUnit IIfcPropertyTableValue.DefinedUnit { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcUnit>(DefinedUnit); set => DefinedUnit = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcUnit>(value); }
		Xbim.Ifc4.Interfaces.IfcCurveInterpolationEnum? IIfcPropertyTableValue.CurveInterpolation { get => default; set { } }
	}

	[ExpressType("IfcSimpleProperty")]
	public partial class IfcSimpleProperty : Xbim.Ifc2x3.PropertyResource.IfcProperty, Xbim.Ifc4.Interfaces.IIfcSimpleProperty
	{
	}
}
