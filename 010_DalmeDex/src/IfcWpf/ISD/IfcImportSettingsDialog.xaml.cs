using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Wpf;
using Pelvira.Wpf.Controls;
using Pelvira.Wpf.Extensions;
using Pelvira.BimAccess;

namespace DalmeDex.IfcWpf.ISD
{
    /// <summary>
    /// Interaction logic for IfcImportSettingsDialog.xaml
    /// </summary>
    public partial class IfcImportSettingsDialog : Pelvira.Wpf.McWindow
    {
        #region ConstructorDetails
        public IfcImportSettingsDialog()
        {
            InitializeComponent();
            this.SetWin32Owner(McContext.MainWindowHandle);
            this.RemoveMaxMinButtons();
            // Установить контекст привязки данных для класса
            DataContext = new IfcImportSettingsViewModel();
        }
        #endregion

        #region Validatons
        #region Layer name validation rule
        /// <summary>
        /// Гарантирует, что имя слоя не содержит управляющих символов,
        /// пробелы, и символы, запрещенные использованием в именах AutoCAD.
        /// </summary>
        private class LayerNameValidationRule : ValidationRule
        {
            /// <summary>
            /// Символы, которые AutoCAD не позволяет использвать в имени слоя.
            /// </summary>
            const string ForbiddenCharacters = @"<>/\"":;?*|,=`";

            /// <summary>
            /// Проверяет правильность имени слоя.
            /// </summary>
            /// <param name="value">Значение элемента управления, требуемое для проверки.</param>
            /// <param name="cultureInfo">Информация о культуре приложения.</param>
            /// <returns>Результат проверки правильности имени слоя, 
            /// пробрасывается во внешний мир по цепочке.</returns>
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                // Anything passed in that is not a string makes this cast throw.
                string layerName = (string)value;
                if (string.IsNullOrEmpty(layerName))
                {
                    // An empty name passes here and is then replaced by the default layer name in
                    // ConvertBack.
                    return ValidationResult.ValidResult; // Пустое имя можно оставить.
                }

                foreach (char ch in layerName)
                {
                    if (char.IsWhiteSpace(ch) || // Пробельный символ,
                        char.IsControl(ch) || // управляющий символ (перевод строки, табуляция etc.)
                        ForbiddenCharacters.Contains(ch)) // или запрещенный AutoCAD символ.
                    {
                        // The error text repeats ForbiddenCharacters literally, so any change to
                        // the constant has to be made in this message too.
                        return new ValidationResult(false,
                            IfcImportSettingsResources.LayerNameErrorMessage +
                            " <>/\\\":;?*|,=`.");
                    }
                }

