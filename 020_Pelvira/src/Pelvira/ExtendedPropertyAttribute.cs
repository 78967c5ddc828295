using System;

/// <summary>
/// Содержит основной набор типов и методов, используемых пользовательским 
/// приложением или библиотекой для взаимодействия с ядром системы.
/// </summary>
namespace Pelvira
{
    /// <summary>
    /// Определяет необходимые метаданные для настройки внешнего вида 
    /// свойства для графического объекта системы.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public sealed class ExtendedPropertyAttribute : Attribute
    {
        /// <summary>
        /// Флаги расширенной палитры.
        /// </summary>
        private ExAttributesProperties m_flags;
        
        /// <summary>
        /// Проверка значений атрибутов свойства по категории и имени единиц измерения.
        /// </summary>
        private void checkUnit()
        {
            // Units.Name.None and Units.Name.UnknownUnit are both accepted. Any combination that
            // fails its category's rule resets both the name and the category to None.
            Units.MeasureCategory category = UnitCategory;

            // Без категории наименование единиц сбрасывается.
            if (category == Units.MeasureCategory.None)
            {
                UnitName = Units.Name.None;
            }
            else if (category == Units.MeasureCategory.Length
                || category == Units.MeasureCategory.Area 
                || category == Units.MeasureCategory.Volume)
            {
                // Length, area and volume keep UnknownUnit or a name whose numeric value is at
                // most 20. For example, a value of 25 clears both the name and the category.
                if (UnitName != Units.Name.None
                    && (UnitName == Units.Name.UnknownUnit || (int)UnitName <= 20)) return;

                UnitName = Units.Name.None;
                UnitCategory = Units.MeasureCategory.None;
            }
            else if (category == Units.MeasureCategory.Angle
                || category == Units.MeasureCategory.PowerSI)
            {
                // Angle and PowerSI keep only names whose numeric value is 30 or more, so
                // UnknownUnit and None are kept only if their numeric values fall in that range.
                if ((int)UnitName >= 30) return;

                UnitName = Units.Name.None;
                UnitCategory = Units.MeasureCategory.None;
            }
        }

        /// <summary>
        /// Флаги расширенной палитры.
        /// </summary>
        public ExAttributesProperties Flags
        {
            get { return m_flags; }
        }

        /// <summary>
        /// Категория размерной величины.
        /// </summary>
        public Units.MeasureCategory UnitCategory { get; private set; }
        /// <summary>
        /// Наименование размерной величины.
        /// </summary>
        public Units.Name UnitName { get; private set; }

        /// <summary>
        /// Конструктор с указанием флагов.
        /// </summary>
        public ExtendedPropertyAttribute(ExAttributesProperties flags)
        {
            // The unit category and name are set to None explicitly so that IsUnitsDefined reports
            // false for a flags-only attribute.
            m_flags = flags;

            UnitCategory = Units.MeasureCategory.None;
            UnitName = Units.Name.None;
        }

        /// <summary>
        /// Конструктор с указанием категории размерной величины.
        /// </summary>
        public ExtendedPropertyAttribute(Units.MeasureCategory unitCategory)
        {
            // With only a category given, the name is UnknownUnit and checkUnit is not run, so any
            // category, including None, is kept as passed.
            UnitCategory = unitCategory;
            UnitName = Units.Name.UnknownUnit;
        }

        /// <summary>
        /// Конструктор с указанием флагов и категории размерной величины.
        /// </summary>
        public ExtendedPropertyAttribute(ExAttributesProperties flags, Units.MeasureCategory unitCategory)
        {
            m_flags = flags;

            UnitCategory = unitCategory;
            UnitName = Units.Name.UnknownUnit;
        }

        /// <summary>
        /// Конструктор с указанием флагов, категории и наименования размерной величины.
        /// </summary>
        public ExtendedPropertyAttribute(ExAttributesProperties flags, Units.MeasureCategory unitCategory, 
            Units.Name unitName)
        {
            m_flags = flags;

            UnitCategory = unitCategory;
            UnitName = unitName;

            // checkUnit runs after both values are set, because it reads and may reset them
            // together.
            checkUnit();
        }

        /// <summary>
        /// Конструктор с указанием категории и наименования размерной величины.
        /// </summary>
        public ExtendedPropertyAttribute(Units.MeasureCategory unitCategory,
            Units.Name unitName)
        {
            UnitCategory = unitCategory;
            UnitName = unitName;

            checkUnit();
        }

        /// <summary>
        /// Определены ли единицы измерения: наименование не равно None 
        /// и категория не равна None.
        /// </summary>
        public bool IsUnitsDefined
        {
            get
            {
                if (UnitName == Units.Name.None
                    || UnitCategory == Units.MeasureCategory.None) return false;

                return true;
            }
        }
    }
}
