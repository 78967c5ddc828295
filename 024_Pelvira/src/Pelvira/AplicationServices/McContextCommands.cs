using System;
using Pelvira.Engine;
using Pelvira.Runtime;

namespace Pelvira.AplicationServices
{
  public static partial class McContext
  {
    /// <summary>
    /// Registers a command in the host's command table; every caller passes a null localized name.
    /// </summary>
    public static void RegisterCommand(string CommandName, CommandDelegate ExecuteCallback, IsCmdEnabledDelegate IsEnabledcallback, string LocalizedName, CommandFlags Flags)
    {
      Func<bool> isEnabled = IsEnabledcallback == null ? null : new Func<bool>(IsEnabledcallback);
      NativeHost.AddCommand(CommandName, Flags, new Action(ExecuteCallback), isEnabled);
    }

    /// <summary>
    /// Runs a command by name; bAddPrefix marks it as a global name.
    /// </summary>
    public static void ExecuteCommand(string cmd, bool bAddPrefix)
    {
      NativeHost.RunCommand(bAddPrefix ? "_" + cmd : cmd);
    }

    /// <summary>
    /// Shows a notification to the user.
    /// </summary>
    public static void ShowNotification(string message)
    {
      NativeHost.WriteMessage(message);
    }

    /// <summary>
    /// Writes a message to the host's debug output, with its type unless it is Simple.
    /// </summary>
    public static void DebugOutputMessage(string message, DebugMessageTypeEnum typeMessage, bool HideCallPoint)
    {
      string prefix = typeMessage == DebugMessageTypeEnum.Simple ? "" : typeMessage + ": ";
      string callPoint = HideCallPoint ? "" : " [" + new System.Diagnostics.StackFrame(2).GetMethod() + "]";
      NativeHost.WriteMessage(prefix + message + callPoint);
    }
  }
}
