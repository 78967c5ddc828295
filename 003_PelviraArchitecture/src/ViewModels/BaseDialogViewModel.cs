/*
 * Holds a dialog's caption, help id and options id. Constructors chain, each adding one argument
 * and turning null into an empty string. Only Caption can be set from outside, and each property
 * raises a change notification only when its value really changes. Commands is an empty list here
 * for subclasses to override.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class BaseDialogViewModel : ViewModelBase
    {
        private string _caption;
        private string _helpId;
        private string _optionsId;

        public BaseDialogViewModel()
        {
            _caption = String.Empty;
            // Going through the private setters, and since the fields start as null, these
            // assignments raise change notifications during construction, unlike the direct
            // _caption assignment.
            HelpId = String.Empty;
            OptionsId = String.Empty;
        }

        public BaseDialogViewModel(string caption)
            : this()
        {
            _caption = caption ?? String.Empty;
        }

        public BaseDialogViewModel(string caption, string helpId)
            : this(caption)
        {
            HelpId = helpId ?? String.Empty;
        }

        public BaseDialogViewModel(string caption, string helpId, string optionsId)
            : this(caption, helpId)
        {
            OptionsId = optionsId ?? String.Empty;
        }

        public string Caption
        {
            get { return _caption; }
            // Unlike the constructors, this setter stores null as given.
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    NotifyPropertyChanged(() => Caption);
                }
            }
        }

        public string HelpId
        {
            get { return _helpId; }
            private set
            {
                if (_helpId != value)
                {
                    _helpId = value;
                    NotifyPropertyChanged(() => HelpId);
                }
            }
        }
        
        public string OptionsId
        {
            get { return _optionsId; }
            private set
            {
                if (_optionsId != value)
                {
                    _optionsId = value;
                    NotifyPropertyChanged(() => OptionsId);
                }
            }
        }

        public virtual IEnumerable<ICommand> Commands
        {
            // A new empty list on every read, so adding to it has no lasting effect.
            get { return new List<ICommand>(); }
        }
    }
}
