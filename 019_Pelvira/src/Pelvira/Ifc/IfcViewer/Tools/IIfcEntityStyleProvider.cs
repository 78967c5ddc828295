using System.Drawing;
using LorreVan;
using Xbim.Common.Geometry;

namespace Pelvira.Ifc.IfcViewer.Tools
{
    /// <summary>
    /// Supplies the display colour and transparency of IFC model objects.
    /// </summary>
    internal interface IIfcEntityStyleProvider
    {
        /// <summary>
        /// Определение цвета и непрозрачности объектов Ifc-модели
        /// </summary>
        /// <param name="clr">Цвет</param>
        /// <param name="instance">Экземпляр прорисовываемого объекта Ifc-модели</param>
        /// <param name="ifcObject">Экземпляр прорисовываемого объекта Ifc-модели</param>
        /// <param name="transparency">Коэффициент непрозрачности</param>
        void ProvideColorAndTransparency(XbimShapeInstance instance, MaterialElement ifcObject, ref Color clr,
            ref double transparency);
    }
}
