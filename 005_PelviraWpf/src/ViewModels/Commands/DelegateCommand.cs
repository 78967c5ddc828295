/*
 * Wraps an execute callback and an optional can-execute callback as a WPF ICommand. Each handler
 * added to CanExecuteChanged is kept in a private delegate and is also subscribed to
 * CommandManager.RequerySuggested. It is therefore called both by RaiseCanExecuteChanged and
 * whenever WPF requeries its commands.
 */
using System;
using System.Windows.Input;

namespace Pelvira.Wpf.ViewModels.Commands
{
    /// <summary>
    /// A command that hands Execute and CanExecute to callbacks; it raises CanExecuteChanged
    /// itself (RaiseCanExecuteChanged) and also on the global requery.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private ExecuteCallback _execute;
        private readonly CanExecuteCallback _canExecute;
        private InputGestureCollection _inputGestures;
        private EventHandler _canExecuteChanged;

        public DelegateCommand(ExecuteCallback execute) : this(execute, null)
        {
        }

        public DelegateCommand(ExecuteCallback execute, CanExecuteCallback canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Leaves both callbacks null: until ExecuteCallback is set, the command does nothing when
        /// executed and reports itself as executable.
        /// </summary>
        public DelegateCommand(string name) : this(null, null)
        {
            Name = name;
        }

        public virtual string Name { get; set; }

        /// <summary>What Execute calls.</summary>
        public ExecuteCallback ExecuteCallback
        {
            get { return _execute; }
            set { _execute = value; }
        }

        public InputGestureCollection InputGestures
        {
            // Created on first read, so the getter never returns null.
            get { return _inputGestures ?? (_inputGestures = new InputGestureCollection()); }
        }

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

        public virtual bool CanExecute(object parameter)
        {
            // Without a can-execute callback the command is always enabled.
            return _canExecute == null || _canExecute(this, parameter);
        }

        public virtual void Execute(object parameter)
        {
            if (_execute != null)
                _execute(this, parameter);
        }

        /// <summary>
        /// Calls only the handlers added through CanExecuteChanged and does not start a global
        /// requery.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
