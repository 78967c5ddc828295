/*
 * Supplies display-name and category attributes whose text is looked up by resource key in the
 * Strings resource set, through a shared helper that uses that set's Culture and turns lookup
 * failures into an empty string instead of an exception.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace McKM.Attributes
{
    #region Перечисление,

    /// <summary>
    /// Вспомогательный класс для получения описания из статических ресурсов
    /// </summary>
    internal static class ResourceManagerHelper
    {
        /// <summary>
        /// Looks up the key with Resources.Strings.Culture; a null key, an invalid operation or a
        /// missing manifest resource each yield an empty string, so building an attribute never
        /// throws for these cases.
        /// </summary>
        public static string GetString(string resourceName)
        {
            try
            {
                return Resources.Strings.ResourceManager.GetString(resourceName, Resources.Strings.Culture);
            }
            catch (ArgumentNullException)
            {
                return string.Empty;
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
            catch (MissingManifestResourceException)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Атрибут для получения Значения из ресурсов
    /// </summary>
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// The text is resolved once, when the attribute instance is built, and handed to
        /// DisplayNameAttribute as a fixed name.
        /// </summary>
        public LocalizedDisplayNameAttribute(string resourceName)
            : base(ResourceManagerHelper.GetString(resourceName))
        { }
    }

    /// <summary>
    /// Атрибут для задержания описания Категории из ресурсов
    /// </summary>
    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string resourceName)
            : base(ResourceManagerHelper.GetString(resourceName))
        { }
    }
    #endregion
}
