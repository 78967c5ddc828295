/*
 * Keeps the ComboBox selection and the SelectedColor dependency property in step. Each item
 * carries its Color in Tag. Choosing an item writes SelectedColor, and setting SelectedColor
 * selects the matching item or appends a new one. The two directions call each other, and the
 * round trip stops once a value equal to the current one is set, because a dependency property
 * raises no change callback then.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Pelvira.Wpf.Media;

namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// A combo box of colours: ByLayer, ByObject and the standard colours. SelectedColor is the
    /// chosen one; a colour not in the list is added to it when set.
    /// </summary>
    public class McColorComboBox : ComboBox
    {
        /// <summary>
        /// The default is ByObject, and two-way binding is the default, so a bound source receives
        /// the picked colour without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor",
            typeof(Color), typeof(McColorComboBox),
            new FrameworkPropertyMetadata(ColorByObject, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public McColorComboBox()
        {
            foreach (Color color in new[] { ColorByLayer, ColorByObject, StandardColors.Red, StandardColors.Yellow,
                StandardColors.Green, StandardColors.Cyan, StandardColors.Blue, StandardColors.Magenta, StandardColors.White })
                Items.Add(CreateItem(color));
            // The change callback does not run for the default value, so the constructor selects
            // the ByObject item itself.
            SelectItem(SelectedColor);
        }

        public static Color ColorByLayer
        {
            get { return SpecialColors.ByLayer; }
        }

        public static Color ColorByObject
        {
            get { return SpecialColors.ByObject; }
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is ComboBoxItem item)
                SelectedColor = (Color)item.Tag;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((McColorComboBox)d).SelectItem((Color)e.NewValue);
        }

        private void SelectItem(Color color)
        {
            foreach (ComboBoxItem item in Items)
            {
                // The first item whose tag equals the colour is selected. Only a colour with no
                // equal tag gets a new item, so setting the same custom colour twice adds it once.
                if ((Color)item.Tag == color)
                {
                    SelectedItem = item;
                    return;
                }
            }
            ComboBoxItem added = CreateItem(color);
            Items.Add(added);
            SelectedItem = added;
        }

        private static ComboBoxItem CreateItem(Color color)
        {
            object content;
            // ByLayer and ByObject show as text. Every other colour shows as a swatch with its
            // red, green and blue bytes; pure red, for example, reads "RGB(255,0,0)", and alpha is
            // not shown.
            if (color == ColorByLayer)
                content = "ByLayer";
            else if (color == ColorByObject)
                content = "ByObject";
            else
                content = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        new Border { Width = 14, Height = 14, Margin = new Thickness(0, 0, 4, 0), Background = new SolidColorBrush(color), BorderBrush = Brushes.Black, BorderThickness = new Thickness(1) },
                        new TextBlock { Text = string.Format("RGB({0},{1},{2})", color.R, color.G, color.B) }
                    }
                };
            return new ComboBoxItem { Tag = color, Content = content };
        }
    }
}
