/*
 * Wraps an IFC 2x3 unit assignment as an enumerable set of Unit wrappers and finds which project
 * unit applies to a given IfcValue. The value's runtime type is looked up in a lazily built map
 * that yields a unit category: an IfcUnitEnum, an IfcDerivedUnitEnum, the monetary marker string,
 * or null for unitless measures. That category is then matched by scanning the assignment's units
 * in order. Enumeration builds fresh Unit wrappers over Native.Units on each pass, so every lookup
 * sees the assignment's current contents. Add keeps at most one unit per UnitCategory by throwing
 * on a duplicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc2x3.MeasureResource;


namespace LorreVan.Internal
{
    public class UnitCollection : Root, IEnumerable<Unit>
    {
        /// <summary>
        /// Cache behind ValueTypeToUnitMap; stays null until the map is first read, then holds the
        /// same dictionary for the life of this collection.
        /// </summary>
        private Dictionary<Type, object> _unitTypesMap;
        /// <summary>
        /// Holds the wrapper most recently returned by DefaultLengthUnit; it is overwritten on
        /// every read of that property.
        /// </summary>
        private Unit _coordUnit;
        /// <summary>
        /// Marker stored as a map value for monetary measures; GetProjectUnitFor tests it with
        /// Equals, which for strings compares by value.
        /// </summary>
        private const string MonetaryUnit = "MonetaryUnit";
        
        /// <summary>
        /// Hands the model and native assignment to Root; the type map is not built here but on
        /// first lookup.
        /// </summary>
        internal UnitCollection(Model model, IfcUnitAssignment ifc)
            : base(model, ifc)
        {
        }
        
        /// <summary>
        /// Typed view of the base Native object; the cast holds because the only constructor takes
        /// an IfcUnitAssignment.
        /// </summary>
        internal IfcUnitAssignment Native
        {
            get { return (IfcUnitAssignment)base.Native; }
        }

        public Unit DefaultLengthUnit
        {
            get
            {
                // Each read wraps the assignment's length unit in a new Unit, so two reads return
                // different wrapper objects over the same native unit.
                IfcNamedUnit unit = Native.LengthUnit;
                _coordUnit = new Unit(Model, unit);
                return _coordUnit;
            }
        }

        internal void Add(Unit unit)
        {
            // The duplicate check enumerates the current units, wrapping each one, and compares
            // UnitCategory. For example, if the assignment already holds a length unit, adding a
            // second length unit throws and leaves Native.Units unchanged.
            if (this.FirstOrDefault(a => a.UnitCategory == unit.UnitCategory) == null)
            {
                // Appending the native unit is the only change made; the next enumeration yields a
                // wrapper for it, so later lookups can find it.
                Native.Units.Add(unit.Native);
            }
            else
            {
                throw new InvalidOperationException(string.Format("Unit of same unit category '{0}' is already defined.", unit.UnitCategory));
            }
        }

        /// <summary>
        /// Returns null for a null value, a simple value, or an unmapped type; otherwise it
        /// resolves the mapped category. Example: an IfcLengthMeasure maps to LENGTHUNIT and yields
        /// the first named length unit in the assignment. An IfcCountMeasure is mapped to null, so
        /// GetProjectUnitFor also returns null.
        /// </summary>
        internal Unit GetDefaultProjectUnitFor(IfcValue value)
        {
            if (value == null) return null;
            // This check comes before the map lookup, so values of these types never reach the
            // dictionary.
            if (value is IfcSimpleValue) return null; //value has unit in it
            object unitMapping;
            // The key is the exact runtime type, so a type derived from a mapped measure type
            // finds no entry and gets null.
            if (!ValueTypeToUnitMap.TryGetValue(value.GetType(), out unitMapping)) return null; //unmapped value or unit type
            return GetProjectUnitFor(unitMapping);
        }

        /// <summary>
        /// Select is lazy, so wrappers are created only as items are pulled; FirstOrDefault callers
        /// stop wrapping at the first match.
        /// </summary>
        public IEnumerator<Unit> GetEnumerator()
        {
            return Native.Units.Select(unit => new Unit(Model, unit)).GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both yield the same
        /// wrappers.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns map used to convert IfcValue type into specific unit type.
        /// </summary>
        /// <remarks>
        /// Key in the map is IfcValue type. For example IfcHeatFluxDensityMeasure.
        /// Value in the map is a unit type enum or special string 'MonetaryUnit'. For example IfcDerivedUnitEnum.HEATFLUXDENSITYUNIT.
        /// </remarks>
        private Dictionary<Type, object> ValueTypeToUnitMap
        {
            // The map is built on first read and stored in _unitTypesMap; every later read returns
            // that same instance.
            get
            {
                // A null value here means a known measure type that carries no unit. An unknown
                // type instead fails TryGetValue in GetDefaultProjectUnitFor. Callers get null in
                // both cases, but by different paths.
                return _unitTypesMap ?? (_unitTypesMap = new Dictionary<Type, object>
                {
#pragma warning disable 612,618
                    {typeof(IfcMonetaryMeasure), MonetaryUnit},
#pragma warning restore 612,618
#region NoUnits
                    { typeof(IfcComplexNumber), null },// Mathematical values
                    { typeof(IfcPositiveRatioMeasure), null },
                    { typeof(IfcRatioMeasure), null },
                    { typeof(IfcNormalisedRatioMeasure), null },
                    { typeof(IfcNumericMeasure), null },
                    { typeof(IfcParameterValue), null },
                    { typeof(IfcContextDependentMeasure), null }, // Structural values
                    { typeof(IfcCountMeasure), null },
                    { typeof(IfcDescriptiveMeasure), null },
                    { typeof(IfcTimeStamp), null }, // Date/time measures
#endregion
#region Normal Unit Measures
                    { typeof (IfcVolumeMeasure), IfcUnitEnum.VOLUMEUNIT},
                    { typeof (IfcAreaMeasure), IfcUnitEnum.AREAUNIT},
                    { typeof (IfcLengthMeasure),IfcUnitEnum.LENGTHUNIT},
                    { typeof (IfcPositiveLengthMeasure),IfcUnitEnum.LENGTHUNIT},
                    { typeof (IfcAmountOfSubstanceMeasure), IfcUnitEnum.AMOUNTOFSUBSTANCEUNIT},
                    { typeof (IfcElectricCurrentMeasure), IfcUnitEnum.ELECTRICCURRENTUNIT},
                    { typeof (IfcLuminousIntensityMeasure), IfcUnitEnum.LUMINOUSINTENSITYUNIT},
                    { typeof (IfcMassMeasure), IfcUnitEnum.MASSUNIT},
                    { typeof (IfcPlaneAngleMeasure), IfcUnitEnum.PLANEANGLEUNIT},
                    { typeof( IfcPositivePlaneAngleMeasure), IfcUnitEnum.PLANEANGLEUNIT},
                    { typeof (IfcSolidAngleMeasure ),IfcUnitEnum.SOLIDANGLEUNIT},
                    { typeof (IfcThermodynamicTemperatureMeasure ), IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT},
                    { typeof (IfcTimeMeasure ), IfcUnitEnum.TIMEUNIT},
                    { typeof (IfcPressureMeasure ),IfcUnitEnum.PRESSUREUNIT},
                    { typeof (IfcPowerMeasure ), IfcUnitEnum.POWERUNIT},
                    { typeof (IfcFrequencyMeasure ), IfcUnitEnum.FREQUENCYUNIT},
                    { typeof (IfcEnergyMeasure ), IfcUnitEnum.ENERGYUNIT},
                    { typeof (IfcElectricVoltageMeasure ), IfcUnitEnum.ELECTRICVOLTAGEUNIT},
                    { typeof (IfcMagneticFluxDensityMeasure ), IfcUnitEnum.MAGNETICFLUXDENSITYUNIT},
                    { typeof (IfcMagneticFluxMeasure ), IfcUnitEnum.MAGNETICFLUXUNIT},
                    { typeof (IfcLuminousFluxMeasure ),IfcUnitEnum.LUMINOUSFLUXUNIT},
                    { typeof (IfcForceMeasure ), IfcUnitEnum.FORCEUNIT},
                    { typeof (IfcInductanceMeasure ),IfcUnitEnum.INDUCTANCEUNIT},
                    { typeof (IfcIlluminanceMeasure ),IfcUnitEnum.ILLUMINANCEUNIT},
                    { typeof (IfcElectricResistanceMeasure ), IfcUnitEnum.ELECTRICRESISTANCEUNIT},
                    { typeof (IfcElectricConductanceMeasure ), IfcUnitEnum.ELECTRICCONDUCTANCEUNIT},
                    { typeof (IfcElectricChargeMeasure ), IfcUnitEnum.ELECTRICCHARGEUNIT},
                    { typeof (IfcDoseEquivalentMeasure ), IfcUnitEnum.DOSEEQUIVALENTUNIT},
                    { typeof (IfcElectricCapacitanceMeasure ), IfcUnitEnum.ELECTRICCAPACITANCEUNIT},
                    //abnormal units
                    { typeof (IfcAbsorbedDoseMeasure ), IfcUnitEnum.ABSORBEDDOSEUNIT},
                    { typeof (IfcRadioActivityMeasure ),IfcUnitEnum.RADIOACTIVITYUNIT},
#endregion
#region Derived Unit Measures
                    { typeof (IfcVolumetricFlowRateMeasure) , IfcDerivedUnitEnum.VOLUMETRICFLOWRATEUNIT},
                    { typeof (IfcThermalTransmittanceMeasure) , IfcDerivedUnitEnum.THERMALTRANSMITTANCEUNIT},
                    { typeof (IfcThermalResistanceMeasure) , IfcDerivedUnitEnum.THERMALRESISTANCEUNIT},
                    { typeof (IfcThermalAdmittanceMeasure) , IfcDerivedUnitEnum.THERMALADMITTANCEUNIT},
                    { typeof (IfcMassFlowRateMeasure) , IfcDerivedUnitEnum.MASSFLOWRATEUNIT},
                    { typeof (IfcMassDensityMeasure) , IfcDerivedUnitEnum.MASSDENSITYUNIT},
                    { typeof (IfcLinearVelocityMeasure)  ,IfcDerivedUnitEnum.LINEARVELOCITYUNIT},
                    { typeof (IfcKinematicViscosityMeasure)  ,IfcDerivedUnitEnum.KINEMATICVISCOSITYUNIT},
                    { typeof (IfcIntegerCountRateMeasure)  , IfcDerivedUnitEnum.INTEGERCOUNTRATEUNIT},
                    { typeof (IfcHeatFluxDensityMeasure)  , IfcDerivedUnitEnum.HEATFLUXDENSITYUNIT},
                    { typeof (IfcDynamicViscosityMeasure)  , IfcDerivedUnitEnum.DYNAMICVISCOSITYUNIT},
                    { typeof (IfcCompoundPlaneAngleMeasure)  , IfcDerivedUnitEnum.COMPOUNDPLANEANGLEUNIT},
                    { typeof (IfcAngularVelocityMeasure)  , IfcDerivedUnitEnum.ANGULARVELOCITYUNIT},
                    { typeof (IfcThermalConductivityMeasure)  , IfcDerivedUnitEnum.THERMALCONDUCTANCEUNIT},
                    { typeof (IfcMolecularWeightMeasure)  ,IfcDerivedUnitEnum.MOLECULARWEIGHTUNIT},
                    { typeof (IfcVaporPermeabilityMeasure)  ,IfcDerivedUnitEnum.VAPORPERMEABILITYUNIT},
                    { typeof (IfcMoistureDiffusivityMeasure)  , IfcDerivedUnitEnum.MOISTUREDIFFUSIVITYUNIT},
                    { typeof (IfcIsothermalMoistureCapacityMeasure)  , IfcDerivedUnitEnum.ISOTHERMALMOISTURECAPACITYUNIT},
                    { typeof (IfcSpecificHeatCapacityMeasure)  , IfcDerivedUnitEnum.SPECIFICHEATCAPACITYUNIT},
                    { typeof (IfcRotationalFrequencyMeasure)  , IfcDerivedUnitEnum.ROTATIONALFREQUENCYUNIT},
                    { typeof (IfcTorqueMeasure)  , IfcDerivedUnitEnum.TORQUEUNIT},
                    { typeof (IfcAccelerationMeasure)  , IfcDerivedUnitEnum.ACCELERATIONUNIT},
                    { typeof (IfcLinearForceMeasure)  , IfcDerivedUnitEnum.LINEARFORCEUNIT},
                    { typeof (IfcLinearStiffnessMeasure)  , IfcDerivedUnitEnum.LINEARSTIFFNESSUNIT},
                    { typeof (IfcModulusOfSubgradeReactionMeasure)  , IfcDerivedUnitEnum.MODULUSOFSUBGRADEREACTIONUNIT},
                    { typeof (IfcModulusOfElasticityMeasure)  , IfcDerivedUnitEnum.MODULUSOFELASTICITYUNIT},
                    { typeof (IfcMomentOfInertiaMeasure)  , IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT},
                    { typeof (IfcPlanarForceMeasure)  , IfcDerivedUnitEnum.PLANARFORCEUNIT},
                    { typeof (IfcRotationalStiffnessMeasure)  , IfcDerivedUnitEnum.ROTATIONALSTIFFNESSUNIT},
                    { typeof (IfcShearModulusMeasure)  , IfcDerivedUnitEnum.SHEARMODULUSUNIT},
                    { typeof (IfcLinearMomentMeasure)  , IfcDerivedUnitEnum.LINEARMOMENTUNIT},
                    { typeof (IfcLuminousIntensityDistributionMeasure)  , IfcDerivedUnitEnum.LUMINOUSINTENSITYDISTRIBUTIONUNIT},
                    { typeof (IfcCurvatureMeasure)  , IfcDerivedUnitEnum.CURVATUREUNIT},
                    { typeof (IfcMassPerLengthMeasure)  , IfcDerivedUnitEnum.MASSPERLENGTHUNIT},
                    { typeof (IfcModulusOfLinearSubgradeReactionMeasure)  , IfcDerivedUnitEnum.MODULUSOFLINEARSUBGRADEREACTIONUNIT},
                    { typeof (IfcModulusOfRotationalSubgradeReactionMeasure)  , IfcDerivedUnitEnum.MODULUSOFROTATIONALSUBGRADEREACTIONUNIT},
                    { typeof (IfcRotationalMassMeasure)  , IfcDerivedUnitEnum.ROTATIONALMASSUNIT},
                    { typeof (IfcSectionalAreaIntegralMeasure)  , IfcDerivedUnitEnum.SECTIONAREAINTEGRALUNIT},
                    { typeof (IfcSectionModulusMeasure)  , IfcDerivedUnitEnum.SECTIONMODULUSUNIT},
                    { typeof (IfcTemperatureGradientMeasure)  , IfcDerivedUnitEnum.TEMPERATUREGRADIENTUNIT},
                    { typeof (IfcThermalExpansionCoefficientMeasure)  , IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT},
                    { typeof (IfcWarpingConstantMeasure)  , IfcDerivedUnitEnum.WARPINGCONSTANTUNIT},
                    { typeof (IfcWarpingMomentMeasure)  , IfcDerivedUnitEnum.WARPINGMOMENTUNIT},
                    { typeof (IfcSoundPowerMeasure)  , IfcDerivedUnitEnum.SOUNDPOWERUNIT},
                    { typeof (IfcSoundPressureMeasure)  , IfcDerivedUnitEnum.SOUNDPRESSUREUNIT},
                    { typeof (IfcHeatingValueMeasure)  , IfcDerivedUnitEnum.HEATINGVALUEUNIT},
                    { typeof (IfcPHMeasure)  , IfcDerivedUnitEnum.PHUNIT},
                    { typeof (IfcIonConcentrationMeasure)  , IfcDerivedUnitEnum.IONCONCENTRATIONUNIT},  
#endregion 
                });
            }
        }
        
        /// <summary>
        /// Dispatches on the boxed map value in this order: null, the monetary marker, an
        /// IfcUnitEnum, then an IfcDerivedUnitEnum. The `is` tests choose the typed overload, so
        /// each enum kind is matched only against units of its own native class.
        /// </summary>
        private Unit GetProjectUnitFor(object requiredUnitType)
        {
            if (requiredUnitType == null) return null;
            if (Equals(requiredUnitType, MonetaryUnit)) return GetProjectMonetaryUnit();
            if (requiredUnitType is IfcUnitEnum) return GetProjectUnitFor((IfcUnitEnum)requiredUnitType);
            if (requiredUnitType is IfcDerivedUnitEnum) return GetProjectUnitFor((IfcDerivedUnitEnum)requiredUnitType);
            // Reached only when the map holds a value of some other type; the shown entries are
            // all null, the marker string, or one of the two enums.
            throw new InvalidOperationException(string.Format("Internal error. Unexpected unit type {0} was configured in LorreVan UnitCollection.", requiredUnitType));
        }

        private Unit GetProjectUnitFor(IfcUnitEnum requiredUnitType)
        {
            // Only named units take part; derived and monetary units fail the type test. When
            // several named units share a UnitType, the first in assignment order wins.
            return this.FirstOrDefault(u => u.Native is IfcNamedUnit && ((IfcNamedUnit)u.Native).UnitType == requiredUnitType);
        }

        private Unit GetProjectUnitFor(IfcDerivedUnitEnum requiredUnitType)
        {
            // Only derived units are compared. Example: IfcMassDensityMeasure maps to
            // MASSDENSITYUNIT and matches the first IfcDerivedUnit whose UnitType equals it; if
            // none exists, the result is null.
            return this.FirstOrDefault(u => u.Native is IfcDerivedUnit && ((IfcDerivedUnit)u.Native).UnitType == requiredUnitType);
        }

        private Unit GetProjectMonetaryUnit()
        {
            // Monetary units carry no UnitType to compare, so the first IfcMonetaryUnit in the
            // assignment is returned, or null if there is none.
            return this.FirstOrDefault(a => a.Native is IfcMonetaryUnit);
        }
    }
}
