/*
 * Lists a building's storeys and adds lookup by name and creation at a given elevation.
 */
using System;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Collections
{
    /// <summary>
    /// Этажи здания
    /// </summary>
    public class StoreyCollection : LorreVanCollection<Storey, Building>
    {
        // Конструктор
        internal StoreyCollection(Building owner)
            : base(owner)
        {
        }
        /// <summary>
        /// Get element by name
        /// </summary>
        public Storey this[string name]
        {
            get
            {
                // Refreshes first, then returns the first storey whose Name equals name by ordinal
                // comparison; a null name matches a storey whose Name is null.
                Update();
                foreach (var item in _Items)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                // Reached when no storey matches, including when the collection is empty.
                throw new ArgumentOutOfRangeException("Этажа с таким названием нет");
            }
        }
        /// <summary>
        /// Создать этаж
        /// </summary>
        /// <param name="elevation">Относительная отметка</param>
        /// <returns>Этаж</returns>
        public Storey Add(double elevation, string name = null, string longName = null)
        {
            // Elevation becomes the z of the location point, with x and y at 0, so 3.0 gives (0,
            // 0, 3.0); no x-axis direction is passed.
            return new Storey(Owner.Model, Owner, new Internal.Location(new Pelvira.Geometry.Point3d(0, 0, elevation)), name, longName);
        }
    }
}
