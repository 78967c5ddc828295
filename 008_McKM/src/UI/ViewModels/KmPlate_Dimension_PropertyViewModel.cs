/*
 * Shows and edits a plate length or width as length-unit text across several plates at once. Reads
 * go through the shared property model, and mixed values, non-double values, the -1 marker or a
 * failed conversion all show as blank. Empty text clears the first-edit flag; other text is parsed
 * and pushed to the model.
 */
using Pelvira.Units;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The length or the width of the edited plates, shown and entered as text in the length
    /// units; an empty text clears the size set at the first edit.
    /// </summary>
    public class KmPlate_Dimension_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
    {
        public KmPlate_Dimension_PropertyViewModel(PlateEditDialog_ViewModel dialogVM, KmMultiObjectsProperty prop, OnValueChangedCallback valueChangedCallback)
            : base(valueChangedCallback, prop)
        {
        }

        public string Value
        {
            get
            {
                // When the plates disagree, the box stays blank rather than showing one plate's
                // size.
                if (m_property == null || m_property.AreValuesDifferent || !(m_property.GetValue() is double dValue))
                    return string.Empty;
                // a size of -1 is not set yet
                string strValue;
                if (Pelvira.Util.FEQ(dValue, -1) || !UnitUtils.Lin2Str(dValue, out strValue))
                    return string.Empty;
                return strValue;
            }
            set
            {
                bool bChanged = false;
                if (string.IsNullOrEmpty(value))
                {
                    // The kind of the property decides which flag is cleared, and empty text
                    // always counts as a change.
                    if (m_property is KmMultiPlates_LengthProperty length)
                        length.Clear_InitialLengthIsSet();
                    else if (m_property is KmMultiPlates_WidthProperty width)
                        width.Clear_InitialWidthIsSet();
                    bChanged = true;
                }
                else if (m_property != null && UnitUtils.Str2Lin(value, out double dValue))
                    bChanged = m_property.TryToSetValue(dValue);

                // Unparsable or rejected text leaves bChanged false, so the callback fires only on
                // a real change.
                if (bChanged)
                    RaiseOnValueChangedCallback();
                // These refresh in every case, so the box shows the model's value again.
                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => AreValuesDifferent);
            }
        }

        public override void Update(bool bUpdatePropertyModel = false)
        {
            base.Update(bUpdatePropertyModel);
            // After the base refresh, Value is re-read so the text follows the model.
            NotifyPropertyChanged(() => Value);
        }
    }
}
