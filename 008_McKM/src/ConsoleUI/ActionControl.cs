/*
 * Wraps one command as a control: showing it runs that command once, then runs InputEnd, with no
 * prompt.
 */
using Pelvira.DatabaseServices;

namespace McKM.ConsoleUI
{
    public class ActionControl : Control
    {
        private readonly ICommand _command;

        public ActionControl(InputJig inputJig, ICommand command) : base(inputJig)
        {
            _command = command;
        }

        public override void Display()
        {
            _command.Execute(null);
            InputEnd.Execute(null);
        }
    }
}
