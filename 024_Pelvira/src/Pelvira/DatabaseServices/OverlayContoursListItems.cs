using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  public partial class OverlayContoursList
  {
    /// <summary>The contours of this kind that the entity keeps (made when create is set), or null.</summary>
    private unsafe List<Polyline3d> Kept(bool create)
    {
      EngineObject obj = EngineObject.FromNative(entity.GetIntPtr());
      if (obj == null)
        return null;
      object kept;
      if (!obj.Properties(Module1.OverlayGroup).TryGetValue(m_iContType.ToString(), out kept) && create)
        obj.Properties(Module1.OverlayGroup)[m_iContType.ToString()] = kept = new List<Polyline3d>();
      return kept as List<Polyline3d>;
    }

    /// <summary>Gives the entity a contour of this kind.</summary>
    public void Add(Polyline3d contour)
    {
      List<Polyline3d> kept = Kept(true);
      if (kept != null)
        kept.Add(contour);
    }

    /// <summary>Takes the entity's contours of this kind away.</summary>
    public void Clear()
    {
      List<Polyline3d> kept = Kept(false);
      if (kept != null)
        kept.Clear();
    }

    internal partial class OverlayContoursListEnumerator
    {
      /// <summary>Takes the contours of the owner's kind from the owner's entity.</summary>
      internal unsafe OverlayContoursListEnumerator(OverlayContoursList owner)
      {
        this.owner = owner;
        m_pArray = Module1.GetOverlayContours(EngineObject.FromNative(owner.entity.GetIntPtr()), owner.m_iContType);
      }

      public unsafe Polyline3d Current
      {
        get { return Module1.GeomEntList(m_pArray)[position]; }
      }

      object System.Collections.IEnumerator.Current
      {
        get { return Current; }
      }
    }
  }
}
