using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Projects;

namespace Pelvira.AplicationServices
{
  // What the architecture asks of the host's events and commands: the project of a document read
  // in, the objects a command appended, changed and erased (told when it ends), whether an
  // object is of some classes, and ending the command that runs.

  public static partial class GlobalEvents
  {
    public static event EventHandler<ProjectLoadedEventArgs> ProjectLoaded;
  }

  public sealed partial class ChangesEventsArgs
  {
    private McObjectId[] m_erased = new McObjectId[0], m_appended = new McObjectId[0], m_changed = new McObjectId[0];

    public McObjectId[] getErased() { return m_erased; }

    public McObjectId[] getAppended() { return m_appended; }

    public McObjectId[] getChanged() { return m_changed; }
  }

  public sealed partial class ObjectEventArgs
  {
    /// <summary>Whether the object is of one of the classes (or of a class derived from one).</summary>
    public bool IsObjectType(params Guid[] typeIds)
    {
      McEntity entity = m_id.GetObject() as McEntity;
      return entity != null && typeIds.Any(id => InputJig.AreaManager.IsOfType(entity, id));
    }
  }

  public static partial class McContext
  {
    /// <summary>Ends the command that runs: its prompts are cancelled from now on.</summary>
    public static void TerminateCommand()
    {
      NativeHost.TerminateCommand();
    }

    /// <summary>
    /// Runs a command by name with its arguments typed ahead, as the first answer its prompts read;
    /// bAddPrefix marks the name as a global one.
    /// </summary>
    public static void ExecuteCommand(string cmd, bool bAddPrefix, string args)
    {
      NativeHost.RunCommand(bAddPrefix ? "_" + cmd : cmd, string.IsNullOrEmpty(args) ? new string[0] : new[] { args });
    }

    /// <summary>The application's name in one of its forms; this host has one name for all.</summary>
    public static string ApplicationName(AppNameType type)
    {
      return ApplicationName();
    }
  }
}
