using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira
{
  /// <summary>The CAD platform the application runs on.</summary>
  public enum PlatformID
  {
    Unsuported = 0,
    PELVIRA = 1,
    ACAD = 2,
    AutoCAD = ACAD,
    PELVIRA_MEP = 4,
    BimManualPlatform = 4096,
    /// <summary>The web platform (008 rebuilds its marks there after a cut).</summary>
    Web = 8,
  }

  /// <summary>The configuration of the platform (flags).</summary>
  [Flags]
  public enum ConfigurationID
  {
    None = 0,
    BricsCAD = 0x1,
    ZwCAD = 0x2,
    MC3D_EMBEDDEDIN = 0x4,
    ElektroKomplekt = 0x8,
    ElektroKomplektPowerSupply = 0x10,
    ElektroKomplektAutomation = 0x20,
    /// <summary>The publishing configuration, which shows drawings and moves no object.</summary>
    Publisher = 0x40,
    /// <summary>The platform of another maker whose table cells take plain text only (008's specifications).</summary>
    AutoCAD = 0x80,
  }

  /// <summary>The application built on the platform.</summary>
  public enum ApplicationID
  {
    PELVIRA = 0,
    Mc3D = 1,
    mcadMechanical = 2,
    BDSmart = 3,
  }

  /// <summary>The language of the user interface.</summary>
  public enum LanguageID
  {
    English = 0,
    Russian = 1,
    ruRus = Russian,
  }
}

namespace Pelvira.AplicationServices
{
  // The members of the application context that tell about the host: culture, data folders,
  // platform, main window and images, and the test command line.
  public static partial class McContext
  {
    static McContext()
    {
      imgList = BlankImages();
      imgListDisabled = BlankImages();
    }

    /// <summary>
    /// The host's common images, one at each Images number: the console host has no image
    /// resources, so each is a blank 16x16 image.
    /// </summary>
    private static ImageList BlankImages()
    {
      ImageList list = new ImageList();
      int count = 0;
      foreach (int value in Enum.GetValues(typeof(Images)))
        count = Math.Max(count, value + 1);
      for (int i = 0; i < count; i++)
        list.Images.Add(new System.Drawing.Bitmap(16, 16));
      return list;
    }

    /// <summary>Writes an exception to the host's debug output as an error.</summary>
    public static void DebugOutputMessage(this Exception e)
    {
      DebugOutputMessage(e.ToString(), DebugMessageTypeEnum.Error, true);
    }

    /// <summary>The culture of the user interface.</summary>
    public static CultureInfo GetCulture()
    {
      return CultureInfo.CurrentUICulture;
    }

    /// <summary>
    /// A data folder or file of the host, under the Data folder beside the host program: a
    /// DATA_FILE_name_ext kind names the file name.ext, any other kind a folder of its own name
    /// (the user's data folder is made when missing, as the host made it for each user); the
    /// temporary data are in the system's folder of temporary files, and DATA_REG_PATH (with
    /// defFixedData and HadRegPath, the keys of the host's settings that 012 keeps) is the host's
    /// key in the user's registry.
    /// </summary>
    public static string GetDataPath(DataPathType type)
    {
      if (type == DataPathType.TEMPORARY)
        return Path.GetTempPath();
      if (type == DataPathType.DATA_REG_PATH || type == DataPathType.defFixedData || type == DataPathType.HadRegPath)
        return @"Software\Pelvira";
      string root = Path.Combine(Path.GetDirectoryName(typeof(McContext).Assembly.Location), "Data");
      string name = type.ToString();
      const string filePrefix = "DATA_FILE_";
      if (name.StartsWith(filePrefix, StringComparison.Ordinal))
      {
        name = name.Substring(filePrefix.Length);
        int dot = name.LastIndexOf('_');
        if (dot > 0)
          name = name.Substring(0, dot) + "." + name.Substring(dot + 1);
      }
      if (type == DataPathType.DATA_USER)
        Directory.CreateDirectory(Path.Combine(root, name));
      return Path.Combine(root, name);
    }

    public static PlatformID PlatformID { get { return PlatformID.PELVIRA; } }

    public static ConfigurationID ConfigurationID { get { return ConfigurationID.None; } }

    public static ApplicationID ApplicationID { get { return ApplicationID.PELVIRA; } }

    public static LanguageID LanguageID
    {
      get { return GetCulture().TwoLetterISOLanguageName == "ru" ? LanguageID.Russian : LanguageID.English; }
    }

    /// <summary>The handle of the host's main window: the console host has none.</summary>
    public static IntPtr MainWindowHandle { get { return IntPtr.Zero; } }

    /// <summary>Whether the normative-documents system (its normacs: links) is installed: the console host has none.</summary>
    public static bool NormaCSInstalled { get { return false; } }

    /// <summary>
    /// The host's main window as the owner of dialogs. The console host has none: a control stands
    /// in (a message box under Mono finds its owner's control by the handle, and throws for none).
    /// </summary>
    public static IWin32Window MainWindow()
    {
      if (MainWindowHandle == IntPtr.Zero)
        return new Control();
      NativeWindow window = new NativeWindow();
      window.AssignHandle(MainWindowHandle);
      return window;
    }

    public static System.Drawing.Icon MainIcon { get { return System.Drawing.SystemIcons.Application; } }

    public static ImageList GetImageList(bool enabled)
    {
      return enabled ? imgList : imgListDisabled;
    }

    /// <summary>
    /// Types a command on the host's command line as a test does: the command, then the value of
    /// each "key=value" answer (separated by spaces) for its prompts. Within a running command (a
    /// test driving another) a command typed with its answers runs now, and has run when this
    /// returns; a line typed alone (a command, or an answer to the one typed before it) is read
    /// by the host's next prompt, as outside a command, where the host runs the command next.
    /// </summary>
    public static void TestExecuteCommand(string command, string answers)
    {
      List<string> lines = new List<string>();
      foreach (string answer in (answers ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
      {
        int eq = answer.IndexOf('=');
        lines.Add(eq < 0 ? answer : answer.Substring(eq + 1));
      }
      if (NativeHost.CurrentCommand != null && lines.Count > 0)
      {
        NativeHost.RunCommand(command, lines);
        return;
      }
      NativeHost.QueueInput(command);
      lines.ForEach(NativeHost.QueueInput);
    }

    /// <summary>Sends a line to the host's command line.</summary>
    public static void SendObject(string text)
    {
      NativeHost.QueueInput(text);
    }

    /// <summary>The host's tab manager (its palette of sheets), made on first use.</summary>
    public static unsafe McTabManager GetTabManager()
    {
      if (m_TabManager == null)
        m_TabManager = new McTabManager(NativeObjects.New<IMcTabManager>(typeof(McTabManager)));
      return m_TabManager;
    }

    /// <summary>The layer whose objects are not plotted.</summary>
    public static string GetUnplottedLayerName()
    {
      return Pelvira.DatabaseServices.McObjectManager.CurrentStyle.DefUnplottedLayerName;
    }

    /// <summary>Shows a help topic: the host stand-in has no help viewer and names the topic.</summary>
    public static void CallHelp(string topic, IntPtr parent)
    {
      ShowNotification("Help: " + topic);
    }
  }
}
