using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  public partial class OverlayContoursList
  {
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
