using System.Drawing;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  // A layer of a drawing: its name, colour and states, kept on the engine's layer.
  public partial class McLayer
  {
    internal unsafe McLayer(Layer layer)
    {
      m_pPtr = (IMcObject*)layer.Native;
    }

    private unsafe Layer Native
    {
      get { return (Layer)EngineObject.FromNative(GetIntPtr()); }
    }

    public string Name { get { return Native.Name; } }

    public Color Color
    {
      get { return Native.Color; }
      set { Native.Color = value; }
    }

    public bool IsFrozen
    {
      get { return Native.Frozen; }
      set { Native.Frozen = value; }
    }

    public bool IsLocked
    {
      get { return Native.Locked; }
      set { Native.Locked = value; }
    }
  }
}
