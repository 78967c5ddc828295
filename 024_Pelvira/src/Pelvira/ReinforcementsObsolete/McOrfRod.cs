/*
 * Gives a rod entity lazy access to its ISpdsRod interface. GetImpObj wraps the pointer from
 * GetIntPtr in a RodPtr, keeps RodPointer in m_pClass, and disposes the wrapper at once. mcs_reset
 * clears the cache, and RodPtr routes both dispose paths to Release.
 */
using System;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using System.Runtime.ExceptionServices;
using System.ComponentModel;

namespace Pelvira.ReinforcementsObsolete
{
    /// <summary>
    /// Класс McOrfRod предназначен для работы со стержнями.
    /// </summary>
    public partial class McOrfRod : McOrfBaseRod
    {
        #region Implementation

        [NonSerialized]
        internal unsafe ISpdsRod* m_pClass = null;

        /// <summary>
        /// Returns the cached pointer when it is set; otherwise fills it once from a short-lived
        /// RodPtr.
        /// </summary>
        internal unsafe ISpdsRod* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (RodPtr cls = new RodPtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.RodPointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clears this field, which hides McOrfBaseRod's field of the same name, then lets
        /// McOrfBaseRod clear its own.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion
    }
}

internal partial class RodPtr : IDisposable
{
    public unsafe ISpdsRod* RodPointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator ISpdsRod*(RodPtr n)
    {
        return n.RodPointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool bDisposing)
    {
        if (bDisposing)
        {
            Destroy();
        }
        else
        {
            Release();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
