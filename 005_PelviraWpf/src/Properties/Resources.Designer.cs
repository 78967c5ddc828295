namespace Mapiwpf.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of Resources.resx (captions of the application commands and of the units).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Mapiwpf.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AppCmdName_GetFromDrawing
        {
            get { return ResourceManager.GetString("AppCmdName_GetFromDrawing", resourceCulture); }
        }

        internal static string AppCmdName_NormaCSSearch
        {
            get { return ResourceManager.GetString("AppCmdName_NormaCSSearch", resourceCulture); }
        }

        internal static string AppCmdName_NormaCSSearchInNumbers
        {
            get { return ResourceManager.GetString("AppCmdName_NormaCSSearchInNumbers", resourceCulture); }
        }

        internal static string AppCmdName_NormaCSSearchInTitles
        {
            get { return ResourceManager.GetString("AppCmdName_NormaCSSearchInTitles", resourceCulture); }
        }

        internal static string AppCmdName_NormaCSSearchInText
        {
            get { return ResourceManager.GetString("AppCmdName_NormaCSSearchInText", resourceCulture); }
        }

        internal static string AppCmdName_Symbols
        {
            get { return ResourceManager.GetString("AppCmdName_Symbols", resourceCulture); }
        }

        internal static string Mass
        {
            get { return ResourceManager.GetString("Mass", resourceCulture); }
        }

        internal static string kg
        {
            get { return ResourceManager.GetString("kg", resourceCulture); }
        }

        internal static string TonSymbol
        {
            get { return ResourceManager.GetString("TonSymbol", resourceCulture); }
        }

        internal static string WeekDefault
        {
            get { return ResourceManager.GetString("WeekDefault", resourceCulture); }
        }

        internal static string DelayDurationInvalid
        {
            get { return ResourceManager.GetString("DelayDurationInvalid", resourceCulture); }
        }

        internal static string DelayDialogTitle
        {
            get { return ResourceManager.GetString("DelayDialogTitle", resourceCulture); }
        }

        internal static string DelayDialogPrompt
        {
            get { return ResourceManager.GetString("DelayDialogPrompt", resourceCulture); }
        }

        internal static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }
    }
}
