/*
 * Binds a projection sketch history item to its native interface, fetching the pointer lazily and
 * dropping it on reset.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    public partial class ProjectionSketchEnt : HistoryItem
    {
        [NonSerialized]
        internal unsafe IMcProjSketchEnt* m_pClass;

        internal unsafe IMcProjSketchEnt* GetImpObj()
        {
            if( m_pClass == null )
            {
                // The typed pointer is copied out before the using block disposes the temporary
                // handle.
                using( ProjectionSketchEntHandle pObj = new ProjectionSketchEntHandle( (IUnknown*)GetIntPtr() ) )
                    m_pClass = pObj;
            }
            return m_pClass;
        }
        /// <summary>
        /// Сброс ВСЕХ ссылок на объект, и в том числе на ссылку на m_pClass
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe override void mcs_reset(bool bCallFromDispose)
        {
            // Cleared before the base reset so the next GetImpObj call queries a fresh pointer.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
