/*
 * Holds a menu entry's command id, keyword name and display name; they are validated once in the
 * constructor and are read-only afterwards.
 */
using Pelvira;
using System;

namespace McKM.ConsoleUI
{
    public class MenuItemInfo : IMenuItemInfo
    {
        public MenuItemInfo(int commandId, string name, string displayName)
        {
            // Ids start at 1; zero or a negative id throws ArgumentOutOfRangeException.
            if (commandId < 1)
            {
                throw new ArgumentOutOfRangeException(Util.GetNameOf(() => commandId), "Id команды должен быть больше нуля");
            }

            // Null and empty strings both throw ArgumentException, while whitespace-only names
            // pass.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Имя не может быть пустым", Util.GetNameOf(() => name));
            }

            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentException("Отображаемое имя не может быть пустым", Util.GetNameOf(() => displayName));
            }

            CommandId = commandId;
            Name = name;
            DisplayName = displayName;
        }

        

        /// <summary>
        /// Uses the name as the display name too, so the single name goes through both checks.
        /// </summary>
        public MenuItemInfo(int commandId, string name) : this(commandId, name, name)
        {
        }

        public int CommandId { get; private set; }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Shows all three fields, for example "Id: 5, name: a, displayName: a".
        /// </summary>
        public override string ToString()
        {
            return $"Id: {CommandId}, name: {Name}, displayName: {DisplayName}";
        }
    }
}
