using System;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// (not for documentation)
    /// Параметры события внешней ссылки
    /// </summary>
    public sealed class XrefBindingCompleteEventArgs : EventArgs, IDisposable
    {
        /// <summary>
        /// Holds the id of the drawing whose external reference finished binding; it is set once by
        /// the constructor and exposed read-only through DocID.
        /// </summary>
        internal McObjectId m_idDoc;
        internal XrefBindingCompleteEventArgs(McObjectId IdDoc)
        {
            m_idDoc = IdDoc;
        }
        /// <summary>
        /// (not for documentation)
        /// </summary>
        ~XrefBindingCompleteEventArgs()
        {
            // The finalizer passes false, so nothing is suppressed twice; the instance holds no
            // native resource of its own, so both paths only affect finalization.
            Dispose(false);
        }
        /// <summary>
        /// Код чертежа внешней ссылки
        /// </summary>
        public McObjectId DocID
        {
            get { return m_idDoc; }
        }
        /// <summary>
        /// (not for documentation)
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Suppressing finalization only on the explicit Dispose path keeps the finalizer
                // from running again for an object already disposed.
                GC.SuppressFinalize(this);
            }
        }
        /// <summary>
        /// (not for documentation)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
