/*
 * Gives the common base of rods and dots lazy access to its ISpdsBaseRod interface. GetImpObj
 * wraps the pointer from GetIntPtr in a BaseRodPtr, caches BaseRodPointer in m_pClass, and
 * disposes the wrapper at once. mcs_reset forgets the cache, and BaseRodPtr routes both dispose
 * paths to Release.
 */
using System;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using Pelvira.Geometry;
using System.Runtime.ExceptionServices;
using System.ComponentModel;

namespace Pelvira.ReinforcementsObsolete
{
    /// <summary>
    /// Класс McOrfBaseRod предназначен для работы со стержнями и точками армирования.
    /// </summary>
    public partial class McOrfBaseRod : McCdEntity
    {
        #region Implementation

        [NonSerialized]
        internal unsafe ISpdsBaseRod* m_pClass = null;

        /// <summary>
        /// Fills the cache on first use only; McOrfRod and McOrfDot keep separate caches for their
        /// own interfaces.
        /// </summary>
        internal unsafe ISpdsBaseRod* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (BaseRodPtr cls = new BaseRodPtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.BaseRodPointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clears the last cached pointer in the rod chain, after McOrfRod or McOrfDot have cleared
        /// theirs and before McCdEntity runs.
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

internal partial class BaseRodPtr : IDisposable
{
    public unsafe ISpdsBaseRod* BaseRodPointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator ISpdsBaseRod*(BaseRodPtr n)
    {
        return n.BaseRodPointer;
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
