using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Ребра тела для скругления или фаски.
    /// </summary>
    public partial class EdgeFeature : FeatureEntity
    {
        /// <summary>
        /// Edge-feature pointer shared by chamfer and fillet, hiding the FeatureEntity cache.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dEdgeFeatureType* m_pClass;

        /// <summary>
        /// Lazily queried. The chamfer and fillet subclasses keep their own separate caches.
        /// </summary>
        internal unsafe IMc3dEdgeFeatureType* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( EdgeFeatureHandle pObj = new EdgeFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this cache before the FeatureEntity reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
