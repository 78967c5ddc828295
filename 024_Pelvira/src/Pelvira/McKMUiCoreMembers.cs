using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira.Engine;

// The host's members that 008's dialogs, project tree and joint editor call: the colour of a
// palette index, the shown tab of the side bar, objects asked for with the jig's keywords, a
// folder's element by name.
namespace Pelvira.AplicationServices
{
  public static partial class McNativeGate
  {
    /// <summary>
    /// The colour of an index of the host's 256-colour palette: 1-9 the named colours, 10-249
    /// 24 hues in steps of 15 degrees, each in five shades, full and half saturated, 250-255 greys.
    /// </summary>
    public static Color GetRgbByAcadColorIndex(int index)
    {
      Color[] named = { Color.Black, Color.FromArgb(255, 0, 0), Color.FromArgb(255, 255, 0), Color.FromArgb(0, 255, 0),
        Color.FromArgb(0, 255, 255), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 0, 255), Color.FromArgb(255, 255, 255),
        Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192) };
      if (index >= 0 && index < 10)
        return named[index];
      if (index >= 250 && index <= 255)
      {
        int grey = 51 + (index - 250) * 204 / 5;
        return Color.FromArgb(grey, grey, grey);
      }
      if (index < 10 || index > 255)
        return named[7];
      double hue = (index / 10 - 1) * 15.0;
      double value = new[] { 1.0, 0.8, 0.6, 0.5, 0.3 }[index % 10 / 2];
      double saturation = index % 2 == 0 ? 1.0 : 0.5;
      // hue, saturation and value to red, green and blue
      double c = value * saturation, x = c * (1 - Math.Abs(hue / 60 % 2 - 1)), m = value - c;
      double[] rgb = hue < 60 ? new[] { c, x, 0 } : hue < 120 ? new[] { x, c, 0 } : hue < 180 ? new[] { 0, c, x }
        : hue < 240 ? new[] { 0, x, c } : hue < 300 ? new[] { x, 0, c } : new[] { c, 0, x };
      return Color.FromArgb((int)Math.Round((rgb[0] + m) * 255), (int)Math.Round((rgb[1] + m) * 255), (int)Math.Round((rgb[2] + m) * 255));
    }
  }
}

namespace Pelvira.Projects
{
  public partial class McProjectCtrl
  {
    private IMgdProjectSubWindow m_activeSubWindow;

    /// <summary>The window of the tab shown last (null when none was added).</summary>
    public IMgdProjectSubWindow GetActiveSubWindow()
    {
      return m_activeSubWindow;
    }
  }
}

namespace Pelvira.DatabaseServices
{
  public partial class InputJig
  {
    /// <summary>
    /// Asks for objects or one of the jig's keywords: the objects named (the excluded ones left
    /// out, and those that the selection's add filter refuses) are added to ids; Command
    /// (GetCommand tells which), Enter or Cancel when the answer is no objects.
    /// </summary>
    public InputResult.ResultCode SelectObjects(string prompt, ref List<McObjectId> ids)
    {
      string answer = Ask(prompt ?? "Select objects", null);
      InputResult result = NonValue(answer);
      if (result != null)
        return result.Result;
      if (ids == null)
        ids = new List<McObjectId>();
      foreach (string item in answer.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        McObjectId id = McObjectId.FromHandle(McObjectManager.ParseHandle(item));
        if (!id.IsNull && !m_excluded.Contains(id) && !ids.Contains(id) && FilterTakes(id))
          ids.Add(id);
      }
      return InputResult.ResultCode.Normal;
    }
  }
}

namespace Pelvira.DataServices
{
  public partial class Folder
  {
    /// <summary>The element of this folder with the name, or null.</summary>
    public Element GetElement(string name)
    {
      DataElement element = Native.Elements.FirstOrDefault(e => e.Name == name);
      return element == null ? null : new Element(element);
    }
  }
}

namespace Pelvira
{
  public partial struct McObjectId
  {
    /// <summary>The top document that holds the object (of a sheet, its drawing); Null when no document holds it (an erased object).</summary>
    public McObjectId IdHostTopDoc
    {
      get
      {
        DatabaseServices.McDocument document = ToDbEnity()?.Document;
        return document == null ? Null : document.TopDoc.ID;
      }
    }
  }
}
