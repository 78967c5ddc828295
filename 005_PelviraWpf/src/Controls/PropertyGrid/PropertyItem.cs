using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    /// <summary>
    /// A property of the grid's selected object: its name, and its value edited as text (the
    /// editor); a value set goes through the property's converter and raises the grid's
    /// PropertyValueChanged from the item.
    /// </summary>
    public class PropertyItem : PropertyItemBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(string), typeof(PropertyItem), new FrameworkPropertyMetadata(null, OnValueChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(PropertyItem), new FrameworkPropertyMetadata(false));

        private readonly object m_instance;
        private bool m_refreshing;

        public PropertyItem(object instance, PropertyDescriptor property, DataTemplateSelector nameTemplateSelector)
        {
            m_instance = instance;
            PropertyDescriptor = property;
            DisplayName = property.DisplayName;
            IsReadOnly = property.IsReadOnly;
            Template = (ControlTemplate)XamlReader.Parse(
                "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><DockPanel>" +
                "<ContentPresenter Content='{Binding DisplayName, RelativeSource={RelativeSource TemplatedParent}}' Width='150'" +
                " ContentTemplateSelector='{Binding NameTemplateSelector, RelativeSource={RelativeSource TemplatedParent}}'/>" +
                "<ContentPresenter Content='{Binding Editor, RelativeSource={RelativeSource TemplatedParent}}'/>" +
                "</DockPanel></ControlTemplate>");
            DataContext = this;
            TextBox editor = new TextBox();
            editor.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Value") { Source = this, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus });
            editor.SetBinding(TextBox.IsReadOnlyProperty, new System.Windows.Data.Binding("IsReadOnly") { Source = this, Mode = System.Windows.Data.BindingMode.OneWay });
            Editor = editor;
            NameTemplateSelector = nameTemplateSelector;
            Refresh();
        }

        public PropertyDescriptor PropertyDescriptor { get; private set; }

        /// <summary>The type of the property's values.</summary>
        public Type PropertyType
        {
            get { return PropertyDescriptor.PropertyType; }
        }

        /// <summary>Chooses the template that shows the name (the grid's PropertyItemLeftSideControlTemplateSelector).</summary>
        public DataTemplateSelector NameTemplateSelector { get; private set; }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Reads the value of the property again.</summary>
        public void Refresh()
        {
            m_refreshing = true;
            try
            {
                Value = PropertyDescriptor.Converter.ConvertToString(PropertyDescriptor.GetValue(m_instance));
            }
            finally
            {
                m_refreshing = false;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyItem item = (PropertyItem)d;
            if (item.m_refreshing)
                return;
            object oldValue = item.PropertyDescriptor.GetValue(item.m_instance);
            item.PropertyDescriptor.SetValue(item.m_instance, item.PropertyDescriptor.Converter.ConvertFromString((string)e.NewValue));
            item.RaiseEvent(new PropertyValueChangedEventArgs(PropertyGrid.PropertyValueChangedEvent, item, oldValue,
                item.PropertyDescriptor.GetValue(item.m_instance)));
        }
    }
}
