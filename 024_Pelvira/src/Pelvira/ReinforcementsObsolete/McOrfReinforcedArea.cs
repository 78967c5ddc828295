/*
 * Gives a reinforced-area entity lazy access to its ISpdsReinforcedArea interface. GetImpObj wraps
 * the pointer from GetIntPtr in a ReinforcedAreaPtr, caches ReinforcedAreaPointer in m_pClass, and
 * disposes the wrapper at the end of the using block. mcs_reset forgets the cache, and
 * ReinforcedAreaPtr turns both dispose paths into Release.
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
    /// Класс McOrfReinforcedArea предназначен для работы условными обозначениями зоны армирования.
    /// </summary>
    public partial class McOrfReinforcedArea : McCdEntity
    {
        #region Implementation
        
        [NonSerialized]
        internal unsafe ISpdsReinforcedArea* m_pClass = null;

        /// <summary>
        /// Only the first call after construction or a reset builds the wrapper; later calls reuse
        /// m_pClass.
        /// </summary>
        internal unsafe ISpdsReinforcedArea* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (ReinforcedAreaPtr cls = new ReinforcedAreaPtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.ReinforcedAreaPointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Nulls the cache before handing on to McCdEntity, so the next GetImpObj asks the entity
        /// again.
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

internal partial class ReinforcedAreaPtr : IDisposable
{
    public unsafe ISpdsReinforcedArea* ReinforcedAreaPointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator ISpdsReinforcedArea*(ReinforcedAreaPtr n)
    {
        return n.ReinforcedAreaPointer;
    }

    /// <summary>
    /// Dispose(true) goes through Destroy and Dispose(false) goes straight to Release; both paths
    /// end in Release.
    /// </summary>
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
