using System;
using System.Runtime.InteropServices;
#pragma warning disable 1591

namespace Pelvira.BimControls
{
    /// <summary>
    /// Класс для хранения всех callback-ов дерева элементов. Переопределённые члены класса будут использованы вместо стандартной реализации.
    /// </summary>
    public partial class McNetBimTreeViewCallBack: System.IDisposable
    {
        /// <summary>
        /// Points at the native tree control this callback set serves; this class does not take
        /// ownership of it, and m_bAddRef starts false, so no reference is added at construction.
        /// </summary>
        internal unsafe McBimTreeViewCtrl* m_pNative;
        internal bool m_bAddRef;

        internal unsafe McNetBimTreeViewCallBack(McBimTreeViewCtrl* pNative)
        {
            m_pNative = pNative;
            m_bAddRef = false;
        }

        internal unsafe McBimTreeViewCtrl* GetImpObj()
        {
            return m_pNative;
        }          

        /// <summary>
        /// Drops the pointer to the tree control, which the callback set does not own.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            m_pNative = null;
        }

        #region IDisposable Members

        /// <summary>
        /// (not for documentaion)
        /// <see cref="System.IDisposable">IDisposable</see>
        /// </summary>
        /// <remarks>
        /// (not for documentaion)
        /// <para>
        /// See <see cref="System.Runtime.InteropServices.SafeHandle">SafeHandle</see>
        /// class if you want to generate wrapper for handles that
        /// was returned from unmanaged C or C++ functions.
        /// </para>
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Native release runs on both the Dispose and the finalizer paths, since disposing is
            // not checked.
            ReleaseNative();
        }
        /// <summary>
        /// (not for documentaion)
        /// <see cref="System.IDisposable">IDisposable</see>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed after the native side is released, so the release is not
            // repeated by the finalizer.
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }

        #endregion
    }
}
