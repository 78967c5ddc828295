/*
 * Represents one property that may be written to elements, offering its current value and a new
 * one. IsSelected decides whether the property is written at all, UseNewValue picks which of the
 * two values, and SelectedValue combines them. Three command items (add, remove, switch) drive
 * these flags. Each action refreshes the can-execute state of all three, since each one's
 * enablement depends on the flags just changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    internal class PropertySelectorViewModel : ViewModelBase
    {
        private bool _useNewValue = false;
        private bool _isSelected = false;
        private IEnumerable<CommandItem> _commands;
        /// <summary>
        /// Kept as objects so SelectedValue returns the original values; the string properties are
        /// only for display.
        /// </summary>
        private readonly object _currentValueObject;
        private readonly object _newValueObject;

        /// <summary>
        /// Инициализирует класс.
        /// </summary>
        public PropertySelectorViewModel(object currentValueObject, object newValueObject)
        {
            _isSelected = false;

            _currentValueObject = currentValueObject;
            // A null object gives a null string rather than an exception.
            CurrentValueString = _currentValueObject?.ToString();

            _newValueObject = newValueObject;
            NewValueString = _newValueObject?.ToString();

            // With no current value the new value is preferred from the start.
            UseNewValue = (currentValueObject == null);

        }

        /// <summary>
        /// Gets\sets name of shared property.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets display name of shared property.
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets value of property for current element as <see cref="System.String"/>.
        /// </summary>
        public string CurrentValueString
        {
            get;
            set;
        }

        /// <summary>
        /// Gets value of property for <see cref="List{T}"/> of elements as <see cref="System.String"/> .
        /// </summary>
        public string NewValueString
        {
            get;
            set;
        }

        /// <summary>
        /// Флаг, показывает нужно ли записывать новое значение
        /// </summary>
        public bool UseNewValue
        {
            get { return _useNewValue; }
            set
            {
                if (_useNewValue != value)
                {
                    _useNewValue = value;
                    NotifyPropertyChanged(() => UseNewValue);
                    // SelectedValue depends on this flag, so its binding is notified too.
                    NotifyPropertyChanged(() => SelectedValue);
                }
            }
        }

        /// <summary>
        /// Возвращает выбранное значение свойства
        /// </summary>
        public object SelectedValue
        {
            // For example, a selected property with UseNewValue false returns the current value,
            // and an unselected property returns null regardless.
            get
            {
                if (!IsSelected)
                {
                    return null;
                }

                return UseNewValue ? _newValueObject : _currentValueObject;
            }
        }

        /// <summary>
        /// Показывает, будет ли свойство записано в элементы
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(() => IsSelected);
                }
            }
        }

        public IEnumerable<ICommandItem> Commands
        {
            get
            {
                // Built once, on first read. RefreshButtons reads the field directly, so it relies
                // on this getter having run first; that holds because the actions are reachable
                // only through these items.
                if (_commands == null)
                {
                    _commands = new List<CommandItem>()
                    {
                        new CommandItem(Properties.Resources.PropertySelectorViewModel_AddPropertyToStyle_CommandCaption,
                            AddProperty,
                            CanAddProperty, 
                            Images.IconAdd),
                        new CommandItem(Properties.Resources.PropertySelectorViewModel_RemovePropertyFromStyle_CommandCaption, 
                            RemoveProperty,
                            CanRemoveProperty, 
                            Images.IconCancel),
                        new CommandItem(Properties.Resources.PropertySelectorViewModel_SwitchStylePropertyValue_CommandCaption, 
                            SwitchPropertyValue, 
                            CanSwitchProperty,
                            Images.IconRefresh),
                    };
                }

                // The Select projection hands out a new sequence instead of the list itself, so
                // callers cannot cast it back and modify it.
                return _commands.Select(c => c);
            }
        }

        private void AddProperty(object obj)
        {
            IsSelected = true;
            RefreshButtons();
        }

        private void RemoveProperty(object obj)
        {
            IsSelected = false;
            RefreshButtons();
        }

        private void SwitchPropertyValue(object obj)
        {
            UseNewValue = !UseNewValue;
            RefreshButtons();
        }

        private bool CanAddProperty(object obj)
        {
            return !IsSelected;
        }

        private bool CanRemoveProperty(object obj)
        {
            return IsSelected;
        }

        private bool CanSwitchProperty(object obj)
        {
            // Switching is offered only when both values exist and differ by Equals. For example,
            // current 5 and new 5 disables it, while current 5 and new 7 enables it.
            return IsSelected && _newValueObject != null && _currentValueObject != null && !_newValueObject.Equals(_currentValueObject);
        }

        private void RefreshButtons()
        {
            foreach (var command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }
    }
}