                return ValidationResult.ValidResult;
            }
        }

        /// <summary>
        /// Hole that allows XAML to use this ValidationRule instance.
        /// </summary>
        public static ValidationRule IfcObjectLayerNameValidationRule
        {
            // Each access returns a new instance, so every ComboBox gets its own rule object.
            get { return new LayerNameValidationRule(); }
        }
        #endregion
        #endregion

        #region Value Converters
        #region Layer style value converter
        /// <summary>
        /// Field that converts empty layer names to the default layer name if user leaves
        /// the field empty during editing.
        /// </summary>
        private class LayerNameToLayerNameConverter : IValueConverter
        {

            /// <summary>
            /// A two-way conversion between the value of the cell and
            /// the displayed text. Returns what was passed to it.
            /// </summary>
            public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                return value;
            }

            /// <summary>
            /// A two-way conversion between the value of the cell and
            /// the displayed text. Replaces empty string with the
            /// default value.
            /// </summary>
            public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                string layerName = value as string;
                if (!string.IsNullOrEmpty(layerName))
                {
                    return layerName;
                }
                // Both null and empty text become DefaultLayerName, so the @layer attribute is
                // never written back empty.
                return Tools.IfcImportSettings.DefaultLayerName;
            }
        }

        /// <summary>
        /// Hole that allows XAML to use this ValueConverter instance
        /// </summary>
        public static IValueConverter IfcObjectLayerNameConverter
        {
            get { return new LayerNameToLayerNameConverter(); }
        }
        #endregion

        #region Color value converter
        /// <summary>
        /// Field that converts string property values of layer style object
        /// to colors and properties of color combo box and vice versa.
        /// </summary>
        private class StringToColorConverter : IValueConverter
        {
            /// <summary>
            /// String literal that corresponds to MultiCAD "ByLayer" color property.
            /// </summary>
            private const string ByLayerColorText = "ByLayer";
            /// <summary>
            /// String literal that corresponds to MultiCAD "ByObject" color property.
            /// </summary>
            private const string ByObjectColorText = "ByObject";

            /// <summary>
            /// Singleton instance.
            /// </summary>
            public static readonly StringToColorConverter
                Instance = new StringToColorConverter();

            /// <summary>
            /// A one-way conversion between value of column cell in model
            /// and displayed color preview.
            /// </summary>
            /// <param name="value">Value read from column cell in data collection.</param>
            /// <param name="targetType">Column type. Must be Color.</param>
            /// <param name="parameter">Not used.</param>
            /// <param name="culture">Culture.</param>
            /// <returns></returns>
            public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                // DoNothing leaves the combo box's current color untouched when the value is not a
                // string or the target is not Color.
                if ( !(value is string) || targetType != typeof(Color))
                {
                    return Binding.DoNothing;
                }
                string textColor = (string)value;
                if (textColor == ByLayerColorText)
                {
                    return McColorComboBox.ColorByLayer;
                }
                if (textColor == ByObjectColorText)
                {
                    return McColorComboBox.ColorByObject;
                }
                // This accepts "rgb ( 10 , 20 , 30 )" in any letter case and with any spacing.
                // Each component may have up to three digits, including none at all.
                var m = new Regex(@"RGB\s*\(\s*([0-9]{0,3})\s*,\s*([0-9]{0,3})\s*,\s*([0-9]{0,3})\s*\)",
                    RegexOptions.IgnoreCase).Match((string)value);
                if (m.Success)
                {
                    try
                    {
                        GroupCollection groups = m.Groups;
                        // byte.Parse throws on an empty group or on a value over 255, such as
                        // "RGB(300,0,0)". The catch below then falls back to ByObject.
                        var red = byte.Parse(groups[1].Value);
                        var green = byte.Parse(groups[2].Value);
                        var blue = byte.Parse(groups[3].Value);
                        return Color.FromArgb(255, red, green, blue);
                    }
                    catch (Exception e)
                    {
                        McContext.DebugOutputMessage(e);
                        return McColorComboBox.ColorByObject;
                    }
                }
                // Any text that does not match, such as a misspelt "bylayer", is shown as
                // ByObject.
                return McColorComboBox.ColorByObject;
            }

            /// <summary>
            /// Converts the selected color back to its string representation.
            /// </summary>
            /// <param name="value">The color selected in the color combo box.</param>
            /// <param name="targetType">The type to convert to. Must be String.</param>
            /// <param name="parameter">Not used.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns></returns>
            public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                // UnsetValue here makes the binding treat the conversion as failed and leave
                // @color unchanged.
                if (!(value is Color) || targetType != typeof(string))
                {
                    return DependencyProperty.UnsetValue;
                }
                Color color = (Color)value;
                if (color == McColorComboBox.ColorByLayer)
                {
                    return ByLayerColorText;
                }
                if (color == McColorComboBox.ColorByObject)
                {
                    return ByObjectColorText;
                }
                // Alpha is dropped, so the text round-trips only for opaque colors. For example,
                // R=255, G=0, B=10 is written as "RGB(255,0,10)".
                return string.Format("RGB({0},{1},{2})",
                    (int)color.R,
                    (int)color.G,
                    (int)color.B);
            }
        }

        /// <summary>
        /// Hole that allows XAML to use this ValueConverter instance
        /// </summary>
        public static IValueConverter IfcObjectColorConverter
        {
            get { return StringToColorConverter.Instance; }
        }
        #endregion

        #region Visibility value converter
        /// <summary>
        /// Field that converts string property values of layer style object
        /// to boolean visibility and vice versa.
        /// </summary>
        private class StringToBooleanConverter : IValueConverter
        {
            /// <summary>
            /// Singleton instance.
            /// </summary>
            public static readonly StringToBooleanConverter
                Instance = new StringToBooleanConverter();

            /// <summary>
            /// A one-way conversion between value of
            /// boolean visibility cell in model and
            /// displayed boolean visibility field.
            /// </summary>
            /// <param name="value">Value read from column cell in data collection.</param>
            /// <param name="targetType">Column type. Must be nullable Boolean.</param>
            /// <param name="parameter">Not used.</param>
            /// <param name="culture">Culture.</param>
            /// <returns></returns>
            public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                if (!(value is string) || targetType != typeof(bool?))
                {
                    return Binding.DoNothing;
                }
                // Only "true" in any letter case gives a checked box. Any other text, including
                // "1" or "yes", shows unchecked.
                return ((string)value).ToLower() == "true";
            }

            /// <summary>
            /// A two-way conversion for boolean visibility field
            /// in IfcImportSettingsDialog.
            /// </summary>
            /// <param name="value">The state of the visibility check box.</param>
            /// <param name="targetType">The type to convert to. Must be String.</param>
            /// <param name="parameter">Not used.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns></returns>
            public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                if (!(value is bool?) || targetType != typeof(string))
                {
                    return DependencyProperty.UnsetValue;
                }
                bool? visible = (bool?)value;
                // An indeterminate (null) check box is written back as "false".
                if (visible.HasValue && visible.Value)
                {
                    return "true";
                }
                return "false";
            }
        }

        /// <summary>
        /// Hole that allows XAML to use this ValueConverter instance
        /// </summary>
        public static IValueConverter IfcObjectVisibilityConverter
        {
            get { return StringToBooleanConverter.Instance; }
        }
        #endregion
        #endregion

        #region UI events
        /// <summary>
        /// Вызывается при редактировании слоя то ли после ввода, то ли
        /// при отрыве фокуса от ComboBox.
        /// </summary>
        private void LayerNameComboBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            ComboBox source = e.OriginalSource as ComboBox;
            if (source == null)
            {
                return;
            }

            // The text is read after the source update, so it is the value that already passed
            // validation. An empty entry arrives here as empty text, while the stored attribute
            // holds DefaultLayerName.
            string layerName = source.Text;
            ((IfcImportSettingsViewModel)DataContext).AddLayerName(layerName);
        }
        #endregion

        /// <summary>
        /// An instance of the <c>ItemsSourceSortingConverter</c> class.
        /// </summary>
        public static IValueConverter ListViewSortingConverter
        {
            get
            {
                // Each use creates a new converter. Sorting is applied to the shared default view
                // of the collection, so other bindings to the same collection also see it sorted.
                return new ItemsSourceSortingConverter();
            }
        }

        /// <summary>
        /// Provides sorting of the rows in the layer style settings dialog.
        /// </summary>
        private class ItemsSourceSortingConverter : IValueConverter
        {
            /// <summary>
            /// Sorts rows of the table in the layer style settings dialog
            /// by the entry name.
            /// </summary>
            /// <param name="value">Items source of the table.</param>
            /// <param name="targetType">Not used.</param>
            /// <param name="parameter">Not used.</param>
            /// <param name="culture">Not used.</param>
            /// <returns>The same items source, sorted.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return DependencyProperty.UnsetValue;

                ICollectionView view = CollectionViewSource.GetDefaultView(value);
                // The previous sorts are cleared before the @name sort is added, so sorting never
                // stacks when the converter runs again.
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(
                   new SortDescription("@name", ListSortDirection.Ascending));
                view.Refresh();

                // The original collection is returned rather than the view. The ListView still
                // shows it sorted because WPF binds an ItemsControl to that same default view.
                return value;
            }

            /// <summary>
            /// Not used converter.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }

        #region Preferences
        protected override WindowPersistedParameters PersistedParameters
        {
            get { return WindowPersistedParameters.All; }
        }
        #endregion
    }
}
