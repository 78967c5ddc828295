using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// A list of property items (IPropertyItemViewModel): each row shows the caption beside an
    /// editor of the value; a row is selected when its item is.
    /// </summary>
    public class McPropertyListBox : ListBox
    {
        public McPropertyListBox()
        {
            ItemTemplate = (DataTemplate)XamlReader.Parse(
                "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
                "xmlns:c='clr-namespace:Pelvira.Wpf.Controls;assembly=mapiwpf'><DockPanel>" +
                "<TextBlock Text='{Binding DisplayName}' Width='150'/><c:McPropertyListBoxItemEditor/>" +
                "</DockPanel></DataTemplate>");
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new McPropertyListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is McPropertyListBoxItem;
        }
    }

    /// <summary>A row of a McPropertyListBox, selected together with its item.</summary>
    public class McPropertyListBoxItem : ListBoxItem
    {
        public McPropertyListBoxItem()
        {
            SetBinding(IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
        }
    }

    /// <summary>
    /// The editor of a property item's value: its text through the converter of the value's
    /// type, written back when the editor loses focus or on Enter (Escape shows the value again).
    /// </summary>
    public class McPropertyListBoxItemEditor : ContentControl
    {
        private readonly TextBox _text = new TextBox();

        public McPropertyListBoxItemEditor()
        {
            Content = _text;
            DataContextChanged += (s, e) => ShowValue();
            _text.LostFocus += (s, e) => Commit();
            _text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    Commit();
                else if (e.Key == Key.Escape)
                    ShowValue();
            };
        }

        private IPropertyItemViewModel Item
        {
            get { return DataContext as IPropertyItemViewModel; }
        }

        private static TypeConverter ConverterOf(IPropertyItemViewModel item)
        {
            return TypeDescriptor.GetConverter(item.ValueType ?? item.Value?.GetType() ?? typeof(string));
        }

        private void ShowValue()
        {
            IPropertyItemViewModel item = Item;
            _text.IsReadOnly = item == null || item.IsReadOnly;
            _text.Text = item == null ? string.Empty : ConverterOf(item).ConvertToString(item.Value);
        }

        private void Commit()
        {
            IPropertyItemViewModel item = Item;
            if (item == null || item.IsReadOnly)
                return;
            try
            {
                item.Value = ConverterOf(item).ConvertFromString(_text.Text);
            }
            catch (Exception e) when (e is NotSupportedException || e is FormatException || e.InnerException is FormatException)
            {
                ShowValue();
            }
        }
    }
}
