using System.Collections.Generic;
using Pelvira.Geometry;
using Xbim.Ifc4.Interfaces;
using LorreVan.Internal;

namespace LorreVan.Collections
{
    /// <summary>
    /// Коллекция пространств этажа
    /// </summary>
    public class SpaceCollection : LorreVanCollection<Space, Storey>
    {
        #region construction
        internal SpaceCollection(Storey owner) : base(owner)
        {
        }
        #endregion construction

        #region public methods
        /// <summary>
        /// Добавить пространство
        /// </summary>
        /// <param name="boundingElements">Ограждающие конструкции</param>
        /// <param name="height">Высота</param>
        /// <param name="footprint">Контур</param>
        /// <param name="storeyLocation">Координаты вторичной привязки созданного объекта</param>
        /// <param name="xAxisDirection">Координаты вектора Х для задания поворота координатной системы</param>
        /// <param name="isExternal">Наружность</param>
        /// <returns>Пространство</returns>
        public Space Add(IEnumerable<SpaceBoundaryParams> boundingElements,
            double height,
            Contour footprint,
            Point3d storeyLocation,
            Vector3d xAxisDirection,
            bool isExternal = false,
            string number = null,
            string name = null)
        {
            // Space placement is relative to the storey, given by storeyLocation and
            // xAxisDirection.
            var space = new Space(Owner, height, footprint, new Internal.Location(storeyLocation, xAxisDirection), number, name, isExternal);
            // Boundaries are added after construction, so the space already exists in the model
            // when they are linked.
            space.BoundedBy.AddRange(boundingElements);
            return space;
        }
        #endregion public methods
    }
}
