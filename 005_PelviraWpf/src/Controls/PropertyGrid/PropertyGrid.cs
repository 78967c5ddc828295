using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelvira.Wpf.Controls.PropertyGrid
{
    /// <summary>
    /// The property grid of a selected object: an item (PropertyItem) for each browsable property of
    /// its type descriptor (a custom type descriptor gives its own), the name beside the value, which
    /// is edited as text and set through the property's converter. The item that has the keyboard
    /// focus is the selected one.
    /// </summary>
    public class PropertyGrid : ItemsControl, IPropertyContainer
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject",
            typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, OnSelectedObjectChanged));

        public static readonly DependencyProperty SelectedPropertyItemProperty = DependencyProperty.Register("SelectedPropertyItem",
            typeof(PropertyItemBase), typeof(PropertyGrid), new PropertyMetadata(null, OnSelectedPropertyItemChanged));

        public static readonly RoutedEvent SelectedObjectChangedEvent = EventManager.RegisterRoutedEvent("SelectedObjectChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(PropertyGrid));

        public static readonly RoutedEvent SelectedPropertyItemChangedEvent = EventManager.RegisterRoutedEvent("SelectedPropertyItemChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<PropertyItemBase>), typeof(PropertyGrid));

        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent("PropertyValueChanged",
            RoutingStrategy.Bubble, typeof(PropertyValueChangedEventHandler), typeof(PropertyGrid));

        private readonly EditorDefinitionCollection m_editorDefinitions = new EditorDefinitionCollection();
        private readonly PropertyDefinitionCollection m_propertyDefinitions = new PropertyDefinitionCollection();

        public PropertyGrid()
        {
            AddHandler(GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler((sender, e) =>
            {
                PropertyItem item = (e.OriginalSource as DependencyObject).FindItem();
                if (item != null)
                    SelectedPropertyItem = item;
            }));
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public PropertyItemBase SelectedPropertyItem
        {
            get { return (PropertyItemBase)GetValue(SelectedPropertyItemProperty); }
            set { SetValue(SelectedPropertyItemProperty, value); }
        }

        /// <summary>Raised after the grid shows the properties of another selected object.</summary>
        public event RoutedPropertyChangedEventHandler<object> SelectedObjectChanged
        {
            add { AddHandler(SelectedObjectChangedEvent, value); }
            remove { RemoveHandler(SelectedObjectChangedEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<PropertyItemBase> SelectedPropertyItemChanged
        {
            add { AddHandler(SelectedPropertyItemChangedEvent, value); }
            remove { RemoveHandler(SelectedPropertyItemChangedEvent, value); }
        }

        /// <summary>Raised by an item after the value of its property was set.</summary>
        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            add { AddHandler(PropertyValueChangedEvent, value); }
            remove { RemoveHandler(PropertyValueChangedEvent, value); }
        }

        /// <summary>The registry key under which the grid keeps its state (none when empty).</summary>
        public string StoragePath { get; set; }

        /// <summary>Chooses the template that shows the name of each item (the item's default when null).</summary>
        public DataTemplateSelector PropertyItemLeftSideControlTemplateSelector { get; set; }

        /// <summary>Reads the values of the properties again.</summary>
        public void Update()
        {
            foreach (PropertyItem item in Items.OfType<PropertyItem>())
                item.Refresh();
        }

        #region IPropertyContainer

        public ContainerHelperBase ContainerHelper { get; } = new ContainerHelperBase();

        public Style PropertyContainerStyle { get { return null; } }

        public EditorDefinitionCollection EditorDefinitions { get { return m_editorDefinitions; } }

        public PropertyDefinitionCollection PropertyDefinitions { get { return m_propertyDefinitions; } }

        public bool IsCategorized { get { return false; } }

        public bool IsSortingEnabled { get { return false; } }

        public bool AutoGenerateProperties { get { return true; } }

        FilterInfo IPropertyContainer.FilterInfo { get { return new FilterInfo(); } }

        #endregion

        private void ShowProperties()
        {
            object selected = SelectedObject;
            SelectedPropertyItem = null;
            ItemsSource = selected == null ? null : TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable).Select(p => new PropertyItem(selected, p, PropertyItemLeftSideControlTemplateSelector)).ToList();
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid grid = (PropertyGrid)d;
            grid.ShowProperties();
            grid.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, SelectedObjectChangedEvent));
        }

        private static void OnSelectedPropertyItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid grid = (PropertyGrid)d;
            grid.RaiseEvent(new RoutedPropertyChangedEventArgs<PropertyItemBase>((PropertyItemBase)e.OldValue,
                (PropertyItemBase)e.NewValue, SelectedPropertyItemChangedEvent));
        }
    }

    /// <summary>What hosts property items keeps of them (nothing more than the grid itself here).</summary>
    public class ContainerHelperBase
    {
    }

    /// <summary>The editors given to properties in place of the default text box (none here).</summary>
    public class EditorDefinitionCollection : System.Collections.ObjectModel.Collection<object>
    {
    }

    /// <summary>The properties given to the grid in place of those of the selected object (none here).</summary>
    public class PropertyDefinitionCollection : System.Collections.ObjectModel.Collection<object>
    {
    }

    internal static class PropertyItemSearch
    {
        /// <summary>The property item that holds an element (the element itself when it is one).</summary>
        internal static PropertyItem FindItem(this DependencyObject element)
        {
            return element as PropertyItem ?? (element == null ? null : Extensions.DependencyObjectExtensions.FindVisualParent<PropertyItem>(element));
        }
    }
}
