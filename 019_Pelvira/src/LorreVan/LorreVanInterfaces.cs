using System.Collections.Generic;
using LorreVan.Technological;

namespace LorreVan
{
    /// <summary>
    /// An object that holds sites.
    /// </summary>
    public interface ISiteOwner
    {
        IEnumerable<Site> Sites { get; }
        Site CreateSite();
    }

    /// <summary>
    /// An object that holds buildings.
    /// </summary>
    public interface IBuildingOwner
    {
        IEnumerable<Building> Buildings { get; }
        Building CreateBuilding();
    }

    /// <summary>
    /// An object that holds storeys.
    /// </summary>
    public interface IStoreyOwner
    {
        IEnumerable<Storey> Storeys { get; }
        Storey CreateStorey();
    }

    /// <summary>
    /// An element or element type that equipment feet are added to.
    /// </summary>
    internal interface IEquipmentFootParent
    {
        Model Model { get; }
        bool InsertFoot(EquipmentFoot foot);
    }
}

namespace LorreVan.Technological
{
    /// <summary>
    /// An element or element type that distribution ports are added to.
    /// </summary>
    internal interface IDistributionPortParent
    {
        Model Model { get; }
        bool InsertPort(DistributionPort port);
    }
}

namespace LorreVan.Tools
{
    /// <summary>
    /// The related side of a model relationship: membership, count and removal.
    /// </summary>
    internal interface IRelated<TIfcRelated>
    {
        Xbim.Ifc4.Interfaces.IIfcRelationship Native { get; }
        bool Contains(object item);
        int Count();
        void RemoveRelated(TIfcRelated item);
    }
}
