using Pelvira.Constants.ObjectOverlays;
using Pelvira.Engine;

namespace Pelvira.CustomObjectBase
{
  // How an overlapped object takes part in the overlay: its options and its levels, kept on its
  // engine object.
  public partial class McOverlappedBase
  {
    public McOverlappedBase() : this(OverlayModeEnum.kNone)
    {
    }

    /// <summary>Makes an overlapped object of an overlay mode.</summary>
    public McOverlappedBase(OverlayModeEnum mode)
    {
      SetOverlay("OverlayMode", mode);
      // the host's own property of an overlapped object, how it cuts the elements under it (008's
      // CutMode shows it); none until set
      DrawingObject native = Native;
      if (native != null)
        native.Properties((int)McProperties.PropertyType.Object)["CutAcElements"] = 0;
    }

    /// <summary>The overlay mode of the object (the one it was made with unless set since).</summary>
    public OverlayModeEnum OverlayMode
    {
      get { return (OverlayModeEnum)GetOverlay("OverlayMode", OverlayModeEnum.kNone); }
      set { SetOverlay("OverlayMode", value); }
    }

    private object GetOverlay(string name, object byDefault)
    {
      object value;
      DrawingObject native = Native;
      return native != null && native.Properties(Module1.OverlayGroup).TryGetValue(name, out value) ? value : byDefault;
    }

    private void SetOverlay(string name, object value)
    {
      DrawingObject native = Native;
      if (native != null)
        native.Properties(Module1.OverlayGroup)[name] = value;
    }

    public virtual OverlayOptionsEnum OverlayOptions
    {
      get { return (OverlayOptionsEnum)GetOverlay("OverlayOptions", default(OverlayOptionsEnum)); }
      set { SetOverlay("OverlayOptions", value); }
    }

    /// <summary>The level (height) of the object among overlapping objects.</summary>
    public virtual double ZLevel
    {
      get { return (double)GetOverlay("ZLevel", 0.0); }
      set { SetOverlay("ZLevel", value); }
    }

    /// <summary>The order of the object among overlapping objects of one level.</summary>
    public virtual double ZOrder
    {
      get { return (double)GetOverlay("ZOrder", 0.0); }
      set { SetOverlay("ZOrder", value); }
    }
  }
}
