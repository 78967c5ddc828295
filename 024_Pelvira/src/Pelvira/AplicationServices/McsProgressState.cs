using Pelvira.Engine;

namespace Pelvira.AplicationServices
{
  // The host's progress indicator: the console host keeps the range and position and shows the
  // texts on its output.
  public partial class McsProgress
  {
    private int m_min;
    private int m_max = 100;
    private double m_position;

    public double Position { get { return m_position; } }

    public void SetRange(int min, int max)
    {
      m_min = min;
      m_max = max;
      m_position = min;
    }

    /// <summary>Moves the indicator, kept within the range.</summary>
    public void SetPosition(double position)
    {
      m_position = position < m_min ? m_min : position > m_max ? m_max : position;
    }

    public void SetText(string text)
    {
      NativeHost.WriteMessage(text);
    }

    /// <summary>Ends the indicator at the end of its range.</summary>
    public void Stop()
    {
      m_position = m_max;
    }

    private unsafe void Uninit()
    {
      m_pUmObj = null;
    }
  }

  public static partial class McContext
  {
    /// <summary>The host's progress indicator.</summary>
    public static McsProgress GetProgress()
    {
      return new McsProgress();
    }
  }
}
