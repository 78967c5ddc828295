namespace McKM.ConsoleUI
{
    /// <summary>An item of a command-line menu: its command id, its keyword name and the text shown.</summary>
    public interface IMenuItemInfo
    {
        int CommandId { get; }

        string Name { get; }

        string DisplayName { get; }
    }
}
