using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Xbim;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc2x3;
using Xbim.Ifc2x3.ActorResource;
using Xbim.Ifc2x3.ElectricalDomain;
using Xbim.Ifc2x3.GeometricConstraintResource;
using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.ProfileResource;
using Xbim.Ifc2x3.SharedBldgServiceElements;
using Xbim.Ifc2x3.TopologyResource;
using Matrix3d = Pelvira.Geometry.Matrix3d;
using Vector3d = Pelvira.Geometry.Vector3d;

namespace LorreVan.Internal
{
    /// <summary>
    /// Категория единицы измерения проекта.
    /// </summary>
    public enum UnitCategory
    {
        /// <summary>
        /// Не определено.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Длина.
        /// </summary>
        Linear = 0,
        /// <summary>
        /// Площадь.
        /// </summary>
        Areal = 1,
        /// <summary>
        /// Объём.
        /// </summary>
        Volumetric = 2,
        /// <summary>
        /// Угол.
        /// </summary>
        Angular = 3,
        /// <summary>
        /// Угол (градусы)
        /// </summary>
        AngularDif = 5,
        /// <summary>
        /// Температура.
        /// </summary>
        ThermodynamicTemperature = 6,
        /// <summary>
        /// Мощность.
        /// </summary>
        Power = 7,
        /// <summary>
        /// Освещённость.
        /// </summary>
        Illuminance = 8,
        /// <summary>
        /// Напряжение.
        /// </summary>
        Voltage = 9,
        /// <summary>
        /// Частота.
        /// </summary>
        Frequency = 10,
        /// <summary>
        /// Время.
        /// </summary>
        Time = 11,
        /// <summary>
        /// Числовое отношение.
        /// </summary>
        Ratio = 12,
        /// <summary>
        /// Масса.
        /// </summary>
        Mass = 13,
        /// <summary>
        /// Пользовательская.
        /// </summary>
        UserDefined = 14,
        /// <summary>
        /// Деньги
        /// </summary>
        Monetary = 15
    }
}
