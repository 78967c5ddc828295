using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.RepresentationResource;
using LorreVan.Internal;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.StructuralElementsDomain;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProcessExtension;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.ProfileResource;

namespace LorreVan.Architecture
{
    /// <summary>
    /// Класс крыши.
    /// </summary>
    public class Roof : ArchitectureElement
    {
        internal Roof(Model model, IIfcRoof ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Создание стандартной крыши по контуру родительского объекта.
        /// </summary>
        /// <param name="parentObject">Парнтный объект (например, перекрытие).</param>
        /// <param name="location">Системы координат в системе координат родительского объекта.</param>
        public Roof(MeasurableObject parentObject, Location location = null)
            : base(parentObject?.Model, location ?? new Location(), parentObject)
        {
            // There is nothing to set here, but the change opened by the base constructor must
            // still be closed.
            try
            {
            }
            finally
            {
                this.FinishObjectChange();
            }
        }

        /// <summary>
        /// Фабричный метод. Создает экземпляр IIfcRoof.
        /// </summary>
        /// <param name="factory"></param>
        /// <returns>Экземпляр IIfcRoof.</returns>
        protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
        {
            // The roof entity starts empty; its placement comes from the base constructor.
            return factory.Roof(ifc =>
            {
            });
        }
    }
}
