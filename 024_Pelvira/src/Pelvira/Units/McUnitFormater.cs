using System;


using Pelvira.Runtime;

namespace Pelvira.Units
{
    /// <summary>
    /// Экземпляр класса для форматирования линейных или угловых величин с учетом активных 
    /// единиц измерений. 
    /// <para>Для получения доступа к активным единицам измерения, получите доступ к объекту DocumentDefaults (<see cref="Pelvira.Units.DocumentDefaults"/>)</para>
    /// </summary>
    class McUnitFormater : IUnitFormater
    {
        #region Members
        /// <summary>
        /// Возвращает масштабный коэффициент для перевода значения из одной системы единиц измерения в другую в зависимости от категории измеритиля
        /// </summary>
        /// <param name="category">категория измерителя</param>
        /// <param name="from">набор единиц измерения из которого делают перевод</param>
        /// <param name="to">набор единиц измерения в которые делают перевод</param>
        /// <returns></returns>
        public virtual double GetUnitFactor(MeasureCategory category, Name from, Name to) 
        { return UnitUtils.GetUnitFactor(category, from, to); }
        
        /// <summary>
        /// Возвращает масштабный коэффициент для перевода значения из одной системы единиц измерения в текущую в зависимости от категории измеритиля
        /// </summary>
        /// <param name="category">категория измерителя</param>
        /// <param name="from">набор единиц измерения из которого делают перевод</param>
        /// <returns></returns>
        public virtual double GetUnitFactor(MeasureCategory category, Name from)
        { return UnitUtils.GetUnitFactor(category, from, Name.Default); }
        
        /// <summary>
        /// Возвращает строку с названием системы активных единиц измерения в зависимости от категории измеритиля
        /// </summary>
        /// <param name="category">категория измерителя</param>
        /// <param name="from">набор единиц измерения</param>
        /// <param name="forControls">строка для вывода на элементах управления(да/нет)</param>
        /// <returns></returns>
        public virtual string GetUnitString(MeasureCategory category, Name from, bool forControls)
        { return UnitUtils.GetUnitString(category, from, forControls); }
        
        /// <summary>
        /// Возвращает строку с названием активной единицы измерения в зависимости от категории измеритиля
        /// </summary>
        /// <param name="category">категория измерителя</param>
        /// <param name="from">набор единиц измерения</param>
        /// <returns></returns>
        public virtual string GetUnitString(MeasureCategory category, Name from)
        { return UnitUtils.GetUnitString(category, from); }
        
        /// <summary>
        /// Возвращает строку с названием текущей активной единицы измерения в зависимости от категории измеритиля
        /// </summary>
        /// <param name="category">категория измерителя</param>
        /// <returns></returns>
        public virtual string GetUnitString(MeasureCategory category)
        { return UnitUtils.GetUnitString(category, Name.Default); }

        /// <summary>
        /// Возвращает значение определяющее что строка содержит только допустимые при введении значения буквы
        /// <para>которые соответствуют заданной категории единиц измеренения</para>
        /// </summary>
        /// <param name="category">категория измерителя</param>
        /// <param name="value">строка для проверки</param>
        /// <returns></returns>
        public virtual bool HasValidUnitString(string value, MeasureCategory category)
        { return UnitUtils.HasValidUnitString(category, value); }

