/*
 * Gives a distribution zone lazy access to its IMcRfDistributionZone interface. GetImpObj wraps
 * the pointer from GetIntPtr in a DistributionZonePtr, keeps DistributionZonePointer in m_pClass,
 * and disposes the wrapper when the using block ends. mcs_reset forgets the cached pointer, and
 * DistributionZonePtr sends both dispose paths to Release.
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
    /// Класс McOrfDistributionZone предназначен для работы с распределениями.
    /// </summary>
    public class McOrfDistributionZone : McOrfZone
    {
        #region Implementation

        [NonSerialized]
        internal unsafe IMcRfDistributionZone* m_pClass = null;

        /// <summary>
        /// Only a null cache makes this build the wrapper; once set, the same pointer is returned
        /// on every call until a reset.
        /// </summary>
        internal unsafe IMcRfDistributionZone* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (DistributionZonePtr cls = new DistributionZonePtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.DistributionZonePointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clears the cache before the McOrfZone override clears its own m_pClass, so the next
        /// GetImpObj on either level queries again.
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

internal partial class DistributionZonePtr : IDisposable
{
    public unsafe IMcRfDistributionZone* DistributionZonePointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcRfDistributionZone*(DistributionZonePtr n)
    {
        return n.DistributionZonePointer;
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
