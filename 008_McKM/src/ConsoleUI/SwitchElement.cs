/*
 * Menu entry that carries the value a Switch passes to InputEnd when this entry is chosen.
 */
namespace McKM.ConsoleUI
{
    public class SwitchElement : MenuItemInfo
    {
        public SwitchElement(int commandId, string name, string displayName, object value)
                        : base(commandId, name, displayName)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
