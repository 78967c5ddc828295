/*
 * Represents one selectable level in a checkbox list, pairing a display name and id with its
 * LevelNode.
 */
using System;
using System.Linq.Expressions;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class LevelItemViewModel : ViewModelBase
    {
        private bool _isChecked;

        public string Name { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Equal values return early, so the change notification fires only on a real
                // change.
                if (_isChecked == value) return;
                _isChecked = value;
                NotifyPropertyChanged(() => IsChecked);
            }
        }

        public LevelNode LevelNode { get; set; }

        public Guid Id { get; set; }
    }
}
