using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Класс - объект истории, представляет один шаг в истории проектированя (не тело), абстрактный класс.
    /// </summary>
    public partial class FeatureEntity : HistoryItem
    {        
        /// <summary>
        /// Cached feature-entity interface, excluded from serialization.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcFeatureEntity* m_pClass;

        /// <summary>
        /// Lazily queried and cached. The subclasses keep their own separate caches that hide this
        /// field, so each reset clears only its own level before calling the base reset.
        /// </summary>
        internal unsafe IMcFeatureEntity* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( FeatureEntityHandle pObj = new FeatureEntityHandle( (IUnknown*)GetIntPtr() ) )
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
            // The base reset is chained last, so each level in the hierarchy clears its own cached
            // pointer.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
        
        /// <summary>
        /// Получение массива ID всех новых, созданных этим шагом, элементарных объемов.
        /// </summary>
        /// <returns>Массив ID</returns>
        public List<McObjectId> GetFEV()
        {
            // By default returns top-kernel volumes only, TOP_KERNEL.
            return GetFEV(EntityGeomType.TOP_KERNEL);
        }
    }
}
