/*
 * Menu entry that pairs an id and names, checked by MenuItemInfo, with the command run when the
 * entry is chosen. The second constructor copies the id and names from any IMenuItemInfo.
 */
namespace McKM.ConsoleUI
{
    public class MenuItem : MenuItemInfo
    {
        public MenuItem(int commandId, string name, string displayName, ICommand command)
            : base(commandId, name, displayName)
        {
            Command = command;
        }

        public MenuItem(IMenuItemInfo info, ICommand command)
            : this(info.CommandId, info.Name, info.DisplayName, command)
        {
        }

        public ICommand Command { get; private set; }
    }
}
