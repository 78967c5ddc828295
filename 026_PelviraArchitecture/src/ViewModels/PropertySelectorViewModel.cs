/*
 * Backs one row of a property comparison, holding an existing value and a proposed value and
 * exposing which one, if any, is chosen. SelectedValue is null until the row is selected; once it
 * is, UseNewValue decides which value it returns. The three commands change IsSelected or
 * UseNewValue and then ask every command to recheck whether it can run, so their enabled state
 * stays correct.
 */
using System.Collections.Generic;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels
{
    internal class PropertySelectorViewModel : ViewModelBase
    {
        private bool _bUseNewValue;
        private bool _isSelected;
        private IEnumerable<ImageCachingCommandBase> _commands;
        private readonly object _currentValueObject;
        private readonly object _newValueObject;

        public PropertySelectorViewModel(object currentValueObject, object newValueObject)
        {
            _isSelected = false;
            _currentValueObject = currentValueObject;
            CurrentValueString = _currentValueObject?.ToString();
            _newValueObject = newValueObject;
            NewValueString = _newValueObject?.ToString();
            // Runs the setter, so with no current value the proposed value is chosen from the
            // start, and UseNewValue and SelectedValue changes are raised.
            UseNewValue = currentValueObject == null;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string CurrentValueString { get; set; }

        public string NewValueString { get; set; }

        public bool UseNewValue
        {
            get { return _bUseNewValue; }
            set
            {
                if (_bUseNewValue == value) return;

                _bUseNewValue = value;
                // SelectedValue is computed from this flag, so its bindings are told to re-read as
                // well.
                NotifyPropertyChanged(() => UseNewValue);
                NotifyPropertyChanged(() => SelectedValue);
            }
        }

        /// <summary>
        /// For example, selected with UseNewValue false gives the current value; not selected gives
        /// null whatever the flag is.
        /// </summary>
        public object SelectedValue => !IsSelected ? null : UseNewValue ? _newValueObject : _currentValueObject;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;

                _isSelected = value;
                // SelectedValue also depends on IsSelected, so bindings to it must re-read too.
                NotifyPropertyChanged(() => IsSelected);
                NotifyPropertyChanged(() => SelectedValue);
            }
        }

        public IEnumerable<ICommandItem> Commands
        {
            get
            {
                // Built on first read and then reused, so RaiseCanExecuteChanged reaches the same
                // instances the view is bound to.
                if (_commands == null)
                {
                    _commands = new List<ImageCachingCommandBase>
                    {
                        new ImageCachingCommandBase(Resources.PropertySelectorViewModel_AddPropertyToStyle_CommandCaption, McContext.Images.AddPropertyImage, AddProperty, CanAddProperty),
                        new ImageCachingCommandBase(Resources.PropertySelectorViewModel_RemovePropertyFromStyle_CommandCaption, McContext.Images.DeletePropertyImage, RemoveProperty, CanRemoveProperty),
                        new ImageCachingCommandBase(Resources.PropertySelectorViewModel_SwitchStylePropertyValue_CommandCaption, McContext.Images.SwitchPropertyValueImage, SwitchPropertyValue, CanSwitchProperty)
                    };
                }
                return _commands;
            }
        }

        private void AddProperty(object obj)
        {
            IsSelected = true;
            // Selecting changes the answers of all three can-run checks, so every command is
            // refreshed, not only this one.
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
            // Switching is enabled only when both values exist and are not equal by Equals, since
            // otherwise there is nothing to swap.
            return IsSelected &&
                _newValueObject != null && _currentValueObject != null &&
                !_newValueObject.Equals(_currentValueObject);
        }


        private void RefreshButtons()
        {
            // Walks the cached list, so it depends on Commands having been read first; the command
            // actions are the only callers.
            foreach (var command in _commands)
            {
                command.RaiseCanExecuteChanged();
            }
        }
    }
}
