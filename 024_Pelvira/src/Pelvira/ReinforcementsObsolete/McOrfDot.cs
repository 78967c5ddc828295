/*
 * Gives a reinforcement dot lazy access to its ISpdsDot interface. GetImpObj builds a DotPtr from
 * the pointer returned by GetIntPtr, caches its DotPointer in m_pClass, and disposes the wrapper
 * right after. mcs_reset drops the cache, and DotPtr turns both dispose paths into a Release call.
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
    /// Класс McOrfDot предназначен для работы с точками армирования.
    /// </summary>
    public partial class McOrfDot : McOrfBaseRod
    {
        #region Implementation

        [NonSerialized]
        internal unsafe ISpdsDot* m_pClass = null;

        /// <summary>
        /// A non-null m_pClass skips the lookup, so the wrapper is built at most once between
        /// resets.
        /// </summary>
        internal unsafe ISpdsDot* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (DotPtr cls = new DotPtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.DotPointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Nulls this cache, then lets McOrfBaseRod clear the field that this one hides.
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

internal partial class DotPtr : IDisposable
{
    public unsafe ISpdsDot* DotPointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator ISpdsDot*(DotPtr n)
    {
        return n.DotPointer;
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
