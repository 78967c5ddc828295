namespace McKM.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of Strings2.resx: what the assembly positions are given to, the name of the front projection.
    /// </summary>
    public class Strings2
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("McKM.Resources.Strings2", typeof(Strings2).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AsmPosForObjects_AllObjects
        {
            get { return ResourceManager.GetString("AsmPosForObjects_AllObjects", resourceCulture); }
        }

        public static string AsmPosForObjects_Plates
        {
            get { return ResourceManager.GetString("AsmPosForObjects_Plates", resourceCulture); }
        }

        public static string AsmPosForObjects_PlatesAndProfiles
        {
            get { return ResourceManager.GetString("AsmPosForObjects_PlatesAndProfiles", resourceCulture); }
        }

        public static string AsmPosForObjects_Profiles
        {
            get { return ResourceManager.GetString("AsmPosForObjects_Profiles", resourceCulture); }
        }

        public static string Projection_Front
        {
            get { return ResourceManager.GetString("Projection_Front", resourceCulture); }
        }
    }
}
