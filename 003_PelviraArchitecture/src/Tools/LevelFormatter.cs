namespace Pelvira.Architecture.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Предоставляет функциональность для форматирования и преобразования высотных отметок между текстовым
    /// и вещественным представлениями.
    /// </summary>
    internal class LevelFormatter
    {
        private readonly IParamManager _paramManager;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LevelFormatter"/>.
        /// </summary>
        /// <param name="paramManager">Интерфейс, предоставляющий параметры для форматирования высотных отметок.</param>
        public LevelFormatter(IParamManager paramManager)
        {
            _paramManager = paramManager;
        }

        #region Methods

        /// <summary>
        /// Форматирует указанную высотную отметку в строку.
        /// </summary>
        /// <param name="level">Высотная отметка.</param>
        /// <returns>Возвращает отформатированную высотную отметку.</returns>
        public string Format(double level)
        {
            return Format(new[] { level }, string.Empty);
        }

        /// <summary>
        /// Форматирует указанные высотные отметки в строку с учетом разделителя.
        /// </summary>
        /// <param name="levels">Высотные отметки.</param>
        /// <param name="enumerationSeparator">Разделитель, используемый при перечислении высотных отметок.</param>
        /// <returns>
        /// Возвращает отформатированные с указанным разделителем высотные отметки.
        /// </returns>
        public virtual string Format(IEnumerable<double> levels, string enumerationSeparator)
        {
            string result = string.Empty;
            // Without parameters the result is always an empty string, never an exception.
            if (_paramManager == null)
                return result;

            int precision = _paramManager.GetInt32Param(ApplicationParameter.LevelsPrecision);
            var decimalSeparator = _paramManager.GetStringParam(ApplicationParameter.LevelsFractionalSeparator);
            var prependPositiveLevelsWithPlus = _paramManager.GetBoolParam(ApplicationParameter.PrependPositiveLevelsWithPlus);

            NumberFormatInfo numberFormat = new NumberFormatInfo()
            {
                NumberDecimalSeparator = decimalSeparator,
                NumberDecimalDigits = precision,
            };

            // Levels are written in ascending order whatever the input order, and rounded to the
            // configured precision.
            var levelsArray = levels
                .OrderBy(level => level)
                .Select(level => Math.Round(level, precision))
                .ToArray();

            int i = 0;
            foreach (var value in levelsArray)
            {
                var level = value;
                // Zero and negatives get no plus; with precision 3 and separator ",", 1.5 gives
                // "+1,500", 0 gives "0,000", -0.2 gives "-0,200".
                if (!prependPositiveLevelsWithPlus || level <= 0)
                {
                    result += level.ToString("F", numberFormat);
                }
                else
                {
                    result += "+" + level.ToString("F", numberFormat);
                }
                
                // The separator goes only between values, never after the last one.
                if (i < levelsArray.Length - 1)
                    result += enumerationSeparator;
                
                i++; 
            }

            return result;
        }

        /// <summary>
        /// Выполняет преобразование отформатированной высотной отметки в вещественную высотную отметку.
        /// </summary>
        /// <param name="value">Преобразуемое высотная отметка в виде строки.</param>
        /// <param name="level">Преобразованная высотная отметка.</param>
        /// <returns>
        /// Возвращает истину, если передаваемая строка может быть преобразована в вещественное значение.
        /// </returns>
        public virtual bool TryParse(string value, out double level)
        {
            return Util.ToDoubleEx(value, out level);
        }

        #endregion Methods
    }
}
