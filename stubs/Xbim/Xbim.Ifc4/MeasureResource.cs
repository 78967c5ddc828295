// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of MeasureResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.MeasureResource
{
	public partial interface IfcDerivedMeasureValue : Xbim.Ifc4.MeasureResource.IfcValue, Xbim.Ifc4.Interfaces.IIfcDerivedMeasureValue { }

	public partial interface IfcMeasureValue : Xbim.Ifc4.MeasureResource.IfcValue, Xbim.Ifc4.Interfaces.IIfcMeasureValue { }

	public partial interface IfcSimpleValue : Xbim.Ifc4.MeasureResource.IfcValue, Xbim.Ifc4.Interfaces.IIfcSimpleValue { }

	public partial interface IfcUnit : Xbim.Ifc4.Interfaces.IIfcUnit { }

	public partial interface IfcValue : Xbim.Ifc4.Interfaces.IIfcValue { }

	[ExpressType("IfcAbsorbedDoseMeasure")]
	public partial struct IfcAbsorbedDoseMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcAbsorbedDoseMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcAbsorbedDoseMeasure(double value) => new IfcAbsorbedDoseMeasure(value);
		public static implicit operator double(IfcAbsorbedDoseMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcAccelerationMeasure")]
	public partial struct IfcAccelerationMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcAccelerationMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcAccelerationMeasure(double value) => new IfcAccelerationMeasure(value);
		public static implicit operator double(IfcAccelerationMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcAmountOfSubstanceMeasure")]
	public partial struct IfcAmountOfSubstanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcAmountOfSubstanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcAmountOfSubstanceMeasure(double value) => new IfcAmountOfSubstanceMeasure(value);
		public static implicit operator double(IfcAmountOfSubstanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcAngularVelocityMeasure")]
	public partial struct IfcAngularVelocityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcAngularVelocityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcAngularVelocityMeasure(double value) => new IfcAngularVelocityMeasure(value);
		public static implicit operator double(IfcAngularVelocityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcAreaDensityMeasure")]
	public partial struct IfcAreaDensityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcAreaDensityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcAreaDensityMeasure(double value) => new IfcAreaDensityMeasure(value);
		public static implicit operator double(IfcAreaDensityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcAreaMeasure")]
	public partial struct IfcAreaMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcAreaMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcAreaMeasure(double value) => new IfcAreaMeasure(value);
		public static implicit operator double(IfcAreaMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcBinary")]
	public partial struct IfcBinary : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcBinary(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcBinary(string value) => new IfcBinary(value);
		public static implicit operator string(IfcBinary value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcBoolean")]
	public partial struct IfcBoolean : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly bool _value;
		public IfcBoolean(bool value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(bool);
		public static implicit operator IfcBoolean(bool value) => new IfcBoolean(value);
		public static implicit operator bool(IfcBoolean value) => value._value;
		public override string ToString() => _value ? "true" : "false";
	}

	[ExpressType("IfcComplexNumber")]
	public partial struct IfcComplexNumber : IExpressComplexType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly List<double> _value;
		public IfcComplexNumber(List<double> value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(List<double>);
		public IEnumerable<object> Properties => (_value ?? new List<double>()).Cast<object>();
		public override string ToString() => _value == null ? "" : string.Join(", ", _value);
	}

	[ExpressType("IfcCompoundPlaneAngleMeasure")]
	public partial struct IfcCompoundPlaneAngleMeasure : IExpressComplexType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly List<long> _value;
		public IfcCompoundPlaneAngleMeasure(List<long> value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(List<long>);
		public IEnumerable<object> Properties => (_value ?? new List<long>()).Cast<object>();
		public override string ToString() => _value == null ? "" : string.Join(", ", _value);
	}

	[ExpressType("IfcContextDependentMeasure")]
	public partial struct IfcContextDependentMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcContextDependentMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcContextDependentMeasure(double value) => new IfcContextDependentMeasure(value);
		public static implicit operator double(IfcContextDependentMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcCountMeasure")]
	public partial struct IfcCountMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcCountMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcCountMeasure(double value) => new IfcCountMeasure(value);
		public static implicit operator double(IfcCountMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcCurvatureMeasure")]
	public partial struct IfcCurvatureMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcCurvatureMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcCurvatureMeasure(double value) => new IfcCurvatureMeasure(value);
		public static implicit operator double(IfcCurvatureMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcDate")]
	public partial struct IfcDate : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcDate(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcDate(string value) => new IfcDate(value);
		public static implicit operator string(IfcDate value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcDateTime")]
	public partial struct IfcDateTime : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcDateTime(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcDateTime(string value) => new IfcDateTime(value);
		public static implicit operator string(IfcDateTime value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcDescriptiveMeasure")]
	public partial struct IfcDescriptiveMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly string _value;
		public IfcDescriptiveMeasure(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcDescriptiveMeasure(string value) => new IfcDescriptiveMeasure(value);
		public static implicit operator string(IfcDescriptiveMeasure value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcDimensionCount")]
	public partial struct IfcDimensionCount : IExpressValueType
	{
		private readonly long _value;
		public IfcDimensionCount(long value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(long);
		public static implicit operator IfcDimensionCount(long value) => new IfcDimensionCount(value);
		public static implicit operator long(IfcDimensionCount value) => value._value;
		public override string ToString() => _value.ToString();
	}

	[ExpressType("IfcDoseEquivalentMeasure")]
	public partial struct IfcDoseEquivalentMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcDoseEquivalentMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcDoseEquivalentMeasure(double value) => new IfcDoseEquivalentMeasure(value);
		public static implicit operator double(IfcDoseEquivalentMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcDuration")]
	public partial struct IfcDuration : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcDuration(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcDuration(string value) => new IfcDuration(value);
		public static implicit operator string(IfcDuration value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcDynamicViscosityMeasure")]
	public partial struct IfcDynamicViscosityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcDynamicViscosityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcDynamicViscosityMeasure(double value) => new IfcDynamicViscosityMeasure(value);
		public static implicit operator double(IfcDynamicViscosityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcElectricCapacitanceMeasure")]
	public partial struct IfcElectricCapacitanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcElectricCapacitanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcElectricCapacitanceMeasure(double value) => new IfcElectricCapacitanceMeasure(value);
		public static implicit operator double(IfcElectricCapacitanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcElectricChargeMeasure")]
	public partial struct IfcElectricChargeMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcElectricChargeMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcElectricChargeMeasure(double value) => new IfcElectricChargeMeasure(value);
		public static implicit operator double(IfcElectricChargeMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcElectricConductanceMeasure")]
	public partial struct IfcElectricConductanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcElectricConductanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcElectricConductanceMeasure(double value) => new IfcElectricConductanceMeasure(value);
		public static implicit operator double(IfcElectricConductanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcElectricCurrentMeasure")]
	public partial struct IfcElectricCurrentMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcElectricCurrentMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcElectricCurrentMeasure(double value) => new IfcElectricCurrentMeasure(value);
		public static implicit operator double(IfcElectricCurrentMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcElectricResistanceMeasure")]
	public partial struct IfcElectricResistanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcElectricResistanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcElectricResistanceMeasure(double value) => new IfcElectricResistanceMeasure(value);
		public static implicit operator double(IfcElectricResistanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcElectricVoltageMeasure")]
	public partial struct IfcElectricVoltageMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcElectricVoltageMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcElectricVoltageMeasure(double value) => new IfcElectricVoltageMeasure(value);
		public static implicit operator double(IfcElectricVoltageMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcEnergyMeasure")]
	public partial struct IfcEnergyMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcEnergyMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcEnergyMeasure(double value) => new IfcEnergyMeasure(value);
		public static implicit operator double(IfcEnergyMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcForceMeasure")]
	public partial struct IfcForceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcForceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcForceMeasure(double value) => new IfcForceMeasure(value);
		public static implicit operator double(IfcForceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcFrequencyMeasure")]
	public partial struct IfcFrequencyMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcFrequencyMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcFrequencyMeasure(double value) => new IfcFrequencyMeasure(value);
		public static implicit operator double(IfcFrequencyMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcHeatFluxDensityMeasure")]
	public partial struct IfcHeatFluxDensityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcHeatFluxDensityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcHeatFluxDensityMeasure(double value) => new IfcHeatFluxDensityMeasure(value);
		public static implicit operator double(IfcHeatFluxDensityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcHeatingValueMeasure")]
	public partial struct IfcHeatingValueMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcHeatingValueMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcHeatingValueMeasure(double value) => new IfcHeatingValueMeasure(value);
		public static implicit operator double(IfcHeatingValueMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcIdentifier")]
	public partial struct IfcIdentifier : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcIdentifier(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcIdentifier(string value) => new IfcIdentifier(value);
		public static implicit operator string(IfcIdentifier value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcIlluminanceMeasure")]
	public partial struct IfcIlluminanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcIlluminanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcIlluminanceMeasure(double value) => new IfcIlluminanceMeasure(value);
		public static implicit operator double(IfcIlluminanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcInductanceMeasure")]
	public partial struct IfcInductanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcInductanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcInductanceMeasure(double value) => new IfcInductanceMeasure(value);
		public static implicit operator double(IfcInductanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcInteger")]
	public partial struct IfcInteger : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly long _value;
		public IfcInteger(long value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(long);
		public static implicit operator IfcInteger(long value) => new IfcInteger(value);
		public static implicit operator long(IfcInteger value) => value._value;
		public override string ToString() => _value.ToString();
	}

	[ExpressType("IfcIntegerCountRateMeasure")]
	public partial struct IfcIntegerCountRateMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcIntegerCountRateMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcIntegerCountRateMeasure(double value) => new IfcIntegerCountRateMeasure(value);
		public static implicit operator double(IfcIntegerCountRateMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcIonConcentrationMeasure")]
	public partial struct IfcIonConcentrationMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcIonConcentrationMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcIonConcentrationMeasure(double value) => new IfcIonConcentrationMeasure(value);
		public static implicit operator double(IfcIonConcentrationMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcIsothermalMoistureCapacityMeasure")]
	public partial struct IfcIsothermalMoistureCapacityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcIsothermalMoistureCapacityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcIsothermalMoistureCapacityMeasure(double value) => new IfcIsothermalMoistureCapacityMeasure(value);
		public static implicit operator double(IfcIsothermalMoistureCapacityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcKinematicViscosityMeasure")]
	public partial struct IfcKinematicViscosityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcKinematicViscosityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcKinematicViscosityMeasure(double value) => new IfcKinematicViscosityMeasure(value);
		public static implicit operator double(IfcKinematicViscosityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLabel")]
	public partial struct IfcLabel : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcLabel(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcLabel(string value) => new IfcLabel(value);
		public static implicit operator string(IfcLabel value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcLengthMeasure")]
	public partial struct IfcLengthMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcLengthMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLengthMeasure(double value) => new IfcLengthMeasure(value);
		public static implicit operator double(IfcLengthMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLinearForceMeasure")]
	public partial struct IfcLinearForceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcLinearForceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLinearForceMeasure(double value) => new IfcLinearForceMeasure(value);
		public static implicit operator double(IfcLinearForceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLinearMomentMeasure")]
	public partial struct IfcLinearMomentMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcLinearMomentMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLinearMomentMeasure(double value) => new IfcLinearMomentMeasure(value);
		public static implicit operator double(IfcLinearMomentMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLinearStiffnessMeasure")]
	public partial struct IfcLinearStiffnessMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcLinearStiffnessMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLinearStiffnessMeasure(double value) => new IfcLinearStiffnessMeasure(value);
		public static implicit operator double(IfcLinearStiffnessMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLinearVelocityMeasure")]
	public partial struct IfcLinearVelocityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcLinearVelocityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLinearVelocityMeasure(double value) => new IfcLinearVelocityMeasure(value);
		public static implicit operator double(IfcLinearVelocityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLogical")]
	public partial struct IfcLogical : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly bool? _value;
		public IfcLogical(bool? value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(bool?);
		public static implicit operator IfcLogical(bool? value) => new IfcLogical(value);
		public static implicit operator bool?(IfcLogical value) => value._value;
		public override string ToString() => _value.HasValue ? (_value.Value ? "true" : "false") : "unknown";
	}

	[ExpressType("IfcLuminousFluxMeasure")]
	public partial struct IfcLuminousFluxMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcLuminousFluxMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLuminousFluxMeasure(double value) => new IfcLuminousFluxMeasure(value);
		public static implicit operator double(IfcLuminousFluxMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLuminousIntensityDistributionMeasure")]
	public partial struct IfcLuminousIntensityDistributionMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcLuminousIntensityDistributionMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLuminousIntensityDistributionMeasure(double value) => new IfcLuminousIntensityDistributionMeasure(value);
		public static implicit operator double(IfcLuminousIntensityDistributionMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcLuminousIntensityMeasure")]
	public partial struct IfcLuminousIntensityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcLuminousIntensityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcLuminousIntensityMeasure(double value) => new IfcLuminousIntensityMeasure(value);
		public static implicit operator double(IfcLuminousIntensityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMagneticFluxDensityMeasure")]
	public partial struct IfcMagneticFluxDensityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMagneticFluxDensityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMagneticFluxDensityMeasure(double value) => new IfcMagneticFluxDensityMeasure(value);
		public static implicit operator double(IfcMagneticFluxDensityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMagneticFluxMeasure")]
	public partial struct IfcMagneticFluxMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMagneticFluxMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMagneticFluxMeasure(double value) => new IfcMagneticFluxMeasure(value);
		public static implicit operator double(IfcMagneticFluxMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMassDensityMeasure")]
	public partial struct IfcMassDensityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMassDensityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMassDensityMeasure(double value) => new IfcMassDensityMeasure(value);
		public static implicit operator double(IfcMassDensityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMassFlowRateMeasure")]
	public partial struct IfcMassFlowRateMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMassFlowRateMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMassFlowRateMeasure(double value) => new IfcMassFlowRateMeasure(value);
		public static implicit operator double(IfcMassFlowRateMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMassMeasure")]
	public partial struct IfcMassMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcMassMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMassMeasure(double value) => new IfcMassMeasure(value);
		public static implicit operator double(IfcMassMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMassPerLengthMeasure")]
	public partial struct IfcMassPerLengthMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMassPerLengthMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMassPerLengthMeasure(double value) => new IfcMassPerLengthMeasure(value);
		public static implicit operator double(IfcMassPerLengthMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcModulusOfElasticityMeasure")]
	public partial struct IfcModulusOfElasticityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcModulusOfElasticityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcModulusOfElasticityMeasure(double value) => new IfcModulusOfElasticityMeasure(value);
		public static implicit operator double(IfcModulusOfElasticityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcModulusOfLinearSubgradeReactionMeasure")]
	public partial struct IfcModulusOfLinearSubgradeReactionMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcModulusOfLinearSubgradeReactionMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcModulusOfLinearSubgradeReactionMeasure(double value) => new IfcModulusOfLinearSubgradeReactionMeasure(value);
		public static implicit operator double(IfcModulusOfLinearSubgradeReactionMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcModulusOfRotationalSubgradeReactionMeasure")]
	public partial struct IfcModulusOfRotationalSubgradeReactionMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcModulusOfRotationalSubgradeReactionMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcModulusOfRotationalSubgradeReactionMeasure(double value) => new IfcModulusOfRotationalSubgradeReactionMeasure(value);
		public static implicit operator double(IfcModulusOfRotationalSubgradeReactionMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcModulusOfSubgradeReactionMeasure")]
	public partial struct IfcModulusOfSubgradeReactionMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcModulusOfSubgradeReactionMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcModulusOfSubgradeReactionMeasure(double value) => new IfcModulusOfSubgradeReactionMeasure(value);
		public static implicit operator double(IfcModulusOfSubgradeReactionMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMoistureDiffusivityMeasure")]
	public partial struct IfcMoistureDiffusivityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMoistureDiffusivityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMoistureDiffusivityMeasure(double value) => new IfcMoistureDiffusivityMeasure(value);
		public static implicit operator double(IfcMoistureDiffusivityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMolecularWeightMeasure")]
	public partial struct IfcMolecularWeightMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMolecularWeightMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMolecularWeightMeasure(double value) => new IfcMolecularWeightMeasure(value);
		public static implicit operator double(IfcMolecularWeightMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMomentOfInertiaMeasure")]
	public partial struct IfcMomentOfInertiaMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMomentOfInertiaMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMomentOfInertiaMeasure(double value) => new IfcMomentOfInertiaMeasure(value);
		public static implicit operator double(IfcMomentOfInertiaMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcMonetaryMeasure")]
	public partial struct IfcMonetaryMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcMonetaryMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcMonetaryMeasure(double value) => new IfcMonetaryMeasure(value);
		public static implicit operator double(IfcMonetaryMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcNonNegativeLengthMeasure")]
	public partial struct IfcNonNegativeLengthMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcNonNegativeLengthMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcNonNegativeLengthMeasure(double value) => new IfcNonNegativeLengthMeasure(value);
		public static implicit operator double(IfcNonNegativeLengthMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcNormalisedRatioMeasure")]
	public partial struct IfcNormalisedRatioMeasure : IExpressValueType, Xbim.Ifc4.PresentationAppearanceResource.IfcColourOrFactor, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcNormalisedRatioMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcNormalisedRatioMeasure(double value) => new IfcNormalisedRatioMeasure(value);
		public static implicit operator double(IfcNormalisedRatioMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcNumericMeasure")]
	public partial struct IfcNumericMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcNumericMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcNumericMeasure(double value) => new IfcNumericMeasure(value);
		public static implicit operator double(IfcNumericMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPHMeasure")]
	public partial struct IfcPHMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcPHMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPHMeasure(double value) => new IfcPHMeasure(value);
		public static implicit operator double(IfcPHMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcParameterValue")]
	public partial struct IfcParameterValue : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue, Xbim.Ifc4.GeometryResource.IfcTrimmingSelect
	{
		private readonly double _value;
		public IfcParameterValue(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcParameterValue(double value) => new IfcParameterValue(value);
		public static implicit operator double(IfcParameterValue value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPlanarForceMeasure")]
	public partial struct IfcPlanarForceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcPlanarForceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPlanarForceMeasure(double value) => new IfcPlanarForceMeasure(value);
		public static implicit operator double(IfcPlanarForceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPlaneAngleMeasure")]
	public partial struct IfcPlaneAngleMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcPlaneAngleMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPlaneAngleMeasure(double value) => new IfcPlaneAngleMeasure(value);
		public static implicit operator double(IfcPlaneAngleMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPositiveInteger")]
	public partial struct IfcPositiveInteger : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly long _value;
		public IfcPositiveInteger(long value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(long);
		public static implicit operator IfcPositiveInteger(long value) => new IfcPositiveInteger(value);
		public static implicit operator long(IfcPositiveInteger value) => value._value;
		public override string ToString() => _value.ToString();
	}

	[ExpressType("IfcPositiveLengthMeasure")]
	public partial struct IfcPositiveLengthMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcPositiveLengthMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPositiveLengthMeasure(double value) => new IfcPositiveLengthMeasure(value);
		public static implicit operator double(IfcPositiveLengthMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPositivePlaneAngleMeasure")]
	public partial struct IfcPositivePlaneAngleMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcPositivePlaneAngleMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPositivePlaneAngleMeasure(double value) => new IfcPositivePlaneAngleMeasure(value);
		public static implicit operator double(IfcPositivePlaneAngleMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPositiveRatioMeasure")]
	public partial struct IfcPositiveRatioMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcPositiveRatioMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPositiveRatioMeasure(double value) => new IfcPositiveRatioMeasure(value);
		public static implicit operator double(IfcPositiveRatioMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPowerMeasure")]
	public partial struct IfcPowerMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcPowerMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPowerMeasure(double value) => new IfcPowerMeasure(value);
		public static implicit operator double(IfcPowerMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcPressureMeasure")]
	public partial struct IfcPressureMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcPressureMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcPressureMeasure(double value) => new IfcPressureMeasure(value);
		public static implicit operator double(IfcPressureMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcRadioActivityMeasure")]
	public partial struct IfcRadioActivityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcRadioActivityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcRadioActivityMeasure(double value) => new IfcRadioActivityMeasure(value);
		public static implicit operator double(IfcRadioActivityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcRatioMeasure")]
	public partial struct IfcRatioMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcRatioMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcRatioMeasure(double value) => new IfcRatioMeasure(value);
		public static implicit operator double(IfcRatioMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcReal")]
	public partial struct IfcReal : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly double _value;
		public IfcReal(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcReal(double value) => new IfcReal(value);
		public static implicit operator double(IfcReal value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcRotationalFrequencyMeasure")]
	public partial struct IfcRotationalFrequencyMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcRotationalFrequencyMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcRotationalFrequencyMeasure(double value) => new IfcRotationalFrequencyMeasure(value);
		public static implicit operator double(IfcRotationalFrequencyMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcRotationalMassMeasure")]
	public partial struct IfcRotationalMassMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcRotationalMassMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcRotationalMassMeasure(double value) => new IfcRotationalMassMeasure(value);
		public static implicit operator double(IfcRotationalMassMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcRotationalStiffnessMeasure")]
	public partial struct IfcRotationalStiffnessMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcRotationalStiffnessMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcRotationalStiffnessMeasure(double value) => new IfcRotationalStiffnessMeasure(value);
		public static implicit operator double(IfcRotationalStiffnessMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSectionModulusMeasure")]
	public partial struct IfcSectionModulusMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSectionModulusMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSectionModulusMeasure(double value) => new IfcSectionModulusMeasure(value);
		public static implicit operator double(IfcSectionModulusMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSectionalAreaIntegralMeasure")]
	public partial struct IfcSectionalAreaIntegralMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSectionalAreaIntegralMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSectionalAreaIntegralMeasure(double value) => new IfcSectionalAreaIntegralMeasure(value);
		public static implicit operator double(IfcSectionalAreaIntegralMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcShearModulusMeasure")]
	public partial struct IfcShearModulusMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcShearModulusMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcShearModulusMeasure(double value) => new IfcShearModulusMeasure(value);
		public static implicit operator double(IfcShearModulusMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSolidAngleMeasure")]
	public partial struct IfcSolidAngleMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcSolidAngleMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSolidAngleMeasure(double value) => new IfcSolidAngleMeasure(value);
		public static implicit operator double(IfcSolidAngleMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSoundPowerLevelMeasure")]
	public partial struct IfcSoundPowerLevelMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSoundPowerLevelMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSoundPowerLevelMeasure(double value) => new IfcSoundPowerLevelMeasure(value);
		public static implicit operator double(IfcSoundPowerLevelMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSoundPowerMeasure")]
	public partial struct IfcSoundPowerMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSoundPowerMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSoundPowerMeasure(double value) => new IfcSoundPowerMeasure(value);
		public static implicit operator double(IfcSoundPowerMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSoundPressureLevelMeasure")]
	public partial struct IfcSoundPressureLevelMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSoundPressureLevelMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSoundPressureLevelMeasure(double value) => new IfcSoundPressureLevelMeasure(value);
		public static implicit operator double(IfcSoundPressureLevelMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSoundPressureMeasure")]
	public partial struct IfcSoundPressureMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSoundPressureMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSoundPressureMeasure(double value) => new IfcSoundPressureMeasure(value);
		public static implicit operator double(IfcSoundPressureMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSpecificHeatCapacityMeasure")]
	public partial struct IfcSpecificHeatCapacityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcSpecificHeatCapacityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSpecificHeatCapacityMeasure(double value) => new IfcSpecificHeatCapacityMeasure(value);
		public static implicit operator double(IfcSpecificHeatCapacityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSpecularExponent")]
	public partial struct IfcSpecularExponent : IExpressValueType, Xbim.Ifc4.PresentationAppearanceResource.IfcSpecularHighlightSelect
	{
		private readonly double _value;
		public IfcSpecularExponent(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSpecularExponent(double value) => new IfcSpecularExponent(value);
		public static implicit operator double(IfcSpecularExponent value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcSpecularRoughness")]
	public partial struct IfcSpecularRoughness : IExpressValueType, Xbim.Ifc4.PresentationAppearanceResource.IfcSpecularHighlightSelect
	{
		private readonly double _value;
		public IfcSpecularRoughness(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcSpecularRoughness(double value) => new IfcSpecularRoughness(value);
		public static implicit operator double(IfcSpecularRoughness value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcTemperatureGradientMeasure")]
	public partial struct IfcTemperatureGradientMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcTemperatureGradientMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcTemperatureGradientMeasure(double value) => new IfcTemperatureGradientMeasure(value);
		public static implicit operator double(IfcTemperatureGradientMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcTemperatureRateOfChangeMeasure")]
	public partial struct IfcTemperatureRateOfChangeMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcTemperatureRateOfChangeMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcTemperatureRateOfChangeMeasure(double value) => new IfcTemperatureRateOfChangeMeasure(value);
		public static implicit operator double(IfcTemperatureRateOfChangeMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcText")]
	public partial struct IfcText : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcText(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcText(string value) => new IfcText(value);
		public static implicit operator string(IfcText value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcThermalAdmittanceMeasure")]
	public partial struct IfcThermalAdmittanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcThermalAdmittanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcThermalAdmittanceMeasure(double value) => new IfcThermalAdmittanceMeasure(value);
		public static implicit operator double(IfcThermalAdmittanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcThermalConductivityMeasure")]
	public partial struct IfcThermalConductivityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcThermalConductivityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcThermalConductivityMeasure(double value) => new IfcThermalConductivityMeasure(value);
		public static implicit operator double(IfcThermalConductivityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcThermalExpansionCoefficientMeasure")]
	public partial struct IfcThermalExpansionCoefficientMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcThermalExpansionCoefficientMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcThermalExpansionCoefficientMeasure(double value) => new IfcThermalExpansionCoefficientMeasure(value);
		public static implicit operator double(IfcThermalExpansionCoefficientMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcThermalResistanceMeasure")]
	public partial struct IfcThermalResistanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcThermalResistanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcThermalResistanceMeasure(double value) => new IfcThermalResistanceMeasure(value);
		public static implicit operator double(IfcThermalResistanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcThermalTransmittanceMeasure")]
	public partial struct IfcThermalTransmittanceMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcThermalTransmittanceMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcThermalTransmittanceMeasure(double value) => new IfcThermalTransmittanceMeasure(value);
		public static implicit operator double(IfcThermalTransmittanceMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcThermodynamicTemperatureMeasure")]
	public partial struct IfcThermodynamicTemperatureMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcThermodynamicTemperatureMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcThermodynamicTemperatureMeasure(double value) => new IfcThermodynamicTemperatureMeasure(value);
		public static implicit operator double(IfcThermodynamicTemperatureMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcTime")]
	public partial struct IfcTime : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly string _value;
		public IfcTime(string value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(string);
		public static implicit operator IfcTime(string value) => new IfcTime(value);
		public static implicit operator string(IfcTime value) => value._value;
		public override string ToString() => _value ?? "";
	}

	[ExpressType("IfcTimeMeasure")]
	public partial struct IfcTimeMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcTimeMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcTimeMeasure(double value) => new IfcTimeMeasure(value);
		public static implicit operator double(IfcTimeMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcTorqueMeasure")]
	public partial struct IfcTorqueMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcTorqueMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcTorqueMeasure(double value) => new IfcTorqueMeasure(value);
		public static implicit operator double(IfcTorqueMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcVaporPermeabilityMeasure")]
	public partial struct IfcVaporPermeabilityMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcVaporPermeabilityMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcVaporPermeabilityMeasure(double value) => new IfcVaporPermeabilityMeasure(value);
		public static implicit operator double(IfcVaporPermeabilityMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcVolumeMeasure")]
	public partial struct IfcVolumeMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcMeasureValue
	{
		private readonly double _value;
		public IfcVolumeMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcVolumeMeasure(double value) => new IfcVolumeMeasure(value);
		public static implicit operator double(IfcVolumeMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcVolumetricFlowRateMeasure")]
	public partial struct IfcVolumetricFlowRateMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcVolumetricFlowRateMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcVolumetricFlowRateMeasure(double value) => new IfcVolumetricFlowRateMeasure(value);
		public static implicit operator double(IfcVolumetricFlowRateMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcWarpingConstantMeasure")]
	public partial struct IfcWarpingConstantMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcWarpingConstantMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcWarpingConstantMeasure(double value) => new IfcWarpingConstantMeasure(value);
		public static implicit operator double(IfcWarpingConstantMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcWarpingMomentMeasure")]
	public partial struct IfcWarpingMomentMeasure : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcDerivedMeasureValue
	{
		private readonly double _value;
		public IfcWarpingMomentMeasure(double value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(double);
		public static implicit operator IfcWarpingMomentMeasure(double value) => new IfcWarpingMomentMeasure(value);
		public static implicit operator double(IfcWarpingMomentMeasure value) => value._value;
		public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	[ExpressType("IfcContextDependentUnit")]
	public partial class IfcContextDependentUnit : Xbim.Ifc4.MeasureResource.IfcNamedUnit, IIfcContextDependentUnit
	{
		/// <summary>
		/// Getters in this stub return the stored field as it stands. Xbim's generated entity
		/// getters activate the entity from its model before returning the attribute.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
	}

	[ExpressType("IfcConversionBasedUnit")]
	public partial class IfcConversionBasedUnit : Xbim.Ifc4.MeasureResource.IfcNamedUnit, IIfcConversionBasedUnit
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel _name;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Name { get => _name; set => Set(v => _name = v, _name, value); }
		private IIfcMeasureWithUnit _conversionFactor;
		[EntityAttribute(4)]
		public IIfcMeasureWithUnit ConversionFactor { get => _conversionFactor; set => Set(v => _conversionFactor = v, _conversionFactor, value); }
	}

	[ExpressType("IfcDerivedUnit")]
	public partial class IfcDerivedUnit : PersistEntity, IIfcDerivedUnit, Xbim.Ifc4.MeasureResource.IfcUnit
	{
		private ItemSet<IIfcDerivedUnitElement> _elements;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcDerivedUnitElement> Elements { get => _elements ?? (_elements = new ItemSet<IIfcDerivedUnitElement>(this)); private set => _elements = (ItemSet<IIfcDerivedUnitElement>)value; }
		private Xbim.Ifc4.Interfaces.IfcDerivedUnitEnum _unitType;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IfcDerivedUnitEnum UnitType { get => _unitType; set => Set(v => _unitType = v, _unitType, value); }
		private Xbim.Ifc4.MeasureResource.IfcLabel? _userDefinedType;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.MeasureResource.IfcLabel? UserDefinedType { get => _userDefinedType; set => Set(v => _userDefinedType = v, _userDefinedType, value); }
	}

	[ExpressType("IfcDerivedUnitElement")]
	public partial class IfcDerivedUnitElement : PersistEntity, IIfcDerivedUnitElement
	{
		private IIfcNamedUnit _unit;
		[EntityAttribute(1)]
		public IIfcNamedUnit Unit { get => _unit; set => Set(v => _unit = v, _unit, value); }
		private long _exponent;
		[EntityAttribute(2)]
		public long Exponent { get => _exponent; set => Set(v => _exponent = v, _exponent, value); }
	}

	[ExpressType("IfcDimensionalExponents")]
	public partial class IfcDimensionalExponents : PersistEntity, IIfcDimensionalExponents
	{
		private long _lengthExponent;
		[EntityAttribute(1)]
		public long LengthExponent { get => _lengthExponent; set => Set(v => _lengthExponent = v, _lengthExponent, value); }
		private long _massExponent;
		[EntityAttribute(2)]
		public long MassExponent { get => _massExponent; set => Set(v => _massExponent = v, _massExponent, value); }
		private long _timeExponent;
		[EntityAttribute(3)]
		public long TimeExponent { get => _timeExponent; set => Set(v => _timeExponent = v, _timeExponent, value); }
		private long _electricCurrentExponent;
		[EntityAttribute(4)]
		public long ElectricCurrentExponent { get => _electricCurrentExponent; set => Set(v => _electricCurrentExponent = v, _electricCurrentExponent, value); }
		private long _thermodynamicTemperatureExponent;
		[EntityAttribute(5)]
		public long ThermodynamicTemperatureExponent { get => _thermodynamicTemperatureExponent; set => Set(v => _thermodynamicTemperatureExponent = v, _thermodynamicTemperatureExponent, value); }
		private long _amountOfSubstanceExponent;
		[EntityAttribute(6)]
		public long AmountOfSubstanceExponent { get => _amountOfSubstanceExponent; set => Set(v => _amountOfSubstanceExponent = v, _amountOfSubstanceExponent, value); }
		private long _luminousIntensityExponent;
		[EntityAttribute(7)]
		public long LuminousIntensityExponent { get => _luminousIntensityExponent; set => Set(v => _luminousIntensityExponent = v, _luminousIntensityExponent, value); }
	}

	[ExpressType("IfcMeasureWithUnit")]
	public partial class IfcMeasureWithUnit : PersistEntity, IIfcMeasureWithUnit
	{
		private Xbim.Ifc4.Interfaces.IIfcValue _valueComponent;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IIfcValue ValueComponent { get => _valueComponent; set => Set(v => _valueComponent = v, _valueComponent, value); }
		private Xbim.Ifc4.Interfaces.IIfcUnit _unitComponent;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IIfcUnit UnitComponent { get => _unitComponent; set => Set(v => _unitComponent = v, _unitComponent, value); }
	}

	[ExpressType("IfcMonetaryUnit")]
	public partial class IfcMonetaryUnit : PersistEntity, IIfcMonetaryUnit, Xbim.Ifc4.MeasureResource.IfcUnit
	{
		private Xbim.Ifc4.MeasureResource.IfcLabel _currency;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcLabel Currency { get => _currency; set => Set(v => _currency = v, _currency, value); }
	}

	[ExpressType("IfcNamedUnit")]
	public partial class IfcNamedUnit : PersistEntity, IIfcNamedUnit, Xbim.Ifc4.MeasureResource.IfcUnit
	{
		private IIfcDimensionalExponents _dimensions;
		[EntityAttribute(1)]
		public IIfcDimensionalExponents Dimensions { get => _dimensions; set => Set(v => _dimensions = v, _dimensions, value); }
		private Xbim.Ifc4.Interfaces.IfcUnitEnum _unitType;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IfcUnitEnum UnitType { get => _unitType; set => Set(v => _unitType = v, _unitType, value); }
	}

	[ExpressType("IfcSIUnit")]
	[DerivedAttributes(1)]
	public partial class IfcSIUnit : Xbim.Ifc4.MeasureResource.IfcNamedUnit, IIfcSIUnit
	{
		/// <summary>
		/// The IFC4 schema derives an SI unit's inherited Dimensions from its Name. This stub adds
		/// no such derivation, so Dimensions returns whatever was last assigned through
		/// IfcNamedUnit.
		/// </summary>
		private Xbim.Ifc4.Interfaces.IfcSIPrefix? _prefix;
		[EntityAttribute(3, true)]
		public Xbim.Ifc4.Interfaces.IfcSIPrefix? Prefix { get => _prefix; set => Set(v => _prefix = v, _prefix, value); }
		private Xbim.Ifc4.Interfaces.IfcSIUnitName _name;
		[EntityAttribute(4)]
		public Xbim.Ifc4.Interfaces.IfcSIUnitName Name { get => _name; set => Set(v => _name = v, _name, value); }
	}

	[ExpressType("IfcUnitAssignment")]
	public partial class IfcUnitAssignment : PersistEntity, IIfcUnitAssignment
	{
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcUnit> _units;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcUnit> Units { get => _units ?? (_units = new ItemSet<Xbim.Ifc4.Interfaces.IIfcUnit>(this)); private set => _units = (ItemSet<Xbim.Ifc4.Interfaces.IIfcUnit>)value; }
	}
}
