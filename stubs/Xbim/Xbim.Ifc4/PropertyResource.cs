// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of PropertyResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.PropertyResource
{
	public partial interface IfcObjectReferenceSelect : Xbim.Ifc4.Interfaces.IIfcObjectReferenceSelect { }

	[ExpressType("IfcComplexProperty")]
	public partial class IfcComplexProperty : Xbim.Ifc4.PropertyResource.IfcProperty, IIfcComplexProperty
	{
		private Xbim.Ifc4.MeasureResource.IfcIdentifier _usageName;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier UsageName { get => _usageName; set => Set(v => _usageName = v, _usageName, value); }
		/// <summary>
		/// The set is created on first read in this stub, whereas Xbim creates it in the entity's
		/// constructor.
		/// </summary>
		private ItemSet<IIfcProperty> _hasProperties;
		[EntityAttribute(4, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcProperty> HasProperties { get => _hasProperties ?? (_hasProperties = new ItemSet<IIfcProperty>(this)); private set => _hasProperties = (ItemSet<IIfcProperty>)value; }
	}

	[ExpressType("IfcProperty")]
	public partial class IfcProperty : Xbim.Ifc4.PropertyResource.IfcPropertyAbstraction, IIfcProperty
	{
		/// <summary>
		/// IfcProperty, IfcPropertyAbstraction and IfcSimpleProperty are abstract in the schema,
		/// and Xbim declares them abstract classes, so only concrete kinds such as
		/// IfcPropertySingleValue or IfcComplexProperty can be created there. In this stub none of
		/// the three is abstract, so a bare instance of any of them can be constructed.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcIdentifier _name;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcIdentifier Name { get => _name; set => Set(v => _name = v, _name, value); }
		private Xbim.Ifc4.MeasureResource.IfcText? _description;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Description { get => _description; set => Set(v => _description = v, _description, value); }
		[EntityAttribute(-1, inverseOf: "HasProperties")]
		public IEnumerable<IIfcPropertySet> PartOfPset => Inverse<IIfcPropertySet>(r => r.HasProperties.Contains(this));
		[EntityAttribute(-1, inverseOf: "HasProperties")]
		public IEnumerable<IIfcComplexProperty> PartOfComplex => Inverse<IIfcComplexProperty>(r => r.HasProperties.Contains(this));
	}

	[ExpressType("IfcPropertyAbstraction")]
	public partial class IfcPropertyAbstraction : PersistEntity, IIfcPropertyAbstraction
	{
	}

	[ExpressType("IfcPropertyBoundedValue")]
	public partial class IfcPropertyBoundedValue : Xbim.Ifc4.PropertyResource.IfcSimpleProperty, IIfcPropertyBoundedValue
	{
		private Xbim.Ifc4.Interfaces.IIfcValue _upperBoundValue;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.Interfaces.IIfcValue UpperBoundValue { get => _upperBoundValue; set => Set(v => _upperBoundValue = v, _upperBoundValue, value); }
		private Xbim.Ifc4.Interfaces.IIfcValue _lowerBoundValue;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.Interfaces.IIfcValue LowerBoundValue { get => _lowerBoundValue; set => Set(v => _lowerBoundValue = v, _lowerBoundValue, value); }
		private Xbim.Ifc4.Interfaces.IIfcUnit _unit;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.Interfaces.IIfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		private Xbim.Ifc4.Interfaces.IIfcValue _setPointValue;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.Interfaces.IIfcValue SetPointValue { get => _setPointValue; set => Set(v => _setPointValue = v, _setPointValue, value); }
	}

	[ExpressType("IfcPropertyEnumeratedValue")]
	public partial class IfcPropertyEnumeratedValue : Xbim.Ifc4.PropertyResource.IfcSimpleProperty, IIfcPropertyEnumeratedValue
	{
		/// <summary>
		/// The set is created on first read in this stub, whereas Xbim creates it in the entity's
		/// constructor.
		/// </summary>
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcValue> _enumerationValues;
		[EntityAttribute(3, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> EnumerationValues { get => _enumerationValues ?? (_enumerationValues = new ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>(this)); private set => _enumerationValues = (ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>)value; }
		private IIfcPropertyEnumeration _enumerationReference;
		[EntityAttribute(4, true)]
		public IIfcPropertyEnumeration EnumerationReference { get => _enumerationReference; set => Set(v => _enumerationReference = v, _enumerationReference, value); }
	}

	[ExpressType("IfcPropertyEnumeration")]
	public partial class IfcPropertyEnumeration : Xbim.Ifc4.PropertyResource.IfcPropertyAbstraction, IIfcPropertyEnumeration
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcValue> _enumerationValues;
		[EntityAttribute(2, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> EnumerationValues { get => _enumerationValues ?? (_enumerationValues = new ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>(this)); private set => _enumerationValues = (ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>)value; }
		private Xbim.Ifc4.Interfaces.IIfcUnit _unit;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.Interfaces.IIfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
	}

	[ExpressType("IfcPropertyListValue")]
	public partial class IfcPropertyListValue : Xbim.Ifc4.PropertyResource.IfcSimpleProperty, IIfcPropertyListValue
	{
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcValue> _listValues;
		[EntityAttribute(3, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> ListValues { get => _listValues ?? (_listValues = new ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>(this)); private set => _listValues = (ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>)value; }
		private Xbim.Ifc4.Interfaces.IIfcUnit _unit;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.Interfaces.IIfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
	}

	[ExpressType("IfcPropertyReferenceValue")]
	public partial class IfcPropertyReferenceValue : Xbim.Ifc4.PropertyResource.IfcSimpleProperty, IIfcPropertyReferenceValue
	{
		private Xbim.Ifc4.MeasureResource.IfcText? _usageName;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? UsageName { get => _usageName; set => Set(v => _usageName = v, _usageName, value); }
		private Xbim.Ifc4.Interfaces.IIfcObjectReferenceSelect _propertyReference;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.Interfaces.IIfcObjectReferenceSelect PropertyReference { get => _propertyReference; set => Set(v => _propertyReference = v, _propertyReference, value); }
	}

	[ExpressType("IfcPropertySingleValue")]
	public partial class IfcPropertySingleValue : Xbim.Ifc4.PropertyResource.IfcSimpleProperty, IIfcPropertySingleValue
	{
		private Xbim.Ifc4.Interfaces.IIfcValue _nominalValue;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.Interfaces.IIfcValue NominalValue { get => _nominalValue; set => Set(v => _nominalValue = v, _nominalValue, value); }
		private Xbim.Ifc4.Interfaces.IIfcUnit _unit;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.Interfaces.IIfcUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
	}

	[ExpressType("IfcPropertyTableValue")]
	public partial class IfcPropertyTableValue : Xbim.Ifc4.PropertyResource.IfcSimpleProperty, IIfcPropertyTableValue
	{
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcValue> _definingValues;
		[EntityAttribute(3, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> DefiningValues { get => _definingValues ?? (_definingValues = new ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>(this)); private set => _definingValues = (ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>)value; }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcValue> _definedValues;
		[EntityAttribute(4, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcValue> DefinedValues { get => _definedValues ?? (_definedValues = new ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>(this)); private set => _definedValues = (ItemSet<Xbim.Ifc4.Interfaces.IIfcValue>)value; }
		private Xbim.Ifc4.MeasureResource.IfcText? _expression;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcText? Expression { get => _expression; set => Set(v => _expression = v, _expression, value); }
		private Xbim.Ifc4.Interfaces.IIfcUnit _definingUnit;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.Interfaces.IIfcUnit DefiningUnit { get => _definingUnit; set => Set(v => _definingUnit = v, _definingUnit, value); }
		private Xbim.Ifc4.Interfaces.IIfcUnit _definedUnit;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.Interfaces.IIfcUnit DefinedUnit { get => _definedUnit; set => Set(v => _definedUnit = v, _definedUnit, value); }
		private Xbim.Ifc4.Interfaces.IfcCurveInterpolationEnum? _curveInterpolation;
		[EntityAttribute(8, true)]
		public Xbim.Ifc4.Interfaces.IfcCurveInterpolationEnum? CurveInterpolation { get => _curveInterpolation; set => Set(v => _curveInterpolation = v, _curveInterpolation, value); }
	}

	[ExpressType("IfcSimpleProperty")]
	public partial class IfcSimpleProperty : Xbim.Ifc4.PropertyResource.IfcProperty, IIfcSimpleProperty
	{
	}
}