        /// <summary>
        /// Переводит значение из одной системы единиц измерения в другую с учетом категории измерителя
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <returns></returns>
        public virtual double ParseUnit(string value, MeasureCategory category, Name inUnit, Name outUnit)
        {
            double returnValue;
            bool IsParseb = false;

            // The category picks the parser; each unit parser writes its result in outUnit after
            // reading in inUnit, so the argument order is output first, then input.
            switch (category)
            {
                case MeasureCategory.Linear:
                    IsParseb = UnitUtils.Str2Lin(value, out returnValue, outUnit, inUnit);
                    break;
                case MeasureCategory.Areal:
                    IsParseb = UnitUtils.Str2Area(value, out returnValue, outUnit, inUnit);
                    break;
                case MeasureCategory.Volumetric:
                    IsParseb = UnitUtils.Str2Volume(value, out returnValue, outUnit, inUnit);
                    break;
                case MeasureCategory.Angular:
                    // Unsigned angles pass the same special pair of values in every ParseUnit
                    // overload; keep them in step if one changes.
                    IsParseb = UnitUtils.Str2Ang(value, out returnValue, -777.7777, -1, outUnit, inUnit);
                    break;
                case MeasureCategory.AngularDif:
                    // Signed angles pass zero base and zero direction, so no base-angle offset or
                    // direction flip is applied.
                    IsParseb = UnitUtils.Str2Ang(value, out returnValue, 0.0, 0, outUnit, inUnit);
                    break;
                default:
                    // Current-culture parse is tried first, then the invariant culture, so both
                    // "1,5" in a comma locale and "1.5" are accepted; on a tie the current culture
                    // wins.
                    IsParseb = ((double.TryParse(value, out returnValue) || double.TryParse(value, System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out returnValue)) ? true : false);
                    break;
            }
            // Every parse failure, including null or empty input, surfaces as ArgumentException
            // rather than as a zero result.
            if (!IsParseb)
                throw new ArgumentException("Invalid format value");
            return returnValue;
        }

        /// <summary>
        /// Переводит значение из одной системы единиц измерения в текущую с учетом категории измерителя
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <returns></returns>
        public virtual double ParseUnit(string value, MeasureCategory category, Name inUnit)
        {
            double returnValue;
            bool IsParseb = false;

            // Same dispatch as the overload above, with the output fixed to the user default
            // units.
            switch (category)
            {
                case MeasureCategory.Linear:
                    IsParseb = UnitUtils.Str2Lin(value, out returnValue, Name.Default, inUnit);
                    break;
                case MeasureCategory.Areal:
                    IsParseb = UnitUtils.Str2Area(value, out returnValue, Name.Default, inUnit);
                    break;
                case MeasureCategory.Volumetric:
                    IsParseb = UnitUtils.Str2Volume(value, out returnValue, Name.Default, inUnit);
                    break;
                case MeasureCategory.Angular:
                    IsParseb = UnitUtils.Str2Ang(value, out returnValue, -777.7777, -1, Name.Default, inUnit);
                    break;
                case MeasureCategory.AngularDif:
                    IsParseb = UnitUtils.Str2Ang(value, out returnValue, 0.0, 0, Name.Default, inUnit);
                    break;
                default:
                    IsParseb = ((double.TryParse(value, out returnValue) ||
                                  double.TryParse(value, System.Globalization.NumberStyles.Float,
                                  System.Globalization.CultureInfo.InvariantCulture, out returnValue)) ? true : false);
                    break;
            }
            if (!IsParseb)
                throw new ArgumentException("Invalid format value");
            return returnValue;
        }

        /// <summary>
        /// Переводит значение из системы единиц измерения в текущую с учетом категории измерителя
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <returns></returns>
        public virtual double ParseUnit(string value, MeasureCategory category)
        {
            double returnValue;
            bool IsParseb = false;

            // Input and output are both the user default, so for unit categories no conversion
            // factor is applied, only parsing.
            switch (category)
            {
                case MeasureCategory.Linear:
                    IsParseb = UnitUtils.Str2Lin(value, out returnValue, Name.Default, Name.Default);
                    break;
                case MeasureCategory.Areal:
                    IsParseb = UnitUtils.Str2Area(value, out returnValue, Name.Default, Name.Default);
                    break;
                case MeasureCategory.Volumetric:
                    IsParseb = UnitUtils.Str2Volume(value, out returnValue, Name.Default, Name.Default);
                    break;
                case MeasureCategory.Angular:
                    IsParseb = UnitUtils.Str2Ang(value, out returnValue, -777.7777, -1, Name.Default, Name.Default);
                    break;
                case MeasureCategory.AngularDif:
                    IsParseb = UnitUtils.Str2Ang(value, out returnValue, 0.0, 0, Name.Default, Name.Default);
                    break;
                default:
                    IsParseb = ((double.TryParse(value, out returnValue) ||
                                  double.TryParse(value, System.Globalization.NumberStyles.Float,
                                  System.Globalization.CultureInfo.InvariantCulture, out returnValue)) ? true : false);
                    break;
            }
            if (!IsParseb)
                throw new ArgumentException("Invalid format value");
            return returnValue;
        }

