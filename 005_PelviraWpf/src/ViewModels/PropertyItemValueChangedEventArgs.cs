using System;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>The property item whose value the user changed.</summary>
    public class PropertyItemValueChangedEventArgs : EventArgs
    {
        public PropertyItemValueChangedEventArgs(IPropertyItemViewModel item)
        {
            Item = item;
        }

        public IPropertyItemViewModel Item { get; }
    }
}
