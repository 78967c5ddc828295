using Xbim.Ifc2x3.ProductExtension;

namespace LorreVan.Collections
{
    /// <summary>
    /// Здания участка
    /// </summary>
    public class BuildingCollection : LorreVanCollection<Building, Site>
    {
        // Конструктор
        internal BuildingCollection(Site owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Добавить здание
        /// </summary>
        /// <param name="buildingName">Уникальное имя</param>
        /// <param name="description">Описание</param>
        /// <param name="xAxisDirection">Координаты вектора Х для задания поворота координатной системы (по умолчанию {1,0,0})</param>
        /// <returns>Здание</returns>
        public Building Add(string buildingName = null, string description = null, Pelvira.Geometry.Vector3d? xAxisDirection = null)
        {
            // The building sits at the site origin; a missing X direction defaults to (1,0,0),
            // leaving it unrotated.
            return new Building(Owner.Model, Owner, new Internal.Location(new Pelvira.Geometry.Point3d(), xAxisDirection ?? new Pelvira.Geometry.Vector3d(1, 0, 0)))
            {
                // Name is assigned even when null, so the building may be unnamed.
                Name = buildingName,
                Description = description
            };
        }
    }
}
