namespace Pelvira.AplicationServices
{
    /// <summary>The kinds of the host's notifications.</summary>
    public enum NotificationEnumMgd
    {
        Information,
        Exclamation,
        Warning,
        Error
    }

    /// <summary>The host's notifications to the user (the console host writes them to its output).</summary>
    public static class McNotificator
    {
        public static void CreateMessage(string message)
        {
            CreateMessage(message, NotificationEnumMgd.Information);
        }

        public static void CreateMessage(string message, NotificationEnumMgd type)
        {
            McContext.ShowNotification(type == NotificationEnumMgd.Information ? message : type + ": " + message);
        }
    }
}
