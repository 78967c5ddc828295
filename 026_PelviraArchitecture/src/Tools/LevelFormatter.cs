using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Предоставляет методы для приведения деления уровня пола/крыши к единообразию.
    /// </summary>
    class LevelFormatter
    {
        #region Конструкторы

        public LevelFormatter( IParamManager paramManager )
        {
            _paramManager = paramManager;
        }
        #endregion

        #region Методы

        public string Format(double level)
        {
            // A single level needs no separator, so an empty one is passed.
            return Format( new []{ level}, string.Empty );
        }

        /// <summary>
        /// Возвращает перечень уровней в виде строки. Уровни сортируются в порядке возрастания
        /// </summary>
        /// <param name="levels">Перечень уровней</param>
        /// <param name="enumerationSeparator">Разделитель элементов</param>
        public virtual string Format(IEnumerable<double> levels, string enumerationSeparator)
        {
            var resultString = string.Empty;

            // Without a parameter manager, the result is an empty string.
            if (_paramManager == null)
                return resultString;

            var precision = _paramManager.GetInt32Param(12230);
            var decimalSeparator = _paramManager.GetStringParam(12231);
            var allLevelsAbsolute = _paramManager.GetBoolParam(12234);

            var ni = new NumberFormatInfo { NumberDecimalSeparator = decimalSeparator, NumberDecimalDigits = precision };

            // Worked example: with 2 digits, separator ",", the plus flag on, levels {3.456, -1.2,
            // 0} and the joining separator "; ", the result is "-1,20; 0,00; +3,46". Zero and
            // negative levels never receive a plus sign.
            var levelOrdered = (from level in levels
                            orderby level
                            select level).Select(level => System.Math.Round(level, precision)).ToArray();

            var index = 0;
            foreach (var level in levelOrdered)
            {
                if (!allLevelsAbsolute || level <= 0)
                    resultString += level.ToString("F", ni);
                else
                    resultString += "+" + level.ToString("F", ni);

                // The joining separator goes only between items, never after the last one.
                if (index < levelOrdered.Length - 1)
                    resultString += enumerationSeparator;

                index++;
            }

            return resultString;
        }

        public virtual bool TryParse(string value, out double level)
        {
            return Util.ToDoubleEx( value, out level);
        }
        #endregion

        private readonly IParamManager _paramManager;
    }
}
