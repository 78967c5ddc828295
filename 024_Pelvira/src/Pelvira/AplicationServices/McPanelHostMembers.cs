using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Engine;
using Pelvira.Geometry;

// The host's members that the IFC, BCF and check panels of 010 call: tabs, options, the theme,
// custom events, a document's sheets, view camera and named binary data.
namespace Pelvira.ComponentModel
{
  /// <summary>The converter of the yes/no values of the host's property grids.</summary>
  public class McBooleanConverter : BooleanConverter
  {
  }
}

namespace Pelvira.AplicationServices
{
  /// <summary>An event of the host that is neither a document nor a command event.</summary>
  public sealed class CustomEventEventArgs : EventArgs
  {
    public enum CustomEventEnum
    {
      ThemeChanged,
      ThemeManagerThemeChanged,
      BuildProjectBar,
    }

    internal CustomEventEventArgs(CustomEventEnum customEvent)
    {
      Event = customEvent;
    }

    public CustomEventEnum Event { get; }
  }

  public sealed partial class DocumentEventArgs
  {
    /// <summary>Whether the host saves the document by itself (the console host saves only when asked).</summary>
    public bool IsAutosave { get { return false; } }
  }

  public partial class NativeView
  {
    private unsafe Engine.ViewCamera EngineCamera { get { return (Engine.ViewCamera)NativeObjects.Get(GetIntPtr()); } }

    public bool GetCamera(ref CameraData camera)
    {
      return GetCamera(ref camera.Eye, ref camera.Target, ref camera.UpDir, ref camera.Perspective, ref camera.ScaleOrAngle);
    }

    public bool GetCamera(ref Point3d eye, ref Point3d target, ref Vector3d upDir, ref bool isPerspective, ref double scaleOrAngle)
    {
      Engine.ViewCamera view = EngineCamera;
      eye = new Point3d(view.Eye[0], view.Eye[1], view.Eye[2]);
      target = new Point3d(view.Target[0], view.Target[1], view.Target[2]);
      upDir = new Vector3d(view.Up[0], view.Up[1], view.Up[2]);
      isPerspective = view.Perspective;
      scaleOrAngle = view.ScaleOrAngle;
      return true;
    }

    public void SetCamera(Point3d eye, Point3d target, Vector3d upDir, bool isPerspective, double scaleOrAngle)
    {
      Engine.ViewCamera view = EngineCamera;
      view.Eye = new[] { eye.X, eye.Y, eye.Z };
      view.Target = new[] { target.X, target.Y, target.Z };
      view.Up = new[] { upDir.X, upDir.Y, upDir.Z };
      view.Perspective = isPerspective;
      view.ScaleOrAngle = scaleOrAngle;
      GlobalEvents.FireViewCameraChanged(this);
    }

    /// <summary>Turns the camera to the centre of a bound, keeping its direction and distance.</summary>
    public void MakeBoundVisible(BoundBlock bound)
    {
      Engine.ViewCamera view = EngineCamera;
      Point3d min = bound.GetMinimumPoint(), max = bound.GetMaximumPoint();
      double[] center = { (min.X + max.X) / 2, (min.Y + max.Y) / 2, (min.Z + max.Z) / 2 };
      for (int i = 0; i < 3; i++)
        view.Eye[i] += center[i] - view.Target[i];
      view.Target = center;
    }

    /// <summary>Redraws the view: the console host draws nothing.</summary>
    public void Update()
    {
    }
  }

  public static partial class McContext
  {
    /// <summary>An integer option of the host in a section; the default where it is not set (the console host sets none).</summary>
    public static int GetIntOption(string name, int defaultValue, string section)
    {
      return defaultValue;
    }

    /// <summary>The host's colour theme.</summary>
    public static unsafe McTheme GetTheme()
    {
      return new McTheme(null);
    }
  }

  public partial class McTheme
  {
    /// <summary>Whether the theme is dark: the console host has the light system colours.</summary>
    public bool IsDark { get { return false; } }

    /// <summary>The colour of an element of the theme: the system colour of its kind.</summary>
    public System.Drawing.Color GetColor(ThemeElement element)
    {
      switch (element)
      {
        case ThemeElement.ControlText:
        case ThemeElement.ControlActiveText:
        case ThemeElement.EditActiveText:
        case ThemeElement.WindowText:
          return System.Drawing.SystemColors.WindowText;
        case ThemeElement.ControlInactiveText:
        case ThemeElement.EditInactiveText:
        case ThemeElement.GrayText:
          return System.Drawing.SystemColors.GrayText;
        case ThemeElement.ActiveCellFrame:
          return System.Drawing.SystemColors.Highlight;
        case ThemeElement.Window:
        case ThemeElement.EditActiveBackground:
          return System.Drawing.SystemColors.Window;
        default:
          return System.Drawing.SystemColors.Control;
      }
    }
  }

  public partial class McTabManager
  {
    /// <summary>Adds a sheet to the panels under its name (its caption and icon are the host's to show).</summary>
    public bool Add(IMgdBaseDialog sheet, string name, string caption, System.Drawing.Icon icon)
    {
      return Show(sheet, false);
    }
  }
}

namespace Pelvira.DatabaseServices
{
  using Pelvira.AplicationServices;

  public partial class McDocument
  {
    /// <summary>The data that a plug-in stored in the document under a name; null where there is none.</summary>
    public byte[] ReadBynaryData(string name)
    {
      byte[] data;
      return GetTopDoc().Drawing.BinaryData.TryGetValue(name, out data) ? data : null;
    }

    /// <summary>Stores data in the document under a name, replacing what was there.</summary>
    public bool WriteBynaryData(string name, byte[] data)
    {
      GetTopDoc().Drawing.BinaryData[name] = data;
      return true;
    }

    /// <summary>Stores a file's content in the document under a name.</summary>
    public bool WriteDataFromExternalFile(string externalFileName, string name)
    {
      return File.Exists(externalFileName) && WriteBynaryData(name, File.ReadAllBytes(externalFileName));
    }

    /// <summary>Writes the data stored in the document under a name to a file; false where there is none.</summary>
    public bool ReadDataToExternalFile(string externalFileName, string name)
    {
      byte[] data = ReadBynaryData(name);
      if (data == null)
        return false;
      File.WriteAllBytes(externalFileName, data);
      return true;
    }

    /// <summary>The ids of the document's sheets: the model (the document itself) and the sheets made in it.</summary>
    public List<McObjectId> GetSheets()
    {
      Drawing top = GetTopDoc().Drawing;
      return new[] { top }.Concat(Database.Documents.Where(d => d.Parent == top)).Select(d => new McObjectId(d.Id)).ToList();
    }

    /// <summary>Whether this is the model sheet of its document.</summary>
    public bool IsModel { get { return Drawing.Parent == null; } }

    /// <summary>The active sheet of the document (its model until another is activated).</summary>
    public McDocument ActiveDocSheet
    {
      get { Drawing top = GetTopDoc().Drawing; return Of(top.ActiveSheet ?? top); }
    }

    /// <summary>Makes this sheet the active one of its document.</summary>
    public void Activate()
    {
      GetTopDoc().Drawing.ActiveSheet = Drawing;
    }

    /// <summary>The view of the document's active sheet.</summary>
    public unsafe NativeView ActiveView
    {
      get { return new NativeView(NativeObjects.New<IMcsNativeView>(ActiveDocSheet.Drawing.View)); }
    }
  }
}
