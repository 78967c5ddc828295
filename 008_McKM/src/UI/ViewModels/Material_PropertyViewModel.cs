/*
 * A text view of one property shared by several objects. Value shows the common value, or the
 * given placeholder when the values differ, the value is null or no property is attached. Setting
 * it tries the property first and calls the callback only on success.
 */
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    public class Material_PropertyViewModel : Multi_IMcDynamicProperties_Objects_Property_BaseViewModel
    {
        private string m_DifferentValue = string.Empty;

        public Material_PropertyViewModel(McKM.UI.Models.Multi_IMcDynamicProperties_Objects_Property prop, string differentValue, OnValueChanged onValueChanged) :
            base(onValueChanged, prop)
        {
            m_DifferentValue = differentValue;
        }

        public string Value
        {
            get
            {
                if (m_property != null)
                {
                    if (!m_property.IsValuesDifferent)
                    {
                        object val = m_property.GetValue();
                        if (val != null)
                            return val.ToString();
                    }
                }
                return m_DifferentValue;
            }
            set
            {
                if (m_property != null)
                {
                    if (m_property.TryToSetValue(value))
                    {
                        m_OnValueChanged?.Invoke(value);
                    }
                }
                // Both notifications are raised even after a failed set, so the view reloads the
                // actual value and the differing state.
                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => IsValuesDifferent);
            }
        }

        public override void Update(bool bUpdatePropertyModel = false)
        {
            base.Update(bUpdatePropertyModel);
            NotifyPropertyChanged(() => Value);
        }
    }
}
