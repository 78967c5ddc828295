using System;
using System.Linq;
using System.Text;
using Pelvira.AplicationServices;
using Mapiwpf.Properties;

namespace Pelvira.Wpf.Controls.GCS_MeasureDialog
{
    /// <summary>
    /// Element that correspond to mass
    /// </summary>
    public class GCS_MassItemViewModel : GCS_ItemViewModel
    {
        /// <summary>
        /// Constructor of element of collection
        /// </summary>
        /// <param name="strSystemName">fixed (system) name of element. 
        /// Used to display (in design-time) WPF controls by MCUI.dll 
        /// and store element value in register.
        /// !!!Note: system must be assigned to each element</param>
        /// <param name="rValue">value of element</param>
        public GCS_MassItemViewModel(string strSystemName, double rValue)
            : base(strSystemName, Resources.Mass, rValue, GCS_UnitsDegree.eNoDegree)
        {
            // Mass rows default to three decimals; with tons this still shows kilogram resolution,
            // e.g. 1234.5 kg gives 1.234 t after rounding and trimming.
            Precision = 3;
        }

        /// <summary>
        /// Value of element to display in views
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // Mass is always formatted as fixed, so the Format property is ignored here.
                StringBuilder sb = new StringBuilder("F");
                sb.Append(Precision);

                double rValue = ConvertValueToCurrentUnits();
                string strValue = rValue.ToString(sb.ToString(), McContext.GetCulture());
                // Unlike length rows, zeros are trimmed regardless of format because the format is
                // always fixed, e.g. "2.500" becomes "2.5".
                if (strValue != "0" && Precision > 0)
                {
                    strValue = strValue.TrimEnd('0');
                    char[] trim = { '.', ',' };
                    strValue = strValue.TrimEnd(trim);
                }
                return strValue;
            }
        }

        /// <summary>
        /// Units of measure
        /// </summary>
        public GCS_MassUnits MassUnits
        {
            get { return m_massUnits; }
            set
            {
                if (value == m_massUnits)
                    return;

                m_massUnits = value;
                NotifyPropertyChanged(() => this.MassUnits);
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
                // Any unit other than ton is labelled and treated as kilograms.
                if (GCS_MassUnits.eTon == m_massUnits)
                {
                    return Resources.TonSymbol;
                }

                return Resources.kg;
            }
        }

        /// <returns>Value in current units of measure</returns>
        public override double ConvertValueToCurrentUnits()
        {
            double rValue = Value;
            if (GCS_MassUnits.eTon == m_massUnits)
            {
                // The stored value is in kilograms, so tons divide by 1000, e.g. 2500 kg gives 2.5
                // t.
                rValue = rValue / 1000.0;
            }
            return rValue;
        }

        private GCS_MassUnits m_massUnits;
    }
}
