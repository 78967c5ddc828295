using System;

namespace McKM.ConsoleUI
{
    /// <summary>What a command-line menu runs: a chosen item, the end of an input.</summary>
    public interface ICommand
    {
        void Execute(object parameter);
    }

    /// <summary>A command that runs the action it is given, with the value entered (or null).</summary>
    public class Command : ICommand
    {
        private readonly Action<object> _execute;

        public Command(Action<object> execute)
        {
            _execute = execute;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
