/*
 * Holds the state of a dialog for entering a bend radius at one vertex of a bar. It keeps the
 * entered text with change notification, the vertex index and a caption built from that index. It
 * also supplies a validation rule for the entered text.
 */
using Pelvira.Wpf.ViewModels;
using System;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Accepts digits with an optional fractional part and an optional trailing "d" or "D", e.g.
    /// "12", "2.5", "3d". Input without a digit, such as "", "." or "d", fails.
    /// </summary>
    public class BendStringRule : System.Windows.Controls.ValidationRule
    {
        /// <summary>
        /// Besides the summary's examples, ".5" and "2." also match. The lazy ?? quantifiers do not
        /// narrow matches because both ends are anchored. Only a point is accepted as the
        /// separator, so "2,5" fails whatever the culture.
        /// </summary>
        private const string strRegExTemplate = @"^(\d+(\.\d*)??|\.\d+)d??$";

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string? strValue = value as string;

            // IgnoreCase lets an uppercase "D" pass. Null or non-string values fail before any
            // matching.
            if (!String.IsNullOrEmpty(strValue) && System.Text.RegularExpressions.Regex.Match(strValue, strRegExTemplate, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Success)
            {
                return new System.Windows.Controls.ValidationResult(true, null);
            }
            else
            {
                return new System.Windows.Controls.ValidationResult(false, null);
            }
        }
    }

    public class RfBar_BendRadius_DialogViewModel : ViewModelBase
    {
        #region Private
        private string m_strBendValue = String.Empty;

        /// <summary>
        /// The only constructor always overwrites this default.
        /// </summary>
        private uint m_VertexIndex = 1;
        #endregion

        public RfBar_BendRadius_DialogViewModel(uint vertexIndex)
        {
            m_VertexIndex = vertexIndex;
        }

        #region Properties

        public string BendValue
        {
            get { return m_strBendValue; }

            set
            {
                if (value != m_strBendValue)
                {
                    m_strBendValue = value;

                    NotifyPropertyChanged(() => BendValue);
                }
            }

        }

        public string BendingRadiusOnVertex
        {
            get
            {
                // A vertex index of 3 yields the resource text followed by " 3".
                return McKM.Resources.Strings.Rf_BendingRadiusOnVertex + " " + m_VertexIndex.ToString();
            }
        }

        public uint VertextIndex
        {
            get { return m_VertexIndex; }
        }

        #endregion
    }
}
