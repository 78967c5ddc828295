/*
 * Run shows the root control and returns the result object only after Display returns, so values
 * set during the whole run are visible.
 */
namespace McKM.ConsoleUI
{
    public class ConsoleMenu<T> where T: class
    {
        private readonly Control _control;
        private readonly T _resultObject;
        
        public ConsoleMenu(Control rootControl, T resultObject)
        {
            _control = rootControl;
            _resultObject = resultObject;
        }

        public T Run()
        {
            _control.Display();
            return _resultObject;
        }
    }
}
