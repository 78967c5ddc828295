using System;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// A property of a property list, filled by hand or from a dynamic property of an object
    /// (InitFrom).
    /// </summary>
    public class PropertyItemViewModel : ItemViewModelBase, IPropertyItemViewModel
    {
        private string _name;
        private string _displayName;
        private string _category;
        private bool _isReadOnly;
        private object _value;
        private Type _valueType;

        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged("Name"); }
        }

        /// <summary>The caption; the name where none was given.</summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(_displayName) ? _name : _displayName; }
            set { _displayName = value; NotifyPropertyChanged("DisplayName"); }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; NotifyPropertyChanged("Category"); }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; NotifyPropertyChanged("IsReadOnly"); }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                    return;
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public Type ValueType
        {
            get { return _valueType; }
            set { _valueType = value; NotifyPropertyChanged("ValueType"); }
        }

        /// <summary>
        /// Takes the name, caption, category, access and value of a dynamic property or of another
        /// property item; false for any other source.
        /// </summary>
        public virtual bool InitFrom(object source)
        {
            if (source is McDynamicProperty property)
            {
                Name = property.Name;
                DisplayName = property.DisplayName;
                Category = property.Category;
                IsReadOnly = property.IsReadOnly;
                ValueType = property.PropertyType;
                Value = property.GetValue();
                return true;
            }
            if (source is IPropertyItemViewModel item)
            {
                Name = item.Name;
                DisplayName = item.DisplayName;
                Category = item.Category;
                IsReadOnly = item.IsReadOnly;
                ValueType = item.ValueType;
                Value = item.Value;
                return true;
            }
            return false;
        }
    }
}