        /// <summary>
        /// Переводит значение из определенной системы единиц измерения в другую с учетом категории измерителя с возможностью
        ///  параметризации остального вывода. 
        /// <para>Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <param name="angMode">Режим отображения угловых размеров</param> 
        /// <param name="linMode">Режим отображения линейных размеров</param> 
        /// <param name="lsz">Флаг подавления нулей линейного числа</param> 
        /// <param name="asz">Флаг подавления нулей углового числа</param>
        /// <param name="displayFormat">Режим представления</param>
        /// <param name="precision">точность округлния</param>
        /// <param name="angularDirection">Направление отсчета угловых размеров</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode,
                                                    LinearSuppressZero lsz, AngularSuppressZero asz, DisplayFormat displayFormat, int precision, int angularDirection)
        {
            string returnValue = value;
            // The value is parsed with inUnit as both source and target, so rV stays in inUnit;
            // conversion to outUnit happens in the formatting calls below. Unparsable text throws
            // here, before any formatting.
            double rV = ParseUnit(value, category, inUnit, inUnit);
            switch (category)
            {
                // Unknown category is formatted as linear.
                case MeasureCategory.Undefined:
                case MeasureCategory.Linear:
                    UnitUtils.Lin2Str(rV, out returnValue, inUnit, outUnit, linMode, precision, lsz, displayFormat);
                    break;
                case MeasureCategory.Areal:
                    UnitUtils.Area2Str(rV, out returnValue, inUnit, outUnit, linMode, precision, lsz, displayFormat);
                    break;
                case MeasureCategory.Volumetric:
                    UnitUtils.Volume2Str(rV, out returnValue, inUnit, outUnit, linMode, precision, lsz, displayFormat);
                    break;
                case MeasureCategory.Angular:
                    // Only the unsigned case uses the document base angle and the given direction;
                    // the output is in inUnit, and outUnit is not passed to the angle formatters.
                    UnitUtils.Ang2Str(rV, out returnValue, DocumentDefaults.DEF_BASE_ANGLE,
                                  angularDirection, angMode, inUnit, precision, asz, displayFormat);
                    break;
                // Signed angles format with zero base and zero direction, matching how they are
                // parsed.
                case MeasureCategory.AngularDif:
                    UnitUtils.Ang2Str(rV, out returnValue, 0.0, 0, angMode, inUnit, precision, asz, displayFormat);
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Переводит значение из одной системы единиц измерения в другую с учетом категории измерителя с возможностью
        ///  параметризации остального вывода. 
        /// <para>Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <param name="angMode">Режим отображения угловых размеров</param> 
        /// <param name="linMode">Режим отображения линейных размеров</param> 
        /// <param name="lsz">Флаг подавления нулей линейного числа</param> 
        /// <param name="asz">Флаг подавления нулей углового числа</param>
        /// <param name="displayFormat">Режим представления</param>
        /// <param name="precision">точность округлния</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit, AngularMode angMode, LinearMode linMode,
                                                    LinearSuppressZero lsz, AngularSuppressZero asz, DisplayFormat displayFormat, int precision)
        {
            // Minus one is passed as the angular direction when none is given.
            return FormatValue(value, category, inUnit, outUnit, angMode, linMode, lsz, asz, displayFormat, precision, -1);
        }

        /// <summary>
        /// Переводит значение из определенной системы единиц измерения в другую с учетом категории измерителя с возможностью
        ///  параметризации остального вывода. 
        /// <para>Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <param name="angMode">Режим отображения угловых размеров</param> 
        /// <param name="linMode">Режим отображения линейных размеров</param> 
        /// <param name="lsz">Флаг подавления нулей линейного числа</param> 
        /// <param name="asz">Флаг подавления нулей углового числа</param>
        /// <param name="displayFormat">Режим представления</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit,
                                          AngularMode angMode, LinearMode linMode, LinearSuppressZero lsz, 
                                          AngularSuppressZero asz, DisplayFormat displayFormat)
        {
            // Minus one is passed as the precision when none is given.
            return FormatValue(value, category, inUnit, outUnit, angMode, linMode, lsz, asz, displayFormat, -1);
        }

