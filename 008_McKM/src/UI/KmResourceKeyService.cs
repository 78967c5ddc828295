/*
 * Hands out WPF resource keys for the McKM indents, font, brushes and control styles, so that XAML
 * and code can look up the same resources. Each public getter checks its private static field. On
 * the first call it builds a ComponentResourceKey through CreateResourceKey and stores it, and on
 * every later call it returns the stored key. All keys share the KmResourceKeyService type and
 * differ only by their string id, which is "McKM_" followed by the property name. There is no
 * setter or reset, so a key stays once it is created.
 */
using System;
using System.Windows;

namespace McKM.UI
{
  public static class KmResourceKeyService
  {
    /// <summary>
    /// Backing fields for the spacing keys. Each stays null until its getter first runs.
    /// </summary>
    private static ResourceKey m_SmallVerticalIndent_Key;

    private static ResourceKey m_VerticalIndent_Key;

    private static ResourceKey m_HorizontalIndent_Key;

    private static ResourceKey m_HorizontalIndent2_Key;

    private static ResourceKey m_HorizontalIndent3_Key;

    /// <summary>
    /// Backing fields for the font and brush keys, filled on first read.
    /// </summary>
    private static ResourceKey m_FontFamily_Key;

    private static ResourceKey m_PrimaryColorBrush_Key;

    private static ResourceKey m_SecondaryColorBrush_Key;

    private static ResourceKey m_ErrorColorBrush_Key;


    /// <summary>
    /// Backing fields for the dialog control style keys, filled lazily by the getters below.
    /// </summary>
    private static ResourceKey m_DialogBaseImage_StyleKey;

    private static ResourceKey m_DialogBaseTextBox_StyleKey;

    private static ResourceKey m_DialogBaseComboBox_StyleKey;

    private static ResourceKey m_DialogBaseToggleButton_StyleKey;

    private static ResourceKey m_DialogBaseBottomToolbarToggleButton_StyleKey;

    private static ResourceKey m_DialogBaseStdButton_StyleKey;

    private static ResourceKey m_DialogOKButton_StyleKey;

    private static ResourceKey m_DialogCancelButton_StyleKey;

    private static ResourceKey m_DialogCommandButtonBase_StyleKey;

    private static ResourceKey m_DialogToolbar_StyleKey;

    private static ResourceKey m_DialogCommandsItemsControl_StyleKey;

    private static ResourceKey m_DialogBottomToolbar_StyleKey;

    private static ResourceKey m_DialogExpanderSection_StyleKey;

    private static ResourceKey m_DialogExpanderTextBlock_StyleKey;

    private static ResourceKey m_DialogExpanderImage_StyleKey;

    /// <summary>
    /// Backing fields for the keys used when several selected objects hold different values.
    /// </summary>
    private static ResourceKey m_DifferentValuesTextBlock_StyleKey;

    private static ResourceKey m_DifferentValuesTextBox_StyleKey;

    private static ResourceKey m_DifferentValuesComboBox_StyleKey;

    private static ResourceKey m_DifferentValuesCheckBox_StyleKey;

    private static ResourceKey m_PrimaryButton_StyleKey;

    private static ResourceKey m_ProjectionProperties_HeaderTextBlock_StyleKey;

    private static ResourceKey m_ProjectionProperties_AreaBorder_StyleKey;

    private static ResourceKey m_StringListBox_StyleKey;

    private static ResourceKey m_DlgBottomToolbarBorder_StyleKey;
    
    /// <summary>
    /// Backing fields for the window, delete-related and projection template keys.
    /// </summary>
    private static ResourceKey m_Window_StyleKey;
    private static ResourceKey m_EnableDeleteButtonBrush_StyleKey;

    private static ResourceKey m_DeleteCuttingButton_StyleKey;

    private static ResourceKey m_ProjectionTemplateButton_StyleKey;


