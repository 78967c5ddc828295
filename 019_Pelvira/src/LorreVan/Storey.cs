/*
 * Wraps an IFC building storey placed under a building or under another storey, keeping its stored
 * elevation and the Z of its local placement in step. Both public constructors mark it as an
 * ELEMENT, copy the location's Z into the native elevation, and set name and long name only when
 * given. On failure they cancel the change and rethrow. Height is derived from the next storey in
 * the parent building's list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira.Geometry;
using LorreVan.Collections;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace LorreVan
{
    public class Storey : SpatialZoneObject, IStoreyOwner
    {
        internal Storey(Model model, IIfcBuildingStorey ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// Создает объект этажа (уровня) в модели (в списке подчиненных элементов верхнего уровня здания)
        /// </summary>
        public Storey(Model model, Building parentBuilding, Location location = null, string name = null, string longName = null)
            : base(model, location, parentBuilding)
        {
            try
            {
                Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
                if (location is not null)
                {
                    // Without a location the native elevation stays unset, and the Elevation
                    // getter then reads the placement's Z.
                    Native.Elevation = location.Origin.Z;
                }
                if (name is not null)
                {
                    Name = name;
                }
                if (longName is not null)
                {
                    Native.LongName = longName;
                }
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Создает объект этажа (уровня) в модели как подчиненный другому этажу
        /// </summary>
        public Storey(Storey parent, Location location = null, string name = null, string longName = null)
            : base(parent?.Model, location, parent)
        {
            try
            {
                Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
                if (location is not null)
                {
                    Native.Elevation = location.Origin.Z;
                }
                if (name is not null)
                {
                    Name = name;
                }
                if (longName is not null)
                {
                    Native.LongName = longName;
                }
            }
            catch (Exception)
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        internal IIfcBuildingStorey Native => _NativeIfcObject as IIfcBuildingStorey;

        public override CoordinateAccessor Coordinates => new StoreyCoordinateAccessor(this);

        /// <summary>
        /// Абсолютное расположение этажа в мировых координатах
        /// </summary>
        public double Elevation
        {
            // The stored elevation wins. Only when it is unset does the getter fall back to the Z
            // of the local placement origin.
            get => Native.Elevation ?? Coordinates.GetLocalPosition().Origin.Z;
            set
            {
                StartObjectChange("Storey Elevation");
                try
                {
                    // The model precision is the tolerance for both comparisons. With a precision
                    // of 1e-05, moving from 3.0 to 3.000001 changes neither the elevation nor the
                    // placement, though the change is still started and finished.
                    var precision = this.Model.XBimModel.ModelFactors.Precision;
                    if (Native.Elevation.HasValue)
                    {
                        if (Math.Abs(Native.Elevation.Value - value) >= precision)
                        {
                            Native.Elevation = value;
                        }
                    }
                    else
                    {
                        Native.Elevation = value;
                    }

                    // The placement is moved as well, only along Z with X and Y kept, so the
                    // getter's fallback agrees with the stored value.
                    var localPlacement = Coordinates.GetLocalPosition();
                    if (Math.Abs(localPlacement.Origin.Z - value) >= precision)
                    {
                        localPlacement.Origin = new Point3d(localPlacement.Origin.X, localPlacement.Origin.Y, value);
                        Coordinates.SetRelativePlacement(localPlacement);
                    }
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        /// <summary>
        /// Родительский объект здания
        /// </summary>
        public Building ParentBuilding => this.GetBuildingOf();

        /// <summary>
        /// Родительский объект участка
        /// </summary>
        public Site ParentSite => this.GetSiteOf();

        /// <summary>
        /// Высота этажа вычисляется автоматически с следующего этажа.
        /// </summary>
        public double Height
        {
            get
            {
                // ParentBuilding.Storeys is read on every call, so the height follows the
                // building's current list.
                var storeyCollection = ParentBuilding.Storeys;
                // Storeys are matched by their native IFC entity because collection items are
                // wrapper instances. For a storey not listed directly in the building, owner is
                // null and the default height is reported.
                var owner = storeyCollection.FirstOrDefault(a => a.Native == this.Native);
                // The next storey is taken by list position, not by sorting on elevation. Example:
                // storeys at 0, 3.3 and 6.6 give the first storey a height of 3.3 - 0 = 3.3.
                int idx = storeyCollection.IndexOf(owner) + 1;
                double result = 0d;
                if (owner is not null && storeyCollection.Count() > idx)
                {
                    result = storeyCollection[idx].Elevation - owner.Elevation;
                }
                else
                {
                    // 5 is also reported for the last storey in the list, which has no successor.
                    result = 5d;
                }
                return result;
            }
        }

        /// <summary>
        /// Прямые пространства этажа
        /// </summary>
        public IEnumerable<Space> Spaces => Children<Space>(false, false);

        /// <summary>
        /// Прямые подчиненные этажи
        /// </summary>
        public IEnumerable<Storey> Storeys => new LorreVanCollection<Storey, Storey>(this);

        /// <summary>
        /// Создать подчиненный этаж
        /// </summary>
        public Storey CreateStorey() => new Storey(this);

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.BuildingStorey(ifc => { });
        }
    }
}
