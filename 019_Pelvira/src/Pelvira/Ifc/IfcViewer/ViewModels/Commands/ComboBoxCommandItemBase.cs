/*
 * A command item whose choice is one of the display-name and value pairs that a subclass supplies
 * through Items. The current choice is held in SelectedValue, and a PropertyChanged notification
 * is raised when it changes.
 */
using Pelvira;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelvira.Ifc.IfcViewer.ViewModels.Commands
{
    abstract class ComboBoxCommandItemBase : CommandItem, INotifyPropertyChanged
    {
        object _selectedValue;

        public interface IItem
        {
            string DisplayName { get; }
            object Value { get; }
        }

        public abstract IEnumerable<IItem> Items { get; }

        protected ComboBoxCommandItemBase(string name) : base(name) { }

        public object SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                // The static Equals copes with null on either side, and assigning an equal value
                // raises no notification.
                if (!Equals(_selectedValue, value))
                {
                    _selectedValue = value;
                    OnPropertyChanged(nameof(SelectedValue));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
