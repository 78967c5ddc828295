/*
 * Wraps an IFC unit assignment as an enumerable set of project units and finds the unit that fits
 * a given IFC measure value. GetDefaultProjectUnitFor takes the value's runtime type and looks it
 * up in a lazily built map. The map yields null, a monetary marker string, an IfcUnitEnum or an
 * IfcDerivedUnitEnum. The object overload of GetProjectUnitFor routes that result to a typed
 * search over the enumerated units. Enumeration builds a new UnitOfMeasure wrapper for every
 * native unit on each pass, so every search and every Add scans the live Units list of the
 * assignment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

using LorreVan.Internal;

namespace LorreVan.Units
{   
    /// <summary>
    /// This class defines all assigned units in IFC project.
    /// </summary>
    public class UnitCollection : Root, IEnumerable<UnitOfMeasure>
    {
        internal UnitCollection(Model model, IIfcUnitAssignment ifc)
        : base(model, ifc) { }

        /// <summary>
        /// Gives the factory an empty initializer, so the unit assignment it creates starts with no
        /// units until Add fills it.
        /// </summary>
        protected override Xbim.Common.IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            return factory.UnitAssignment(ifc => { });
        }

        /// <summary>
        /// Hides the base Native with a typed view; the cast throws InvalidCastException if the
        /// base entity is not an IIfcUnitAssignment.
        /// </summary>
        internal new IIfcUnitAssignment Native => (IIfcUnitAssignment)base.Native;

        /// <summary>
        /// Returns a default length unit assigned to the project.
        /// </summary>
        public UnitOfMeasure DefaultLengthUnit
        {
            // Searches again on every read and returns a new wrapper each time rather than reusing
            // the stored one.
            get
            {
                // OfType keeps only named units, so derived and monetary units are skipped;
                // FirstOrDefault yields null when no length unit is assigned, and that null is
                // still passed to the wrapper below.
                var lengthUnit = Native.Units.OfType<IIfcNamedUnit>().FirstOrDefault(u => u.UnitType == IfcUnitEnum.LENGTHUNIT);
                // The wrapper is written to _coordUnit, but this getter never reads that field
                // back.
                _coordUnit = new UnitOfMeasure(Model, lengthUnit);
                return _coordUnit;
            }
        }

        /// <summary>
        /// Keeps at most one unit per UnitCategory: adding a second unit of the same category
        /// throws instead of replacing the first, so callers must check before adding.
        /// </summary>
        internal void Add(UnitOfMeasure unit)
        {
            // Enumerating this collection wraps every native unit, so the comparison uses each
            // wrapper's UnitCategory rather than the raw IFC entities.
            var existing = this.FirstOrDefault(a => a.UnitCategory == unit.UnitCategory);
            if (existing == null)
                Native.Units.Add(unit.Native);
            else
                throw new InvalidOperationException(string.Format("Unit of same unit category '{0}' is already defined.", unit.UnitCategory));
        }

        /// <summary>
        /// Returns null in three cases: a null value, a simple value, or a value type with no unit
        /// in this project. Callers therefore get null both for unitless measures and for units the
        /// project never assigned.
        /// </summary>
        internal UnitOfMeasure GetDefaultProjectUnitFor(IIfcValue value)
        {
            if (value == null)
                return null;

            // do not handle very primitive base types and values
            if (value is IIfcSimpleValue)
                return null;

            // The map is keyed by exact runtime type, so a value whose type is not itself a key
            // finds no entry even if it derives from one.
            var valueType = value.GetType();

            // There might be cases when project does not have a unit for a particular value type, that is not configured in Value type to unit dictionary.
            // GetProjectUnitFor will always expect to work with it, by returning a null. Look for logic around this to understand how it is handled.
            if (!ValueTypeToUnitMap.TryGetValue(valueType, out var requiredUnitType))
                return null;

            // Example: an IfcAreaMeasure maps to IfcUnitEnum.AREAUNIT. That value is boxed into
            // the object overload, which hands it to the IfcUnitEnum overload, which returns the
            // first named unit whose UnitType is AREAUNIT, or null.
            return GetProjectUnitFor(requiredUnitType);
        }

        /// <summary>
        /// Gets the enumerator of stored unit's collection
        /// </summary>
        public IEnumerator<UnitOfMeasure> GetEnumerator()
        {
            // Projects lazily, so each enumeration reads the current Units list and makes new
            // UnitOfMeasure instances; wrappers from two passes are separate objects.
            return Native.Units.Select(unit => new UnitOfMeasure(Model, unit)).GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both see the same projection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// It took some research to figure out the mapping between the IfcMeasureValue derived values and unit types.
        ///     There is partial overlap in Simple Numeric Measure and derived measures.
        ///     IfcUnitEnum.AREAUNIT and IfcMeasureValue.IfcAreaMeasure, IfcDerivedUnitEnum.THERMALTRANSMITTANCEUNIT and IfcMeasureValue.IfcThermalTransmittanceMeasure etc...
        ///     ...All documented in https://standards.buildingsmart.org/IFC/DEV/IFC4_2/FINAL/HTML/link/ifcmeasureresource-schema.htm
        /// </summary>
        private Dictionary<Type, object> ValueTypeToUnitMap
        {
            // Each map value is one of four kinds: null for measures without a unit, the
            // MonetaryUnit string marker, an IfcUnitEnum, or an IfcDerivedUnitEnum.
            // GetProjectUnitFor(object) relies on this, because any other kind makes it throw.
            get
            {
                // The ??= builds the dictionary on first access and stores it in _unitTypesMap, so
                // later lookups on this instance reuse it. Duplicate keys would make the
                // initializer throw on that first access.
                return _unitTypesMap ??= new Dictionary<Type, object>
                {
                    // Simple measures
                    { typeof(IfcMonetaryMeasure), MonetaryUnit },
                    { typeof(IfcComplexNumber), null},
                    { typeof(IfcPositiveRatioMeasure), null},
                    { typeof(IfcRatioMeasure), null},
                    { typeof(IfcNormalisedRatioMeasure), null},
                    { typeof(IfcNumericMeasure), null},
                    { typeof(IfcParameterValue), null},
                    { typeof(IfcContextDependentMeasure), null},
                    { typeof(IfcCountMeasure), null},
                    { typeof(IfcDescriptiveMeasure), null },
                    { typeof(IfcTimeStamp), null },

                    // Simple Derivable Measures
                    { typeof(IfcVolumeMeasure), IfcUnitEnum.VOLUMEUNIT},
                    { typeof(IfcAreaMeasure), IfcUnitEnum.AREAUNIT},
                    { typeof(IfcLengthMeasure), IfcUnitEnum.LENGTHUNIT },
                    { typeof(IfcPositiveLengthMeasure), IfcUnitEnum.LENGTHUNIT },
                    { typeof(IfcAmountOfSubstanceMeasure), IfcUnitEnum.AMOUNTOFSUBSTANCEUNIT},
                    { typeof(IfcElectricCurrentMeasure), IfcUnitEnum.ELECTRICCURRENTUNIT},
                    { typeof(IfcLuminousIntensityMeasure), IfcUnitEnum.LUMINOUSINTENSITYUNIT},
                    { typeof(IfcMassMeasure), IfcUnitEnum.MASSUNIT},
                    { typeof(IfcPlaneAngleMeasure), IfcUnitEnum.PLANEANGLEUNIT},
                    { typeof(IfcPositivePlaneAngleMeasure), IfcUnitEnum.PLANEANGLEUNIT},
                    { typeof(IfcSolidAngleMeasure), IfcUnitEnum.SOLIDANGLEUNIT},
                    { typeof(IfcThermodynamicTemperatureMeasure), IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT },
                    { typeof(IfcTimeMeasure), IfcUnitEnum.TIMEUNIT},
                    { typeof(IfcPressureMeasure), IfcUnitEnum.PRESSUREUNIT},
                    { typeof(IfcPowerMeasure), IfcUnitEnum.POWERUNIT},
                    { typeof(IfcFrequencyMeasure), IfcUnitEnum.FREQUENCYUNIT},
                    { typeof(IfcEnergyMeasure), IfcUnitEnum.ENERGYUNIT },
                    { typeof(IfcElectricVoltageMeasure), IfcUnitEnum.ELECTRICVOLTAGEUNIT },
                    { typeof(IfcMagneticFluxDensityMeasure), IfcUnitEnum.MAGNETICFLUXDENSITYUNIT},
                    { typeof(IfcMagneticFluxMeasure), IfcUnitEnum.MAGNETICFLUXUNIT},
                    { typeof(IfcLuminousFluxMeasure), IfcUnitEnum.LUMINOUSFLUXUNIT },
                    { typeof(IfcForceMeasure), IfcUnitEnum.FORCEUNIT},
                    { typeof(IfcInductanceMeasure), IfcUnitEnum.INDUCTANCEUNIT},
                    { typeof(IfcIlluminanceMeasure), IfcUnitEnum.ILLUMINANCEUNIT},
                    { typeof(IfcElectricResistanceMeasure), IfcUnitEnum.ELECTRICRESISTANCEUNIT},
                    { typeof(IfcElectricConductanceMeasure), IfcUnitEnum.ELECTRICCONDUCTANCEUNIT},
                    { typeof(IfcElectricChargeMeasure), IfcUnitEnum.ELECTRICCHARGEUNIT},
                    { typeof(IfcDoseEquivalentMeasure), IfcUnitEnum.DOSEEQUIVALENTUNIT},
                    { typeof(IfcElectricCapacitanceMeasure), IfcUnitEnum.ELECTRICCAPACITANCEUNIT},
                    { typeof(IfcAbsorbedDoseMeasure), IfcUnitEnum.ABSORBEDDOSEUNIT},
                    { typeof(IfcRadioActivityMeasure), IfcUnitEnum.RADIOACTIVITYUNIT },

                    // Derived measures
                    { typeof(IfcVolumetricFlowRateMeasure), IfcDerivedUnitEnum.VOLUMETRICFLOWRATEUNIT},
                    { typeof(IfcThermalTransmittanceMeasure), IfcDerivedUnitEnum.THERMALTRANSMITTANCEUNIT},
                    { typeof(IfcThermalResistanceMeasure), IfcDerivedUnitEnum.THERMALRESISTANCEUNIT},
                    { typeof(IfcThermalAdmittanceMeasure), IfcDerivedUnitEnum.THERMALADMITTANCEUNIT},
                    { typeof(IfcMassFlowRateMeasure), IfcDerivedUnitEnum.MASSFLOWRATEUNIT},
                    { typeof(IfcMassDensityMeasure), IfcDerivedUnitEnum.MASSDENSITYUNIT},
                    { typeof(IfcLinearVelocityMeasure), IfcDerivedUnitEnum.LINEARVELOCITYUNIT},
                    { typeof(IfcKinematicViscosityMeasure), IfcDerivedUnitEnum.KINEMATICVISCOSITYUNIT},
                    { typeof(IfcIntegerCountRateMeasure), IfcDerivedUnitEnum.INTEGERCOUNTRATEUNIT},
                    { typeof(IfcHeatFluxDensityMeasure), IfcDerivedUnitEnum.HEATFLUXDENSITYUNIT},
                    { typeof(IfcDynamicViscosityMeasure), IfcDerivedUnitEnum.DYNAMICVISCOSITYUNIT},
                    { typeof(IfcCompoundPlaneAngleMeasure), IfcDerivedUnitEnum.COMPOUNDPLANEANGLEUNIT},
                    { typeof(IfcAngularVelocityMeasure), IfcDerivedUnitEnum.ANGULARVELOCITYUNIT},
                    { typeof(IfcThermalConductivityMeasure), IfcDerivedUnitEnum.THERMALCONDUCTANCEUNIT},
                    { typeof(IfcMolecularWeightMeasure), IfcDerivedUnitEnum.MOLECULARWEIGHTUNIT},
                    { typeof(IfcVaporPermeabilityMeasure), IfcDerivedUnitEnum.VAPORPERMEABILITYUNIT},
                    { typeof(IfcMoistureDiffusivityMeasure), IfcDerivedUnitEnum.MOISTUREDIFFUSIVITYUNIT},
                    { typeof(IfcIsothermalMoistureCapacityMeasure), IfcDerivedUnitEnum.ISOTHERMALMOISTURECAPACITYUNIT},
                    { typeof(IfcSpecificHeatCapacityMeasure), IfcDerivedUnitEnum.SPECIFICHEATCAPACITYUNIT},
                    { typeof(IfcRotationalFrequencyMeasure), IfcDerivedUnitEnum.ROTATIONALFREQUENCYUNIT},
                    { typeof(IfcTorqueMeasure), IfcDerivedUnitEnum.TORQUEUNIT},
                    { typeof(IfcAccelerationMeasure), IfcDerivedUnitEnum.ACCELERATIONUNIT},
                    { typeof(IfcLinearForceMeasure), IfcDerivedUnitEnum.LINEARFORCEUNIT},
                    { typeof(IfcLinearStiffnessMeasure), IfcDerivedUnitEnum.LINEARSTIFFNESSUNIT},
                    { typeof(IfcModulusOfSubgradeReactionMeasure), IfcDerivedUnitEnum.MODULUSOFSUBGRADEREACTIONUNIT},
                    { typeof(IfcModulusOfElasticityMeasure), IfcDerivedUnitEnum.MODULUSOFELASTICITYUNIT},
                    { typeof(IfcMomentOfInertiaMeasure), IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT},
                    { typeof(IfcPlanarForceMeasure), IfcDerivedUnitEnum.PLANARFORCEUNIT},
                    { typeof(IfcRotationalStiffnessMeasure), IfcDerivedUnitEnum.ROTATIONALSTIFFNESSUNIT},
                    { typeof(IfcShearModulusMeasure), IfcDerivedUnitEnum.SHEARMODULUSUNIT},
                    { typeof(IfcLinearMomentMeasure), IfcDerivedUnitEnum.LINEARMOMENTUNIT},
                    { typeof(IfcLuminousIntensityDistributionMeasure), IfcDerivedUnitEnum.LUMINOUSINTENSITYDISTRIBUTIONUNIT},
                    { typeof(IfcCurvatureMeasure), IfcDerivedUnitEnum.CURVATUREUNIT},
                    { typeof(IfcMassPerLengthMeasure), IfcDerivedUnitEnum.MASSPERLENGTHUNIT},
                    { typeof(IfcModulusOfLinearSubgradeReactionMeasure), IfcDerivedUnitEnum.MODULUSOFLINEARSUBGRADEREACTIONUNIT},
                    { typeof(IfcModulusOfRotationalSubgradeReactionMeasure), IfcDerivedUnitEnum.MODULUSOFROTATIONALSUBGRADEREACTIONUNIT},
                    { typeof(IfcRotationalMassMeasure), IfcDerivedUnitEnum.ROTATIONALMASSUNIT},
                    { typeof(IfcSectionalAreaIntegralMeasure), IfcDerivedUnitEnum.SECTIONAREAINTEGRALUNIT},
                    { typeof(IfcSectionModulusMeasure), IfcDerivedUnitEnum.SECTIONMODULUSUNIT},
                    { typeof(IfcTemperatureGradientMeasure), IfcDerivedUnitEnum.TEMPERATUREGRADIENTUNIT},
                    { typeof(IfcThermalExpansionCoefficientMeasure), IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT},
                    { typeof(IfcWarpingConstantMeasure), IfcDerivedUnitEnum.WARPINGCONSTANTUNIT},
                    { typeof(IfcWarpingMomentMeasure), IfcDerivedUnitEnum.WARPINGMOMENTUNIT},
                    { typeof(IfcSoundPowerMeasure), IfcDerivedUnitEnum.SOUNDPOWERUNIT},
                    { typeof(IfcSoundPressureMeasure), IfcDerivedUnitEnum.SOUNDPRESSUREUNIT},
                    { typeof(IfcHeatingValueMeasure), IfcDerivedUnitEnum.HEATINGVALUEUNIT},
                    { typeof(IfcPHMeasure), IfcDerivedUnitEnum.PHUNIT},
                    { typeof(IfcIonConcentrationMeasure), IfcDerivedUnitEnum.IONCONCENTRATIONUNIT},
                };
            }
        }

        /// <summary>
        /// When requiredUnitType is a null, method expects that the particular value type does not have a unit and return a null.
        /// </summary>
        private UnitOfMeasure GetProjectUnitFor(object requiredUnitType)
        {
            // A null here means the value type was mapped to null, so it has no unit.
            if (requiredUnitType == null)
                return null;

            // required unit type is either simple measure or derived unit.
            if (Equals(requiredUnitType, MonetaryUnit))
                return GetProjectMonetaryUnit();

            // The pattern variable is typed as IfcUnitEnum, so this call binds to the enum
            // overload at compile time and does not recurse into this object overload.
            if (requiredUnitType is IfcUnitEnum ifcUnitEnumType)
                return GetProjectUnitFor(ifcUnitEnumType);

            // Same compile-time overload choice as above, this time for the derived-unit enum. The
            // two enum types are distinct, so a value matches at most one branch.
            if (requiredUnitType is IfcDerivedUnitEnum ifcDerivedUnitEnumType)
                return GetProjectUnitFor(ifcDerivedUnitEnumType);

            // Reached only when the map holds a value that is neither null, the monetary marker,
            // nor one of the two enums.
            throw new InvalidOperationException($"Internal error. Unexpected unit type {requiredUnitType} was configured in LorreVan UnitCollection.");
        }

        /// <summary>
        /// Return a project unit of the same type as an IfcUnitEnum
        /// </summary>
        private UnitOfMeasure GetProjectUnitFor(IfcUnitEnum requiredUnitType)
        {
            // Only named units are tested, so a derived unit can never satisfy an IfcUnitEnum
            // request. If several units share the type, the first in assignment order wins.
            return this.FirstOrDefault(u => u.Native is IIfcNamedUnit ifcNamedUnit 
                                                    && ifcNamedUnit.UnitType == requiredUnitType );
        }

        /// <summary>
        /// Return a project unit of the same type as an IfcDerivedUnitEnum
        /// </summary>
        private UnitOfMeasure GetProjectUnitFor(IfcDerivedUnitEnum requiredUnitType)
        {
            // Matches derived units only. The result is null when the assignment has no derived
            // unit of that type.
            return this.FirstOrDefault(u =>
                                    u.Native is IIfcDerivedUnit derivedUnit
                                    && derivedUnit.UnitType == requiredUnitType);
        }

        /// <summary>
        /// Matches on the entity type alone, with no check of the currency, so the first monetary
        /// unit in the assignment is returned.
        /// </summary>
        private UnitOfMeasure GetProjectMonetaryUnit()
        {
            return this.FirstOrDefault(a => a.Native is IIfcMonetaryUnit);
        }

        /// <summary>
        /// Marker string used as a map value and compared with Equals; it must differ from every
        /// enum value, which holds because strings never equal boxed enums.
        /// </summary>
        private const string MonetaryUnit = "MonetaryUnit";
        /// <summary>
        /// Backing field for ValueTypeToUnitMap; it stays null until the map is first read.
        /// </summary>
        private Dictionary<Type, object> _unitTypesMap;
        /// <summary>
        /// Holds the last wrapper built by DefaultLengthUnit.
        /// </summary>
        private UnitOfMeasure _coordUnit;
    }
}