    /// <summary>
    /// Key for the small vertical spacing. The null test makes creation happen once for this field.
    /// </summary>
    public static ResourceKey SmallVerticalIndent_Key
    {
      get
      {
        if (m_SmallVerticalIndent_Key == null)
          m_SmallVerticalIndent_Key = CreateResourceKey("McKM_SmallVerticalIndent_Key");
        return m_SmallVerticalIndent_Key;
      }
    }

    /// <summary>
    /// Key for the standard vertical spacing, created on its first read.
    /// </summary>
    public static ResourceKey VerticalIndent_Key
    {
      get
      {
        if (m_VerticalIndent_Key == null)
          m_VerticalIndent_Key = CreateResourceKey("McKM_VerticalIndent_Key");
        return m_VerticalIndent_Key;
      }
    }

    /// <summary>
    /// Key for the first horizontal spacing value.
    /// </summary>
    public static ResourceKey HorizontalIndent_Key
    {
      get
      {
        if (m_HorizontalIndent_Key == null)
          m_HorizontalIndent_Key = CreateResourceKey("McKM_HorizontalIndent_Key");
        return m_HorizontalIndent_Key;
      }
    }

    /// <summary>
    /// Key for the second horizontal spacing value, separate from the first.
    /// </summary>
    public static ResourceKey HorizontalIndent2_Key
    {
      get
      {
        if (m_HorizontalIndent2_Key == null)
          m_HorizontalIndent2_Key = CreateResourceKey("McKM_HorizontalIndent2_Key");
        return m_HorizontalIndent2_Key;
      }
    }

    /// <summary>
    /// Key for the third horizontal spacing value.
    /// </summary>
    public static ResourceKey HorizontalIndent3_Key
    {
      get
      {
        if (m_HorizontalIndent3_Key == null)
          m_HorizontalIndent3_Key = CreateResourceKey("McKM_HorizontalIndent3_Key");
        return m_HorizontalIndent3_Key;
      }
    }

    /// <summary>
    /// Key for the shared font family resource.
    /// </summary>
    public static ResourceKey FontFamily_Key
    {
      get
      {
        if (m_FontFamily_Key == null)
          m_FontFamily_Key = CreateResourceKey("McKM_FontFamily_Key");
        return m_FontFamily_Key;
      }
    }

    /// <summary>
    /// Key for the primary brush, built once and reused.
    /// </summary>
    public static ResourceKey PrimaryColorBrush_Key
    {
      get
      {
        if (m_PrimaryColorBrush_Key == null)
          m_PrimaryColorBrush_Key = CreateResourceKey("McKM_PrimaryColorBrush_Key");
        return m_PrimaryColorBrush_Key;
      }
    }

    /// <summary>
    /// Key for the secondary brush, built once and reused.
    /// </summary>
    public static ResourceKey SecondaryColorBrush_Key
    {
      get
      {
        if (m_SecondaryColorBrush_Key == null)
          m_SecondaryColorBrush_Key = CreateResourceKey("McKM_SecondaryColorBrush_Key");
        return m_SecondaryColorBrush_Key;
      }
    }

    /// <summary>
    /// Key for the error brush, built once and reused.
    /// </summary>
    public static ResourceKey ErrorColorBrush_Key
    {
      get
      {
        if (m_ErrorColorBrush_Key == null)
          m_ErrorColorBrush_Key = CreateResourceKey("McKM_ErrorColorBrush_Key");
        return m_ErrorColorBrush_Key;
      }
    }



    /// <summary>
    /// Style key for images in the base dialog.
    /// </summary>
    public static ResourceKey DialogBaseImage_StyleKey
    {
      get
      {
        if (m_DialogBaseImage_StyleKey == null)
          m_DialogBaseImage_StyleKey = CreateResourceKey("McKM_DialogBaseImage_StyleKey");
        return m_DialogBaseImage_StyleKey;
      }
    }

