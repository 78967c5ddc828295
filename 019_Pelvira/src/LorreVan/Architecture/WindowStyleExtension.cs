using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.SharedBldgElements;

namespace LorreVan.Architecture
{
    /// <summary>
    /// Методы расширения оконных стилей.
    /// </summary>
    public static class WindowStyleExtension
    {
        /// <summary>
        /// Получить свойства конструкции профиля окна.
        /// </summary>
        public static IfcWindowLiningProperties GetWindowLiningProperties(this IfcWindowStyle windowStyle)
        {
            // Only the first lining property set is returned; null when the style has none.
            return windowStyle.HasPropertySets.OfType<IfcWindowLiningProperties>().FirstOrDefault();
        }

        /// <summary>
        /// Получить свойства конструкции створки окна.
        /// </summary>
        public static IEnumerable<IfcWindowPanelProperties> GetWindowPanelProperties(this IfcWindowStyle windowStyle)
        {
            // Lazy query: it reflects the property sets at enumeration time and may be empty.
            return windowStyle.HasPropertySets.OfType<IfcWindowPanelProperties>();
        }
    }
}
