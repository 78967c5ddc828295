using System.Collections.Generic;

namespace TestTool
{
    public class CommandLine
    {
        /// <summary>
        /// Cache shared by the parameterless overloads; set only by getHandleConsole and replaced
        /// on every call, so the last lookup wins for all callers.
        /// </summary>
        private static List<System.IntPtr> hWnd;
        /// <summary>
        /// Get Handle of console or richEdit ( for ConsoleApp use 1, for WPFConsoleApp use 2)
        /// </summary>        
        public static List<System.IntPtr> getHandleConsole(System.IntPtr apphWnd, int typeApp)
        {
            List<System.IntPtr> lhWnd = new List<System.IntPtr>();
            if (typeApp == 1)
            {
                // typeApp values other than 1 or 2 match neither branch and leave an empty list,
                // which still replaces the cache.
                lhWnd = Windows.getChildWindows(apphWnd, null,"RichEdit");                            
            }
            if (typeApp == 2)
            {
                lhWnd = Windows.getChildWindows(apphWnd, null,"HwndWrapper");
            }
            hWnd = lhWnd;
            return lhWnd;
        }
        /// <summary>
        /// Get text from console or richEdit Handle.
        /// </summary>
        public static string getTextConsole(System.IntPtr hWnd)
        {
            return Windows.getTextWindow(hWnd);
        }
        /// <summary>
        /// Get text from console or richEdit Handle. (use if handle already get by getHandleConsole)
        /// </summary>
        public static string getTextConsole()
        {
            // Without a prior lookup that found a window, this returns the hint string instead of
            // output, so callers cannot tell it from real text.
            if (hWnd != null && hWnd.Count > 0)
                return Windows.getTextWindow(hWnd[0]);
            else
                return "use getHandleConsole";            
        }

        public static bool clearTextConsole(System.IntPtr hWnd)
        {
            return Windows.clearTextWindow(hWnd);
        }
        /// <summary>
        /// Clear text from console or richEdit Handle. (use if handle already get by getHandleConsole)
        /// </summary>
        public static bool clearTextConsole()
        {
            if (hWnd != null && hWnd.Count > 0)
                return Windows.clearTextWindow(hWnd[0]);
            else
                return false;
            
        }

        /// <summary>
        /// Get text from console or richEdit Handle than clear the text. (use if handle already get by getHandleConsole)
        /// </summary>
        public static string readTextConsole()
        {
            string str;
            if (hWnd != null && hWnd.Count > 0)
            {
                // Text is read before clearing so nothing printed is lost; the clear result is
                // ignored.
                str =Windows.getTextWindow(hWnd[0]);
                Windows.clearTextWindow(hWnd[0]);
            }
            else
                return "use getHandleConsole";

            return str;
        }
    }
}
