using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Pelvira.AplicationServices;
using Pelvira.Engine;

namespace TestTool
{
    /// <summary>
    /// The test tool's settings and results (values of one registry key, which the test driver
    /// reads) and its hands on the host: its command-line window (found, read, cleared, typed into),
    /// clicks in its view and actions on its dialogs. The console host has no windows: its command
    /// line is the one it opens on this machine (Pelvira.Engine.CommandLineWindow), a click at a
    /// point of its view answers that point, and it has no dialogs.
    /// </summary>
    public static class Windows
    {
        private const string KeyName = @"Software\TestTool";

        /// <summary>The handle of the host's command line, the one child window found.</summary>
        private static readonly IntPtr commandLine = new IntPtr(1);

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>A value of the test tool's key; "" when it has none.</summary>
        public static string GetRegistryValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                return key == null ? "" : key.GetValue(name, "").ToString();
            }
        }

        public static void SetRegistryValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value);
            }
        }

        public static void DebugOn()
        {
            SetRegistryValue("DEBUG", "1");
        }

        public static void DebugOff()
        {
            SetRegistryValue("DEBUG", "0");
        }

        public static bool IsDebug()
        {
            return GetRegistryValue("DEBUG") == "1";
        }

        /// <summary>The child windows of a class ("RichEdit", "HwndWrapper"): the host's command line while a host has it open.</summary>
        public static List<IntPtr> getChildWindows(IntPtr parent, string caption, string className)
        {
            List<IntPtr> found = new List<IntPtr>();
            if (CommandLineWindow.IsOpen)
                found.Add(commandLine);
            return found;
        }

        public static string getTextWindow(IntPtr hWnd)
        {
            return hWnd == commandLine ? CommandLineWindow.Text : "";
        }

        public static bool clearTextWindow(IntPtr hWnd)
        {
            return hWnd == commandLine && CommandLineWindow.Clear();
        }

        /// <summary>Types keys ({ENTER}, {ESC} ...) into the window in focus: the host's command line.</summary>
        public static void executeCommand(string keys)
        {
            CommandLineWindow.Type(keys);
        }

        /// <summary>Types keys into the host's command line from outside the host.</summary>
        public static void executeCommandConsole(string keys)
        {
            CommandLineWindow.Type(keys);
        }

        /// <summary>Clicks a screen point "x,y{Left}": the console host's view shows the world at scale 1, so the point is answered.</summary>
        public static void selectObject(string click)
        {
            int button = click.IndexOf('{');
            CommandLineWindow.Type((button < 0 ? click : click.Substring(0, button)) + "{ENTER}");
        }

        /// <summary>An action on a dialog "caption/class/n/go>child text/child class/n/operation"; the text it collects.</summary>
        public static string winAction(string action)
        {
            McContext.ShowNotification("No window \"" + action.Split('/')[0] + "\": the console host has no dialogs");
            return "";
        }

        public static string winActionConsole(string action)
        {
            return winAction(action);
        }

        /// <summary>The screen rectangle of a window: the console host's view has none.</summary>
        public static bool GetWindowRect(IntPtr hWnd, out RECT rect)
        {
            rect = new RECT();
            return false;
        }
    }
}
