/*
 * Shows a fence count, held by one or more selected objects, as editable text and writes edits
 * back to the shared model. The getter shows the count only when all objects agree. The setter
 * either clears the initial count flag or stores a parsed integer. It raises the change callback
 * only on success, then refreshes Value and AreValuesDifferent.
 */
using System;

using McKM.UI.Models;

using Mapi = Pelvira.DatabaseServices;
using Mg = Pelvira.Geometry;
using McUnits;

namespace McKM.UI.ViewModels
{
  /// <summary>
  /// PropertyViewModel для свойства количества разрезания 
  /// </summary>
  public class KmFence_n_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="prop"></param>
    public KmFence_n_PropertyViewModel(KmFences_n_Property prop, OnValueChangedCallback valueChangedCallback)
      : base(valueChangedCallback, prop)
    {
    }

    public string Value
    {
      get
      {
        if (m_property != null && !m_property.AreValuesDifferent)
        {
          var prop = m_property.GetValue();
          if (prop != null)
          {
            try
            {
              // When FLT of the value against zero holds, the box is left empty; a failed
              // conversion is swallowed and also ends in empty text.
              if (Pelvira.Util.FLT(Convert.ToDouble(prop), 0))
                return string.Empty;

              return prop.ToString();
            }
            catch { }
          }
        }

        return string.Empty;
      }
      set
      {
        bool bChanged = false;
        if (string.IsNullOrEmpty(value))
        {
          var fence_n_prop = m_property as KmFences_n_Property;
          if (fence_n_prop != null)
          {
            // Empty input stores no number; it only resets this flag on the model and counts as a
            // change.
            fence_n_prop.Clear_Initial_nCount_IsSet();            
            bChanged = true;
          }
        }
        else
        {
          try
          {
            // Text such as "abc" throws here and is swallowed, so bChanged stays false and no
            // callback fires, while the notifications below make the box reread the stored value.
            int n = Convert.ToInt32(value);
            bChanged = m_property.TryToSetValue(n);
          }
          catch { }          
        }

        if (bChanged)
          RaiseOnValueChangedCallback();

        NotifyPropertyChanged(() => Value);
        NotifyPropertyChanged(() => AreValuesDifferent);
      }
    }

    /// <summary>
    /// Обновление
    /// </summary>
    public override void Update(bool bUpdatePropertyModel = false)
    {
      base.Update(bUpdatePropertyModel);
      NotifyPropertyChanged(() => Value);
    }
  }
}
