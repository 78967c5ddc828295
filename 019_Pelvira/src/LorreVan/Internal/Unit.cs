/*
 * Describes a measurement unit for the model and links it to IFC 2x3 unit entities through a
 * static lookup table. Each Unit holds one UnitInfo record, which it gets from the nested
 * UnitInfoCollection in one of three ways: by UnitName and dimensionality, by a text string, or by
 * reading an existing IfcUnit. The Unit properties read straight through to that record. The
 * matching IFC entity is built lazily on first access to Native, and a project default unit with
 * the same name, category and dimensionality is reused when there is one. UnitInfoCollection fills
 * and checks its table in its static constructor. It then maps between UnitName, IFC SI names and
 * prefixes, conversion-based units, and the Name and MeasureCategory enums used for display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc2x3.MeasureResource;
using Pelvira.Units;
using Xbim.Common;

namespace LorreVan.Internal
{
    public partial class Unit : Root
    {
        #region Поля, свойства, конструкторы  
        /// <summary>
        /// Holds all of the unit's data. It is set once by whichever constructor runs, and the
        /// properties below only read through to it, so two Units built from the same table entry
        /// still have separate records.
        /// </summary>
        internal UnitInfoCollection.UnitInfo m_UnitInfo;
        /// <summary>
        /// For IFC units that the table cannot classify, both UnitName and UnitCategory read
        /// UserDefined, and Dimensionality reads 0.
        /// </summary>
        public UnitName UnitName { get { return m_UnitInfo.LorreVanUnitName; } }
        public UnitCategory UnitCategory { get { return m_UnitInfo.LorreVanUnitCategory; } }
        /// <summary>
        /// Размерность единицы измерения. Допустимы значения: 1,2,3.
        /// </summary>
        internal int Dimensionality { get { return m_UnitInfo.Dimensionality; } }
        /// <summary>
        /// Степень приставки SI. 
        /// Например,если приставка = IfcSIPrefix.MILLI, то SiPrefixExponent = -3.
        /// Это необходимо для сравнения единиц информации при наличии приставок с разной степенью.
        /// </summary>
        internal int SiPrefixExponent { get { return m_UnitInfo.SiPrefixExponent; } }
        /// <summary>
        /// Возвращает коэффициент преобразования единицы измерения к евристической 
        /// единице измерения из категории Unit.UnitInfoCollection.UnitInfo.ConvertationCategory.
        /// </summary>
        internal double ConvertionFactorToSiUnit
        {
            // The result does not include the SI prefix. Millimeters yields 1 here and -3 from
            // SiPrefixExponent, and Angstroms yields 0.1 with exponent -9; the two values together
            // give the full factor.
            get
            {

                // Area and volume units store their factor against the square or cubic metre, so
                // the root turns it into a per-length factor. For example, Litre stores 0.001 and
                // yields 0.1, and Acre stores 4046.86 and yields about 63.6. Linear units with
                // dimensionality 2 or 3 keep METRE as their SI name, so they are returned
                // unchanged.
                if ((m_UnitInfo.IfcSiUnitName != null) &&
                    ((IfcSIUnitName)(m_UnitInfo.IfcSiUnitName) == IfcSIUnitName.CUBIC_METRE))
                    return Math.Pow(m_UnitInfo.ConvertionFactorToSiUnit, 1.0 / 3.0);
                if ((m_UnitInfo.IfcSiUnitName != null) &&
                    ((IfcSIUnitName)(m_UnitInfo.IfcSiUnitName) == IfcSIUnitName.SQUARE_METRE))
                    return Math.Pow(m_UnitInfo.ConvertionFactorToSiUnit, 1.0 / 2.0);
                else
                    return m_UnitInfo.ConvertionFactorToSiUnit;
            }
        }
        /// <summary>
        /// Builds or borrows the IFC entity on first read, and later reads return the cached
        /// object. The as cast gives null if the cached object is not an IfcUnit.
        /// </summary>
        internal IfcUnit Native
        {
            get
            {
                if (m_NativeIfcObject == null)
                    InitNative();
                return m_NativeIfcObject as IfcUnit;
            }
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Wraps an IFC unit that is already in the model. Name, category and dimensionality follow
        /// however UnitInfoCollection classifies that entity.
        /// </summary>
        internal Unit(Model model, IfcUnit ifc)
            : base(model, ifc) 
        {
            m_UnitInfo = UnitInfoCollection.GetUnitInfo(ifc);
        }
        /// <summary>
        /// Builds a unit from text, and the lookup throws ArgumentOutOfRangeException when the text
        /// matches neither a default measure name nor a stored unit code. No IFC object is passed
        /// to the base.
        /// </summary>
        internal Unit(Model model, string unitName)
            : base(model) 
        {
            m_UnitInfo = UnitInfoCollection.GetUnitInfo(unitName);
        }
        /// <summary>
        /// Dimensionality other than 1 is accepted only for Linear units, and then only from 1 to
        /// 3; any other combination makes the lookup throw.
        /// </summary>
        public Unit(Model model, UnitName unitName, int dimensionality = 1 )
            : base(model)
        {
            m_UnitInfo = UnitInfoCollection.GetUnitInfo(unitName, dimensionality);
        }
        #endregion

        #region Методы
        /// <summary>
        /// Reuses the IFC object of a project default unit with the same name, category and dimensionality. Only
        /// when there is none does it create a new one inside an object change. The result is
        /// cached in m_NativeIfcObject, so this runs once per instance.
        /// </summary>
        private void InitNative()
        {
            // The match is on UnitName, UnitCategory and Dimensionality together, so Meters with
            // dimensionality 2 and Meters with dimensionality 1 are different defaults.
            // FirstOrDefault gives null when none match.
            Unit defaultNamedUnit = Model.Project.DefaultUnits.FirstOrDefault(a => a.UnitName == UnitName && a.UnitCategory == UnitCategory && a.Dimensionality == Dimensionality);
           
            IfcUnit ifcNamedUnit = null;
            // With no matching default, a new IFC entity is made between StartObjectChange and
            // FinishObjectChange. If creation throws, CancelObjectChange runs before the rethrow,
            // and the finally block still calls FinishObjectChange after that.
            if (defaultNamedUnit == null)
            {
                try
                {
                    StartObjectChange("Creating IfcUnit");
                    ifcNamedUnit = CreateIfcUnit();
                }
                catch (Exception)
                {
                    CancelObjectChange();
                    // A bare throw rethrows the same exception object and keeps its original stack
                    // trace.
                    throw;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
            else
                ifcNamedUnit = defaultNamedUnit.Native;
            
            // A borrowed entity is stored by reference, so this unit and the project default share
            // one IFC object. Reading the default's Native may first run that unit's own
            // InitNative.
            m_NativeIfcObject = ifcNamedUnit;
        }
        /// <summary>
        /// Creates a new IfcDimensionalExponents in the model passed in, which need not be this
        /// unit's Model. It then copies the seven base exponents one by one from the xbim value.
        /// </summary>
        private IfcDimensionalExponents Convert(Model model, XbimDimensionalExponents xbimDimExps)
        {
            IfcDimensionalExponents ifcDimExps = model.New<IfcDimensionalExponents>();
            ifcDimExps.AmountOfSubstanceExponent = xbimDimExps.AmountOfSubstanceExponent;
            ifcDimExps.ElectricCurrentExponent = xbimDimExps.ElectricCurrentExponent;
            ifcDimExps.LengthExponent = xbimDimExps.LengthExponent;
            ifcDimExps.LuminousIntensityExponent = xbimDimExps.LuminousIntensityExponent;
            ifcDimExps.MassExponent = xbimDimExps.MassExponent;
            ifcDimExps.ThermodynamicTemperatureExponent = xbimDimExps.ThermodynamicTemperatureExponent;
            ifcDimExps.TimeExponent = xbimDimExps.TimeExponent;
            return ifcDimExps;
        }
        /// <summary>
        /// Picks the IfcUnitEnum for a new named unit from UnitName alone. The exception is the
        /// length names, where Dimensionality chooses between LENGTHUNIT, AREAUNIT and VOLUMEUNIT.
        /// </summary>
        private IfcUnitEnum GetIfcNamedUnitType()
        {
            switch (UnitName)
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
                    // Example: Feet with dimensionality 2 gives AREAUNIT, and Meters with
                    // dimensionality 3 gives VOLUMEUNIT. Any value outside 1 to 3 throws
                    // InvalidOperationException.
                    switch (this.Dimensionality)
                    {
                        case 1:
                            return IfcUnitEnum.LENGTHUNIT;
                        case 2:
                            return IfcUnitEnum.AREAUNIT;
                        case 3:
                            return IfcUnitEnum.VOLUMEUNIT;
                        default:
                            throw new InvalidOperationException("Недопустимая размерность единицы измерения.");
                    }
                // These names are volumes in their own right, so dimensionality is not consulted,
                // and a Litre is VOLUMEUNIT even with Dimensionality 3.
                case UnitName.Litre:
                case UnitName.UKPint:
                case UnitName.USPint:
                case UnitName.UKGallon:
                case UnitName.USGallon:
                    return IfcUnitEnum.VOLUMEUNIT;
                case UnitName.Acre:
                    return IfcUnitEnum.AREAUNIT;
                case UnitName.Radians:
                case UnitName.Degrees:
                case UnitName.Minutes:
                case UnitName.Seconds:
                case UnitName.Gradians:
                    return IfcUnitEnum.PLANEANGLEUNIT;
                case UnitName.CelsiusDegree:
                    return IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT;
                case UnitName.Watt:
                case UnitName.KiloWatt:
                    return IfcUnitEnum.POWERUNIT;
                case UnitName.Lux:
                    return IfcUnitEnum.ILLUMINANCEUNIT;
                case UnitName.Volt:
                    return IfcUnitEnum.ELECTRICVOLTAGEUNIT;
                case UnitName.Hertz:
                case UnitName.RotationsPerSecond:
                    return IfcUnitEnum.FREQUENCYUNIT;
                case UnitName.TimeSecond:
                    return IfcUnitEnum.TIMEUNIT;
                // These three names are not told apart in the result, so an IFC unit created for
                // any of them carries the same unit type.
                case UnitName.Undefined:
                case UnitName.Ratio:
                case UnitName.UserDefined:
                    return IfcUnitEnum.USERDEFINED;
                case UnitName.Kilogram:
                case UnitName.Gram:
                case UnitName.Ounce:
                case UnitName.Pound:
                    return IfcUnitEnum.MASSUNIT;
                // Any UnitName not listed above, Monetary among them, ends here and throws. The
                // reported parameter name is "name", although the value tested is the UnitName
                // property.
                default:
                    throw new ArgumentOutOfRangeException("name", string.Format("Единица измерения {0} не поддерживается.", UnitName.ToString()));
            }
        }
        /// <summary>
        /// Prefers the shared display string from UnitUtils when both UnitName and UnitCategory
        /// parse into the display enums. Otherwise it falls back to fixed abbreviations, and a name
        /// with no fallback case returns an empty string, not null.
        /// </summary>
        public override string ToString()
        {
            string toString = "";
            Name mcName;
            MeasureCategory mcCategory;
            // Both parses must succeed. If a UnitName has no Name member of the same spelling, or
            // a category has no MeasureCategory member, the fallback is used even though the other
            // one parsed.
            if (TryGetMcName(this.UnitName, out mcName) &&
                TryGetMcCategory(this.UnitCategory, out mcCategory))
                toString = UnitUtils.GetUnitString(mcCategory, mcName, false);
            else
            {
                // Names that have no case here, such as Undefined or UserDefined, keep the empty
                // string when they reach the fallback.
                switch (this.UnitName)
                {
                    // These texts repeat the LorreVanUnitString values from the table entries.
                    // Litre is the exception: its entry is built with a Name and stores no string.
                    // Changing a text in one place does not change the other.
                    case UnitName.CelsiusDegree:
                        toString = "°C";
                        break;
                    case UnitName.Watt:
                        toString = "Вт";
                        break;
                    case UnitName.KiloWatt:
                        toString = "КВт";
                        break;
                    case UnitName.Lux:
                        toString = "лк";
                        break;
                    case UnitName.Volt:
                        toString = "В";
                        break;
                    case UnitName.Hertz:
                        toString = "Гц";
                        break;
                    case UnitName.RotationsPerSecond:
                        toString = "об/с";
                        break;
                    case UnitName.TimeSecond:
                        toString = "с";
                        break;
                    case UnitName.Ratio:
                        toString = "о.е.";
                        break;
                    case UnitName.Gram:
                        toString = "г";
                        break;
                    case UnitName.Kilogram:
                        toString = "кг";
                        break;
                    case UnitName.Acre:
                        toString = "акр";
                        break;
                    case UnitName.Litre:
                        toString = "л";
                        break;
                    case UnitName.UKPint:
                        toString = "брит.пинта";
                        break;
                    case UnitName.USPint:
                        toString = "амер.пинта";
                        break;
                    case UnitName.UKGallon:
                        toString = "брит.галлон";
                        break;
                    case UnitName.USGallon:
                        toString = "амер.галлон";
                        break;

                    case UnitName.Ounce:
                        toString = "oz at";
                        break;
                    case UnitName.Pound:
                        toString = "фунт";
                        break;
                    default:
                        break;
                }
            }
            return toString;
        }
        /// <summary>
        /// Translates by enum member name, so it succeeds only when MeasureCategory has a member
        /// spelled exactly like the UnitCategory value; the generic Enum.TryParse overload used
        /// here is case-sensitive. A parsed Default is narrowed by this unit's Dimensionality: 2
        /// gives Areal, 3 gives Volumetric, and anything else stays Default.
        /// </summary>
        internal bool TryGetMcCategory(UnitCategory category, out MeasureCategory mcCategory)
        {
            if (Enum.TryParse(category.ToString(), out mcCategory))
            {
                if (mcCategory == MeasureCategory.Default)
                {
                    if (this.Dimensionality == 2)
                        mcCategory = MeasureCategory.Areal;
                    else if (this.Dimensionality == 3)
                        mcCategory = MeasureCategory.Volumetric;
                }
                return true;
            }
            else
            {
                // On failure the out value is UserDefined and the method returns false, and
                // ToString then does not use the value.
                mcCategory = MeasureCategory.UserDefined;
                return false;
            }
        }
        /// <summary>
        /// Translates UnitName into Name by member name, with no dimensionality adjustment. On
        /// failure the out value is Name.Line and the method returns false.
        /// </summary>
        internal static bool TryGetMcName(UnitName name, out Name mcName)
        {
            if (Enum.TryParse(name.ToString(), out mcName))
            {
                return true;
            }
            else
            {
                mcName = Name.Line;
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Returns false if either the name or the category is Undefined. The Undefined table entry
        /// has both set to Undefined, while user-defined IFC units read UserDefined for both and so
        /// count as defined.
        /// </summary>
        public bool IsDefined { get { return this.UnitName != UnitName.Undefined && this.UnitCategory != UnitCategory.Undefined; } }

        #region

        /// <summary>
        /// A static registry of every known unit, keyed by UnitName, together with the conversions
        /// between table records and IFC entities. The table is filled once and only read
        /// afterwards, and every GetUnitInfo overload hands out a new UnitInfo, never a stored one.
        /// </summary>
        internal static class UnitInfoCollection
        {
            #region Поля, конструкторы, свойства
            /// <summary>
            /// Filled only by the static constructor. GetUnitName and both getConvertionBasedUnit
            /// searches walk it in enumeration order and stop at the first match.
            /// </summary>
            private static Dictionary<UnitName, UnitInfo> Items;
            #endregion

            #region Методы
            /// <summary>
            /// Checks dimensionality against the stored category before copying. Meters with 3
            /// gives a copy with Dimensionality 3, Acre with the default 1 gives 2 through its
            /// Areal category, and Degrees with 2 throws.
            /// </summary>
            public static UnitInfo GetUnitInfo(UnitName unitName, int dimensionality = 1)
            {
                // The indexer is used, so a name with no entry, such as UserDefined or Monetary,
                // throws KeyNotFoundException before any range check runs.
                UnitInfo unitInfoFromTable = Items[unitName];

                if (unitInfoFromTable.LorreVanUnitCategory != UnitCategory.Linear && dimensionality != 1)
                    throw new ArgumentOutOfRangeException("dimensionality", String.Format("Размерности не равные 1 допустимы только для единиц измерения длины. unitName = {0}.", unitName.ToString()));

                if (unitInfoFromTable.LorreVanUnitCategory == UnitCategory.Linear)
                    if (dimensionality < 1 || dimensionality > 3)
                        throw new ArgumentOutOfRangeException("dimensionality", String.Format("Для единиц измерения длины допустимы размерности от 1 до 3. dimensionality = {0}.", dimensionality.ToString()));
                
                UnitInfo unitInfo;
                    // Returns a copy, so the caller can change LorreVanUnitString or other
                    // settable members without affecting the shared table.
                    unitInfo = new UnitInfo(Items[unitName], dimensionality);
                return unitInfo;
            }
            /// <param name="unitName">Строка, из формата которой получается данные</param>
            public static UnitInfo GetUnitInfo(string unitName)
            {
                // First tries the MultiCAD default unit name. The parsed measure category supplies
                // the dimensionality (Areal is 2, Volumetric is 3, anything else is 1). Next it
                // tries an exact match on LorreVanUnitCode, and if both fail it throws.
                Name parsedUnitName;
                UnitInfo unitInfoFromTable = null;
                int dimensionality = 1;
                MeasureCategory parsedUnitCategory;
                // If this parse succeeds but no entry carries the parsed Name, the method throws
                // at once and never tries the code lookup below.
                if (UnitUtils.FindMeasureUnitByDefaultName(unitName, out parsedUnitCategory, out parsedUnitName))
                {
                    // Several entries may share a Name; Litre reuses Name.Decimeters. First then
                    // takes whichever of them the dictionary enumerates first.
                    var findedUnits = from a in Items where a.Value.McName.HasValue && a.Value.McName.Value == parsedUnitName select a;
                    if (findedUnits.Count() > 0)
                    {
                        unitInfoFromTable = findedUnits.First().Value;
                        switch (parsedUnitCategory)
                        {
                            case MeasureCategory.Default:
                                dimensionality = 1;
                                break;
                            case MeasureCategory.Areal:
                                dimensionality = 2;
                                break;
                            case MeasureCategory.Volumetric:
                                dimensionality = 3;
                                break;
                            default:
                                dimensionality = 1;
                                break;
                        }
                    }
                    else
                        throw new ArgumentOutOfRangeException("unitName", String.Format("В БД единиц измерения нет записи для Mc-единицы измерения {0}.", parsedUnitName.ToString()));
                }
                
                if (unitInfoFromTable == null)
                {
                    // Code matching uses exact, case-sensitive string equality. Entries built from
                    // a Name never set LorreVanUnitCode, so this lookup can find only string-built
                    // entries and Ratio ("o.e."). For example, "gal uk" finds UKGallon but "gal
                    // UK" does not.
                    var unitsByCode = Items.Where(a => a.Value.LorreVanUnitCode == unitName);
                    if (unitsByCode.Count() > 0)
                    {
                        unitInfoFromTable = unitsByCode.First().Value;
                        // The value passed is 1, but the copy constructor still raises an Areal or
                        // Volumetric entry to 2 or 3. So "acre", when it reaches this lookup,
                        // yields dimensionality 2.
                        dimensionality = 1;
                    }
                }
                if (unitInfoFromTable == null)
                    throw new ArgumentOutOfRangeException("unitString", String.Format("Недопустимый формат строки для создания единицы измерения: {0}", unitName));
                
                UnitInfo unitInfo = new UnitInfo(unitInfoFromTable, dimensionality);
                
                return unitInfo;
                
            }
            /// <summary>
            /// Создает объект UnitInfo с данными, извлеченными из IfcUnit.
            /// Функция должна порождать такой инфо, который, по возможности, делает адекватным проект при интеграции.
            /// Тип измерения извлекается из объекта IfcSIUnit.
            /// </summary>
            public static UnitInfo GetUnitInfo(IfcUnit unit)
            {
                // Three outcomes follow from the classified name: a currency record built on the
                // spot, a copy of the matching table entry, or a record assembled from the IFC
                // data when nothing in the table matched.
                UnitName unitName = GetUnitName(unit);
                if (unitName == UnitName.Monetary)
                {
                    // Monetary has no table entry, so its record is built here with no SI name or
                    // IFC category. Wrapping it in the copy constructor sets Dimensionality to 1.
                    UnitInfo info = new UnitInfo(new UnitInfo(unitName, default(IfcSIPrefix), 1, UnitCategory.Monetary), 1);
                    // The cast cannot give null here, because GetUnitName returns Monetary only
                    // for an IfcMonetaryUnit. Both the display string and the code become the
                    // currency's text.
                    info.LorreVanUnitString = (unit as IfcMonetaryUnit).Currency.ToString();
                    info.LorreVanUnitCode = (unit as IfcMonetaryUnit).Currency.ToString();
                    return info;
                }
                else if (unitName != UnitName.UserDefined)
                {
                    // Dimensionality comes from the IFC unit type, not from the table. An
                    // IfcSIUnit of SQUARE_METRE with AREAUNIT is classified by its METRE name and
                    // copied with dimensionality 2.
                    UnitInfo unitInfo = new UnitInfo(Items[unitName], GetUnitDimension(unit));
                    return unitInfo;
                }

                // Only UserDefined reaches this point, meaning the table had no entry for this IFC
                // unit.
                return GetUserDefinedUnitInfo(unit);
            }
            /// <summary>
            /// Each UnitName except UserDefined and Monetary must have exactly one entry whose
            /// LorreVanUnitName equals its key. ValidateUnitInfoTable enforces this at type
            /// initialisation, so a bad entry makes every later use of the class fail with
            /// TypeInitializationException.
            /// </summary>
            static UnitInfoCollection()
            {
                // Factors are relative to the IFC SI unit named in the same entry and leave out
                // the prefix. Millimeters is 1 with MILLI, Angstroms is 0.1 with NANO (0.1 × 10^-9
                // m), Ounce is 28.35 grams and Litre is 0.001 cubic metres.
                Items = new Dictionary<UnitName, UnitInfo>();


                Items.Add(UnitName.Angstroms, new UnitInfo(UnitName.Angstroms, IfcSIPrefix.NANO, 0.1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Angstroms));
                Items.Add(UnitName.Nanometers, new UnitInfo(UnitName.Nanometers, IfcSIPrefix.NANO, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Nanometers));
                Items.Add(UnitName.Microns, new UnitInfo(UnitName.Microns, IfcSIPrefix.MICRO, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Microns));
                
                Items.Add(UnitName.Millimeters, new UnitInfo(UnitName.Millimeters, IfcSIPrefix.MILLI, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Millimeters));
                Items.Add(UnitName.Centimeters, new UnitInfo(UnitName.Centimeters, IfcSIPrefix.CENTI, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Centimeters));
                Items.Add(UnitName.Decimeters, new UnitInfo(UnitName.Decimeters, IfcSIPrefix.DECI, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Decimeters));
                Items.Add(UnitName.Meters, new UnitInfo(UnitName.Meters, null, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Meters));
                Items.Add(UnitName.Dekameters, new UnitInfo(UnitName.Dekameters, IfcSIPrefix.DECA, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Dekameters));
                Items.Add(UnitName.Hectometers, new UnitInfo(UnitName.Hectometers, IfcSIPrefix.HECTO, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Hectometers));
                Items.Add(UnitName.Kilometers, new UnitInfo(UnitName.Kilometers, IfcSIPrefix.KILO, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Kilometers));
                Items.Add(UnitName.Gigameters, new UnitInfo(UnitName.Gigameters, IfcSIPrefix.GIGA, 1, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Gigameters));

                // Imperial and astronomical lengths carry no prefix, so the factor alone is metres
                // per unit; for example, Inches is 0.0254 and Microinches is 0.0254 × 10^-6.
                Items.Add(UnitName.Microinches, new UnitInfo(UnitName.Microinches, null, 0.0254 * (Math.Pow(10,-6)), IfcSIUnitName.METRE, UnitCategory.Linear, Name.MicroInches));
                Items.Add(UnitName.Mils, new UnitInfo(UnitName.Mils, null, 0.0254 * (Math.Pow(10, -3)), IfcSIUnitName.METRE, UnitCategory.Linear, Name.Mils));
                // The final string argument is the IFC conversion-based unit name that
                // getConvertionBasedUnit compares against. Here "inch" lets an IFC conversion unit
                // named inch resolve to Inches.
                Items.Add(UnitName.Inches, new UnitInfo(UnitName.Inches, null, 0.0254, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Inches, "inch"));
                Items.Add(UnitName.Feet, new UnitInfo(UnitName.Feet, null, 0.3048, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Foots, "foot"));
                Items.Add(UnitName.Yards, new UnitInfo(UnitName.Yards, null, 0.914, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Yards, "yard"));
                Items.Add(UnitName.Miles, new UnitInfo(UnitName.Miles, null, 1609, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Miles, "mile"));
                Items.Add(UnitName.Astronomical, new UnitInfo(UnitName.Astronomical, null, 1.49597871e+11, IfcSIUnitName.METRE, UnitCategory.Linear, Name.Astronomical));
                Items.Add(UnitName.LightYears, new UnitInfo(UnitName.LightYears, null, 9.4607 * (Math.Pow(10, 15)), IfcSIUnitName.METRE, UnitCategory.Linear, Name.LightYears));
                Items.Add(UnitName.Parsecs, new UnitInfo(UnitName.Parsecs, null, 3.0857 * (Math.Pow(10, 16)), IfcSIUnitName.METRE, UnitCategory.Linear, Name.Parsecs));

                // Radians is the base for angles, and Degrees, Minutes, Seconds and Gradians store
                // their size in radians.
                Items.Add(UnitName.Radians, new UnitInfo(UnitName.Radians, null, 1, IfcSIUnitName.RADIAN, UnitCategory.Angular, Name.Radians));
                Items.Add(UnitName.Degrees, new UnitInfo(UnitName.Degrees, null, 0.017453292519943295, IfcSIUnitName.RADIAN, UnitCategory.Angular, Name.Degrees));
                Items.Add(UnitName.Minutes, new UnitInfo(UnitName.Minutes, null, 0.0002908882086657216, IfcSIUnitName.RADIAN, UnitCategory.Angular, Name.Minutes));
                Items.Add(UnitName.Seconds, new UnitInfo(UnitName.Seconds, null, 4.84813681109536e-06, IfcSIUnitName.RADIAN, UnitCategory.Angular, Name.Seconds));
                Items.Add(UnitName.Gradians, new UnitInfo(UnitName.Gradians, null, 0.015707963267948967, IfcSIUnitName.RADIAN, UnitCategory.Angular, Name.Gradians));

                // Acre is built with the string constructor, giving display text "акр", code
                // "acre" and IFC name "acre". Its factor is in square metres.
                Items.Add(UnitName.Acre, new UnitInfo(UnitName.Acre, null, 4046.86, IfcSIUnitName.SQUARE_METRE, UnitCategory.Areal, "акр", "acre", "acre"));

                // Litre is the only volume built with a Name, reusing Name.Decimeters. Its display
                // text therefore comes from UnitUtils, and its code stays null.
                Items.Add(UnitName.Litre, new UnitInfo(UnitName.Litre, null, 0.001, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, Name.Decimeters, "litre"));
                Items.Add(UnitName.UKPint, new UnitInfo(UnitName.UKPint, null, 0.000568, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "брит.пинта","pt UK","pint UK"));
                Items.Add(UnitName.USPint, new UnitInfo(UnitName.USPint, null, 0.000473, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "амер.пинта","pt US","pint US"));
                Items.Add(UnitName.UKGallon, new UnitInfo(UnitName.UKGallon, null, 0.004546, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "брит.галлон","gal uk","gallon UK"));
                Items.Add(UnitName.USGallon, new UnitInfo(UnitName.USGallon, null, 0.003785, IfcSIUnitName.CUBIC_METRE, UnitCategory.Volumetric, "амер.галлон","gal us","gallon US"));

                Items.Add(UnitName.Kelvin, new UnitInfo(UnitName.Kelvin, null, 1, IfcSIUnitName.KELVIN, UnitCategory.ThermodynamicTemperature, "K", "K"));
                // Celsius shares factor 1 with Kelvin and adds SiRelativeShift 273.15, set on the
                // object before it is stored. The copy constructor carries the shift into every
                // record handed out.
                UnitInfo temperature = new UnitInfo(UnitName.CelsiusDegree, null, 1, IfcSIUnitName.DEGREE_CELSIUS, UnitCategory.ThermodynamicTemperature, "°C", "°C");
                temperature.SiRelativeShift = 273.15;
                Items.Add(UnitName.CelsiusDegree, temperature);

                Items.Add(UnitName.Watt, new UnitInfo(UnitName.Watt, null, 1, IfcSIUnitName.WATT, UnitCategory.Power, "Вт", "W"));
                // KiloWatt and Kilogram get their scale from the KILO prefix with factor 1. This
                // lets GetUnitName match an IFC SI unit on name and prefix alone.
                Items.Add(UnitName.KiloWatt, new UnitInfo(UnitName.KiloWatt, IfcSIPrefix.KILO, 1, IfcSIUnitName.WATT, UnitCategory.Power, "КВт", "KW"));

                Items.Add(UnitName.Lux, new UnitInfo(UnitName.Lux, null, 1, IfcSIUnitName.LUX, UnitCategory.Illuminance, "лк", "lx"));
                Items.Add(UnitName.Volt, new UnitInfo(UnitName.Volt, null, 1, IfcSIUnitName.VOLT, UnitCategory.Voltage, "В", "V"));
                Items.Add(UnitName.Hertz, new UnitInfo(UnitName.Hertz, null, 1, IfcSIUnitName.HERTZ, UnitCategory.Frequency, "Гц", "Hz"));
                Items.Add(UnitName.RotationsPerSecond, new UnitInfo(UnitName.RotationsPerSecond, null, 1, IfcSIUnitName.HERTZ, UnitCategory.Frequency, "об/с", "RPS"));
                Items.Add(UnitName.TimeSecond, new UnitInfo(UnitName.TimeSecond, null, 1, IfcSIUnitName.SECOND, UnitCategory.Time, "с", "s"));
                Items.Add(UnitName.Gram, new UnitInfo(UnitName.Gram, null, 1, IfcSIUnitName.GRAM, UnitCategory.Mass, "г", "g"));
                Items.Add(UnitName.Kilogram, new UnitInfo(UnitName.Kilogram, IfcSIPrefix.KILO, 1, IfcSIUnitName.GRAM, UnitCategory.Mass, "кг", "kg"));

                Items.Add(UnitName.Ounce, new UnitInfo(UnitName.Ounce, null, 28.35, IfcSIUnitName.GRAM, UnitCategory.Mass, "oz at", "oz at", "ounce"));
                Items.Add(UnitName.Pound, new UnitInfo(UnitName.Pound, null, 454, IfcSIUnitName.GRAM, UnitCategory.Mass, "фунт", "lb","pound"));
                
                // Ratio and Undefined use the four-argument constructor, which leaves the SI name,
                // IFC category, scheme name and Name unset. Ratio's string and code are assigned
                // afterwards, while Undefined keeps factor 0 and no strings.
                UnitInfo ratio = new UnitInfo(UnitName.Ratio, default(IfcSIPrefix), 1, UnitCategory.Ratio);
                ratio.LorreVanUnitString = "о.е.";
                ratio.LorreVanUnitCode = "o.e.";
                Items.Add(UnitName.Ratio, ratio);

                UnitInfo undefined = new UnitInfo(UnitName.Undefined, default(IfcSIPrefix), 0, UnitCategory.Undefined);
                Items.Add(UnitName.Undefined, undefined);

                // Runs after the final Add, because it checks the complete table.
                ValidateUnitInfoTable();
            }
            /// <summary>
            /// The first loop checks each entry against its key and rejects a UserDefined key. The
            /// second loop walks every UnitName value, and because dictionary keys are unique its
            /// count is 0 or 1. In effect it demands an entry for every UnitName except UserDefined
            /// and Monetary.
            /// </summary>
            private static void ValidateUnitInfoTable()
            {
                foreach (KeyValuePair<UnitName,UnitInfo> item in Items)
                {
                    // Catches an entry stored under the wrong key, such as an Inches record added
                    // under UnitName.Feet.
                    if(item.Key != item.Value.LorreVanUnitName)
                                throw new FormatException("Ключ словаря должен быть равен полю UnitName записи.");

                    if( (item.Key == UnitName.Undefined && item.Value.LorreVanUnitCategory != UnitCategory.Undefined)
                            || (item.Key == UnitName.Undefined && item.Value.LorreVanUnitCategory != UnitCategory.Undefined))
                        throw new FormatException("Категория и тип единицы измерения должны быть одновременно либо не равны Undefined(для размерных величин), либо равны Undefined(для безразмерных величин).");
                    
                    if(item.Key == UnitName.UserDefined)
                        throw new FormatException("Для UnitName.UserDefined не должно быть записи в таблице единиц измерения.");
                }
                // Проверка того что одному значению из UnitName соответствует только одна единица измерения
                foreach (UnitName unitNameItem in Enum.GetValues(typeof(UnitName)) )
                {
                    if(unitNameItem != UnitName.UserDefined && unitNameItem != UnitName.Monetary)
                    {
                        var equivalentNames = from a in Items where a.Key == unitNameItem select a;
                        if(equivalentNames.Count() != 1)
                            throw new FormatException(string.Format( "Для всех возможных значение из UnitName, кроме UserDefined и Monetary, должно быть по одной записи в словаре. Для {0} в словаре количество записей = {1}.", unitNameItem.ToString(), equivalentNames.Count().ToString()));
                    }
                }
            }
            /// <summary>
            /// Classifies an IFC unit by its type. Monetary units map directly, and SI units are
            /// matched on SI name and prefix against the table entries. Conversion-based units are
            /// matched first by name, then by factor and unit type. Anything unmatched, including
            /// derived and context-dependent units, stays UserDefined.
            /// </summary>
            private static UnitName GetUnitName(IfcUnit ifcUnit)
            {
                UnitName unit = UnitName.UserDefined;
                if (ifcUnit is IfcMonetaryUnit)
                    unit = UnitName.Monetary;
                else if (ifcUnit is IfcSIUnit)
                {
                    IfcSIUnit siUnit = ifcUnit as IfcSIUnit;
                    IfcSIPrefix? siPfx = siUnit.Prefix;
                    IfcSIUnitName siName = siUnit.Name;
                    // Square and cubic metre are folded to METRE so that area and volume units
                    // land on a length entry. GetUnitInfo then restores the dimension from the
                    // unit type through GetUnitDimension.
                    if (siName == IfcSIUnitName.SQUARE_METRE || siName == IfcSIUnitName.CUBIC_METRE)
                        siName = IfcSIUnitName.METRE;
                    foreach (KeyValuePair<UnitName, UnitInfo> a in Items)
                    {
                        UnitInfo unitSrch = a.Value;
                        // Nullable equality treats two missing prefixes as equal, so an unprefixed
                        // SI metre matches the first entry with METRE and a null prefix. Entries
                        // that share an SI name and prefix are not told apart, and the first one
                        // enumerated wins.
                        if (siName == unitSrch.IfcSiUnitName && siPfx == unitSrch.IfcSiPrefix)
                        {
                            unit = a.Key;
                            break;
                        }
                    }
                }
                else if (ifcUnit is IfcConversionBasedUnit)
                {
                    IfcConversionBasedUnit conSiUnit = ifcUnit as IfcConversionBasedUnit;
                    string conSiUnitName = conSiUnit.Name;
                    Nullable<UnitName> findedUnitName;
                    // Tries the name first, comparing the IFC name with each entry's
                    // IfcSchemeUnitName, so "foot" finds Feet.
                    findedUnitName = getConvertionBasedUnit(conSiUnitName);
                    if (findedUnitName == null)
                    {
                        // As a fallback, compares the unit's full SI factor, prefixes applied,
                        // within 1% against entries of the same IFC unit type. For example, a
                        // LENGTHUNIT of 304.8 millimetres named "ft" gives 0.3048 and matches
                        // Feet.
                        findedUnitName = getConvertionBasedUnit(GetConvertionFactorToSi(conSiUnit), conSiUnit.UnitType);
                    }
                    if (findedUnitName == null)
                        findedUnitName = UnitName.UserDefined;

                    unit = findedUnitName.Value;
                }
                return unit;
            }
            /// <summary>
            /// Builds a record for an IFC unit the table could not classify. Only SI and
            /// conversion-based units supply a prefix, factor and SI name, and context-dependent
            /// units supply just their unit type; monetary and derived units supply nothing and
            /// keep factor 1. The result has UnitName and UnitCategory UserDefined, and it keeps
            /// Dimensionality 0 because this constructor does not set it and no copy is made.
            /// </summary>
            private static UnitInfo GetUserDefinedUnitInfo(IfcUnit ifcUnit)
            {
                // This starts at 0, so an IfcMonetaryUnit, context-dependent unit or
                // derived unit reaching the end gets no prefix from GetIfcSiPrefix.
                int siPrefixExponent = 0;
                double convertionFactorToSi = 1;
                Nullable<IfcSIUnitName> ifcSiUnitName = null;
                Nullable<IfcUnitEnum> ifcUnitCategory = null;
                UnitCategory category = UnitCategory.UserDefined;
                if (ifcUnit is IfcMonetaryUnit)
                {
                    string s = (ifcUnit as IfcMonetaryUnit).Currency.ToString();
                }
                else if (ifcUnit is IfcContextDependentUnit)
                {
                    string s = (ifcUnit as IfcContextDependentUnit).Name.ToString();
                    ifcUnitCategory = (ifcUnit as IfcContextDependentUnit).UnitType;
                }
                else if (ifcUnit is IfcDerivedUnit)
                {
                    string s = (ifcUnit as IfcDerivedUnit).ToString();

                }
                else if (ifcUnit is IfcSIUnit)
                {
                    IfcSIUnit siUnit = ifcUnit as IfcSIUnit;
                    string s = siUnit.ToString();
                    // The prefix becomes an exponent here and is turned back into an IfcSIPrefix
                    // below, so MILLI comes out as MILLI again.
                    siPrefixExponent = GetSiPrefixExponent(siUnit.Prefix);
                    ifcSiUnitName = siUnit.Name;
                    ifcUnitCategory = siUnit.UnitType;
                }
                else if (ifcUnit is IfcConversionBasedUnit)
                {
                    IfcConversionBasedUnit conSiUnit = ifcUnit as IfcConversionBasedUnit;
                    string conSiUnitName = (string)conSiUnit.Name;
                    // The deep walk keeps the plain factor apart from the prefixes, which are
                    // summed as a power of ten. A conversion of 0.3048 metres gives factor 0.3048
                    // and exponent 0, while one of 304.8 millimetres gives 304.8 and -3.
                    GetDeepConvertionFactor(conSiUnit, out siPrefixExponent, out convertionFactorToSi);

                    IfcNamedUnit lastUnit = conSiUnit;
                    // Follows the chain of conversion-based units down to an SI base to record its
                    // SI name. A derived or other unit in the chain makes the as cast fail or ends
                    // the loop, and the SI name then stays null.
                    while (!(lastUnit is IfcSIUnit))
                    {
                        if (lastUnit is IfcConversionBasedUnit)
                            lastUnit = (lastUnit as IfcConversionBasedUnit).ConversionFactor.UnitComponent as IfcNamedUnit;
                        else
                            break;
                    }
                    if (lastUnit is IfcSIUnit)
                        ifcSiUnitName = (lastUnit as IfcSIUnit).Name;
                    ifcUnitCategory = conSiUnit.UnitType;
                }
                // An exponent with no matching prefix, such as 4 or -5 from a conversion through a
                // derived unit, gives a null prefix, and that power of ten is then missing from
                // the record.
                UnitInfo info = new UnitInfo( UnitName.UserDefined, GetIfcSiPrefix(siPrefixExponent), convertionFactorToSi, category);
                info.IfcSiUnitName = ifcSiUnitName;
                info.IfcUnitCategory = ifcUnitCategory;
                return info;
            }
            /// <summary>
            /// The inverse of GetSiPrefixExponent for the sixteen standard prefixes. An exponent of
            /// 0, or any other unlisted exponent, gives null.
            /// </summary>
            private static Nullable<IfcSIPrefix> GetIfcSiPrefix(int siPrefixExponent)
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
            /// Folds the deep factor and the summed exponent into one number. For kilometres per
            /// hour, with the hour a conversion unit of 3600 seconds, the walk gives factor 1/3600
            /// and exponent 3, so the result is about 0.2778.
            /// </summary>
            private static double GetConvertionFactorToSi(IfcUnit unit)
            {
                int siPrefixExponent;
                double convertionFactor;
                GetDeepConvertionFactor(unit, out siPrefixExponent, out convertionFactor);
                return convertionFactor * Math.Pow(10, siPrefixExponent);

            }
            /// <summary>
            /// Recursively reduces an IFC unit to a plain factor and a power-of-ten exponent,
            /// keeping the two apart. Conversion-based units multiply in their value and recurse
            /// into their unit component, SI units add their prefix exponent with factor 1, and
            /// derived units recurse into each element. Monetary and context-dependent units return
            /// factor 1 and exponent 0.
            /// </summary>
            private static void GetDeepConvertionFactor(IfcUnit ifcUnit, out int prefix, out double convertionFactor)
            {
                prefix = 0;
                convertionFactor = 1;
                int prefix_;
                double convertionFactor_;
                prefix_ = 0;
                convertionFactor_ = 1;
                if (ifcUnit is IfcConversionBasedUnit)
                {
                    IfcConversionBasedUnit _ifcUnit = (IfcConversionBasedUnit)ifcUnit;
                    // The boxed value is unboxed by a cast, so it must hold a double. Any other
                    // boxed numeric type throws InvalidCastException.
                    convertionFactor *= (double)((IExpressValueType)_ifcUnit.ConversionFactor.ValueComponent).Value;
                    GetDeepConvertionFactor(_ifcUnit.ConversionFactor.UnitComponent, out prefix_, out convertionFactor_);
                    prefix += prefix_;
                    convertionFactor *= convertionFactor_;
                }
                if (ifcUnit is IfcSIUnit)
                {
                    IfcSIUnit _ifcUnit = (IfcSIUnit)ifcUnit;
                    prefix += GetSiPrefixExponent(_ifcUnit.Prefix);
                }
                if (ifcUnit is IfcDerivedUnit)
                {
                    foreach (IfcDerivedUnitElement Elem in ((IfcDerivedUnit)ifcUnit).Elements)
                    {
                        prefix_ = 0;
                        convertionFactor_ = 1;
                        GetDeepConvertionFactor(Elem.Unit, out prefix_, out convertionFactor_);
                        // Each element's results are raised to its exponent. Millimetres with
                        // exponent 2 adds -6 to the exponent, and a factor of 0.3048 with exponent
                        // 2 contributes 0.3048² ≈ 0.0929.
                        prefix += prefix_ * (int)Elem.Exponent;
                        convertionFactor *= Math.Pow(convertionFactor_, Elem.Exponent);
                    }
                }
            }
            /// <summary>
            /// Only the IFC unit type decides: AREAUNIT gives 2, VOLUMEUNIT gives 3, and any other
            /// type gives 1. So does any unit that is not a named unit, such as a derived unit.
            /// </summary>
            private static int GetUnitDimension(IfcUnit ifcUnit)
            {
                int dimensionality = 1;
                if (ifcUnit is IfcNamedUnit &&
                   (        ((ifcUnit as IfcNamedUnit).UnitType == IfcUnitEnum.AREAUNIT)
                    )
                   )
                    dimensionality = 2;
                if (ifcUnit is IfcNamedUnit &&
                   (
                            ((ifcUnit as IfcNamedUnit).UnitType == IfcUnitEnum.VOLUMEUNIT)
                   )
                    )
                    dimensionality = 3;

                return dimensionality;
            }
            /// <summary>
            /// Compares the IFC conversion unit name with each entry's IfcSchemeUnitName, exactly
            /// and case-sensitively; entries created without a scheme name hold null there. Returns
            /// null when nothing matches, so the caller can go on to the factor search.
            /// </summary>
            private static Nullable<UnitName> getConvertionBasedUnit(string conversionBasedUnitName)
            {
                foreach (KeyValuePair<UnitName, UnitInfo> item in Items)
                {
                    if (item.Value.IfcSchemeUnitName == conversionBasedUnitName)
                        return item.Key;
                }
                return null;
            }
            /// <summary>
            /// Matches on both IFC unit type and SI factor, allowing an error of 1% of the incoming
            /// factor. Incoming 0.0254 for a LENGTHUNIT allows 0.000254 and matches Inches. A zero
            /// or negative factor leaves no allowance, so null is returned, and entries with no
            /// IfcUnitCategory, such as Ratio, never match.
            /// </summary>
            private static Nullable<UnitName> getConvertionBasedUnit(double conversionFactorToSiUnit, IfcUnitEnum siUnitCategory)
            {
                const double tolerance = 0.01;
                double maxMistake = conversionFactorToSiUnit * tolerance;
                foreach (KeyValuePair<UnitName, UnitInfo> item in Items)
                {
                    UnitInfo unitInfo = item.Value;
                    bool unitEnumEquals = (unitInfo.IfcUnitCategory == siUnitCategory);
                    // Table factors leave out the prefix, so it is applied here before comparing;
                    // for example, Kilometers becomes 1 × 10^3.
                    bool convertFactorEquals = (Math.Abs(unitInfo.ConvertionFactorToSiUnit * Math.Pow(10, unitInfo.SiPrefixExponent) - conversionFactorToSiUnit) < maxMistake);
                    if (unitEnumEquals && convertFactorEquals)
                        return item.Key;
                }
                return null;
            }
            /// <summary>
            /// Maps an IfcSIPrefix to its power of ten, so KILO gives 3. A null prefix, or any
            /// member not listed, gives 0, the same as having no prefix.
            /// </summary>
            private static int GetSiPrefixExponent(Nullable<IfcSIPrefix> siPrefix)
            {
                if (siPrefix != null)
                {
                    switch ((IfcSIPrefix)(siPrefix))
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
                    }
                }
                return 0;
            }
            /// <summary>
            /// Maps an IFC unit type to a UnitCategory. Any IFC type outside these twelve throws
            /// NotImplementedException.
            /// </summary>
            internal static UnitCategory getUnitCategory(IfcUnitEnum ifcUnitCategory)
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
                        throw new NotImplementedException(String.Format("Поддержка категории единиц измерения {0} не реализована.", ifcUnitCategory.ToString()));
                }
            }

            /// <summary>
            /// The reverse mapping, but not a strict inverse: Angular and AngularDif both give
            /// PLANEANGLEUNIT, which maps back to Angular. Undefined and unlisted categories such
            /// as Ratio or Monetary throw. The private UnitInfo constructor calls this method, so
            /// entries in those categories can only be built with the four-argument constructor.
            /// </summary>
            internal static IfcUnitEnum getUnitCategory(UnitCategory unitCategory)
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

                    case UnitCategory.Undefined:
                    default:
                        throw new NotImplementedException(String.Format("Поддержка категории единиц измерения {0} не реализована.", unitCategory.ToString()));
                }
            }
            #endregion Методы
            /// <summary>
            /// A plain record of one unit's data. The table entries come from the data
            /// constructors, and every record handed out is a copy made by the copy constructor,
            /// except the user-defined record, which is returned as built.
            /// </summary>
            internal class UnitInfo
            {
                #region Поля, свойства, конструкторы
                /// <summary>
                /// An additive offset from the SI unit's zero. Only the Celsius entry sets it
                /// (273.15), and every other entry keeps 0.
                /// </summary>
                internal double SiRelativeShift{get;set;}
                /// <summary>
                /// Set only by the copy constructor, so records made any other way keep 0.
                /// </summary>
                internal int Dimensionality { get; private set; }
                internal Nullable<IfcSIPrefix> IfcSiPrefix { get; private set; }
                /// <summary>
                /// Worked out on every read from IfcSiPrefix, so KILO gives 3 and null gives 0.
                /// </summary>
                internal int SiPrefixExponent { get { return GetSiPrefixExponent(IfcSiPrefix); } }
                internal UnitName LorreVanUnitName { get; private set; }
                internal UnitCategory LorreVanUnitCategory { get; private set; }
                /// <summary>
                /// Set by the string constructor, the copy constructor, or directly after
                /// construction. Entries built from a Name keep null, so code lookups never find
                /// them.
                /// </summary>
                public string LorreVanUnitCode { get; internal set; }
                public string LorreVanUnitString { get; internal set; }
                internal double ConvertionFactorToSiUnit { get; private set; }
                /// <summary>
                /// Present only on entries built with the Name constructor.
                /// </summary>
                internal Nullable<Name> McName { get; private set; }
                public Nullable<IfcSIUnitName> IfcSiUnitName { get; internal set; }
                /// <summary>
                /// Null on records from the four-argument constructor unless it is set afterwards,
                /// which keeps those records out of the factor search.
                /// </summary>
                public Nullable<IfcUnitEnum> IfcUnitCategory { get; internal set; }
                /// <summary>
                /// The IFC conversion-based unit name that getConvertionBasedUnit compares against.
                /// It is null for every entry built without the optional last argument.
                /// </summary>
                internal string IfcSchemeUnitName { get; private set; }
                /// <summary>
                /// A MultiCAD name takes precedence over the stored string. Entries built with a
                /// Name have LorreVanUnitString set to null.
                /// </summary>
                public string GetUnitString()
                {
                    if (McName.HasValue)
                        return UnitUtils.GetUnitString(this.GetMcCategory(), McName.Value);
                    else
                        return LorreVanUnitString;
                }
                /// <summary>
                /// Reached only from GetUnitString, and only when McName is set. The table entries
                /// with a Name are Linear, Angular or Volumetric (Litre), so they never reach the
                /// throwing default; Linear also consults Dimensionality.
                /// </summary>
                private MeasureCategory GetMcCategory()
                {
                    switch (LorreVanUnitCategory)
	                {
                        case UnitCategory.Linear:
                            switch (this.Dimensionality)
                            {
                                case 1:
                                    return MeasureCategory.Default;
                                case 2:
                                    return MeasureCategory.Areal;
                                case 3:
                                    return MeasureCategory.Volumetric;
                                default:
                                    throw new InvalidOperationException("Для единицы измерения размеров размерность должна быть от 1 до 3.");
                            }
                        case UnitCategory.Areal:
                            return MeasureCategory.Areal;
                        case UnitCategory.Volumetric:
                            return MeasureCategory.Volumetric;
                        case UnitCategory.Angular:
                            return MeasureCategory.Angular;
                        case UnitCategory.AngularDif:
                            return MeasureCategory.AngularDif;
                        case UnitCategory.Undefined:
                            return MeasureCategory.UserDefined;
                        default:
                            throw new InvalidOperationException("Для единицы измерения McUnit допустимы только линейные, площадные, объемные и угловые категории.");
                    }
                }
                /// <summary>
                /// Builds entries that have a Name: it stores the Name, clears the display string
                /// and leaves LorreVanUnitCode null. Name.Default is rejected.
                /// </summary>
                internal UnitInfo(UnitName unitName, IfcSIPrefix? siPrefix, double convertionFactorToSi, IfcSIUnitName ifcSiUnitName, UnitCategory lorreVanCategory, Name mcName, string ifcSchemeUnitName = null)
                    :this(unitName,siPrefix,convertionFactorToSi, ifcSiUnitName, lorreVanCategory, ifcSchemeUnitName)
                {
                    if (mcName == Name.Default)
                        throw new ArgumentOutOfRangeException("mcName", "Не допустимо передавать Multicad.Units.Name.Default.");
                    this.McName = mcName;
                    this.LorreVanUnitString = null;
                }
                /// <summary>
                /// Builds entries with no Name: the display string and code are given explicitly,
                /// and McName is cleared.
                /// </summary>
                internal UnitInfo(UnitName unitName, IfcSIPrefix? siPrefix, double convertionFactorToSi, IfcSIUnitName ifcSiUnitName, UnitCategory lorreVanCategory, string lorreVanUnitString, string lorreVanCode, string ifcSchemeUnitName = null)
                    : this(unitName, siPrefix, convertionFactorToSi, ifcSiUnitName, lorreVanCategory, ifcSchemeUnitName) 
                {
                    this.LorreVanUnitString = lorreVanUnitString;
                    this.LorreVanUnitCode = lorreVanCode;
                    this.McName = null;
                }
                /// <summary>
                /// The shared base for the two constructors above. It derives IfcUnitCategory from
                /// the category through getUnitCategory, which throws for categories that have no
                /// IFC unit type.
                /// </summary>
                private UnitInfo(UnitName unitName, IfcSIPrefix? siPrefix, double convertionFactorToSi, IfcSIUnitName ifcSiUnitName, UnitCategory lorreVanCategory, string ifcSchemeUnitName = null)
                {
                    this.LorreVanUnitName = unitName;
                    this.IfcSiPrefix = siPrefix;
                    this.ConvertionFactorToSiUnit = convertionFactorToSi;
                    this.IfcSiUnitName = ifcSiUnitName;
                    this.IfcUnitCategory = getUnitCategory(lorreVanCategory);
                    this.IfcSchemeUnitName = ifcSchemeUnitName;
                    this.LorreVanUnitCategory = lorreVanCategory;
                }
                /// <summary>
                /// The minimal constructor, used for Ratio, Undefined, Monetary and user-defined
                /// records. The SI name, IFC category, scheme name, Name, strings and
                /// Dimensionality all stay unset.
                /// </summary>
                internal UnitInfo(UnitName unitName, IfcSIPrefix? siPrefix, double convertionFactorToSi, UnitCategory lorreVanUnitCategory)
                {
                    this.LorreVanUnitName = unitName;
                    this.IfcSiPrefix = siPrefix;
                    this.ConvertionFactorToSiUnit = convertionFactorToSi;
                    this.LorreVanUnitCategory = lorreVanUnitCategory;
                }

                /// <summary>
                /// This is a copy constructor that also fixes the dimensionality. SiRelativeShift
                /// is copied as well, so copies of the Celsius entry keep their shift. When
                /// dimensionality is 1, Areal and Volumetric categories are set to 2 and 3, so that
                /// the dimensionality reflects the category.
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
                    this.McName = unitInfo.McName;
                    this.LorreVanUnitString = unitInfo.LorreVanUnitString;
                    this.IfcSiPrefix = unitInfo.IfcSiPrefix;
                    this.SiRelativeShift = unitInfo.SiRelativeShift;

                    // Any other value is stored as given, with no range check here.
                    // GetUnitInfo(UnitName, int) validates it before calling, and the string and
                    // IFC paths only ever pass 1, 2 or 3.
                    if (dimensionality == 1)
                    {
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
                    }
                    else this.Dimensionality = dimensionality;
                }
                #endregion
            }
        }
        #endregion Internal-классы

        
    }
}
