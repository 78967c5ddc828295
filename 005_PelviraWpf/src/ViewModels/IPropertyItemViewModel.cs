using System;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// A property shown as an item of a property list: its name, caption, category, value and
    /// the type of the value.
    /// </summary>
    public interface IPropertyItemViewModel : IItemViewModel
    {
        string Name { get; }
        string DisplayName { get; }
        string Category { get; }
        bool IsReadOnly { get; }
        object Value { get; set; }
        Type ValueType { get; }
    }
}
