namespace Pelvira.Graphics
{
  // Transient graphics are drawn on screen only; the host stand-in has no screen, so there is
  // nothing shown to hide.
  public unsafe partial class McTransientGraphics
  {
    /// <summary>Hides every drawing this object put on screen.</summary>
    public void HideAll()
    {
      m_pNativeGraphics = null;
    }
  }
}
