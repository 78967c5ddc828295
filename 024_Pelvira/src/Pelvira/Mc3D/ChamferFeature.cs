using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Шаг проектирования - фаска для ребер тела.
    /// </summary>
    public partial class ChamferFeature : EdgeFeature
    {
        /// <summary>
        /// Chamfer pointer, hiding the EdgeFeature cache.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dChamferFeature* m_pClass;

        /// <summary>
        /// Lazily queried and cached until reset.
        /// </summary>
        internal unsafe IMc3dChamferFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( ChamferFeatureHandle pObj = new ChamferFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this cache, then EdgeFeature's and FeatureEntity's through base.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
