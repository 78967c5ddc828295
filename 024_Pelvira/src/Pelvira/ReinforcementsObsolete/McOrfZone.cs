/*
 * Gives a reinforcement zone lazy access to its IMcRfZone interface. GetImpObj wraps the pointer
 * from GetIntPtr in an RfZonePtr, keeps RfZonePointer in m_pClass, and disposes the wrapper at
 * once. mcs_reset forgets the cache, and RfZonePtr routes both dispose paths to Release.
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
    /// Класс McOrfZone предназначен для работы с зонами армирования.
    /// </summary>
    public class McOrfZone : McEntity
    {
        #region Implementation

        [NonSerialized]
        internal unsafe IMcRfZone* m_pClass = null;

        /// <summary>
        /// Builds the wrapper only while the cache is null; later calls return m_pClass directly.
        /// </summary>
        internal unsafe IMcRfZone* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (RfZonePtr cls = new RfZonePtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.RfZonePointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// McOrfSchematicView and McOrfDistributionZone clear their own caches before calling this
        /// override, which clears this level and passes on to McEntity.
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

internal partial class RfZonePtr : IDisposable
{
    public unsafe IMcRfZone* RfZonePointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcRfZone*(RfZonePtr n)
    {
        return n.RfZonePointer;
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
