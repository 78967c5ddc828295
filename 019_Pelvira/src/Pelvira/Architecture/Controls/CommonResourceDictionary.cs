using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Pelvira.Architecture.Controls
{
    /// <summary>The templates that the architecture's panels share.</summary>
    internal static class CommonResourceDictionary
    {
        /// <summary>Shows the name of a property item of the grid as its text, trimmed where it is too long.</summary>
        public static DataTemplateSelector GetPropertyItemLeftSideControlTemplateSelector()
        {
            return new NameTemplateSelector();
        }

        private sealed class NameTemplateSelector : DataTemplateSelector
        {
            private static readonly DataTemplate g_template = (DataTemplate)XamlReader.Parse(
                "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                "<TextBlock Text='{Binding}' TextTrimming='CharacterEllipsis'/></DataTemplate>");

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                return g_template;
            }
        }
    }
}
