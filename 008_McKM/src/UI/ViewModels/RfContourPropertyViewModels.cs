/*
 * View models for two contour dialog properties: a grid alignment mode shown by its localized
 * name, and a width shown as text. Both read through the shared multi-object property and fall
 * back to a default or empty result when the selected objects hold different values. Both
 * re-notify Value after each set and on Update so bindings reread the model. The width editor also
 * depends on the dialog's initial-edit state and on a static flag of RfContourInstance, which an
 * empty entry resets.
 */
using System.Collections.Generic;
using System.Linq;

using Mapi = Pelvira.DatabaseServices;

using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
  public class RfGridAlignment_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
  {
    /// <summary>
    /// Maps each alignment mode to its localized name; the model stores the name, so the getter
    /// searches by value and the setter looks up by key.
    /// </summary>
    SortedDictionary<RfAlignmentMode, string> m_AlignmentToStringDict = RfPropertiesUtils.GetLocalizedFormationModes();

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="prop"></param>
    public RfGridAlignment_PropertyViewModel(KmMultiObjectsProperty prop) : base(prop)
    {
    }

    public RfAlignmentMode Value
    {
      get
      {
        if (m_property != null && !m_property.AreValuesDifferent)
        {
          var prop = m_property.GetValue();
          if (prop is string)
          {
            string strValue = prop as string;
            if (!string.IsNullOrEmpty(strValue))
            {
              try
              {
                // Reverse lookup by display text; a name missing from the dictionary yields the
                // default pair, whose Key is the enum's default value.
                var pair = m_AlignmentToStringDict.FirstOrDefault(kvp => kvp.Value == strValue);
                return pair.Key;
              }
              catch { }
            }
          }
          else if (prop is RfAlignmentMode)
          {
            return (RfAlignmentMode)prop;
          }
        }

        return RfAlignmentMode.Center;
      }
      set
      {
        if (m_property != null && m_AlignmentToStringDict.ContainsKey(value))
        {
          // Unlike the width and fence setters, this one raises no change callback.
          m_property.TryToSetValue(m_AlignmentToStringDict[value]);
        }
        NotifyPropertyChanged(() => Value);
        NotifyPropertyChanged(() => AreValuesDifferent);
      }
    }

    public override void Update(bool bUpdatePropertyModel = false)
    {
      base.Update(bUpdatePropertyModel);
      NotifyPropertyChanged(() => Value);
    }
  }

  public class RfContourWidth_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
  {
    RfContour_DialogViewModel m_DialogVM;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="prop"></param>
    public RfContourWidth_PropertyViewModel(RfContour_DialogViewModel dialogVM, KmMultiObjectsProperty prop,
      OnValueChangedCallback valueChangedCallback) : base(valueChangedCallback, prop)
    {
      m_DialogVM = dialogVM;
    }

    public string Value
    {
      get
      {
        if (m_property != null && !m_property.AreValuesDifferent)
        {
          // During the dialog's initial edit, the box stays empty until the user has entered a
          // width, even though the model holds a value.
          if (m_DialogVM != null && m_DialogVM.IsInitialEdit && !RfContourInstance.s_bWidthInitByUser)
          {
            return string.Empty;
          }
          var prop = m_property.GetValue();
          if (prop != null)
            return prop.ToString();
        }

        return string.Empty;
      }
      set
      {
        bool bChanged = false;
        if (string.IsNullOrEmpty(value))
        {
          // Clearing the text resets a static flag shared by all instances, so the getter shows
          // empty again during initial edits.
          RfContourInstance.s_bWidthInitByUser = false;          
          bChanged = true;
        }
        else
        {
          bChanged = m_property.TryToSetValue(value);         
        }

        if (bChanged)
          RaiseOnValueChangedCallback();

        NotifyPropertyChanged(() => Value);
        NotifyPropertyChanged(() => AreValuesDifferent);
        NotifyPropertyChanged(() => IsReadOnly);
      }
    }

    public override void Update(bool bUpdatePropertyModel = false)
    {
      base.Update(bUpdatePropertyModel);
      NotifyPropertyChanged(() => Value);
    }
  }
}
