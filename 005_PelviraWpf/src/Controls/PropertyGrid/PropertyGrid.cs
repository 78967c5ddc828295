using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    /// <summary>
    /// The property grid of a selected object: a row for each browsable property of its type
    /// descriptor (a custom type descriptor gives its own), the name beside the value, which is
    /// edited as text and set through the property's converter.
    /// </summary>
    public class PropertyGrid : ItemsControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject",
            typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).ShowProperties()));

        public PropertyGrid()
        {
            ItemTemplate = (DataTemplate)XamlReader.Parse(
                "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><DockPanel>" +
                "<TextBlock Text='{Binding Name}' Width='150'/>" +
                "<TextBox Text='{Binding Value, UpdateSourceTrigger=LostFocus}' IsReadOnly='{Binding IsReadOnly, Mode=OneWay}'/>" +
                "</DockPanel></DataTemplate>");
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        private void ShowProperties()
        {
            object selected = SelectedObject;
            ItemsSource = selected == null ? null : TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable).Select(p => new Row(selected, p)).ToList();
        }

        /// <summary>A property of the selected object as its row shows it.</summary>
        public class Row
        {
            private readonly object m_owner;
            private readonly PropertyDescriptor m_property;

            public Row(object owner, PropertyDescriptor property)
            {
                m_owner = owner;
                m_property = property;
            }

            public string Name { get { return m_property.DisplayName; } }

            public bool IsReadOnly { get { return m_property.IsReadOnly; } }

            public string Value
            {
                get { return m_property.Converter.ConvertToString(m_property.GetValue(m_owner)); }
                set { m_property.SetValue(m_owner, m_property.Converter.ConvertFromString(value)); }
            }
        }
    }
}
