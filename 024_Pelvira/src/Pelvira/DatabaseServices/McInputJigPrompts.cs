using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  public partial class InputEventArgs
  {
    /// <summary>The input of the engine's entity monitor: the point, the raw point, the object under the cursor and the value.</summary>
    internal unsafe InputEventArgs(EM_Entity* info, InputJig owner) : this(0.0, owner)
    {
      if (info == null)
        return;
      m_pnt = info->Point;
      m_pntRaw = info->RawPoint;
      m_ObjectId = new McObjectId(info->ObjectId);
      m_Value = info->Value;
      m_bComputed = true;
    }
  }

  public partial class DynamicDimensionValuesEventArgs
  {
    internal unsafe DynamicDimensionValuesEventArgs(uint* pdwIDs, double* prValues, uint dwCount)
    {
      m_listIDs = new List<uint>((int)dwCount);
      m_listValues = new List<double>((int)dwCount);
      for (uint i = 0; i < dwCount; i++)
      {
        m_listIDs.Add(pdwIDs[i]);
        m_listValues.Add(prValues[i]);
      }
    }
  }

  /// <summary>Whether a jig's cursor snaps by itself.</summary>
  public enum AutoSnapMode
  {
    Off,
    On
  }

  // The prompts of the input jig, on the host's command line: each reads the next line of input.
  // An empty line is Enter, the end of input is Cancel, and a keyword of the jig's commands
  // (SetCommands / BuildCommand) is a Command.
  public partial class InputJig
  {
    /// <summary>Whether points are taken in space rather than in the plane of the current coordinate system.</summary>
    public bool For3d { get; set; }

    internal const int S_ENTER = 1;
    internal const int S_COMMAND = 309761;
    internal const int E_CANCEL = -1;

    private readonly List<McObjectId> m_excluded = new List<McObjectId>();
    private CommandEventArgs m_lastCommand;

    public unsafe InputJig()
    {
      m_emCodes = 0;
      m_pParams = (EM_Params*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(EM_Params));
      *m_pParams = default(EM_Params);
      AutoHighlight = true;
    }

    /// <summary>Whether objects under the cursor are highlighted while the jig asks.</summary>
    public bool AutoHighlight { get; set; }

    public OsnapOverrideMode SnapOverrideMode { get; set; }

    /// <summary>The object snaps to 2D geometry while the jig asks (the console host snaps to nothing).</summary>
    public OsnapModeMask SnapMode { get; set; }

    /// <summary>The object snaps to 3D bodies while the jig asks.</summary>
    public Osnap3dModeMask SnapMode3D { get; set; }

    /// <summary>How the jig's 3D snaps replace the user's.</summary>
    public Osnap3dOverrideMode Snap3dOverrideMode { get; set; }

    /// <summary>Whether the cursor snaps by itself while the jig asks.</summary>
    public AutoSnapMode AutoSnap { get; set; }

    /// <summary>Whether a key (a virtual key code) is held down: the console host has no keyboard, so none is.</summary>
    public bool IsKeyPressed(int key)
    {
      return false;
    }

    /// <summary>How a jig's 3D snaps replace the user's: none, to faces, to the centres of objects, or all.</summary>
    public enum Osnap3dOverrideMode
    {
      None,
      Face,
      ObjectCenter,
      All
    }

    private unsafe void Release()
    {
      m_lastCommand = null;
      if (m_pParams != null)
      {
        System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)m_pParams);
        m_pParams = null;
      }
    }

    /// <summary>Ends the jig's input: a prompt of it that waits for its line ends as cancelled.</summary>
    public void Terminate()
    {
      Release();
      NativeHost.EndPrompt();
    }

    public void ExcludeObject(McObjectId id)
    {
      if (!m_excluded.Contains(id))
        m_excluded.Add(id);
    }

    public void ExcludeObjects(IEnumerable<McObjectId> ids)
    {
      foreach (McObjectId id in ids)
        ExcludeObject(id);
    }

    /// <summary>The command (keyword) of the last answer, with its id; CommandID is -1 when the last answer was none.</summary>
    public CommandEventArgs GetCommand()
    {
      return m_lastCommand ?? new CommandEventArgs(-1, "");
    }

    /// <summary>Reads an answer: null when the input ended, else the trimmed line.</summary>
    private string Ask(string prompt, string byDefault)
    {
      m_lastCommand = null;
      string answer = NativeHost.ReadInput((prompt ?? "") + (byDefault == null ? "" : " <" + byDefault + ">") + ": ");
      return answer == null ? null : answer.Trim();
    }

    /// <summary>The id of a keyword of the jig's commands ("2;default;current;id/display/name;..."), or -1.</summary>
    private int FindCommand(string answer)
    {
      if (string.IsNullOrEmpty(m_commands) || answer.Length == 0)
        return -1;
      foreach (string item in m_commands.Split(';'))
      {
        string[] parts = item.Split('/');
        int id;
        if (parts.Length == 3 && int.TryParse(parts[0], out id)
            && (string.Equals(parts[1], answer, StringComparison.CurrentCultureIgnoreCase) || string.Equals(parts[2], answer, StringComparison.CurrentCultureIgnoreCase)))
          return id;
      }
      return -1;
    }

    /// <summary>The result of an answer that is no value: Cancel, Enter or a Command; null when the answer is to be read as a value.</summary>
    private InputResult NonValue(string answer)
    {
      if (answer == null)
        return new InputResult(0.0, this, E_CANCEL);
      if (answer.Length == 0)
        return new InputResult(0.0, this, S_ENTER);
      int command = FindCommand(answer);
      if (command >= 0)
      {
        m_lastCommand = new CommandEventArgs(command, answer);
        return new InputResult(0.0, this, S_COMMAND);
      }
      return null;
    }

    private static bool TryParseNumber(string text, out double value)
    {
      return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>A point "x,y[,z]"; the answer "@dx,dy[,dz]" is relative to the base point.</summary>
    internal static bool TryParsePoint(string text, Point3d basePoint, out Point3d point)
    {
      point = Point3d.Origin;
      bool relative = text.StartsWith("@", StringComparison.Ordinal);
      string[] parts = (relative ? text.Substring(1) : text).Split(',');
      if (parts.Length < 2 || parts.Length > 3)
        return false;
      double[] xyz = new double[3];
      for (int i = 0; i < parts.Length; i++)
      {
        if (!TryParseNumber(parts[i].Trim(), out xyz[i]))
          return false;
      }
      point = new Point3d(xyz[0], xyz[1], xyz[2]);
      if (relative)
        point = basePoint + point.GetAsVector();
      return true;
    }

    public InputResult GetPoint(string prompt)
    {
      return GetPoint(prompt, Point3d.Origin);
    }

    /// <summary>
    /// Asks for a point (absolute, or relative to the base point with "@"); where the jig forces
    /// numbers, a number typed is taken too (the cursor does not move; GetCommand gives the number);
    /// another answer asks again.
    /// </summary>
    public InputResult GetPoint(string prompt, Point3d basePoint)
    {
      while (true)
      {
        string answer = Ask(prompt ?? "Specify point", null);
        InputResult result = NonValue(answer);
        if (result != null)
          return result;
        double number;
        if (ForceInputNumbers && TryParseNumber(answer, out number))
        {
          m_lastCommand = new CommandEventArgs(-1, answer);
          return new InputResult(number, this, 0);
        }
        Point3d point;
        if (TryParsePoint(answer, basePoint, out point))
        {
          MoveTo(point);
          result = new InputResult(0.0, this, 0);
          result.Point = point;
          result.RawPoint = point;
          result.ViewPlane = new Plane3d();
          return result;
        }
        NativeHost.WriteMessage("A point is x,y[,z].");
      }
    }

    /// <summary>
    /// The cursor goes to the point typed: the jig's handler hears of the move, as the host's
    /// monitor told it of the last move before a click, with the object there (the first one of
    /// the active drawing, not excluded, whose geometry or a piece of whose drawing passes
    /// through the point) in the XY plane.
    /// </summary>
    private void MoveTo(Point3d point)
    {
      if (MouseMove == null)
        return;
      InputEventArgs args = new InputEventArgs(0.0, this) { Point = point, RawPoint = point, ViewPlane = new Plane3d() };
      Drawing drawing = Database.Active;
      foreach (DrawingObject obj in drawing == null ? new DrawingObject[0] : drawing.Objects)
      {
        McEntity entity = obj.Managed as McEntity;
        if (entity == null || m_excluded.Contains(entity.ID))
          continue;
        EntityGeometry held = entity.DbEntity.HeldGeometry;
        foreach (EntityGeometry geometry in (object)held != null ? new List<EntityGeometry> { held } : entity.GeometryCache)
        {
          if (geometry.DistanceTo(point) <= Tolerance.Global.EqualPoint)
          {
            args.ObjectId = entity.ID;
            args.Geometry = geometry;
            break;
          }
        }
        if (!args.ObjectId.IsNull)
          break;
      }
      MouseMove(this, args);
    }

    private InputResult GetNumber(string prompt, string kind)
    {
      while (true)
      {
        string answer = Ask(prompt, null);
        InputResult result = NonValue(answer);
        if (result != null)
          return result;
        double value;
        if (TryParseNumber(answer, out value)
            && ((m_emCodes & (int)InputReturnMode.Noneg) == 0 || value >= 0)
            && ((m_emCodes & (int)InputReturnMode.NotZero) == 0 || value != 0))
          return new InputResult(value, this, 0);
        NativeHost.WriteMessage("A " + kind + " is a number.");
      }
    }

    public InputResult GetDistance(string prompt)
    {
      return GetNumber(prompt ?? "Specify distance", "distance");
    }

    /// <summary>Asks for an angle in degrees; the result's value is in radians.</summary>
    public InputResult GetAngle(string prompt)
    {
      InputResult result = GetNumber(prompt ?? "Specify angle", "angle");
      if (result.Result == InputResult.ResultCode.Normal)
        result.Value = result.Value * Math.PI / 180.0;
      return result;
    }

    /// <summary>Asks for a text; null when the input ended. Spaces are kept when allowed. GetCommand then gives the answer, with the id of the keyword of the jig's commands that it names (-1 for none).</summary>
    public string GetText(string prompt, bool allowSpaces)
    {
      m_lastCommand = null;
      string answer = NativeHost.ReadInput((prompt ?? "") + ": ");
      if (answer == null)
        return null;
      answer = allowSpaces ? answer : answer.Trim();
      m_lastCommand = new CommandEventArgs(FindCommand(answer.Trim()), answer);
      return answer;
    }

    /// <summary>Asks for a text or a keyword of the jig's commands.</summary>
    public InputResult GetTextInput(string prompt)
    {
      string answer = Ask(prompt, null);
      InputResult result = NonValue(answer);
      if (result != null)
        return result;
      result = new InputResult(0.0, this, 0);
      result.m_text = answer;
      return result;
    }

    /// <summary>Whether the selection's add filter takes an object (every object without a filter).</summary>
    private bool FilterTakes(McObjectId id)
    {
      SelectionChangedEventArgs args = new SelectionChangedEventArgs { ObjectId = id, Result = true };
      SelectionAddFilter?.Invoke(this, args);
      return args.Result;
    }

    /// <summary>Asks for an object by its handle; excluded objects, those that the selection's add filter refuses and unknown handles are refused and asked again.</summary>
    public InputResult SelectObject(string prompt)
    {
      while (true)
      {
        string answer = Ask(prompt ?? "Select object", null);
        InputResult result = NonValue(answer);
        if (result != null)
          return result;
        McObjectId id = McObjectId.FromHandle(McObjectManager.ParseHandle(answer));
        if (!id.IsNull && !m_excluded.Contains(id) && FilterTakes(id))
        {
          result = new InputResult(0.0, this, 0);
          result.ObjectId = id;
          return result;
        }
        NativeHost.WriteMessage("No object to select there.");
      }
    }

    /// <summary>Asks for one of the jig's keywords: the answer is a Command (GetCommand tells which), Enter or Cancel.</summary>
    public InputResult SelectKeyword(string prompt)
    {
      while (true)
      {
        string answer = Ask(prompt, null);
        InputResult result = NonValue(answer);
        if (result != null)
          return result;
        NativeHost.WriteMessage("Answer one of the keywords.");
      }
    }

    /// <summary>Asks for an entity by its handle; the console host picks whole objects, whatever part the flags ask for.</summary>
    public InputResult GetEntity(string prompt, uint flags = 0)
    {
      return SelectObject(prompt);
    }

    /// <summary>Asks for an entity by its handle, with the jig's options (the console host picks whole objects).</summary>
    public InputResult GetEntity(string prompt, InputJigOption options)
    {
      return GetEntity(prompt, (uint)options);
    }

    /// <summary>
    /// The property inspector shown while a jig asks: it shows the properties of a source object.
    /// The console host shows no palette, so it only keeps the source.
    /// </summary>
    public partial class PropertyInpector
    {
      /// <summary>The object whose properties are shown.</summary>
      public static object Source { get; private set; }

      public static void SetSource(object source)
      {
        Source = source;
      }

      /// <summary>Shows the source's properties anew: there is no palette to refresh.</summary>
      public static void UpdateProperties()
      {
      }

      public static void UpdateProperty(string name)
      {
      }
    }

    /// <summary>Asks for objects by their handles; the excluded ones are left out.</summary>
    public List<McObjectId> SelectObjects(string prompt)
    {
      List<McObjectId> ids = new List<McObjectId>(McObjectManager.SelectObjects(prompt));
      ids.RemoveAll(m_excluded.Contains);
      return ids;
    }
  }

  public partial class InputResult
  {
    internal string m_text;

    /// <summary>The text answered to GetTextInput.</summary>
    public string Text { get { return m_text; } }
  }

  public partial class CommandEventArgs
  {
    internal CommandEventArgs(int command, string userInput)
    {
      m_Continue = true;
      m_command = command;
      m_userInput = userInput;
    }
  }
}
