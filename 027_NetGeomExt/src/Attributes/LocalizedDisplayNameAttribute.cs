/*
 * Turns resource names into localized text from the Strings resources, using that class's Culture,
 * and passes it to DisplayNameAttribute when the attribute is constructed.
 * LocalizedCategoryAttribute uses the same ResourceManagerHelper.
 */
using System.ComponentModel;

namespace NetGeomExt.Attributes
{
    internal static class ResourceManagerHelper
    {
        public static string GetString(string resourceName)
        {
            // A null name or a missing or unreadable resource set gives an empty string instead of
            // an exception.
            try
            {
                return NetGeomExt.Resources.Strings.ResourceManager.GetString(resourceName, NetGeomExt.Resources.Strings.Culture);
            }
            catch (System.ArgumentNullException)
            {
                return string.Empty;
            }
            catch (System.InvalidOperationException)
            {
                return string.Empty;
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                return string.Empty;
            }
        }
    }

    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceName)
            : base(ResourceManagerHelper.GetString(resourceName))
        {
            
        }
    }
}
