/*
 * Gives a schematic view lazy access to its IMcRfSchematicView interface. GetImpObj wraps the
 * pointer from GetIntPtr in a SchematicViewPtr, caches SchematicViewPointer in m_pClass, and
 * disposes the wrapper when the using block ends. mcs_reset drops the cache, and SchematicViewPtr
 * sends both dispose paths to Release.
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
    /// Класс McOrfSchematicView предназначен для работы с условным обозначением зоны армирования.
    /// </summary>
    public class McOrfSchematicView : McOrfZone
    {
        #region Implementation

        [NonSerialized]
        internal unsafe IMcRfSchematicView* m_pClass = null;

        /// <summary>
        /// The lookup runs only while m_pClass is null; after that the same pointer is returned
        /// until a reset.
        /// </summary>
        internal unsafe IMcRfSchematicView* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (SchematicViewPtr cls = new SchematicViewPtr((IUnknown*)GetIntPtr()))
                {
                    m_pClass = cls.SchematicViewPointer;
                }
            }
            return m_pClass;
        }

        /// <summary>
        /// Clears the cache, then McOrfZone's override clears the field that this one hides.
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

internal partial class SchematicViewPtr : IDisposable
{
    public unsafe IMcRfSchematicView* SchematicViewPointer;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcRfSchematicView*(SchematicViewPtr n)
    {
        return n.SchematicViewPointer;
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

    /// <summary>
    /// GC.SuppressFinalize stops any finalizer from running for this instance once it has been
    /// disposed explicitly.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
