/*
 * Wraps an IFC virtual element as a material element. The public constructor places it in a parent
 * zone using the first footprint point as its location and attaches a footprint representation
 * converted into the element's local coordinates.
 */
using Pelvira.Geometry;
using LorreVan.Internal;
using System;
using System.Linq;
using Xbim.Ifc4.Interfaces;

namespace LorreVan
{
  public class VirtualElement : MaterialElement
  {
    internal VirtualElement(Model model, IIfcVirtualElement ifc) 
      : base(model, ifc) { }

    /// <summary>
    /// Creates a new virtual element with given footprint.
    /// </summary>
    /// <param name="parentZone">The parent zone for which the new element will be created.</param>
    /// <param name="footprint">The footprint of the zone.</param>
    public VirtualElement(SpatialZoneObject parentZone, Polyline3d footprint) 
      : base(parentZone?.Model, new Location(footprint != null ? footprint.Points.FirstOrDefault() : Point3d.Origin), parentZone)
    {
      // The base constructor has already run with the origin as location when the footprint is
      // null or empty, so the null check comes after it. On any failure the pending object change
      // is cancelled before the finally block finishes it.
      try
      {
        if (footprint == null)
          throw new ArgumentNullException("footprint");

        this.Native.Representation = IfcCreator.ProductDefinitionShape(Model);

        // The conversion into local coordinates relies on the location already set by the base
        // constructor.
        this.Native.Representation.Representations.Add(IfcCreator.CreateFootPrintRepresentation(Model, new Contour(CoordinateConverter.FromSpatialParentCsToLcs(this, footprint))));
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

    internal IIfcVirtualElement Native
    {
      get
      {
        return _NativeIfcObject as IIfcVirtualElement;
      }
    }

    /// <summary>
    /// Produces a virtual element entity with no attributes set.
    /// </summary>
    protected override Xbim.Common.IPersistEntity CreateIfcEntity(Xbim.Ifc4.Interfaces.Create factory)
    {
      return factory.VirtualElement(
          ifc =>
          {
          });
    }
  }
}
