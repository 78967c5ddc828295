using System.Collections.Generic;

namespace Pelvira.Graphics
{
  // Transient graphics are drawn on screen only; the host stand-in has no screen, so a drawing
  // shown is only kept in the list of what this object shows until it is hidden.
  public unsafe partial class McTransientGraphics
  {
    private readonly Dictionary<int, object> m_shown = new Dictionary<int, object>();
    private int m_lastHandle;

    /// <summary>Shows a drawing (a geometry, a list of geometries or an entity); the handle that Hide takes.</summary>
    public int Show(object drawing)
    {
      m_shown[++m_lastHandle] = drawing;
      return m_lastHandle;
    }

    /// <summary>Hides a drawing shown by Show.</summary>
    public void Hide(int handle)
    {
      m_shown.Remove(handle);
    }

    /// <summary>Hides every drawing this object put on screen.</summary>
    public void HideAll()
    {
      m_shown.Clear();
      m_pNativeGraphics = null;
    }
  }
}
