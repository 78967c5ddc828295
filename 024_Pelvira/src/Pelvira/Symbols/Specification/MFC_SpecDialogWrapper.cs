/*
 * Disposable holder of a raw pointer to a native tree-control part, which the internal constructor
 * receives. Every teardown path, meaning both Dispose branches and the two private helpers, just
 * sets the pointer to null. Nothing else is released here.
 */
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Security;

namespace Pelvira.Symbols.Specification
{
	public class MFC_SpecDialogWrapper : IDisposable
    {
        private unsafe McSpecObjectsTreeControl_NativePart* m_pNativePart;

        internal unsafe MFC_SpecDialogWrapper(McSpecObjectsTreeControl_NativePart* pNativePart)
        {
            this.m_pNativePart = pNativePart;
        }

        private unsafe void DestroyNativePart()
        {
            this.m_pNativePart = null;
        }

        private unsafe void FinalizeNativePart()
        {
            this.m_pNativePart = null;
        }

        /// <summary>
        /// Both branches assign null, so the result is the same whether the call comes from Dispose
        /// or not.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_pNativePart = null;
                return;
            }

            this.m_pNativePart = null;
        }

        /// <summary>
        /// After disposal, GC.SuppressFinalize tells the runtime to skip finalization of this
        /// object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
