using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Units;
using Pelvira.Wpf.ViewModels;


namespace Pelvira.Wpf.Controls.GCS_MeasureDialog
{
    // The base class for the element of collection
    public class GCS_ItemViewModel : ViewModelBase
    {
        #region constructor
        /// <summary>
        /// Constructor of element of collection
        /// </summary>
        /// <param name="strSystemName">fixed (system) name of element. 
        /// Used to display (in design-time) WPF controls by MCUI.dll 
        /// and store element value in register.
        /// !!!Note: system must be assigned to each element</param>
        /// <param name="localName">localized name of element</param>
        /// <param name="rValue">value of element</param>
        /// <param name="ud">count of degrees (used to convert to your format)</param>
        public GCS_ItemViewModel(string strSystemName, string localName, double rValue, GCS_UnitsDegree ud)
        {
            m_strSystemName = strSystemName;
            m_LocalName = localName;
            m_Value = rValue;
            m_ud = ud;
            // Fields are assigned before the check, so a missing system name still yields a usable
            // row; the problem is only reported to debug output, never thrown.
            if (string.IsNullOrEmpty(m_strSystemName))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Error: null or empty systemName for item with localName \"");
                sb.Append(localName);
                sb.Append("\". There may be errors in read\\write item parameters to the registry.");
                McContext.DebugOutputMessage(sb.ToString());
            }
        }
        #endregion

        #region public property
        /// <summary>
        /// Property for getting system name of element. 
        /// Used to display (in design-time) WPF controls by MCUI.dll 
        /// and store element value in register.
        /// </summary>
        public string SystemName
        {
            get { return m_strSystemName; }
        }

        /// <summary>
        /// Value of element in accordance with the units
        /// </summary>
        public double Value
        {
            get{ return m_Value; }
            set
            {
                // compare by epsilon
                if (!Util.FNE(value, m_Value))
                    return;

                m_Value = value;
                NotifyPropertyChanged(() => this.Value);
                // DisplayValue is computed from Value, so it has to be announced as changed
                // whenever Value changes.
                NotifyPropertyChanged(() => this.DisplayValue);
            }
        }

        /// <summary>
        /// Value of element to display in views
        /// </summary>
        public virtual string DisplayValue
        {
            get 
            {
                StringBuilder sb = new StringBuilder();
                // Any format other than fixed or scientific gets no format specifier and no
                // precision, so the value is shown in the general format.
                if (m_mf == MeasureFormat.eFixed)
                {
                    sb.Append("F");
                }
                else if (m_mf == MeasureFormat.eScientific)
                {
                    sb.Append("e");
                }
                if (sb.Length > 0)
                    sb.Append(m_Precision);

                // Formatting goes through the virtual conversion, so derived rows show the value
                // in their chosen unit while this base row shows it as stored.
                string strValue = this.ConvertValueToCurrentUnits().ToString(sb.ToString(), McContext.GetCulture());
                // Trailing zeros are stripped only in fixed format with a nonzero precision, e.g.
                // "12.500" becomes "12.5" and "3.000" becomes "3". Scientific output is left alone
                // because its trailing digits belong to the exponent.
                if (m_mf == MeasureFormat.eFixed && strValue != "0" && m_Precision > 0)
                {
                    strValue = strValue.TrimEnd('0');
                    char[] trim = { '.', ',' };
                    // The decimal separator depends on the culture, so both '.' and ',' are
                    // trimmed once no fractional digits remain.
                    strValue = strValue.TrimEnd(trim);
                }

                return strValue;
            }
        }

        /// <summary>
        /// Format of element
        /// </summary>
        public MeasureFormat Format
        {
            get { return m_mf; }
            set
            {
                if (value == m_mf)
                    return;

                m_mf = value;
                NotifyPropertyChanged(() => this.Format);
                // Format and Precision both feed the format string, so each setter also announces
                // DisplayValue.
                NotifyPropertyChanged(() => this.DisplayValue);
            }
        }

        /// <summary>
        /// Presicion of element
        /// </summary>
        public int Precision
        {
            get { return m_Precision; }
            set
            {
                if (m_Precision == value)
                    return;

                m_Precision = value;
                NotifyPropertyChanged(() => this.Precision);
                NotifyPropertyChanged(() => this.DisplayValue);
            }
        }

        /// <summary>
        /// Some element can be renamed. Localized name is changed.
        /// </summary>
        public string LocalName
        {
            get { return m_LocalName; }
            set
            {
                if (m_LocalName == value)
                    return;

                m_LocalName = value;
                NotifyPropertyChanged(() => this.LocalName);
            }
        }

        /// <summary>
        /// Name of units that are using for elements
        /// </summary>
        public virtual string NameOfUnits
        {
            // The base row has no unit, so it shows an empty name.
            get { return string.Empty; }
        }

        /// <summary>
        /// Units of degree
        /// </summary>
        public GCS_UnitsDegree UnitsDegree
        {
            get { return m_ud; }
        }

        /// <summary>
        /// Some element can be removed manualy in options dialog
        /// </summary>
        public bool DisplayInResultTable
        {
            get { return m_bDisplayInResultTable; }
            set
            {
                if (m_bDisplayInResultTable == value)
                    return;

                m_bDisplayInResultTable = value;
                NotifyPropertyChanged(() => this.DisplayInResultTable);
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// Convert internal value to units of measure
        /// </summary>
        /// <returns></returns>
        public virtual double ConvertValueToCurrentUnits()
        {
            // The base row keeps its value as given and applies no conversion.
            return m_Value;
        }
        #endregion

        #region private
        private string m_strSystemName = string.Empty;
        private string m_LocalName = string.Empty;
        private GCS_UnitsDegree m_ud;
        private double m_Value;
        private MeasureFormat m_mf;
        private int m_Precision;
        /// <summary>
        /// New rows are shown in the result table until they are turned off in the options dialog.
        /// </summary>
        private bool m_bDisplayInResultTable = true;
        #endregion
    }
}
