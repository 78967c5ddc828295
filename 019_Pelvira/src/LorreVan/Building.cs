using System;
using System.Collections.Generic;
using LorreVan.Collections;
using LorreVan.Internal;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace LorreVan
{
  /// <summary>
  /// Spatial building that can hold storeys and nested buildings, and sits on a site, in another
  /// building or directly in a project.
  /// </summary>
  public class Building : SpatialZoneObject, IBuildingOwner, IStoreyOwner
  {
    #region Конструкторы и методы создания объекта.

    /// <summary>
    /// Конструктор. Создаёт объект обёртки Building для указанного экземпляра IIfcBuilding <paramref name="ifc"/>.
    /// </summary>
    /// <param name="model">Репозиторий с информацией о типах строительных объектов.</param>
    /// <param name="ifc">Экземпляр объекта хранилища.</param>
    internal Building(Model model, IIfcBuilding ifc) : base(model, ifc)
    {
    }

    /// <summary>
    /// Конструктор. Создаёт объект обёртки для нового экземпляра IIfcBuilding на участке <paramref name="parentSite"/>.
    /// </summary>
    /// <param name="model">Репозиторий с информацией о типах строительных объектов.</param>
    /// <param name="parentSite">Участок, на котором расположен создаваемый объект.</param>
    /// <param name="location">Локальная система координат, задающая положение нового объекта.</param>
    public Building(Model model, Site parentSite, Location location = null) : base(model, location, parentSite)
    {
      // Base construction leaves an object change open; every constructor must finish it,
      // cancelling first if setup failed.
      try
      {
        Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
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
    /// Конструктор. Создаёт объект обёртки для нового экземпляра IIfcBuilding в комплексе зданий <paramref name="parent"/>.
    /// </summary>
    /// <param name="parent">Комплекс зданий, в котором находится создаваемое здание.</param>
    /// <param name="location">Локальная система координат, задающая положение нового объекта.</param>
    public Building(Building parent, Location location = null) : base(parent?.Model, location, parent)
    {
      try
      {
        Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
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
    /// Creates a building placed directly under the project, relative to the project's coordinates.
    /// </summary>
    public Building(Project project, Location location = null) : base(project?.Model, location, project)
    {
      try
      {
        Native.CompositionType = IfcElementCompositionEnum.ELEMENT;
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

    #endregion

    #region Свойства
    internal IIfcBuilding Native => _NativeIfcObject as IIfcBuilding;
    public override CoordinateAccessor Coordinates => new BuildingCoordinateAccessor(this);

    /// <summary>
    /// Участок, на котором расположено здание.
    /// </summary>
    public Site ParentSite => SpatialHierahyAccessor.GetSiteOf(this);

    /// <summary>
    /// Почтовый адрес здания.
    /// </summary>
    public PostalAddress Address
    {
      // A new wrapper is returned on each read, including when no address is set.
      get => new PostalAddress(Native.BuildingAddress, Model);
      set
      {
        try
        {
          StartObjectChange($"Set {nameof(IIfcBuilding.BuildingAddress)}");
          Native.BuildingAddress = value?.Native;
        }
        catch (Exception)
        {
          // Unlike the constructors, a failed address assignment is cancelled but not rethrown.
          CancelObjectChange();
        }
        finally
        {
          FinishObjectChange();
        }
      }
    }

    /// <summary>
    /// Этажи, расположенные в текущем комплексе зданий.
    /// </summary>
    public StoreyCollection Storeys => new StoreyCollection(this);
    IEnumerable<Storey> IStoreyOwner.Storeys => Storeys;

    /// <summary>
    /// Создать этаж <see cref="Storey"/> в текущем здании на нулевой отметке относительно здания.
    /// </summary>
    /// <returns>Созданный этаж.</returns>
    public Storey CreateStorey()
    {
      // The storey is created at elevation 0 relative to the building.
      return Storeys.Add(0, null, null);
    }

    /// <summary>
    /// Комплексы зданий, включённые в состав текущего.
    /// </summary>
    public IEnumerable<Building> Buildings => new LorreVanCollection<Building, Building>(this);

    /// <summary>
    /// Создать корпус здания <see cref="Building"/>, включаемый в состав текущего.
    /// </summary>
    /// <returns>Созданный корпус.</returns>
    public Building CreateBuilding()
    {
      return new Building(this);
    }
    #endregion

    #region Методы IfcProduct.ObjectPlacement
    protected override IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
    {
      return factory.Building(ifc => { });
    }
    #endregion
  }
}
