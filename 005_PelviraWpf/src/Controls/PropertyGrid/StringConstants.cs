/*
 * Exposes fixed label texts as static get-only properties; StyleSetter and AdvancedProperties map
 * to two-word texts containing a space.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    public static class StringConstants
    {
        public static string Local             { get { return "Local"; } }
        public static string Resource          { get { return "Resource"; } }
        public static string Databinding       { get { return "Databinding"; } }
        public static string Inheritance       { get { return "Inheritance"; } }
        public static string StyleSetter       { get { return "Style Setter"; } }
        public static string AdvancedProperties { get { return "Advanced Properties"; } }
    }
}
