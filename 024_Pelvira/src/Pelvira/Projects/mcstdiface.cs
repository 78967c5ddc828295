/*
 * Each class exposes its native object as one typed interface pointer: GetImpObj converts the raw
 * pointer from GetIntPtr on the first call and caches the result in m_pClass. The conversion goes
 * through a temporary wrapper that is disposed in a finally block. mcs_reset nulls that cache
 * before chaining to the base reset, so the next GetImpObj converts again. McDocTransaction
 * derives from McTransaction but declares its own m_pClass and GetImpObj, which hide the base
 * members, so each level caches a pointer of its own interface type. It also overrides Dispose so
 * that the native release comes before base disposal.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Specification;

namespace Pelvira.Projects
{
    public class McTransaction : McObject
    {
        /// <summary>
        /// Null until the first GetImpObj call, and null again after each mcs_reset.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcProjectTransaction* m_pClass;

        internal unsafe IMcProjectTransaction* GetImpObj()
        {
            if (m_pClass == null)
            {
                IMcProjectTransactionPtr intptr = new IMcProjectTransactionPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IMcProjectTransaction*)intptr;
                }
                finally
                {
                    intptr.Dispose();
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset()
        {
            m_pClass = null;
            base.mcs_reset();
        }
    }

    public partial class McDocTransaction : McTransaction
    {
        internal int miObjectHasBeenSet = 0;
        /// <summary>
        /// Hides McTransaction.m_pClass, so the pointer a caller gets depends on whether its
        /// reference is typed McDocTransaction or McTransaction.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcProjectObjectTransaction* m_pClass;

        internal unsafe IMcProjectObjectTransaction* GetImpObj()
        {
            if (m_pClass == null)
            {
                IMcProjectObjectTransactionPtr intptr = new IMcProjectObjectTransactionPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IMcProjectObjectTransaction*)intptr;
                }
                finally
                {
                    intptr.Dispose();
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset()
        {
            // Clears only this level's field; base.mcs_reset then clears McTransaction's own
            // cached pointer.
            m_pClass = null;
            base.mcs_reset();
        }

        private void DisposeNative()
        {
            this.ReleaseNative();
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
        {
            // Finalizer path: base.Dispose(false) runs in the finally even if ReleaseNative
            // throws, and the return skips the disposing branch below.
            if (!a)
            {
                try
                {
                    this.ReleaseNative();
                    return;
                }
                finally
                {
                    base.Dispose(false);
                }
            }
            try
            {
                this.DisposeNative();
            }
            finally
            {
                // Runs even if DisposeNative throws. DisposeNative only calls ReleaseNative, so
                // both paths release the same way and differ only in the flag passed to base.
                base.Dispose(true);
            }
        }
    }

    public class McTransactionController : McObject
    {
        [NonSerialized]
        internal unsafe IMcProjectUndoRedoController* m_pClass;

        internal unsafe IMcProjectUndoRedoController* GetImpObj()
        {
            if (m_pClass == null)
            {
                IMcProjectUndoRedoControllerPtr intptr = new IMcProjectUndoRedoControllerPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IMcProjectUndoRedoController*)intptr;
                }
                finally
                {
                    intptr.Dispose();
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset()
        {
            m_pClass = null;
            base.mcs_reset();
        }
    }
}
