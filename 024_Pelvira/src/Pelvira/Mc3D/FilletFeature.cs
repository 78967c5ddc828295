using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Шаг проектирования - скругление ребер тела.
    /// </summary>
    public partial class FilletFeature : EdgeFeature
    {       
        /// <summary>
        /// Fillet pointer, hiding the EdgeFeature cache.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dFilletFeature* m_pClass;

        /// <summary>
        /// Lazily queried and cached until reset.
        /// </summary>
        internal unsafe IMc3dFilletFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( FilletFeatureHandle pObj = new FilletFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this cache, then the EdgeFeature and FeatureEntity caches through base.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