    /// <summary>
    /// Style key for text boxes in the base dialog.
    /// </summary>
    public static ResourceKey DialogBaseTextBox_StyleKey
    {
      get
      {
        if (m_DialogBaseTextBox_StyleKey == null)
          m_DialogBaseTextBox_StyleKey = CreateResourceKey("McKM_DialogBaseTextBox_StyleKey");
        return m_DialogBaseTextBox_StyleKey;
      }
    }

    /// <summary>
    /// Style key for combo boxes in the base dialog.
    /// </summary>
    public static ResourceKey DialogBaseComboBox_StyleKey
    {
      get
      {
        if (m_DialogBaseComboBox_StyleKey == null)
          m_DialogBaseComboBox_StyleKey = CreateResourceKey("McKM_DialogBaseComboBox_StyleKey");
        return m_DialogBaseComboBox_StyleKey;
      }
    }

    /// <summary>
    /// Style key for toggle buttons in the base dialog.
    /// </summary>
    public static ResourceKey DialogBaseToggleButton_StyleKey
    {
      get
      {
        if (m_DialogBaseToggleButton_StyleKey == null)
          m_DialogBaseToggleButton_StyleKey = CreateResourceKey("McKM_DialogBaseToggleButton_StyleKey");
        return m_DialogBaseToggleButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key for toggle buttons placed on the bottom toolbar of a dialog.
    /// </summary>
    public static ResourceKey DialogBaseBottomToolbarToggleButton_StyleKey
    {
      get
      {
        if (m_DialogBaseBottomToolbarToggleButton_StyleKey == null)
          m_DialogBaseBottomToolbarToggleButton_StyleKey = CreateResourceKey("McKM_DialogBaseBottomToolbarToggleButton_StyleKey");
        return m_DialogBaseBottomToolbarToggleButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key for standard buttons in the base dialog.
    /// </summary>
    public static ResourceKey DialogBaseStdButton_StyleKey
    {
      get
      {
        if (m_DialogBaseStdButton_StyleKey == null)
          m_DialogBaseStdButton_StyleKey = CreateResourceKey("McKM_DialogBaseStdButton_StyleKey");
        return m_DialogBaseStdButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the dialog OK button.
    /// </summary>
    public static ResourceKey DialogOKButton_StyleKey
    {
      get
      {
        if (m_DialogOKButton_StyleKey == null)
          m_DialogOKButton_StyleKey = CreateResourceKey("McKM_DialogOKButton_StyleKey");
        return m_DialogOKButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the dialog Cancel button.
    /// </summary>
    public static ResourceKey DialogCancelButton_StyleKey
    {
      get
      {
        if (m_DialogCancelButton_StyleKey == null)
          m_DialogCancelButton_StyleKey = CreateResourceKey("McKM_DialogCancelButton_StyleKey");
        return m_DialogCancelButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key shared as a base by the dialog command buttons.
    /// </summary>
    public static ResourceKey DialogCommandButtonBase_StyleKey
    {
      get
      {
        if (m_DialogCommandButtonBase_StyleKey == null)
          m_DialogCommandButtonBase_StyleKey = CreateResourceKey("McKM_DialogCommandButtonBase_StyleKey");
        return m_DialogCommandButtonBase_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the dialog toolbar.
    /// </summary>
    public static ResourceKey DialogToolbar_StyleKey
    {
      get
      {
        if (m_DialogToolbar_StyleKey == null)
          m_DialogToolbar_StyleKey = CreateResourceKey("McKM_DialogToolbar_StyleKey");
        return m_DialogToolbar_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the items control that holds the dialog commands.
    /// </summary>
    public static ResourceKey DialogCommandsItemsControl_StyleKey
    {
      get
      {
        if (m_DialogCommandsItemsControl_StyleKey == null)
          m_DialogCommandsItemsControl_StyleKey = CreateResourceKey("McKM_DialogCommandsItemsControl_StyleKey");
        return m_DialogCommandsItemsControl_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the dialog bottom toolbar.
    /// </summary>
    public static ResourceKey DialogBottomToolbar_StyleKey
    {
      get
      {
        if (m_DialogBottomToolbar_StyleKey == null)
          m_DialogBottomToolbar_StyleKey = CreateResourceKey("McKM_DialogBottomToolbar_StyleKey");
        return m_DialogBottomToolbar_StyleKey;
      }
    }

    /// <summary>
    /// Style key for expander sections in dialogs.
    /// </summary>
    public static ResourceKey DialogExpanderSection_StyleKey
    {
      get
      {
        if (m_DialogExpanderSection_StyleKey == null)
          m_DialogExpanderSection_StyleKey = CreateResourceKey("McKM_DialogExpanderSection_StyleKey");
        return m_DialogExpanderSection_StyleKey;
      }
    }

    /// <summary>
    /// Style key for text blocks inside the dialog expanders.
    /// </summary>
    public static ResourceKey DialogExpanderTextBlock_StyleKey
    {
      get
      {
        if (m_DialogExpanderTextBlock_StyleKey == null)
          m_DialogExpanderTextBlock_StyleKey = CreateResourceKey("McKM_DialogExpanderTextBlock_StyleKey");
        return m_DialogExpanderTextBlock_StyleKey;
      }
    }

    /// <summary>
    /// Style key for images inside the dialog expanders.
    /// </summary>
    public static ResourceKey DialogExpanderImage_StyleKey
    {
      get
      {
        if (m_DialogExpanderImage_StyleKey == null)
          m_DialogExpanderImage_StyleKey = CreateResourceKey("McKM_DialogExpanderImage_StyleKey");
        return m_DialogExpanderImage_StyleKey;
      }
    }

    /// <summary>
    /// Style key for a text block shown when values differ.
    /// </summary>
    public static ResourceKey DifferentValuesTextBlock_StyleKey
    {
      get
      {
        if (m_DifferentValuesTextBlock_StyleKey == null)
          m_DifferentValuesTextBlock_StyleKey = CreateResourceKey("McKM_DifferentValuesTextBlock_StyleKey");
        return m_DifferentValuesTextBlock_StyleKey;
      }
    }

    /// <summary>
    /// Style key for a text box shown when values differ.
    /// </summary>
    public static ResourceKey DifferentValuesTextBox_StyleKey
    {
      get
      {
        if (m_DifferentValuesTextBox_StyleKey == null)
          m_DifferentValuesTextBox_StyleKey = CreateResourceKey("McKM_DifferentValuesTextBox_StyleKey");
        return m_DifferentValuesTextBox_StyleKey;
      }
    }

    /// <summary>
    /// Style key for a combo box shown when values differ.
    /// </summary>
    public static ResourceKey DifferentValuesComboBox_StyleKey
    {
      get
      {
        if (m_DifferentValuesComboBox_StyleKey == null)
          m_DifferentValuesComboBox_StyleKey = CreateResourceKey("McKM_DifferentValuesComboBox_StyleKey");
        return m_DifferentValuesComboBox_StyleKey;
      }
    }

    /// <summary>
    /// Style key for a check box shown when values differ.
    /// </summary>
    public static ResourceKey DifferentValuesCheckBox_StyleKey
    {
      get
      {
        if (m_DifferentValuesCheckBox_StyleKey == null)
          m_DifferentValuesCheckBox_StyleKey = CreateResourceKey("McKM_DifferentValuesCheckBox_StyleKey");
        return m_DifferentValuesCheckBox_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the primary button.
    /// </summary>
    public static ResourceKey PrimaryButton_StyleKey
    {
      get
      {
        if (m_PrimaryButton_StyleKey == null)
          m_PrimaryButton_StyleKey = CreateResourceKey("McKM_PrimaryButton_StyleKey");
        return m_PrimaryButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the header text block of the projection properties.
    /// </summary>
    public static ResourceKey ProjectionProperties_HeaderTextBlock_StyleKey
    {
      get
      {
        if (m_ProjectionProperties_HeaderTextBlock_StyleKey == null)
          m_ProjectionProperties_HeaderTextBlock_StyleKey = CreateResourceKey("McKM_ProjectionProperties_HeaderTextBlock_StyleKey");
        return m_ProjectionProperties_HeaderTextBlock_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the border around the projection properties area.
    /// </summary>
    public static ResourceKey ProjectionProperties_AreaBorder_StyleKey
    {
      get
      {
        if (m_ProjectionProperties_AreaBorder_StyleKey == null)
          m_ProjectionProperties_AreaBorder_StyleKey = CreateResourceKey("McKM_ProjectionProperties_AreaBorder_StyleKey");
        return m_ProjectionProperties_AreaBorder_StyleKey;
      }
    }

    /// <summary>
    /// Style key for a list box of strings.
    /// </summary>
    public static ResourceKey StringListBox_StyleKey
    {
      get
      {
        if (m_StringListBox_StyleKey == null)
          m_StringListBox_StyleKey = CreateResourceKey("McKM_StringListBox_StyleKey");
        return m_StringListBox_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the border of a dialog bottom toolbar.
    /// </summary>
    public static ResourceKey DlgBottomToolbarBorder_StyleKey
    {
      get
      {
        if (m_DlgBottomToolbarBorder_StyleKey == null)
          m_DlgBottomToolbarBorder_StyleKey = CreateResourceKey("McKM_DlgBottomToolbarBorder_StyleKey");
        return m_DlgBottomToolbarBorder_StyleKey;
      }
    }
    
    /// <summary>
    /// Style key for windows.
    /// </summary>
    public static ResourceKey Window_StyleKey
    {
      get
      {
        if (m_Window_StyleKey == null)
          m_Window_StyleKey = CreateResourceKey("McKM_Window_StyleKey");
        return m_Window_StyleKey;
      }
    }


    /// <summary>
    /// Key whose id names an enable-delete button brush, created lazily like the others.
    /// </summary>
    public static ResourceKey EnableDeleteButtonBrush_StyleKey
    {
      get
      {
        if (m_EnableDeleteButtonBrush_StyleKey == null)
          m_EnableDeleteButtonBrush_StyleKey = CreateResourceKey("McKM_EnableDeleteButtonBrush_StyleKey");
        return m_EnableDeleteButtonBrush_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the delete cutting button.
    /// </summary>
    public static ResourceKey DeleteCuttingButton_StyleKey
    {
      get
      {
        if (m_DeleteCuttingButton_StyleKey == null)
          m_DeleteCuttingButton_StyleKey = CreateResourceKey("McKM_DeleteCuttingButton_StyleKey");
        return m_DeleteCuttingButton_StyleKey;
      }
    }

    /// <summary>
    /// Style key for the projection template button.
    /// </summary>
    public static ResourceKey ProjectionTemplateButton_StyleKey
    {
      get
      {
        if (m_ProjectionTemplateButton_StyleKey == null)
          m_ProjectionTemplateButton_StyleKey = CreateResourceKey("McKM_ProjectionTemplateButton_StyleKey");
        return m_ProjectionTemplateButton_StyleKey;
      }
    }

    /// <summary>
    /// Builds a ComponentResourceKey from this class's type and the given id. ComponentResourceKey
    /// equality compares the type and the id, so a resource declared in XAML with the same pair
    /// matches the key. Two keys built separately with equal ids are also equal, which means the
    /// caching in the getters saves allocations rather than being needed for lookups. Changing an
    /// id string here or in a getter breaks lookups for resources declared under the old id.
    /// </summary>
    private static ResourceKey CreateResourceKey(String resourceId)
    {
      return new ComponentResourceKey(typeof(KmResourceKeyService), resourceId);
    }
  }
}
