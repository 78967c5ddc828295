/*
 * Maps this library's unit names to IFC unit entities and back, using a static table of UnitInfo
 * rows keyed by UnitName. Each UnitOfMeasure holds its own copy of one row, found by enum name and
 * dimensionality, by a display or code string, or by inspecting an IFC unit read from a model. The
 * IFC entity is built lazily on the first read of Native. A matching project default unit is
 * reused; otherwise CreateIfcEntity emits an SI, conversion-based, context-dependent or monetary
 * unit inside an object change. The table is filled and validated once in the static constructor,
 * and every lookup returns a fresh copy, so changes to one unit's info never reach the shared
 * rows.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using System.Linq;
using Xbim.Common;
using LorreVan.Internal;

namespace LorreVan.Units
{
    public partial class UnitOfMeasure : Root
    {
        /// <summary>
        /// Per-instance copy of a table row with the dimensionality applied. Every public and
        /// internal property of the unit reads from it, and it is set once in each constructor.
        /// </summary>
        internal UnitInfoCollection.UnitInfo _UnitInfo;

        #region Constructors
        /// <summary>
        /// Builds the unit from an existing IFC entity. The row is resolved by inspecting the
        /// entity's type, SI name, prefix and conversion factor, so a unit read from a file gets
        /// the same UnitName as one created in code.
        /// </summary>
        internal UnitOfMeasure(Model model, IIfcUnit ifc)
            : base(model, ifc)
        {
            _UnitInfo = UnitInfoCollection.GetUnitInfo(ifc);
        }

        /// <summary>
        /// Resolves the row from a string: first as a Pelvira default unit name, then as a
        /// LorreVanUnitCode. An unknown string throws ArgumentOutOfRangeException from the lookup.
        /// </summary>
        internal UnitOfMeasure(Model model, string unitName)
            : base(model, false)
        {
            _UnitInfo = UnitInfoCollection.GetUnitInfo(unitName);
        }

        /// <summary>
        /// Dimensionality other than 1 is accepted only for Linear names, and only in the range 1
        /// to 3. Monetary and UserDefined have no table row, so the lookup throws
        /// KeyNotFoundException for them.
        /// </summary>
        public UnitOfMeasure(Model model, UnitName unitName, int dimensionality = 1)
            : base(model, false)
        {
            _UnitInfo = UnitInfoCollection.GetUnitInfo(unitName, dimensionality);
        }

        #endregion

        #region Properties

        public UnitName UnitName { get { return _UnitInfo.LorreVanUnitName; } }

        public UnitCategory UnitCategory { get { return _UnitInfo.LorreVanUnitCategory; } }

        /// <summary>
        /// 1-3
        /// </summary>
        internal int Dimensionality { get { return _UnitInfo.Dimensionality; } }

        /// <summary>
        /// == SiPrefixExponentInPowerTenFormat. [SI_Unit] = 10^SiPrefixExponent * [Unit]
        /// </summary>
        internal int SiPrefixExponent { get { return _UnitInfo.SiPrefixExponent; } }

        /// <summary>
        /// Returns the factor per single length step. For rows stored against SQUARE_METRE or
        /// CUBIC_METRE, the table factor is per square or cubic metre, so a root is taken. Linear
        /// rows are stored against METRE even at dimensionality 2 or 3, so square feet still return
        /// 0.3048.
        /// </summary>
        internal double ConvertionFactorToSiUnit
        {
            get
            {
                // Учитывае размерность единицы
                if (_UnitInfo.IfcSiUnitName != null)
                {
                    switch (_UnitInfo.IfcSiUnitName)
                    {
                        // Example: USGallon stores 0.003785 m³, and its cube root gives about
                        // 0.156, the edge in metres of a cube of that volume.
                        case IfcSIUnitName.CUBIC_METRE:
                            return Math.Pow(_UnitInfo.ConvertionFactorToSiUnit, 1.0 / 3.0);   // куб. корень
                        // Example: Acre stores 4046.86 m², and its square root gives about 63.6.
                        case IfcSIUnitName.SQUARE_METRE:
                            return Math.Pow(_UnitInfo.ConvertionFactorToSiUnit, 1.0 / 2.0);   // квадратный корень
                        default:
                            break;
                    }
                }

                return _UnitInfo.ConvertionFactorToSiUnit;
            }
        }

        /// <summary>
        /// Created on first access and then cached in _NativeIfcObject. The first read of a unit
        /// with no matching default therefore writes a new entity into the model.
        /// </summary>
        internal IIfcUnit Native
        {
            get
            {
                if (_NativeIfcObject == null)
                    InitNative();

                return _NativeIfcObject as IIfcUnit;
            }
        }

        #endregion

        #region Public and private Methods

        /// <summary>
        /// The Undefined row gives false. Monetary and UserDefined units carry their own
        /// non-Undefined name and category, so they report true.
        /// </summary>
        public bool IsDefined
        {
            get
            {
                return this.UnitName != UnitName.Undefined && this.UnitCategory != UnitCategory.Undefined;
            }
        }

        private void InitNative()
        {
            // A project default unit with the same name, category and dimensionality is reused, so
            // the file gets one shared entity rather than a duplicate. New entities are only
            // created when no default matches.
            UnitOfMeasure defaultSameUnit = Model.Project.DefaultUnits.FirstOrDefault(a => a.UnitName == this.UnitName && a.UnitCategory == this.UnitCategory && a.Dimensionality == this.Dimensionality);
            // When no default matches, the new entity is added to the model inside an object
            // change, so the model insert is grouped with the change bookkeeping.
            if (defaultSameUnit == null)
            {
                try
                {
                    StartObjectChange("Creating IfcUnit");
                    _NativeIfcObject = (IIfcUnit)Model.New(CreateIfcEntity);
                }
                catch (Exception)
                {
                    // On any exception during creation, the change is cancelled and the exception
                    // is rethrown unchanged. The finally block still runs FinishObjectChange
                    // afterwards, so the change is always closed.
                    CancelObjectChange();
                    throw;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
            else
                _NativeIfcObject = defaultSameUnit.Native;
        }

        /// <summary>
        /// Chooses one IFC representation from the row. A factor of 1 with an SI name gives
        /// IfcSIUnit. A different factor with an SI name gives IfcConversionBasedUnit wrapping an
        /// IfcSIUnit. UserDefined gives IfcContextDependentUnit, and Monetary gives
        /// IfcMonetaryUnit. When none of these applies, unit stays null and null is returned.
        /// </summary>
        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            IIfcUnit unit = null;

            // IfcSIUnit (1.0 * [Unit]) == 1m
            if ((_UnitInfo.IfcSiUnitName != null) && (Pelvira.Util.FEQ(_UnitInfo.ConvertionFactorToSiUnit, 1.0)))
            {
                // Rows built with the four-argument constructor (Ratio, Undefined) have no
                // IfcUnitCategory, so they skip every branch that needs it.
                if (_UnitInfo.IfcUnitCategory != null)
                {
                    var ifcUnit = factory.SIUnit(ifcEnt =>
                    {
                    });
                    ifcUnit.Prefix = _UnitInfo.IfcSiPrefix;
                    ifcUnit.Name = GetIfcSiUnitName();

                    // Linear names derive the type from dimensionality. Example: Millimeters at
                    // dimensionality 2 gives prefix MILLI, name SQUARE_METRE and type AREAUNIT.
                    // Other categories use the row's IfcUnitCategory directly.
                    ifcUnit.UnitType = (this.UnitCategory == UnitCategory.Linear) ? GetIfcNamedUnitType() : _UnitInfo.IfcUnitCategory.Value;

                    unit = ifcUnit;
                }
            }

            // IfcSIUnit (N * [Unit]) == N метров.
            if ((unit == null) && (_UnitInfo.IfcSiUnitName != null) && (Pelvira.Util.FNE(_UnitInfo.ConvertionFactorToSiUnit, 1.0)))
            {
                // Reached only when the first branch made nothing and the factor differs from 1,
                // so the two SI branches never both produce a unit.
                if (_UnitInfo.IfcUnitCategory != null)
                {
                    var ifcUnitC = factory.ConversionBasedUnit(null);
                    var ifcUnit = factory.SIUnit(ifc =>
                    {
                    });
                    ifcUnit.Prefix = _UnitInfo.IfcSiPrefix;
                    ifcUnit.Name = GetIfcSiUnitName();

                    var measure = factory.MeasureWithUnit(null);
                    measure.UnitComponent = ifcUnit;
                    // For Linear units, the per-length factor is raised to the dimensionality.
                    // Example: Feet at dimensionality 2 gives 0.3048² = 0.09290304 square metres.
                    // Other categories already store a per-unit factor, so Acre writes 4046.86 as
                    // is.
                    measure.ValueComponent = new IfcReal(Math.Pow(_UnitInfo.ConvertionFactorToSiUnit, (this.UnitCategory == UnitCategory.Linear) ? this.Dimensionality : 1));
                    ifcUnitC.ConversionFactor = measure;

                    ifcUnitC.UnitType = (this.UnitCategory == UnitCategory.Linear) ? GetIfcNamedUnitType() : _UnitInfo.IfcUnitCategory.Value;
                    // Dimensional exponents come from the SI name after the dimensionality
                    // mapping, so square feet get length exponent 2 like SQUARE_METRE.
                    ifcUnitC.Dimensions = Convert(this.Model, XbimDimensionalExponents.DimensionsForSiUnit(GetIfcSiUnitName()));

                    unit = ifcUnitC;
                }
            }

            // IfcContextDependentUnit - userDefined
            if ((unit == null) && (_UnitInfo.LorreVanUnitName == UnitName.UserDefined))
            {
                if (_UnitInfo.IfcUnitCategory != null)
                {
                    // The context-dependent unit carries the row's display string as its name. Its
                    // dimensions come from whatever SI name the row holds, which for a unit read
                    // from IFC is the SI name found at the end of its conversion chain.
                    var ifcUnitC = factory.ContextDependentUnit(null);
                    ifcUnitC.Name = _UnitInfo.LorreVanUnitString;
                    ifcUnitC.UnitType = _UnitInfo.IfcUnitCategory.Value;
                    ifcUnitC.Dimensions = Convert(this.Model, XbimDimensionalExponents.DimensionsForSiUnit(_UnitInfo.IfcSiUnitName));

                    unit = ifcUnitC;
                }
            }

            // IfcMonetaryUnit
            if (_UnitInfo.LorreVanUnitName == UnitName.Monetary)
            {
                // This check does not test whether unit is already set. A Monetary row has no SI
                // name or category, so none of the earlier branches fires for it anyway.
                var monUnit = factory.MonetaryUnit(ifc =>
                {
                });
                monUnit.Currency = _UnitInfo.LorreVanUnitString;

                unit = monUnit;
            }

            return unit;
        }

        /// <summary>
        /// The cast from the nullable field throws InvalidOperationException when it is null.
        /// CreateIfcEntity calls this only after checking that IfcSiUnitName is set. Example: METRE
        /// with dimensionality 3 returns CUBIC_METRE, and any other name is returned unchanged.
        /// </summary>
        private IfcSIUnitName GetIfcSiUnitName()
        {
            IfcSIUnitName name = (IfcSIUnitName)_UnitInfo.IfcSiUnitName;
            if (name == IfcSIUnitName.METRE && this.Dimensionality == 2)
                return IfcSIUnitName.SQUARE_METRE;
            if (name == IfcSIUnitName.METRE && this.Dimensionality == 3)
                return IfcSIUnitName.CUBIC_METRE;
            return name;
        }

        /// <summary>
        /// Copies all seven exponents into a new IfcDimensionalExponents created through model.New,
        /// so the entity belongs to the same model as the unit that references it.
        /// </summary>
        private IIfcDimensionalExponents Convert(Model model, XbimDimensionalExponents xbimDimExps)
        {
            return (IIfcDimensionalExponents)model.New(f => f.DimensionalExponents(result =>
            {
                result.AmountOfSubstanceExponent = xbimDimExps.AmountOfSubstanceExponent;
                result.ElectricCurrentExponent = xbimDimExps.ElectricCurrentExponent;
                result.LengthExponent = xbimDimExps.LengthExponent;
                result.LuminousIntensityExponent = xbimDimExps.LuminousIntensityExponent;
                result.MassExponent = xbimDimExps.MassExponent;
                result.ThermodynamicTemperatureExponent = xbimDimExps.ThermodynamicTemperatureExponent;
                result.TimeExponent = xbimDimExps.TimeExponent;
            }));
        }

        /// <summary>
        /// CreateIfcEntity uses this only for Linear units, where the dimensionality selects
        /// length, area or volume. The other cases give a fixed type per name. Any name without a
        /// case, such as Kelvin or Monetary, throws InvalidOperationException.
        /// </summary>
        private IfcUnitEnum GetIfcNamedUnitType()
        {
            IfcUnitEnum result;

            switch (this.UnitName)
            {
                case UnitName.Inches:
                case UnitName.Feet:
                case UnitName.Miles:
                case UnitName.Millimeters:
                case UnitName.Centimeters:
                case UnitName.Meters:
                case UnitName.Kilometers:
                case UnitName.Microinches:
                case UnitName.Mils:
                case UnitName.Yards:
                case UnitName.Angstroms:
                case UnitName.Nanometers:
                case UnitName.Microns:
                case UnitName.Decimeters:
                case UnitName.Dekameters:
                case UnitName.Hectometers:
                case UnitName.Gigameters:
                case UnitName.Astronomical:
                case UnitName.LightYears:
                case UnitName.Parsecs:
                    // Dimensionality outside 1 to 3 cannot come from the public lookup, which
                    // rejects it. The throwing default covers any copy made with another value.
                    switch (this.Dimensionality)
                    {
                        case 1:
                            result = IfcUnitEnum.LENGTHUNIT;
                            break;

                        case 2:
                            result = IfcUnitEnum.AREAUNIT;
                            break;

                        case 3:
                            result = IfcUnitEnum.VOLUMEUNIT;
                            break;

                        default:
                            throw new System.InvalidOperationException("Недопустимая размерность единицы измерения.");
                    }
                    break;

                case UnitName.Litre:
                case UnitName.UKPint:
                case UnitName.USPint:
                case UnitName.UKGallon:
                case UnitName.USGallon:
                    result = IfcUnitEnum.VOLUMEUNIT;
                    break;

                case UnitName.Acre:
                    result = IfcUnitEnum.AREAUNIT;
                    break;

                case UnitName.Radians:
                case UnitName.Degrees:
                case UnitName.Minutes:
                case UnitName.Seconds:
                case UnitName.Gradians:
                    result = IfcUnitEnum.PLANEANGLEUNIT;
                    break;

                case UnitName.CelsiusDegree:
                    result = IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT;
                    break;

                case UnitName.Watt:
                case UnitName.KiloWatt:
                    result = IfcUnitEnum.POWERUNIT;
                    break;

                case UnitName.Lux:
                    result = IfcUnitEnum.ILLUMINANCEUNIT;
                    break;

                case UnitName.Volt:
                    result = IfcUnitEnum.ELECTRICVOLTAGEUNIT;
                    break;

                case UnitName.Hertz:
                case UnitName.RotationsPerSecond:
                    result = IfcUnitEnum.FREQUENCYUNIT;
                    break;

                case UnitName.TimeSecond:
                    result = IfcUnitEnum.TIMEUNIT;
                    break;

                case UnitName.Kilogram:
                case UnitName.Gram:
                case UnitName.Ounce:
                case UnitName.Pound:
                    result = IfcUnitEnum.MASSUNIT;
                    break;

                // Ratio is grouped with the undefined names here, so it would be typed USERDEFINED
                // rather than as a measured quantity.
                case UnitName.UserDefined:
                case UnitName.Undefined:
                case UnitName.Ratio:
                    result = IfcUnitEnum.USERDEFINED;
                    break;

                default:
                    throw new System.InvalidOperationException(string.Format("Единица измерения {0} не поддерживается.", this.UnitName)); 
            }

            return result;
        }

        /// <summary>
        /// Prefers the Pelvira unit string when both the UnitName and the category parse as Pelvira
        /// enum members by name. Otherwise it falls back to fixed strings per name, and any name
        /// covered by neither path gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = "";

            Pelvira.Units.Name mcName;
            Pelvira.Units.MeasureCategory mcMeasureCategory;
            // The category is mapped with this instance's dimensionality, so Meters at
            // dimensionality 2 asks Pelvira for the area string.
            if (TryGetMcUnitName(this.UnitName, out mcName) && this.TryGetMcCategory(this.UnitCategory, out mcMeasureCategory))
                result = Pelvira.Units.UnitUtils.GetUnitString(mcMeasureCategory, mcName);
            else
                switch (this.UnitName)
                {
                    case UnitName.CelsiusDegree:
                        result = "°C";
                        break;
                    case UnitName.Watt:
                        result = "Вт";
                        break;
                    case UnitName.KiloWatt:
                        result = "КВт";
                        break;
                    case UnitName.Lux:
                        result = "лк";
                        break;
                    case UnitName.Volt:
                        result = "В";
                        break;
                    case UnitName.Hertz:
                        result = "Гц";
                        break;
                    case UnitName.RotationsPerSecond:
                        result = "об/с";
                        break;
                    case UnitName.TimeSecond:
                        result = "с";
                        break;
                    case UnitName.Ratio:
                        result = "о.е.";
                        break;
                    case UnitName.Gram:
                        result = "г";
                        break;
                    case UnitName.Kilogram:
                        result = "кг";
                        break;
                    case UnitName.Acre:
                        result = "акр";
                        break;
                    case UnitName.Litre:
                        result = "л";
                        break;
                    case UnitName.UKPint:
                        result = "брит.пинта";
                        break;
                    case UnitName.USPint:
                        result = "амер.пинта";
                        break;
                    case UnitName.UKGallon:
                        result = "брит.галлон";
                        break;
                    case UnitName.USGallon:
                        result = "амер.галлон";
                        break;
                    case UnitName.Ounce:
                        result = "oz at";
                        break;
                    case UnitName.Pound:
                        result = "фунт";
                        break;
                    default:
                        break;
                }

            return result;
        }

        #endregion

        #region Convert
        /// <summary>
        /// Matches purely by enum member name through Enum.TryParse. When the result is Length,
        /// dimensionality 2 or 3 switches it to Area or Volume, as with Length at 2 giving Area.
        /// </summary>
        internal bool TryGetMcCategory(UnitCategory category, out Pelvira.Units.MeasureCategory mcCategory)
        {
            if (Enum.TryParse(category.ToString(), out mcCategory))
            {
                if (mcCategory == Pelvira.Units.MeasureCategory.Length)
                {
                    // sub-categories
                    if (this.Dimensionality == 2)
                        mcCategory = Pelvira.Units.MeasureCategory.Area;
                    else if (this.Dimensionality == 3)
                        mcCategory = Pelvira.Units.MeasureCategory.Volume;
                }

                return true;
            }

            // On failure, the out value is set to -1 cast to the enum, which is not a declared
            // member, so callers must check the return value.
            mcCategory = (Pelvira.Units.MeasureCategory)(-1);
            return false;
        }

        /// <summary>
        /// Matches by enum member name only. A UnitName with no same-named Pelvira member returns
        /// false with the out value set to 0.
        /// </summary>
        internal static bool TryGetMcUnitName(UnitName name, out Pelvira.Units.Name mcUnitName)
        {
            if (Enum.TryParse(name.ToString(), out mcUnitName))
                return true;

            mcUnitName = 0;
            return false;
        }

        internal static partial class UnitInfoCollection
        {
            /// <summary>
            /// Built once per AppDomain by the static constructor. After that it is only read, and
            /// callers receive copies of its rows.
            /// </summary>
            private static Dictionary<UnitName, UnitInfo> Items;

            /// <summary>
            /// Any exception here, including a failed validation, surfaces as
            /// TypeInitializationException on the first use of UnitInfoCollection, and every later
            /// use fails the same way.
            /// </summary>
            static UnitInfoCollection()
            {
                Items = new Dictionary<UnitName, UnitInfo>();
                #region Заполнение таблицы единиц измерений

                #region Linear
                // The factor is applied on top of the prefix: 10⁻⁹ × 0.1 = 10⁻¹⁰ m. Because the
                // factor is not 1, this row becomes a conversion-based unit, while the other
                // prefixed metric rows with factor 1 become plain SI units.
                Items.Add(UnitName.Angstroms, new UnitInfo(UnitName.Angstroms, IfcSIPrefix.NANO, 1E-1, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Anstrems));
                Items.Add(UnitName.Nanometers, new UnitInfo(UnitName.Nanometers, IfcSIPrefix.NANO, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Nanometers));
                Items.Add(UnitName.Microns, new UnitInfo(UnitName.Microns, IfcSIPrefix.MICRO, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Microns));
                Items.Add(UnitName.Millimeters, new UnitInfo(UnitName.Millimeters, IfcSIPrefix.MILLI, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Millimeters));
                Items.Add(UnitName.Centimeters, new UnitInfo(UnitName.Centimeters, IfcSIPrefix.CENTI, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Centimeters));
                Items.Add(UnitName.Decimeters, new UnitInfo(UnitName.Decimeters, IfcSIPrefix.DECI, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Decimeters));
                // A null prefix means the bare SI unit. GetUnitName matches a null prefix only
                // against rows whose prefix is also null.
                Items.Add(UnitName.Meters, new UnitInfo(UnitName.Meters, null, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Meters));
                Items.Add(UnitName.Dekameters, new UnitInfo(UnitName.Dekameters, IfcSIPrefix.DECA, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Dekameters));
                Items.Add(UnitName.Hectometers, new UnitInfo(UnitName.Hectometers, IfcSIPrefix.HECTO, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Hectometers));
                Items.Add(UnitName.Kilometers, new UnitInfo(UnitName.Kilometers, IfcSIPrefix.KILO, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Kilometers));
                Items.Add(UnitName.Gigameters, new UnitInfo(UnitName.Gigameters, IfcSIPrefix.GIGA, 1.0, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Gigameters));

                // Imperial rows have no prefix and carry the full factor in metres, so they are
                // written as conversion-based units. The rows that pass a last string argument can
                // also be recognised by the conversion-based unit name in GetConvertionBasedUnit.
                Items.Add(UnitName.Microinches, new UnitInfo(UnitName.Microinches, null, 0.0254 * Math.Pow(10, -6), IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Microinches));
                Items.Add(UnitName.Mils, new UnitInfo(UnitName.Mils, null, 0.0254 * Math.Pow(10, -3), IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Mils));
                Items.Add(UnitName.Inches, new UnitInfo(UnitName.Inches, null, 0.0254, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Inches, "inch"));
                Items.Add(UnitName.Feet, new UnitInfo(UnitName.Feet, null, 0.3048, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Feet, "foot"));
                Items.Add(UnitName.Yards, new UnitInfo(UnitName.Yards, null, 0.914, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Yards, "yard"));
                Items.Add(UnitName.Miles, new UnitInfo(UnitName.Miles, null, 1609, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Miles, "mile"));

                Items.Add(UnitName.Astronomical, new UnitInfo(UnitName.Astronomical, null, 1.49597871 * 100000000000, IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.AU));
                Items.Add(UnitName.LightYears, new UnitInfo(UnitName.LightYears, null, 9.4607 * Math.Pow(10, 15), IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.LightYears));
                Items.Add(UnitName.Parsecs, new UnitInfo(UnitName.Parsecs, null, 3.0857 * Math.Pow(10, 16), IfcSIUnitName.METRE, UnitCategory.Linear, Pelvira.Units.Name.Parsecs));
                #endregion

                #region Angular
                // Angular factors are in radians. Degrees is π/180 ≈ 0.01745, and Minutes and
                // Seconds divide that by 60 and by 3600.
                Items.Add(UnitName.Radians, new UnitInfo(UnitName.Radians, null, 1.0, IfcSIUnitName.RADIAN, UnitCategory.Angular, Pelvira.Units.Name.Radians));
                Items.Add(UnitName.Degrees, new UnitInfo(UnitName.Degrees, null, Math.PI / 180, IfcSIUnitName.RADIAN, UnitCategory.Angular, Pelvira.Units.Name.Degrees));
                Items.Add(UnitName.Minutes, new UnitInfo(UnitName.Minutes, null, (Math.PI / 180) / 60, IfcSIUnitName.RADIAN, UnitCategory.Angular, Pelvira.Units.Name.Minutes));
                Items.Add(UnitName.Seconds, new UnitInfo(UnitName.Seconds, null, (Math.PI / 180) / 60 / 60, IfcSIUnitName.RADIAN, UnitCategory.Angular, Pelvira.Units.Name.Seconds));
                Items.Add(UnitName.Gradians, new UnitInfo(UnitName.Gradians, null, Math.PI / 200, IfcSIUnitName.RADIAN, UnitCategory.Angular, Pelvira.Units.Name.Gradians));
                #endregion

                #region Areal
                // Areal and volumetric rows use the string-based constructor, so they carry their
                // own display string and code instead of a Pelvira name.
                Items.Add(UnitName.Acre, new UnitInfo(UnitName.Acre, null, 4046.86, IfcSIUnitName.SQUARE_METRE, UnitCategory.Areal, "акр", "acre", "acre"));
                #endregion

                #region Volumetric
                // Litre carries a Pelvira name, so its display string comes from Pelvira through
                // GetUnitString and ToString, and its LorreVanUnitCode stays null.
                Items.Add(UnitName.Litre, new UnitInfo(UnitName.Litre, null, 0.001, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, Pelvira.Units.Name.Decimeters, "litre"));
                Items.Add(UnitName.UKPint, new UnitInfo(UnitName.UKPint, null, 0.000568, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "брит.пинта", "pt UK", "pint UK"));
                Items.Add(UnitName.USPint, new UnitInfo(UnitName.USPint, null, 0.000473, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "амер.пинта", "pt US", "pint US"));
                Items.Add(UnitName.UKGallon, new UnitInfo(UnitName.UKGallon, null, 0.004546, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "брит.галлон", "gal uk", "gallon UK"));
                Items.Add(UnitName.USGallon, new UnitInfo(UnitName.USGallon, null, 0.003785, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "амер.галлон", "gal us", "gallon US"));
                #endregion

                #region ThermodynamicTemperature
                Items.Add(UnitName.Kelvin, new UnitInfo(UnitName.Kelvin, null, 1.0, IfcSIUnitName.KELVIN, UnitCategory.ThermodynamicTemperature, "K", "K"));

                // The offset has no constructor parameter, so it is set on the row before
                // insertion. The copy constructor carries it into every lookup result.
                UnitInfo celsiusDegree = new UnitInfo(UnitName.CelsiusDegree, null, 1.0, IfcSIUnitName.DEGREE_CELSIUS, UnitCategory.ThermodynamicTemperature, "°C", "°C");
                celsiusDegree.SiRelativeShift = 273.15;
                Items.Add(UnitName.CelsiusDegree, celsiusDegree);
                #endregion

                #region Power
                Items.Add(UnitName.Watt, new UnitInfo(UnitName.Watt, null, 1.0, IfcSIUnitName.WATT, UnitCategory.Power, "Вт", "W"));
                // With factor 1 and a KILO prefix, this row is written as an IfcSIUnit with prefix
                // KILO on WATT, not as a conversion-based unit.
                Items.Add(UnitName.KiloWatt, new UnitInfo(UnitName.KiloWatt, IfcSIPrefix.KILO, 1.0, IfcSIUnitName.WATT, UnitCategory.Power, "КВт", "KW"));
                #endregion

                #region Illuminance
                Items.Add(UnitName.Lux, new UnitInfo(UnitName.Lux, null, 1.0, IfcSIUnitName.LUX, UnitCategory.Illuminance, "лк", "lx"));
                #endregion

                #region Voltage
                Items.Add(UnitName.Volt, new UnitInfo(UnitName.Volt, null, 1.0, IfcSIUnitName.VOLT, UnitCategory.Voltage, "В", "V"));
                #endregion

                #region Frequency
                Items.Add(UnitName.Hertz, new UnitInfo(UnitName.Hertz, null, 1.0, IfcSIUnitName.HERTZ, UnitCategory.Frequency, "Гц", "Hz"));
                Items.Add(UnitName.RotationsPerSecond, new UnitInfo(UnitName.RotationsPerSecond, null, 1.0, IfcSIUnitName.HERTZ, UnitCategory.Frequency, "об/с", "RPS"));
                #endregion

                #region Time
                Items.Add(UnitName.TimeSecond, new UnitInfo(UnitName.TimeSecond, null, 1.0, IfcSIUnitName.SECOND, UnitCategory.Time, "с", "s"));

                #endregion

                #region Mass
                Items.Add(UnitName.Gram, new UnitInfo(UnitName.Gram, null, 1.0, IfcSIUnitName.GRAM, UnitCategory.Mass, "г", "g"));
                // The SI base for mass here is GRAM, so a kilogram is KILO on GRAM with factor 1.
                // An IFC kilogram SI unit then matches this row in GetUnitName.
                Items.Add(UnitName.Kilogram, new UnitInfo(UnitName.Kilogram, IfcSIPrefix.KILO, 1.0, IfcSIUnitName.GRAM, UnitCategory.Mass, "кг", "kg"));
                // Ounce and Pound store grams, not kilograms, because their SI name is GRAM.
                Items.Add(UnitName.Ounce, new UnitInfo(UnitName.Ounce, null, 28.35, IfcSIUnitName.GRAM, UnitCategory.Mass, "oz at", "oz at", "ounce"));
                Items.Add(UnitName.Pound, new UnitInfo(UnitName.Pound, null, 454, IfcSIUnitName.GRAM, UnitCategory.Mass, "фунт", "lb", "pound"));

                #endregion

                #region Ratio
                // Built with the four-argument constructor, so IfcSiUnitName and IfcUnitCategory
                // stay null. The display string and code are assigned afterwards, which the
                // internal setters allow.
                UnitInfo ratio = new UnitInfo(UnitName.Ratio, IfcSIPrefix.EXA, 1.0, UnitCategory.Ratio);
                ratio.LorreVanUnitString = "о.е.";
                ratio.LorreVanUnitCode = "o.e.";
                Items.Add(UnitName.Ratio, ratio);
                #endregion

                #region Undefined
                UnitInfo undefined = new UnitInfo(UnitName.Undefined, IfcSIPrefix.EXA, 0.0, UnitCategory.Undefined);
                Items.Add(UnitName.Undefined, undefined);
                #endregion

                // Runs after all inserts, so a missing or mismatched row stops type initialisation
                // instead of failing later at lookup.
                ValidateUnitInfoTable();
                #endregion
            }

            public static UnitInfo GetUnitInfo(UnitName unitName, int dimensionality = 1)
            {
                // The indexer throws KeyNotFoundException for Monetary and UserDefined, the only
                // names the validation allows to be absent.
                UnitInfo item = Items[unitName];

                // Example: Watt with 2 throws here. Meters with 4 passes this check and is
                // rejected by the range check below.
                if ((item.LorreVanUnitCategory != UnitCategory.Linear) && (dimensionality != 1))
                    throw new ArgumentOutOfRangeException("dimensionality", 
                        string.Format("Размерности не равные 1 допустимы только для единиц измерения длины. unitName = {0}.", unitName.ToString()));

                if (item.LorreVanUnitCategory == UnitCategory.Linear)
                    if ((dimensionality < 1) || (dimensionality > 3))
                        throw new ArgumentOutOfRangeException("dimensionality", 
                            string.Format("Для единиц измерения длины допустимы размерности от 1 до 3. dimensionality = {0}.", dimensionality.ToString()));                    

                // The row is copied, not returned, so setting SiRelativeShift or the display
                // string on the result leaves the table unchanged.
                return new UnitInfo(Items[unitName], dimensionality);
            }

            /// <summary>
            /// Есди удалось распознать Mc-единицу измерения, то она предпочтительнее, т.к. отображается в интерфейсе.
            /// Используется при десериализации
            /// </summary>
            public static UnitInfo GetUnitInfo(string unitName)
            {
                Pelvira.Units.Name parsedUnitName;
                UnitInfo unitInfo = null;
                int dimensionality = 1;

                Pelvira.Units.MeasureCategory category;
                if (Pelvira.Units.UnitUtils.FindMeasureUnitByDefaultName(unitName, out category, out parsedUnitName))
                {
                    // Удалось распознать единицу измерения Mc
                    unitInfo = Items.Values.FirstOrDefault(a => a.McUnitName.HasValue && (a.McUnitName.Value == parsedUnitName));
                    // Among rows with a Pelvira name, the first whose name equals the parsed one
                    // is taken. The Pelvira category then supplies the dimensionality, so an area
                    // name for metres gives Meters at 2.
                    if (unitInfo != null)
                        switch (category)
                        {
                            // Only Length, Area and Volume change the dimensionality. Angle and
                            // any other Pelvira category keep 1.
                            case Pelvira.Units.MeasureCategory.Length:
                                dimensionality = 1;
                                break;
                            case Pelvira.Units.MeasureCategory.Area:
                                dimensionality = 2;
                                break;
                            case Pelvira.Units.MeasureCategory.Volume:
                                dimensionality = 3;
                                break;
                            default:
                                dimensionality = 1;
                                break;
                        }
                    else
                        throw new ArgumentOutOfRangeException("unitName", 
                            string.Format("В БД единиц измерения нет записи для Mc-единицы измерения {0}.", parsedUnitName.ToString()));                
                }

                if (unitInfo == null)
                {
                    // As a fallback, the string is matched exactly against LorreVanUnitCode ("W",
                    // "kg", ...), always as dimensionality 1. The copy constructor still raises
                    // this to 2 or 3 for area and volume rows.
                    unitInfo = Items.Values.FirstOrDefault(a => a.LorreVanUnitCode == unitName);
                    dimensionality = 1;
                }

                // Reached when the Pelvira parse failed and no row's code matches the string
                // exactly, including case.
                if (unitInfo == null)
                    throw new ArgumentOutOfRangeException("unitName", 
                        string.Format("Недопустимый формат строки для создания единицы измерения: {0}", unitName));

                return new UnitInfo(unitInfo, dimensionality);
            }

            /// <summary>
            /// Monetary and UserDefined get info built on the spot, since the table has no rows for
            /// them. Every other name copies its row with a dimensionality read from the IFC unit
            /// type. Example: an IfcSIUnit SQUARE_METRE of type AREAUNIT resolves to Meters at
            /// dimensionality 2.
            /// </summary>
            public static UnitInfo GetUnitInfo(IIfcUnit unit)
            {
                UnitName unitName = GetUnitName(unit);
                
                if (unitName == UnitName.Monetary)
                {
                    string currency = ((IIfcMonetaryUnit)unit).Currency;
                    // The currency string serves as both the display string and the code, and the
                    // prefix and factor are fixed values.
                    return new UnitInfo(unitName, IfcSIPrefix.EXA, 1.0, UnitCategory.Monetary) { LorreVanUnitString = currency, LorreVanUnitCode = currency };
                }

                if (unitName == UnitName.UserDefined)
                    return GetUserDefinedUnitInfo(unit);

                return new UnitInfo(Items[unitName], GetUnitDimension(unit));
            }

            /// <summary>
            /// Checks each row's key against its name, requires the Undefined key to have the
            /// Undefined category, and forbids a UserDefined row. It then requires exactly one row
            /// per remaining UnitName except UserDefined and Monetary.
            /// </summary>
            private static void ValidateUnitInfoTable()
            {
                foreach (var item in Items)
                {
                    if (item.Key != item.Value.LorreVanUnitName)
                        throw new FormatException("Ключ словаря должен быть равен полю UnitName записи.");
                    if ((item.Key == UnitName.Undefined) && (item.Value.LorreVanUnitCategory != UnitCategory.Undefined))
                        throw new FormatException("Категория и тип единицы измерения должны быть одновременно либо не равны Undefined(для размерных величин), либо равны Undefined(для безразмерных величин).");
                    if (item.Key == UnitName.UserDefined)
                        throw new FormatException("Для UnitName.UserDefined не должно быть записи в таблице единиц измерения.");
                }

                foreach (UnitName item in Enum.GetValues(typeof(UnitName)))
                {
                    if ((item != UnitName.UserDefined) && (item != UnitName.Monetary))
                    {
                        // Dictionary keys are unique, so this count is 0 or 1, and the check in
                        // effect tests that a row exists.
                        int count = Items.Count(a => a.Key == item);
                        if (count != 1)
                            throw new FormatException(string.Format("Для всех возможных значение из UnitName, кроме UserDefined и Monetary, должно быть по одной записи в словаре. Для {0} в словаре количество записей = {1}.", item, count));
                    }
                }
            }

            /// <summary>
            /// Starts from UserDefined and narrows it by entity type. Monetary units map directly,
            /// SI units map by name and prefix, and conversion-based units map by name, then by
            /// factor. Anything unmatched, including context-dependent units, stays UserDefined.
            /// </summary>
            private static UnitName GetUnitName(IIfcUnit ifcUnit)
            {
                UnitName unitName = UnitName.UserDefined;
                if (ifcUnit is IIfcMonetaryUnit)
                    unitName = UnitName.Monetary;

                else if (ifcUnit is IIfcSIUnit)
                {
                    IIfcSIUnit ifcSiUnit = ifcUnit as IIfcSIUnit;
                    var SiPrefix = ifcSiUnit.Prefix;
                    var SiUnitName = ifcSiUnit.Name;

                    // Square and cubic metre are folded back to METRE, because linear rows store
                    // METRE and carry area or volume as dimensionality. Example: a MILLI
                    // SQUARE_METRE unit finds Millimeters.
                    if ((SiUnitName == IfcSIUnitName.CUBIC_METRE) || (SiUnitName == IfcSIUnitName.SQUARE_METRE))
                        SiUnitName = IfcSIUnitName.METRE;

                    // The first row with the same SI name and prefix and a factor of one wins. A null prefix only
                    // matches rows whose prefix is also null.
                    foreach (var unitInfoItem in Items)
                    {
                        var unitInfo = unitInfoItem.Value;
                        
                        // Requiring a factor of 1 excludes rows such as Angstroms that share the
                        // NANO prefix and METRE name but need a conversion.
                        if ((unitInfo.IfcSiUnitName == SiUnitName) && (unitInfo.IfcSiPrefix == SiPrefix) && Pelvira.Util.FEQ(unitInfo.ConvertionFactorToSiUnit, 1.0))
                        {
                            unitName = unitInfoItem.Key;
                            break;
                        }
                    }
                }

                else if (ifcUnit is IIfcConversionBasedUnit)
                {
                    IIfcConversionBasedUnit convBasedUnit = (IIfcConversionBasedUnit)ifcUnit;
                    // The name lookup comes first. Rows whose IfcSchemeUnitName is null are
                    // compared against the entity's name as it converts to a string.
                    UnitName? unit = GetConvertionBasedUnit(convBasedUnit.Name);
                    // When the name gives no match, the factor is flattened to a single SI value
                    // and compared within the 1% tolerance, restricted to rows of the same IFC
                    // unit type.
                    if (unit == null)
                        unit = GetConvertionBasedUnit(GetConvertionFactorToSi(convBasedUnit), convBasedUnit.UnitType);
                    if (unit == null)
                        unit = UnitName.UserDefined;

                    unitName = unit.Value;
                }

                return unitName;
            }
            /// <summary>
            /// Builds a UserDefined row from the entity itself. Context-dependent units give only
            /// their type. SI units give prefix, name and type. Conversion-based units give the
            /// flattened factor, the SI name at the end of their chain, and their own type. Other
            /// unit kinds keep factor 1 and no prefix, name or type.
            /// </summary>
            private static UnitInfo GetUserDefinedUnitInfo(IIfcUnit ifcUnit)
            {
                int siPrefixExponent = 0;
                double convertionFactor = 1.0;
                IfcSIUnitName? siNamedUnit = null;
                IfcUnitEnum? unitType = null;

                if (ifcUnit is IIfcContextDependentUnit)
                    unitType = (ifcUnit as IIfcContextDependentUnit).UnitType;

                if (ifcUnit is IIfcSIUnit)
                {
                    IIfcSIUnit ifcSi = ifcUnit as IIfcSIUnit;
                    // The prefix is turned into an exponent here and back into a prefix at the
                    // end, so both kinds share one path.
                    siPrefixExponent = UnitInfoCollection.GetSiPrefixExponent(ifcSi.Prefix);
                    siNamedUnit = ifcSi.Name;
                    unitType = ifcSi.UnitType;
                }
                else if (ifcUnit is IIfcConversionBasedUnit)
                {
                    IIfcConversionBasedUnit ifcConverted = ifcUnit as IIfcConversionBasedUnit;
                    // GetDeepConvertionFactor fills both outputs. They are passed to the row
                    // separately, as prefix and factor, rather than multiplied.
                    GetDeepConvertionFactor(ifcConverted, out siPrefixExponent, out convertionFactor);
                    IIfcNamedUnit recentUnitComponent = ifcConverted;
                    // Walks down ConversionFactor.UnitComponent until it reaches an SI unit. It
                    // stops early at anything that is neither, such as a derived unit or a null
                    // component, in which case no SI name is recorded.
                    while (!(recentUnitComponent is IIfcSIUnit))
                    {
                        if (!(recentUnitComponent is IIfcConversionBasedUnit))
                            break;

                        recentUnitComponent = (recentUnitComponent as IIfcConversionBasedUnit).ConversionFactor.UnitComponent as IIfcNamedUnit;
                    }

                    if (recentUnitComponent is IIfcSIUnit)
                        siNamedUnit = (recentUnitComponent as IIfcSIUnit).Name;

                    unitType = ifcConverted.UnitType;
                }

                // The exponent maps back to a prefix only for standard SI powers. Example: -3
                // gives MILLI, 0 gives null (no prefix), and an exponent such as 4 also gives
                // null, which drops that power of ten from the row.
                UnitInfo result = new UnitInfo(UnitName.UserDefined, GetIfcSiPrefix(siPrefixExponent), convertionFactor, UnitCategory.UserDefined);
                result.IfcSiUnitName = siNamedUnit;
                result.IfcUnitCategory = unitType;
                return result;
            }
            /// <summary>
            /// Inverse of GetSiPrefixExponent for the sixteen listed exponents. Any other value,
            /// including 0, returns null.
            /// </summary>
            private static IfcSIPrefix? GetIfcSiPrefix(int siPrefixExponent)
            {
                switch (siPrefixExponent)
                {
                    case 18:
                        return IfcSIPrefix.EXA;
                    case 15:
                        return IfcSIPrefix.PETA;
                    case 12:
                        return IfcSIPrefix.TERA;
                    case 9:
                        return IfcSIPrefix.GIGA;
                    case 6:
                        return IfcSIPrefix.MEGA;
                    case 3:
                        return IfcSIPrefix.KILO;
                    case 2:
                        return IfcSIPrefix.HECTO;
                    case 1:
                        return IfcSIPrefix.DECA;
                    case -1:
                        return IfcSIPrefix.DECI;
                    case -2:
                        return IfcSIPrefix.CENTI;
                    case -3:
                        return IfcSIPrefix.MILLI;
                    case -6:
                        return IfcSIPrefix.MICRO;
                    case -9:
                        return IfcSIPrefix.NANO;
                    case -12:
                        return IfcSIPrefix.PICO;
                    case -15:
                        return IfcSIPrefix.FEMTO;
                    case -18:
                        return IfcSIPrefix.ATTO;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Combines the mantissa and the power of ten into one factor. Example: factor 25.4
            /// with power -3 gives 0.0254, which GetConvertionBasedUnit then matches to Inches for
            /// a LENGTHUNIT.
            /// </summary>
            private static double GetConvertionFactorToSi(IIfcUnit unit)
            {
                int powerOfTen = 0;
                double convertionFactor = 1.0;
                GetDeepConvertionFactor(unit, out powerOfTen, out convertionFactor);
                return convertionFactor * Math.Pow(10, powerOfTen);
            }

            /// <summary>
            /// Only named units carry a type. AREAUNIT gives 2, VOLUMEUNIT gives 3, and every other
            /// type or unit kind gives 1.
            /// </summary>
            private static int GetUnitDimension (IIfcUnit ifcUnit)
            {
                int unitDimension = 1;
                if (ifcUnit is IIfcNamedUnit)
                {
                    IIfcNamedUnit namedUnit = ifcUnit as IIfcNamedUnit;
                    if ((ifcUnit as IIfcNamedUnit).UnitType == IfcUnitEnum.AREAUNIT)
                        unitDimension = 2;
                    if (namedUnit.UnitType == IfcUnitEnum.VOLUMEUNIT)
                        unitDimension = 3;
                }
                return unitDimension;
            }

            #region Работа в Ifc
            private static UnitName? GetConvertionBasedUnit(string conversionBasedUnitName)
            {
                // Returns the first row whose IFC scheme name equals the given string exactly.
                // Only the rows given a last string argument in the table (inch, foot, yard, mile,
                // acre and the volume and mass rows) can match a real name.
                foreach (var item in Items)
                    if (item.Value.IfcSchemeUnitName == conversionBasedUnitName)
                        return item.Key;

                return null;
            }

            private static UnitName? GetConvertionBasedUnit(double conversionFactorToSiUnit, IfcUnitEnum siUnitCategory)
            {
                // The tolerance is 1% of the incoming factor. A factor of 0.3048 accepts table
                // values within ±0.003048, so Feet matches. The table factor is scaled by its SI
                // prefix and is per square or cubic metre for area and volume rows.
                var delta = conversionFactorToSiUnit * 0.01; // погрешность сравнения 1%
                
                foreach (var item in Items)
                {
                    UnitInfo unitInfo = item.Value;
                    // Ratio and Undefined rows have a null IfcUnitCategory, so they never match
                    // here. Linear rows are typed LENGTHUNIT, so an AREAUNIT or VOLUMEUNIT input
                    // can only match Areal or Volumetric rows.
                    var typeEquals = (unitInfo.IfcUnitCategory == siUnitCategory);
                    var factorEquals = (Math.Abs(unitInfo.ConvertionFactorToSiUnit * Math.Pow(10, unitInfo.SiPrefixExponent) - conversionFactorToSiUnit) < delta);

                    if (typeEquals && factorEquals)
                        return item.Key;
                }

                return null;
            }

            /// <summary>
            /// A null prefix returns 0, meaning a factor of 10⁰. Example: MILLI gives -3, so
            /// Millimeters scales its factor of 1.0 to 0.001 in GetConvertionBasedUnit.
            /// </summary>
            private static int GetSiPrefixExponent(IfcSIPrefix? siPrefix)
            {
                if (siPrefix != null)
                    switch (siPrefix)
                    {
                        case IfcSIPrefix.EXA:
                            return 18;
                        case IfcSIPrefix.PETA:
                            return 15;
                        case IfcSIPrefix.TERA:
                            return 12;
                        case IfcSIPrefix.GIGA:
                            return 9;
                        case IfcSIPrefix.MEGA:
                            return 6;
                        case IfcSIPrefix.KILO:
                            return 3;
                        case IfcSIPrefix.HECTO:
                            return 2;
                        case IfcSIPrefix.DECA:
                            return 1;
                        case IfcSIPrefix.DECI:
                            return -1;
                        case IfcSIPrefix.CENTI:
                            return -2;
                        case IfcSIPrefix.MILLI:
                            return -3;
                        case IfcSIPrefix.MICRO:
                            return -6;
                        case IfcSIPrefix.NANO:
                            return -9;
                        case IfcSIPrefix.PICO:
                            return -12;
                        case IfcSIPrefix.FEMTO:
                            return -15;
                        case IfcSIPrefix.ATTO:
                            return -18;
                        default:
                            break;
                    }
                return 0;
            }

            #endregion

            /// <summary>
            /// Converts an IFC unit type to this library's category. Types not listed, such as the
            /// many derived IFC unit types, throw NotImplementedException.
            /// </summary>
            internal static UnitCategory GetUnitCategory(IfcUnitEnum ifcUnitCategory)
            {
                switch (ifcUnitCategory)
                {
                    case IfcUnitEnum.AREAUNIT:
                        return UnitCategory.Areal;
                    case IfcUnitEnum.ELECTRICVOLTAGEUNIT:
                        return UnitCategory.Voltage;
                    case IfcUnitEnum.FREQUENCYUNIT:
                        return UnitCategory.Frequency;
                    case IfcUnitEnum.ILLUMINANCEUNIT:
                        return UnitCategory.Illuminance;
                    case IfcUnitEnum.LENGTHUNIT:
                        return UnitCategory.Linear;
                    case IfcUnitEnum.MASSUNIT:
                        return UnitCategory.Mass;
                    case IfcUnitEnum.PLANEANGLEUNIT:
                        return UnitCategory.Angular;
                    case IfcUnitEnum.POWERUNIT:
                        return UnitCategory.Power;
                    case IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT:
                        return UnitCategory.ThermodynamicTemperature;
                    case IfcUnitEnum.TIMEUNIT:
                        return UnitCategory.Time;
                    case IfcUnitEnum.USERDEFINED:
                        return UnitCategory.UserDefined;
                    case IfcUnitEnum.VOLUMEUNIT:
                        return UnitCategory.Volumetric;
                    default:
                        throw new NotImplementedException(string.Format("Поддержка категории единиц измерения {0} не реализована.", ifcUnitCategory.ToString()));
                }

            }
            /// <summary>
            /// Called by the six-argument private UnitInfo constructor. Ratio, Undefined and
            /// Monetary are not handled and would throw, and their rows are built with the
            /// four-argument constructor, which does not call this.
            /// </summary>
            internal static IfcUnitEnum GetUnitCategory(UnitCategory unitCategory)
            {
                switch (unitCategory)
                {
                    case UnitCategory.Linear:
                        return IfcUnitEnum.LENGTHUNIT;
                    case UnitCategory.Areal:
                        return IfcUnitEnum.AREAUNIT;
                    case UnitCategory.Volumetric:
                        return IfcUnitEnum.VOLUMEUNIT;
                    case UnitCategory.Angular:
                        return IfcUnitEnum.PLANEANGLEUNIT;
                    // Both angular categories map to PLANEANGLEUNIT, so the reverse mapping above
                    // returns Angular and never AngularDif.
                    case UnitCategory.AngularDif:
                        return IfcUnitEnum.PLANEANGLEUNIT;
                    case UnitCategory.ThermodynamicTemperature:
                        return IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT;
                    case UnitCategory.Power:
                        return IfcUnitEnum.POWERUNIT;
                    case UnitCategory.Illuminance:
                        return IfcUnitEnum.ILLUMINANCEUNIT;
                    case UnitCategory.Voltage:
                        return IfcUnitEnum.ELECTRICVOLTAGEUNIT;
                    case UnitCategory.Frequency:
                        return IfcUnitEnum.FREQUENCYUNIT;
                    case UnitCategory.Time:
                        return IfcUnitEnum.TIMEUNIT;
                    case UnitCategory.Mass:
                        return IfcUnitEnum.MASSUNIT;
                    case UnitCategory.UserDefined:
                        return IfcUnitEnum.USERDEFINED;
                    default:
                        throw new NotImplementedException(string.Format("Поддержка категории единиц измерения {0} не реализована.", unitCategory.ToString()));
                }
            }

            #region UnitInfo Item
            /// <summary>
            /// One table row, or a per-unit copy of one. Table rows leave Dimensionality at the int
            /// default of 0, since only the copy constructor and the four-argument constructor set
            /// it, and lookups always return copies.
            /// </summary>
            internal class UnitInfo
            {
                /// <summary>
                /// Used for rows displayed through Pelvira. Pelvira.Units.Name.Default is rejected,
                /// and LorreVanUnitString is cleared so GetUnitString takes the Pelvira path.
                /// LorreVanUnitCode stays unset, so these rows are not found by code string.
                /// </summary>
                internal UnitInfo(
                UnitName unitName,
                IfcSIPrefix? siPrefix,
                double convertionFactorToSi,
                IfcSIUnitName ifcSiUnitName,
                UnitCategory lorreVanCategory,
                Pelvira.Units.Name mcUnitName,
                string ifcSchemeUnitName = null)
                    : this(unitName, siPrefix, convertionFactorToSi, ifcSiUnitName, lorreVanCategory, ifcSchemeUnitName)
                {
                    if (mcUnitName == Pelvira.Units.Name.Default)
                        throw new ArgumentOutOfRangeException("mcUnitName", "Не допустимо передавать Multicad.Units.Name.Default.");

                    this.McUnitName = mcUnitName;
                    this.LorreVanUnitString = null;
                }
                /// <summary>
                /// Used for rows with their own display string and code. McUnitName is cleared so
                /// GetUnitString returns LorreVanUnitString.
                /// </summary>
                internal UnitInfo(
                    UnitName unitName,
                    IfcSIPrefix? siPrefix,
                    double convertionFactorToSi,
                    IfcSIUnitName ifcSiUnitName,
                    UnitCategory lorreVanCategory,
                    string lorreVanUnitString,
                    string lorreVanCode,
                    string ifcSchemeUnitName = null)
                    : this (unitName, siPrefix, convertionFactorToSi, ifcSiUnitName, lorreVanCategory, ifcSchemeUnitName)
                {
                    this.LorreVanUnitString = lorreVanUnitString;
                    this.LorreVanUnitCode = lorreVanCode;
                    this.McUnitName = null;
                }

                /// <summary>
                /// Shared core of the two public row constructors. The IFC unit type is derived
                /// from the category here, so a category without an IFC mapping fails when its row
                /// is built.
                /// </summary>
                private UnitInfo(
                    UnitName unitName,
                    IfcSIPrefix? siPrefix,
                    double convertionFactorToSi,
                    IfcSIUnitName ifcSiUnitName,
                    UnitCategory lorreVanCategory,
                    string ifcSchemeUnitName = null)
                {
                    this.LorreVanUnitName = unitName;
                    this.IfcSiPrefix = siPrefix;
                    this.ConvertionFactorToSiUnit = convertionFactorToSi;
                    this.IfcSiUnitName = ifcSiUnitName;
                    this.IfcUnitCategory = UnitInfoCollection.GetUnitCategory(lorreVanCategory);
                    this.IfcSchemeUnitName = ifcSchemeUnitName;
                    this.LorreVanUnitCategory = lorreVanCategory;
                }
                /// <summary>
                /// For units with no SI name or IFC type, such as Ratio, Undefined, Monetary and
                /// units read as UserDefined. IfcSiUnitName and IfcUnitCategory stay null until a
                /// caller sets them.
                /// </summary>
                internal UnitInfo(
                    UnitName unitName,
                    IfcSIPrefix? siPrefix,
                    double convertionFactorToSi,
                    UnitCategory lorreVanUnitCategory)
                {
                    this.LorreVanUnitName = unitName;
                    this.IfcSiPrefix = siPrefix;
                    this.ConvertionFactorToSiUnit = convertionFactorToSi;
                    this.LorreVanUnitCategory = lorreVanUnitCategory;
                    this.Dimensionality = 1;
                }
                /// <summary>
                /// This copies a row with a new dimensionality. A request of 1 is raised to 2 for
                /// Areal and 3 for Volumetric rows, so an area unit never reports as
                /// one-dimensional. SiRelativeShift is copied as well.
                /// </summary>
                internal UnitInfo(UnitInfo unitInfo, int dimensionality)
                {
                    this.LorreVanUnitCategory = unitInfo.LorreVanUnitCategory;
                    this.LorreVanUnitCode = unitInfo.LorreVanUnitCode;
                    this.LorreVanUnitName = unitInfo.LorreVanUnitName;
                    this.ConvertionFactorToSiUnit = unitInfo.ConvertionFactorToSiUnit;
                    this.IfcSchemeUnitName = unitInfo.IfcSchemeUnitName;
                    this.IfcSiUnitName = unitInfo.IfcSiUnitName;
                    this.IfcUnitCategory = unitInfo.IfcUnitCategory;
                    this.McUnitName = unitInfo.McUnitName;
                    this.LorreVanUnitString = unitInfo.LorreVanUnitString;
                    this.IfcSiPrefix = unitInfo.IfcSiPrefix;
                    this.SiRelativeShift = unitInfo.SiRelativeShift;
                    // A Linear row keeps the requested value as given, so Meters with 3 stays 3.
                    // For other categories, any value other than 1 is stored unchanged, because
                    // the upper lookup already rejects those.
                    if (dimensionality == 1)
                        switch (this.LorreVanUnitCategory)
                        {
                            case UnitCategory.Areal:
                                this.Dimensionality = 2;
                                break;
                            case UnitCategory.Volumetric:
                                this.Dimensionality = 3;
                                break;
                            default:
                                this.Dimensionality = 1;
                                break;
                        }
                    else
                        this.Dimensionality = dimensionality;
                }

                /// <summary>
                /// Additive offset from the unit to its SI value. It is 0 for every row except
                /// CelsiusDegree, which uses 273.15.
                /// </summary>
                internal double SiRelativeShift { get; set; }

                internal int Dimensionality { get; private set; }

                internal IfcSIPrefix? IfcSiPrefix { get; private set; }

                /// <summary>
                /// Computed from the prefix on every read. Example: KILO gives 3, and no prefix
                /// gives 0.
                /// </summary>
                internal int SiPrefixExponent { get { return UnitInfoCollection.GetSiPrefixExponent(this.IfcSiPrefix); } }

                internal UnitName LorreVanUnitName { get; private set; }

                internal UnitCategory LorreVanUnitCategory { get; private set; }

                public string LorreVanUnitCode { get; internal set; }

                public string LorreVanUnitString { get; internal set; }

                internal double ConvertionFactorToSiUnit { get; private set; }

                internal Pelvira.Units.Name? McUnitName { get; private set; }

                public IfcSIUnitName? IfcSiUnitName { get; internal set; }

                public IfcUnitEnum? IfcUnitCategory { get; internal set; }

                internal string IfcSchemeUnitName { get; private set; }

                /// <summary>
                /// Uses Pelvira's string when a Pelvira name is set. Otherwise it returns
                /// LorreVanUnitString, which is null for rows that set neither.
                /// </summary>
                public string GetUnitString()
                {
                    if (this.McUnitName != null)
                        return Pelvira.Units.UnitUtils.GetUnitString(GetMcCategory(), McUnitName.Value);
                    else
                        return this.LorreVanUnitString;
                }

                /// <summary>
                /// Categories without a Pelvira counterpart throw InvalidOperationException.
                /// Undefined maps to -1 cast to the enum, which is not a declared member. A Linear
                /// row with dimensionality 0, as held by a table row, also throws here.
                /// </summary>
                private Pelvira.Units.MeasureCategory GetMcCategory()
                {
                    Pelvira.Units.MeasureCategory result;
                    switch (this.LorreVanUnitCategory)
                    {
                        case UnitCategory.Linear:
                            switch (this.Dimensionality)
                            {
                                case 1:
                                    result = Pelvira.Units.MeasureCategory.Length;
                                    break;
                                case 2:
                                    result = Pelvira.Units.MeasureCategory.Area;
                                    break;
                                case 3:
                                    result = Pelvira.Units.MeasureCategory.Volume;
                                    break;
                                default:
                                    throw new System.InvalidOperationException("Для единицы измерения размеров размерность должна быть от 1 до 3.");
                            }
                            break;

                        case UnitCategory.Areal:
                            result = Pelvira.Units.MeasureCategory.Area;
                            break;
                        case UnitCategory.Volumetric:
                            result = Pelvira.Units.MeasureCategory.Volume;
                            break;
                        case UnitCategory.Angular:
                            result = Pelvira.Units.MeasureCategory.Angle;
                            break;
                        case UnitCategory.AngularDif:
                            result = Pelvira.Units.MeasureCategory.AngleSlope;
                            break;
                        case UnitCategory.Undefined:
                            result = (Pelvira.Units.MeasureCategory)(-1);
                            break;

                        default:
                            throw new System.InvalidOperationException("Для единицы измерения McUnit допустимы только линейные, площадные, объемные и угловые категории.");
                    }
                    return result;
                }
            }
            #endregion
        }
        #endregion
    }
}
