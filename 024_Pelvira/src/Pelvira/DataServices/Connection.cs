/*
 * Records Module1.GetCurrentThreadId at construction. It offers short overloads for getting a root
 * folder and for opening dialogs, and each one forwards to a fuller overload with null, false or
 * empty-string defaults.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pelvira.DataServices
{
    public partial class Connection : IDisposable
    {
        /// <summary>
        /// Guest has no value of its own, so it takes User + 1 = 3. The other roles run down from
        /// DbAdmin = 1 through SysAdmin = 0 to OFF = -1.
        /// </summary>
        public enum UserRoleType
        {
            User = 2,
            Guest,
            DbAdmin = 1,
            SysAdmin = 0,
            OFF = -1
        }

        /// <summary>
        /// Set once, in the constructor, from Module1.GetCurrentThreadId.
        /// </summary>
        internal uint m_dwOwnerThreadID;

        public Connection()
        {
            // Taken before mcReleaseGCVictims runs, once for each new Connection.
            m_dwOwnerThreadID = Module1.GetCurrentThreadId();
            Module1.mcReleaseGCVictims();
        }

        public Folder GetRoot(string path)
        {
            return GetRoot(path, false);
        }

        public Folder GetRoot()
        {
            return GetRoot(null);
        }

        public Element ShowCreateElementDialog(IntPtr parentWindowHandle)
        {
            return ShowCreateElementDialog(parentWindowHandle, null, null);
        }

        public Element ShowCreateElementDialog(IWin32Window sender)
        {
            return ShowCreateElementDialog(sender, null, null);
        }

        public Element ShowCreateElementDialog()
        {
            return ShowCreateElementDialog(null, null, null);
        }

        public System.Collections.Generic.ICollection<Element> ShowElementBrowseDialog(ElementFilter filter)
        {
            return ShowElementBrowseDialog(filter, null);
        }

        public Folder ShowFolderBrowseDialog(string pathRoot, IWin32Window sender)
        {
            // Passes string.Empty, not null, as the middle argument.
            return ShowFolderBrowseDialog(pathRoot, string.Empty, sender);
        }

        public Folder ShowFolderBrowseDialog(string pathRoot)
        {
            return ShowFolderBrowseDialog(pathRoot, null);
        }

        /// <summary>
        /// The body is empty, so the public Dispose only suppresses finalization unless a derived
        /// class overrides this method.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
