/*
 * Extension methods that find the nearest site, building, storey or space among an object's
 * parents by taking the first Parents<T>(true) result, and return null when there is none.
 */
using System.Linq;
using Xbim.Ifc4.ProductExtension;

namespace LorreVan
{
  internal static class SpatialHierahyAccessor
  {
    public static Site GetSiteOf(this MeasurableObject m)
    {
      return m.Parents<Site>(true).FirstOrDefault();
    }

    public static Building GetBuildingOf(this MeasurableObject m)
    {
      return m.Parents<Building>(true).FirstOrDefault();
    }

    public static Storey GetStoreyOf(this MeasurableObject m)
    {
      return m.Parents<Storey>(true).FirstOrDefault();
    }

    public static Space GetSpaceOf(this MeasurableObject m)
    {
      return m.Parents<Space>(true).FirstOrDefault();
    }
  }
}
