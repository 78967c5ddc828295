/*
 * Backs menu, tool bar and context menu entries: it holds a caption, images, check and enable
 * state, each raising PropertyChanged on set, and runs its callbacks through ICommand. The
 * constructors chain down to the name-only one, with the image constructor loading both the normal
 * and the greyed image from McImageService. CanExecuteChanged reaches handlers both through
 * RaiseCanExecuteChanged and through WPF's global requery.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using Pelvira.Wpf.Media;

namespace Pelvira.Wpf.ViewModels.Commands
{
    /// <summary>
    /// A command of a menu, tool bar or context menu: a caption, images and the callbacks that
    /// run it; its Children make a submenu.
    /// </summary>
    public class CommandItem : ViewModelBase, ICommandItem
    {
        public delegate void ExecuteDelegate(object parameter);
        public delegate bool CanExecuteDelegate(object parameter);

        /// <summary>
        /// Kinds of commands with a standard image: the value is the number of the image in the
        /// host's common image list.
        /// </summary>
        public enum CommandType
        {
            /// <summary>
            /// These numbers are passed as imageId through an int cast by the CommandType
            /// constructors.
            /// </summary>
            AddMaterial = 2,
            RemoveMaterial = 3,
            EditMaterialHatch = 506
        }

        private string _name;
        private string _description;
        private ImageSource _image;
        private ImageSource _disabledImage;
        private bool _isCheckable;
        private bool _isChecked;
        private bool _isEnabled = true;
        private ObservableCollection<ICommandItem> _children;

        public CommandItem(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Goes through the image constructor with no callbacks, so Execute does nothing and
        /// CanExecute depends only on IsEnabled.
        /// </summary>
        public CommandItem(string name, int imageId) : this(name, null, null, imageId)
        {
        }

        public CommandItem(string name, ExecuteDelegate execute) : this(name)
        {
            ExecuteEvent = execute;
        }

        public CommandItem(string name, ExecuteDelegate execute, CanExecuteDelegate canExecute) : this(name, execute)
        {
            CanExecuteEvent = canExecute;
        }

        /// <summary>
        /// imageId is the number of the image in the host's common image list; -1 is none.
        /// </summary>
        public CommandItem(string name, ExecuteDelegate execute, int imageId) : this(name, execute, null, imageId)
        {
        }

        public CommandItem(string name, ExecuteDelegate execute, CanExecuteDelegate canExecute, int imageId) : this(name, execute, canExecute)
        {
            // Any negative id skips both lookups, leaving Image and DisabledImage null.
            if (imageId >= 0)
            {
                _image = McImageService.GetCommonImage(imageId);
                _disabledImage = McImageService.GetCommonGrayedOutImage(imageId);
            }
        }

        public CommandItem(string name, ExecuteDelegate execute, CommandType type) : this(name, execute, null, (int)type)
        {
        }

        public CommandItem(string name, ExecuteDelegate execute, CanExecuteDelegate canExecute, CommandType type) : this(name, execute, canExecute, (int)type)
        {
        }

        public ExecuteDelegate ExecuteEvent { get; set; }

        public CanExecuteDelegate CanExecuteEvent { get; set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged(nameof(Name)); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; NotifyPropertyChanged(nameof(Description)); }
        }

        public virtual IEnumerable<ICommandItem> Children
        {
            // Created on first read and kept, so every later read returns the same collection.
            get { return _children ?? (_children = new ObservableCollection<ICommandItem>()); }
        }

        public ImageSource Image
        {
            get { return _image; }
            set { _image = value; NotifyPropertyChanged(nameof(Image)); }
        }

        public ImageSource DisabledImage
        {
            get { return _disabledImage; }
            set { _disabledImage = value; NotifyPropertyChanged(nameof(DisabledImage)); }
        }

        public bool IsCheckable
        {
            get { return _isCheckable; }
            set { _isCheckable = value; NotifyPropertyChanged(nameof(IsCheckable)); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; NotifyPropertyChanged(nameof(IsChecked)); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; NotifyPropertyChanged(nameof(IsEnabled)); }
        }

        private EventHandler _canExecuteChanged;

        /// <summary>
        /// Each handler is added both to the private list and to CommandManager.RequerySuggested,
        /// so it fires on RaiseCanExecuteChanged and whenever WPF requeries commands; remove undoes
        /// both, so a handler must be removed through this event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public void RaiseCanExecuteChanged()
        {
            // Reaches only the private list, not other commands, and does nothing when no handler
            // is attached.
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual bool CanExecute(object parameter)
        {
            // IsEnabled false wins over the callback; with no callback an enabled item can always
            // run.
            return IsEnabled && (CanExecuteEvent == null || CanExecuteEvent(parameter));
        }

        public virtual void Execute(object parameter)
        {
            // Does not check CanExecute first; with no callback set it does nothing.
            ExecuteEvent?.Invoke(parameter);
        }
    }
}
