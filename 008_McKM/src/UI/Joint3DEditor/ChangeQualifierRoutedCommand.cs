/*
 * Defines a WPF routed UI command titled "Change qualifier", reachable through a static instance
 * and triggered by the F2 key.
 */
using System.Windows.Input;

namespace McKM.UI.Joint3DEditor
{
    internal class ChangeQualifierRoutedCommand : RoutedUICommand
    {
        public static ChangeQualifierRoutedCommand Instance
        {
            get { return _instance; }
        }

        static readonly ChangeQualifierRoutedCommand _instance = 
            new ChangeQualifierRoutedCommand();

        public ChangeQualifierRoutedCommand()
            : base("Change qualifier", "Change qualifier", typeof(ChangeQualifierRoutedCommand))
        {
            // Registering F2 as an input gesture lets a key press run the command wherever a
            // matching command binding exists.
            InputGestures.Add(new KeyGesture(Key.F2));
        }
    }
}
