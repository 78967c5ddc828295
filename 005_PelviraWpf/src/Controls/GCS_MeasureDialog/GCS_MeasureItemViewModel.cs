/*
 * Shows a length-based measurement in the unit the user picks. The stored value is divided by a
 * unit factor raised to the item's degree, so one number can serve as a length, area, volume or
 * fourth-power quantity. The result is formatted as fixed, scientific or general text.
 * DisplayValue reads Format and Precision from the base item and calls ConvertValueToCurrentUnits,
 * while NameOfUnits maps the same Units value to a linear unit label, so the number and its label
 * stay in step.
 */
using System;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Units;

namespace Pelvira.Wpf.Controls.GCS_MeasureDialog
{
    /// <summary>
    /// Element that correspond to GCS_Units enumerations
    /// </summary>
    public class GCS_MeasureItemViewModel : GCS_ItemViewModel
    {
        public GCS_MeasureItemViewModel(string strSystemName, string localName, double rValue, GCS_UnitsDegree ud)
            : base(strSystemName, localName, rValue, ud)
        {
        }

        /// <summary>
        /// Value of element to display in views
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                MeasureFormat mf = this.Format;
                if (mf == MeasureFormat.eFixed)
                {
                    sb.Append("F");
                }
                else if (mf == MeasureFormat.eScientific)
                {
                    sb.Append("e");
                }
                // Precision is appended only when a fixed or scientific specifier was chosen; any
                // other format gets an empty format string and general formatting.
                if (sb.Length > 0)
                    sb.Append(this.Precision);

                double rValue = ConvertValueToCurrentUnits();
                string strValue = rValue.ToString(sb.ToString(), McContext.GetCulture());
                // Example: 12.5 with "F3" gives "12.500", which trims to "12.5"; 3.0 gives
                // "3.000", then "3.", then "3". The separator trimmed may be a period or a comma,
                // depending on the culture.
                if (mf == MeasureFormat.eFixed && strValue != "0" && this.Precision > 0)
                {
                    strValue = strValue.TrimEnd('0');
                    char[] trim = { '.', ',' };
                    strValue = strValue.TrimEnd(trim);
                }

                return strValue;
            }
        }

        /// <summary>
        /// Units of measures
        /// </summary>
        public GCS_Units Units
        {
            get { return m_units; }
            set
            {
                if (value == m_units)
                    return;

                m_units = value;
                // DisplayValue and NameOfUnits are both computed from Units, so they are notified
                // here for bound views to refresh the number and its label together.
                NotifyPropertyChanged(() => this.Units);
                NotifyPropertyChanged(() => this.DisplayValue);
                NotifyPropertyChanged(() => this.NameOfUnits);
            }
        }

        /// <summary>
        /// Name of units that are using for elements
        /// </summary>
        public override string NameOfUnits
        {
            get 
            {
                // Millimeters is the fallback label for any Units value not matched below, which
                // matches the factor of 1.0 used in ConvertValueToCurrentUnits.
                Pelvira.Units.Name name = Pelvira.Units.Name.Millimeters;
                if (GCS_Units.eCentimeters == this.Units)
                {
                    name = Pelvira.Units.Name.Centimeters;
                }
                else if ( GCS_Units.eDecimeters == this.Units )
                {
                    name = Pelvira.Units.Name.Decimeters;
                }
                else if ( GCS_Units.eMeters == this.Units )
                {
                    name = Pelvira.Units.Name.Meters;
                }

                return Pelvira.Units.UnitUtils.GetUnitString(Pelvira.Units.MeasureCategory.Linear, name);
            }
        }

        /// <returns>Value in current units of measure</returns>
        public override double ConvertValueToCurrentUnits()
        {
            GCS_Units units = Units;
            double factor = 1.0;
            if ( GCS_Units.eCentimeters == units )
            {
                factor = 10.0;
            }
            else if ( GCS_Units.eDecimeters == units )
            {
                factor = 100.0;
            }
            else if ( GCS_Units.eMeters == units )
            {
                factor = 1000.0;
            }

            // The linear factor is raised to the item's degree. Example: square meters give 1000 ×
            // 1000 = 1e6, so a stored 2,500,000 displays as 2.5. Any other degree keeps the linear
            // factor.
            if (GCS_UnitsDegree.eDegree2 == UnitsDegree)
            {
                factor *= factor;
            }
            else if (GCS_UnitsDegree.eDegree3 == UnitsDegree)
            {
                factor = factor * factor * factor;
            }
            else if (GCS_UnitsDegree.eDegree4 == UnitsDegree)
            {
                factor = factor * factor * factor * factor;
            }

            return Value / factor;
        }

        private GCS_Units m_units;
    }
}