        /// <summary>
        /// Переводит значение из одной системы единиц измерения в другую с учетом категории измерителя с возможностью
        ///  параметризации остального вывода. 
        /// <para>Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <param name="angMode">Режим отображения угловых размеров</param> 
        /// <param name="linMode">Режим отображения линейных размеров</param> 
        /// <param name="lsz">Флаг подавления нулей линейного числа</param> 
        /// <param name="asz">Флаг подавления нулей углового числа</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit,
                                          AngularMode angMode, LinearMode linMode, LinearSuppressZero lsz, AngularSuppressZero asz)
        {
            // Each shorter overload fills the missing arguments with these defaults and forwards
            // to a longer one, so a change to a default applies to every overload below it.
            return FormatValue(value, category, inUnit, outUnit, angMode, linMode, lsz, asz, DisplayFormat.Default);
        }

        /// <summary>
        /// Переводит значение из одной системы единиц измерения в другую с учетом категории измерителя с возможностью
        ///  параметризации остального вывода. 
        /// <para>Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <param name="angMode">Режим отображения угловых размеров</param> 
        /// <param name="linMode">Режим отображения линейных размеров</param> 
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit,
                                          AngularMode angMode, LinearMode linMode)
        {
            return FormatValue(value, category, inUnit, outUnit, angMode, linMode, LinearSuppressZero.Default,
                                    AngularSuppressZero.Default, DisplayFormat.Default);
        }

        /// <summary>
        /// Переводит значение из одной системы единиц измерения в другую с учетом категории измерителя с возможностью
        ///  параметризации остального вывода. 
        /// <para>Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="outUnit">набор единиц измерения в которые делают перевод</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, Name outUnit)
        {
            return FormatValue(value, category, inUnit, outUnit, AngularMode.Default, LinearMode.Default, LinearSuppressZero.Default,
                AngularSuppressZero.Default, DisplayFormat.Default);
        }

        /// <summary>
        /// Переводит значение из определенной системы единиц измерения в текущую единицу измерения с учетом категории измерителя.
        /// <para>с возможностью параметризации остального вывода. 
        /// Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <param name="precision">точность округлния</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit, int precision)
        {
            // Output is the user default units; the precision is kept and forwarded.
            return FormatValue(value, category, inUnit, Name.Default, AngularMode.Default, LinearMode.Default, LinearSuppressZero.Default,
                                                AngularSuppressZero.Default, DisplayFormat.Default, precision);
        }

        /// <summary>
        /// Переводит значение из определенной системы единиц измерения в текущую единицу измерения с учетом категории измерителя.
        /// <para>с возможностью параметризации остального вывода. 
        /// Например можно вывести все значения в указанных единицах измерения или другие вспомогательные параметры</para>
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <param name="inUnit">набор единиц измерения из которого делают перевод</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category, Name inUnit)
        {
            return FormatValue(value, category, inUnit, Name.Default, AngularMode.Default, LinearMode.Default, LinearSuppressZero.Default,
                                                        AngularSuppressZero.Default, DisplayFormat.Default);
        }

        /// <summary>
        /// Переводит значение с учетом категории измерителя в текущую единицу измерения 
        /// </summary>
        /// <param name="value">значение которое переводят</param>
        /// <param name="category">категория измерителя</param>
        /// <returns></returns>
        public virtual string FormatValue(string value, MeasureCategory category)
        {
            // Source and target are both the user default, so only reformatting takes place.
            return FormatValue(value, category, Name.Default, Name.Default, AngularMode.Default, LinearMode.Default, LinearSuppressZero.Default,
                                                            AngularSuppressZero.Default, DisplayFormat.Default);
        }

        #endregion
    }
}
