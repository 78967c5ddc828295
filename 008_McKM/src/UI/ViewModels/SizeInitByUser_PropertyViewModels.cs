using System;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
  /// <summary>
  /// A size of the edited objects that the user sets at the first edit: blank until the user has
  /// entered one (the object's flag of a size set by the user); an empty text clears that flag.
  /// </summary>
  public abstract class SizeInitByUser_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
  {
    private readonly Func<bool> m_IsInitialEdit;

    protected SizeInitByUser_PropertyViewModel(Func<bool> isInitialEdit, KmMultiObjectsProperty prop,
      OnValueChangedCallback valueChangedCallback) : base(valueChangedCallback, prop)
    {
      m_IsInitialEdit = isInitialEdit;
    }

    /// <summary>Whether the user has set the size.</summary>
    protected abstract bool InitByUser { get; set; }

    public string Value
    {
      get
      {
        if (m_property == null || m_property.AreValuesDifferent || (m_IsInitialEdit() && !InitByUser))
          return string.Empty;
        object prop = m_property.GetValue();
        return prop == null ? string.Empty : prop.ToString();
      }
      set
      {
        bool bChanged;
        if (string.IsNullOrEmpty(value))
        {
          InitByUser = false;
          bChanged = true;
        }
        else
          bChanged = m_property.TryToSetValue(value);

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

  /// <summary>The length of the edited reinforcement contours.</summary>
  public class RfContourLength_PropertyViewModel : SizeInitByUser_PropertyViewModel
  {
    public RfContourLength_PropertyViewModel(RfContour_DialogViewModel dialogVM, KmMultiObjectsProperty prop,
      OnValueChangedCallback valueChangedCallback) : base(() => dialogVM != null && dialogVM.IsInitialEdit, prop, valueChangedCallback)
    {
    }

    protected override bool InitByUser
    {
      get { return RfContourInstance.s_bLengthInitByUser; }
      set { RfContourInstance.s_bLengthInitByUser = value; }
    }
  }

  /// <summary>The length of the edited reinforcement grids.</summary>
  public class KmGridLength_PropertyViewModel : SizeInitByUser_PropertyViewModel
  {
    public KmGridLength_PropertyViewModel(RfGrid_EditDialogViewModel dialogVM, KmMultiObjectsProperty prop,
      OnValueChangedCallback valueChangedCallback) : base(() => dialogVM != null && dialogVM.IsInitialEdit, prop, valueChangedCallback)
    {
    }

    protected override bool InitByUser
    {
      get { return RfGridInstance.s_bLengthInitByUser; }
      set { RfGridInstance.s_bLengthInitByUser = value; }
    }
  }

  /// <summary>The height (width in plan) of the edited reinforcement grids.</summary>
  public class KmGridHeight_PropertyViewModel : SizeInitByUser_PropertyViewModel
  {
    public KmGridHeight_PropertyViewModel(RfGrid_EditDialogViewModel dialogVM, KmMultiObjectsProperty prop,
      OnValueChangedCallback valueChangedCallback) : base(() => dialogVM != null && dialogVM.IsInitialEdit, prop, valueChangedCallback)
    {
    }

    protected override bool InitByUser
    {
      get { return RfGridInstance.s_bWidthInitByUser; }
      set { RfGridInstance.s_bWidthInitByUser = value; }
    }
  }
}
