using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  // The scales of the drawing style.
  public partial class McStyle
  {
    private unsafe Style Native
    {
      get { return (Style)EngineObject.FromNative(m_pStyle); }
    }

    /// <summary>The scale of drawing.</summary>
    public double Scale
    {
      get { return Native.Scale; }
      set { Native.Scale = value; }
    }

    /// <summary>The scale of measurements.</summary>
    public double MeasureScale
    {
      get { return Native.MeasureScale; }
      set { Native.MeasureScale = value; }
    }
  }
}
