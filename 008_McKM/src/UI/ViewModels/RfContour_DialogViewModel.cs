/*
 * Backs a WPF dialog that edits one or more RfContourInstance objects at once. The constructor
 * wraps the shared object array in KmMultiObjectsProperty instances for projection, length, width,
 * thickness and mark type, exposes each through a view model, and derives five boolean projection
 * flags from the one projection property. After the toolbar commands are built, saved
 * section-expansion and insert-mode flags are restored from registry storage.
 * WritePropertiesToRegistry saves them under the same keys but is not called by any member of this
 * class. The setters of the loop-insert and multiple-insert flags keep those two flags mutually
 * exclusive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Pelvira;
using McKM.Resources;
using Pelvira.DatabaseServices;
using McKM.UI.Models;
using Pelvira.Wpf.ViewModels.Commands;
using Renlelia.Settings;
using System;


namespace McKM.UI.ViewModels
{
  public class RfContour_DialogViewModel : Pelvira.Wpf.ViewModels.ValidatingViewModel
  {
    //разделы в реестре
    const string StringRegistryRootKey = "RfContour_DialogViewModel";
    /// <summary>
    /// Identifier handed to the OptionsCommand on the left bottom toolbar.
    /// </summary>
    private const string OPTIONS_ID = "RF_CONTROUR";

    #region Private Properties | поля
    /// <summary>
    /// Shared projection property over all edited objects; the five enum wrappers below are all
    /// built on this same instance.
    /// </summary>
    private KmMultiObjectsProperty m_ProjectionProperty;
    private KmMultiObjects_EnumProperty m_TopProjection_Property;
    private KmMultiObjects_EnumProperty m_LeftProjection_Property;
    private KmMultiObjects_EnumProperty m_FrontProjection_Property;
    private KmMultiObjects_EnumProperty m_RightProjection_Property;
    private KmMultiObjects_EnumProperty m_BottomProjection_Property;
    private KmMultiObjectsProperty m_LengthProperty;
    private KmMultiObjectsProperty m_WidthProperty;
    private KmMultiObjectsProperty m_ThicknessProperty;
    private KmMultiObjectsProperty m_MarkTypeProperty;
    /// <summary>
    /// Edited objects; the same array is handed to every KmMultiObjectsProperty, so each property
    /// reads and writes across all of them.
    /// </summary>
    protected IMcDynamicProperties[] m_objects = null;
    private bool m_bIsInitialEdit = false;
    /// <summary>
    /// Loop insert starts on and multiple insert off, so the exclusivity rule kept by their setters
    /// already holds before any registry value is applied.
    /// </summary>
    private bool m_IsLoopInsert = true;
    private bool m_MultipleInsert = false;
    protected List<ICommand> m_LeftBottomToolbar_Commands = new List<ICommand>();
    private bool m_IsProfileSectionExpanded;
    private bool m_IsGeometrySectionExpanded;
    private bool m_IsAxisOffsetSectionExpanded;
    private bool m_IsMarkingSectionExpanded;
    private bool m_IsSpecificationSectionExpanded;
    private List<ICommand> m_EditObjectTypes_CommandsList = new List<ICommand>();
    #endregion

    /// <summary>
    /// Public entry for editing existing contours: the initial-edit flag is always false here, so
    /// the insert-mode flags are neither restored nor saved.
    /// </summary>
    public RfContour_DialogViewModel(RfContourInstance[] contours) : this(contours, false) { }
    /// <summary>
    /// Wraps a single contour in a one-element array, so EditObjectsCount is 1 and, with
    /// bIsInitialEdit true, the insert-mode flags can be restored from the registry.
    /// </summary>
    public RfContour_DialogViewModel(RfContourInstance contour, bool bIsInitialEdit) :
      this(new RfContourInstance[] { contour }, bIsInitialEdit) { }
    /// <summary>
    /// Конструкор (контуры)
    /// </summary>
    private RfContour_DialogViewModel(RfContourInstance[] contours, bool bIsInitialEdit)
    {
      // Both fields must be set before ReadPropertiesFromRegistry runs at the end, because it
      // checks EditObjectsCount and IsInitialEdit.
      m_objects = contours;
      m_bIsInitialEdit = bIsInitialEdit;

      // Toolbar order is help first, then options.
      m_LeftBottomToolbar_Commands.Add(new HelpCommand(HelpID));
      m_LeftBottomToolbar_Commands.Add(new OptionsCommand(OPTIONS_ID));
      if (bIsInitialEdit)
      {
        m_LeftBottomToolbar_Commands.Add(null);
      }
      CommandItem cmd = new CommandItem(Strings.EditingTypes, EditObjectTypes_Execute, -1);
      // The same image is used for the enabled and disabled states.
      cmd.Image = ImageStore.Schedule_Dark_16x16;
      cmd.DisabledImage = ImageStore.Schedule_Dark_16x16;
      m_EditObjectTypes_CommandsList.Add(cmd);

      // Property wrappers and their view models are created only for a non-empty array; with null
      // or no objects every *_VM stays null and every Is_*_Projection getter returns false.
      if (m_objects != null && m_objects.Count() > 0)
      {
        m_ProjectionProperty = new KmMultiObjectsProperty(m_objects, "rfProjection");
        if (m_ProjectionProperty != null)
        {
          // Each wrapper pairs the shared projection property with one orientation name, so a
          // single stored projection value drives all five boolean flags.
          m_TopProjection_Property = new KmMultiObjects_EnumProperty(m_ProjectionProperty, Strings.ViewOrientName_Top, false);
          m_LeftProjection_Property = new KmMultiObjects_EnumProperty(m_ProjectionProperty, Strings.ViewOrientName_Left, false);
          m_FrontProjection_Property = new KmMultiObjects_EnumProperty(m_ProjectionProperty, Strings.ViewOrientName_Front, false);
          m_RightProjection_Property = new KmMultiObjects_EnumProperty(m_ProjectionProperty, Strings.ViewOrientName_Right, false);
          m_BottomProjection_Property = new KmMultiObjects_EnumProperty(m_ProjectionProperty, Strings.ViewOrientName_Bottom, false);

          ProjectionProperty_VM = new KmMultiObjectsPropertyViewModel(m_ProjectionProperty, string.Empty);
        }

        m_LengthProperty = new KmMultiObjectsProperty(m_objects, "rfLength");
        if (m_LengthProperty != null)
        {
          // Unlike the other view models, the length and width view models also receive this
          // dialog view model.
          LengthProperty_VM = new RfContourLength_PropertyViewModel(this, m_LengthProperty, null);
        }

        m_WidthProperty = new KmMultiObjectsProperty(m_objects, "rfWidth");
        if (m_WidthProperty != null)
        {
          WidthProperty_VM = new RfContourWidth_PropertyViewModel(this, m_WidthProperty, null);
        }

        m_ThicknessProperty = new KmMultiObjectsProperty(m_objects, "rfThickness");
        if (m_ThicknessProperty != null)
        {
          ThicknessProperty_VM = new KmMultiObjectsPropertyViewModel(m_ThicknessProperty, string.Empty);
        }

        m_MarkTypeProperty = new KmMultiObjectsProperty(m_objects, "rfMarkType");
        if (m_MarkTypeProperty != null)
        {
          MarkTypeProperty_VM = new KmMultiObjectsPropertyViewModel(m_MarkTypeProperty, string.Empty);
        }
      }

      // Runs after all properties exist; values are applied through the public setters, so change
      // notifications fire and the insert-mode exclusivity is enforced.
      ReadPropertiesFromRegistry();
      WindowTitle = Strings.RfContourClsName;
    }

    #region Свойства | Properties
    public KmMultiObjectsPropertyViewModel ProjectionProperty_VM { get; protected set; }
    public RfContourLength_PropertyViewModel LengthProperty_VM { get; protected set; }
    public RfContourWidth_PropertyViewModel WidthProperty_VM { get; protected set; }
    public KmMultiObjectsPropertyViewModel ThicknessProperty_VM { get; protected set; }
    public KmMultiObjectsPropertyViewModel MarkTypeProperty_VM { get; protected set; }

    /// <summary>
    /// Редактируемые объекты
    /// </summary>
    public IMcDynamicProperties[] Objects { get { return m_objects; } }

    /// <summary>
    /// Кол-во объектов
    /// </summary>
    public int EditObjectsCount { get { return m_objects != null ? m_objects.Count() : 0; } }

    /// <summary>
    /// Проверка на начальное редактирование объектов
    /// </summary>
    public bool IsInitialEdit { get { return (m_bIsInitialEdit); } }

    /// <summary>
    /// Вставка и продолжение
    /// </summary>
    public bool IsLoopInsert
    {
      get { return (m_IsLoopInsert); }
      set
      {
        // Acting only on a real change stops the mutual reset with MultipleInsert from recursing
        // without end.
        if (value != m_IsLoopInsert)
        {
          m_IsLoopInsert = value;
          // Turning loop insert on clears MultipleInsert; turning it off leaves MultipleInsert as
          // it is.
          if (m_IsLoopInsert)
            MultipleInsert = false;
          NotifyPropertyChanged(() => IsLoopInsert);
        }
      }
    }

    /// <summary>
    /// Кратная вставка
    /// </summary>
    public bool MultipleInsert
    {
      get { return (m_MultipleInsert); }
      set
      {
        // Example: with loop insert on, setting this to true stores true, then sets IsLoopInsert
        // to false, whose setter sees a real change but no true value and so does not call back
        // here; notifications fire for IsLoopInsert, then for MultipleInsert.
        if (value != m_MultipleInsert)
        {
          m_MultipleInsert = value;
          if (m_MultipleInsert)
            IsLoopInsert = false;
          NotifyPropertyChanged(() => MultipleInsert);
        }
      }
    }

    /// <summary>
    /// Проекция ТОП
    /// </summary>
    public bool Is_Top_Projection
    {
      // Reads false when no objects were given and the wrapper was never created.
      get { return m_TopProjection_Property != null && m_TopProjection_Property.Value; }
      set
      {
        // With a null wrapper the value is dropped, yet notifications are still raised.
        if (m_TopProjection_Property != null)
          m_TopProjection_Property.Value = value;
        // All five flags wrap the same projection property, so after one is set every flag and
        // Selected_Projection are re-announced for the bindings to read again.
        Notify_Projection_Changed();
      }
    }

    /// <summary>
    /// Проекция Слева
    /// </summary>
    public bool Is_Left_Projection
    {
      get { return m_LeftProjection_Property != null && m_LeftProjection_Property.Value; }
      set
      {
        if (m_LeftProjection_Property != null)
          m_LeftProjection_Property.Value = value;
        Notify_Projection_Changed();
      }
    }

    /// <summary>
    /// Проекция Фронтальная
    /// </summary>
    public bool Is_Front_Projection
    {
      get { return m_FrontProjection_Property != null && m_FrontProjection_Property.Value; }
      set
      {
        if (m_FrontProjection_Property != null)
          m_FrontProjection_Property.Value = value;
        Notify_Projection_Changed();
      }
    }

    /// <summary>
    /// Проекция Справа
    /// </summary>
    public bool Is_Right_Projection
    {
      get { return m_RightProjection_Property != null && m_RightProjection_Property.Value; }
      set
      {
        if (m_RightProjection_Property != null)
          m_RightProjection_Property.Value = value;
        Notify_Projection_Changed();
      }
    }

    /// <summary>
    /// Проекция Снизу
    /// </summary>
    public bool Is_Bottom_Projection
    {
      get { return m_BottomProjection_Property != null && m_BottomProjection_Property.Value; }
      set
      {
        if (m_BottomProjection_Property != null)
          m_BottomProjection_Property.Value = value;
        Notify_Projection_Changed();
      }
    }

    /// <summary>
    /// Проекция выбранная
    /// </summary>
    public string Selected_Projection
    {
      get
      {
        // A single value is shown only when every edited object has the same projection; otherwise
        // the shared placeholder text is returned.
        if (m_ProjectionProperty != null && m_ProjectionProperty.AreValuesDifferent == false)
        {
          try
          {
            // The as cast yields null if the stored value is not a string; an exception from
            // GetValue falls through to the placeholder.
            return m_ProjectionProperty.GetValue() as string;
          }
          catch { }
        }
        // Also returned when there are no objects and the projection property is null.
        return Strings.DifferentValues;
      }
    }

    /// <summary>
    /// Заголовок окна
    /// </summary>
    public string WindowTitle { get; protected set; }

    /// <summary>
    /// Нижняя панель слева
    /// </summary>
    public IEnumerable<ICommand> LeftBottomToolbar_Commands { get { return m_LeftBottomToolbar_Commands; } }
    public IEnumerable<ICommand> EditObjectTypes_Commands { get { return m_EditObjectTypes_CommandsList; } }

    /// <summary>
    /// Идентификатор в файле хелпа
    /// </summary>
    public string HelpID { get { return "MCS_HELP_RF_CONTOUR_DIALOG"; } }

    /// <summary>
    /// Флаг раскрытия группы параметров "Профиль арматуры"
    /// </summary>
    public bool IsProfileSectionExpanded
    {
      get { return m_IsProfileSectionExpanded; }
      set
      {
        if (value != m_IsProfileSectionExpanded)
        {
          m_IsProfileSectionExpanded = value;
          NotifyPropertyChanged(() => IsProfileSectionExpanded);
        }
      }
    }

    /// <summary>
    /// Флаг раскрытия группы параметров "Геометрия"
    /// </summary>
    public bool IsGeometrySectionExpanded
    {
      get { return m_IsGeometrySectionExpanded; }
      set
      {
        if (value != m_IsGeometrySectionExpanded)
        {
          m_IsGeometrySectionExpanded = value;
          NotifyPropertyChanged(() => IsGeometrySectionExpanded);
        }
      }
    }

    /// <summary>
    /// Флаг раскрытия группы параметров "Смещение относительно оси отсчета"
    /// </summary>
    public bool IsAxisOffsetSectionExpanded
    {
      get { return m_IsAxisOffsetSectionExpanded; }
      set
      {
        if (value != m_IsAxisOffsetSectionExpanded)
        {
          m_IsAxisOffsetSectionExpanded = value;
          NotifyPropertyChanged(() => IsAxisOffsetSectionExpanded);
        }
      }
    }

    /// <summary>
    /// Флаг раскрытия группы параметров "Маркировка"
    /// </summary>
    public bool IsMarkingSectionExpanded
    {
      get { return m_IsMarkingSectionExpanded; }
      set
      {
        if (value != m_IsMarkingSectionExpanded)
        {
          m_IsMarkingSectionExpanded = value;
          NotifyPropertyChanged(() => IsMarkingSectionExpanded);
        }
      }
    }

    /// <summary>
    /// Флаг раскрытия группы параметров "Спецификация"
    /// </summary>
    public bool IsSpecificationSectionExpanded
    {
      get { return m_IsSpecificationSectionExpanded; }
      set
      {
        if (value != m_IsSpecificationSectionExpanded)
        {
          m_IsSpecificationSectionExpanded = value;
          NotifyPropertyChanged(() => IsSpecificationSectionExpanded);
        }
      }
    }
    #endregion // Properties

    #region Реестр
    private RegStorage _GetRegStorage()
    {
      // May return null; both registry methods then do nothing and keep current values.
      return KmDialogsUtils.GetRegStorage(StringRegistryRootKey);
    }

    /// <summary>
    /// Запись свойств в реестр
    /// </summary>
    public void WritePropertiesToRegistry()
    {
      RegStorage reg = _GetRegStorage();
      if (reg == null)
        return;

      // Keys come from GetNameOf over the same property expressions used in
      // ReadPropertiesFromRegistry, so both sides must stay matched for saved values to be found
      // again.
      string sName;
      //1. Признаки раскрытия разделов
      sName = Pelvira.Util.GetNameOf(() => IsProfileSectionExpanded);
      // Stored as bool.ToString() text, which KmDialogsUtils.RegRead_bool reads back when the
      // dialog is next opened.
      reg[sName] = IsProfileSectionExpanded.ToString();

      sName = Pelvira.Util.GetNameOf(() => IsGeometrySectionExpanded);
      reg[sName] = IsGeometrySectionExpanded.ToString();

      sName = Pelvira.Util.GetNameOf(() => IsAxisOffsetSectionExpanded);
      reg[sName] = IsAxisOffsetSectionExpanded.ToString();

      sName = Pelvira.Util.GetNameOf(() => IsMarkingSectionExpanded);
      reg[sName] = IsMarkingSectionExpanded.ToString();

      sName = Pelvira.Util.GetNameOf(() => IsSpecificationSectionExpanded);
      reg[sName] = IsSpecificationSectionExpanded.ToString();

      // Insert modes are saved only in the initial-edit case, since that is the only case in which
      // the dialog restores them.
      if (IsInitialEdit)
      {
        sName = Pelvira.Util.GetNameOf(() => IsLoopInsert);
        reg[sName] = IsLoopInsert.ToString();

        sName = Pelvira.Util.GetNameOf(() => MultipleInsert);
        reg[sName] = MultipleInsert.ToString();
      }
    }

    /// <summary>
    /// Чтение свойств из реестра
    /// </summary>
    public void ReadPropertiesFromRegistry()
    {
      // Any exception is swallowed, so flags not yet read keep their defaults or current values.
      try
      {
        RegStorage reg = _GetRegStorage();
        if (reg == null)
          return;

        bool val;
        string sName;
        sName = Pelvira.Util.GetNameOf(() => IsGeometrySectionExpanded);
        // RegRead_bool reports whether a value was read; on false the current value is kept, so a
        // missing key leaves the default in place.
        if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
          IsGeometrySectionExpanded = val;

        sName = Pelvira.Util.GetNameOf(() => IsMarkingSectionExpanded);
        if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
          IsMarkingSectionExpanded = val;

        sName = Pelvira.Util.GetNameOf(() => IsSpecificationSectionExpanded);
        if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
          IsSpecificationSectionExpanded = val;

        sName = Pelvira.Util.GetNameOf(() => IsAxisOffsetSectionExpanded);
        if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
          IsAxisOffsetSectionExpanded = val;

        sName = Pelvira.Util.GetNameOf(() => IsProfileSectionExpanded);
        if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
          IsProfileSectionExpanded = val;

        // Insert modes are restored only for a single contour in initial edit, the case built by
        // the single-contour constructor with true.
        if (EditObjectsCount == 1 && this.IsInitialEdit)
        {
          sName = Pelvira.Util.GetNameOf(() => IsLoopInsert);
          // Loop insert is applied first, so if both saved flags were true, MultipleInsert being
          // set last would clear it again and multiple insert would win.
          if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
            IsLoopInsert = val;

          sName = Pelvira.Util.GetNameOf(() => MultipleInsert);
          if (KmDialogsUtils.RegRead_bool(reg, sName, out val))
            MultipleInsert = val;
        }
      }
      catch { }
    }
    #endregion // Реестр

    #region Private Methods
    /// <summary>
    /// Raises change notifications for all five flags and then for Selected_Projection, because
    /// each of them is derived from the same shared projection property.
    /// </summary>
    private void Notify_Projection_Changed()
    {
      NotifyPropertyChanged(() => Is_Top_Projection);
      NotifyPropertyChanged(() => Is_Left_Projection);
      NotifyPropertyChanged(() => Is_Front_Projection);
      NotifyPropertyChanged(() => Is_Right_Projection);
      NotifyPropertyChanged(() => Is_Bottom_Projection);
      NotifyPropertyChanged(() => Selected_Projection);
    }

    private void EditObjectTypes_Execute(object parameter) {
    }
    #endregion // Methods
  }
}
