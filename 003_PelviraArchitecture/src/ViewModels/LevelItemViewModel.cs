/*
 * One checkable level row. Only IsChecked raises change notification, while Name, LevelNode and Id
 * are plain properties; Id is the key used to match rows to building levels.
 */
using System;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class LevelItemViewModel : ViewModelBase
    {
        private bool _isChecked;

        public string Name { get; set; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    NotifyPropertyChanged(() => IsChecked);
                }
            }
        }

        public LevelNode LevelNode { get; set; }

        public Guid Id { get; set; }
    }
}
