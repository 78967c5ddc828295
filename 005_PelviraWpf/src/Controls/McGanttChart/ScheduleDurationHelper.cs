using System;
using System.Globalization;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// The text of a duration as the chart shows and reads it: a number and the symbol of its unit
    /// ("1.5 d"; the symbols are the resources Duration_&lt;unit&gt;).
    /// </summary>
    public class ScheduleDurationHelper
    {
        private static readonly ScheduleDurationHelper _instance = new ScheduleDurationHelper();

        public static ScheduleDurationHelper Instance
        {
            get { return _instance; }
        }

        private static string UnitSymbol(TaskDurationType durationType)
        {
            return Mapiwpf.Properties.Resources.ResourceManager.GetString("Duration_" + durationType, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// A value outside TaskDurationType (the host's Unset) gives the number alone.
        /// </summary>
        public string GetDurationString(double duration, TaskDurationType durationType)
        {
            string number = duration.ToString("0.##", CultureInfo.CurrentCulture);
            string symbol = Enum.IsDefined(typeof(TaskDurationType), durationType) ? UnitSymbol(durationType) : null;
            return string.IsNullOrEmpty(symbol) ? number : number + " " + symbol;
        }

        /// <summary>
        /// Reads "number symbol"; false when the number or the unit is not recognised.
        /// </summary>
        public bool ParseDurationString(string durationString, out double duration, out TaskDurationType durationType)
        {
            duration = 0.0;
            durationType = TaskDurationType.NormaDay;
            if (string.IsNullOrEmpty(durationString))
                return false;

            string text = durationString.Trim();
            int split = 0;
            while (split < text.Length && (char.IsDigit(text[split]) || text[split] == '.' || text[split] == ','))
                split++;

            string number = text.Substring(0, split);
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out duration) &&
                !double.TryParse(number.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
                return false;

            string symbol = text.Substring(split).Trim();
            foreach (TaskDurationType type in Enum.GetValues(typeof(TaskDurationType)))
            {
                if (string.Equals(UnitSymbol(type), symbol, StringComparison.CurrentCultureIgnoreCase))
                {
                    durationType = type;
                    return true;
                }
            }
            return false;
        }
    }
}
