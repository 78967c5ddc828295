/*
 * Exposes localized interface strings, such as command names and import captions, as static
 * read-only properties. Each property looks up its own name as the key through one shared
 * ResourceManager, which is created on first use over this assembly's embedded resources.
 */
namespace Pelvira.Architecture {
    /// <summary>
    ///   The strings of BaseResources, looked up in the embedded resources "Pelvira.Architecture.BaseResources" for Culture.
    /// </summary>
    internal class BaseResources {

        /// <summary>
        /// Created on the first read of ResourceManager and reused by every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Passed to every GetString call; while it is null, ResourceManager uses the current UI
        /// culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's name in this assembly, or
                    // the first GetString call throws MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("Pelvira.Architecture.BaseResources", typeof(BaseResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Each property passes its own name as the key; a key found in no culture returns null.
        /// </summary>
        public static string Command_ShowHide_InModel {
            get { return ResourceManager.GetString("Command_ShowHide_InModel", resourceCulture); }
        }

        public static string Command_ShowHide_OnlyThis {
            get { return ResourceManager.GetString("Command_ShowHide_OnlyThis", resourceCulture); }
        }

        public static string Command_ShowOnDrawing {
            get { return ResourceManager.GetString("Command_ShowOnDrawing", resourceCulture); }
        }

        public static string IfcUpdateCommand_DisplayName {
            get { return ResourceManager.GetString("IfcUpdateCommand_DisplayName", resourceCulture); }
        }

        public static string Import {
            get { return ResourceManager.GetString("Import", resourceCulture); }
        }

        public static string ImportSettings {
            get { return ResourceManager.GetString("ImportSettings", resourceCulture); }
        }
    }
}
