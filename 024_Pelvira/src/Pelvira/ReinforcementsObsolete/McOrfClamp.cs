/*
 * Lets a clamp entity reach its ISpdsClamp interface lazily. GetImpObj wraps the entity's pointer
 * from GetIntPtr in a ClampPtr, copies ClampPointer into m_pClass, and disposes the wrapper when
 * the using block ends. mcs_reset drops that cached pointer, and ClampPtr sends both dispose paths
 * into Release.
 */
using System;
using Pelvira;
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
    /// Класс McOrfClamp предназначен для работы с хомутами.
    /// </summary>
    public class McOrfClamp : McOrfRod
    {
        #region Implementation
        
        [NonSerialized]
        internal unsafe ISpdsClamp* m_pClass = null;

        /// <summary>
        /// Later calls return the cached pointer without building a new wrapper, until mcs_reset
        /// clears it.
        /// </summary>
        internal unsafe ISpdsClamp* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (ClampPtr cls = new ClampPtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.ClampPointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clears this class's own cache first, then McOrfRod's override clears the field of the
        /// same name that this one hides.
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

internal partial class ClampPtr : IDisposable
{
    public unsafe ISpdsClamp* ClampPointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator ISpdsClamp*(ClampPtr n)
    {
        return n.ClampPointer;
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
