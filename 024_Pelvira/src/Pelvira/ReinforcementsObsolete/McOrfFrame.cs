/*
 * Gives a frame entity lazy access to its ISpdsReFrame interface. GetImpObj wraps the pointer from
 * GetIntPtr in a ReFramePtr, keeps FramePointer in m_pClass, and disposes the wrapper when the
 * using block exits. mcs_reset clears the cache, and ReFramePtr routes both dispose paths to
 * Release.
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
    /// Класс McOrfFrame предназначен для работы с сетками.
    /// </summary>
    public class McOrfFrame : McOrfRod
    {
        #region Implementation
        
        [NonSerialized]
        internal unsafe ISpdsReFrame* m_pClass = null;

        /// <summary>
        /// The pointer returned is the one stored at the first call; no wrapper is built again
        /// until mcs_reset nulls it.
        /// </summary>
        internal unsafe ISpdsReFrame* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (ReFramePtr cls = new ReFramePtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.FramePointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clears this level first, then the McOrfRod chain clears its own cached pointers.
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

internal partial class ReFramePtr : IDisposable
{
    public unsafe ISpdsReFrame* FramePointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator ISpdsReFrame*(ReFramePtr n)
    {
        return n.FramePointer;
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
