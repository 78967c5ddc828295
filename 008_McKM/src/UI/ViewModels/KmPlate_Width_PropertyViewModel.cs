/*
 * Binds a plate width shared by several objects to a text field, in millimetres. The getter shows
 * text only when IsValuesDifferent is false, and a width of -1 shows as blank. The setter parses
 * the text into a length, or clears the width on empty input, then calls the change callback and
 * raises notifications for Value and IsValuesDifferent.
 */
using System.Linq.Expressions;
using Pelvira;
using Pelvira.Units;

using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    public class KmPlate_Width_PropertyViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
    {
        public KmPlate_Width_PropertyViewModel(Multi_IMcDynamicProperties_Objects_Property prop, OnValueChanged onValChanged) : base(onValChanged, prop)
        {
        }

        public string Value
        {
            set
            {
                // An empty string clears the width instead of setting a value, and this applies
                // only when the property is a Multi_IMcDynamicProperties_Plates_WidthProperty.
                if (string.IsNullOrEmpty(value))
                {
                    Multi_IMcDynamicProperties_Plates_WidthProperty p = m_property as Multi_IMcDynamicProperties_Plates_WidthProperty;
                    if (p != null)
                        p.ClearWidthSetted();
                }
                else
                {
                    double dValue;
                    // Text that Str2Lin cannot parse sets nothing, but the callback and
                    // notifications below still fire, so the field reads the stored value again.
                    if (UnitUtils.Str2Lin(value, out dValue, Name.Millimeters))
                        m_property.TryToSetValue(dValue);
                }

                if (m_OnValueChanged != null)
                    m_OnValueChanged(value);

                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => IsValuesDifferent);
            }
            get
            {
                if (m_property != null)
                    if (m_property.IsValuesDifferent == false)
                    {
                        object obj = m_property.GetValue();
                        if (obj is double)
                        {
                            double dValue = (double)obj;
                            // The -1 width is compared with FEQ rather than == and shows blank,
                            // just as differing values do.
                            if (Util.FEQ(dValue, -1))
                            {
                                return string.Empty;
                            }
                            // Any exception from formatting falls through to an empty string.
                            try
                            {
                                string strValue;
                                if (UnitUtils.Lin2Str(dValue, out strValue, Name.Millimeters))
                                    return strValue;
                            }
                            catch
                            {
                            }
                        }
                    }
                return string.Empty;
            }
        }
    }
}
