using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Шаг проектирования - вращение в рамках плоскости эскиза.
    /// </summary>
    public partial class RevolveFeature : FeatureEntity
    {
        /// <summary>
        /// The revolve pointer hides the FeatureEntity cache, and the two are filled independently.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dRevolveFeature* m_pClass;

        /// <summary>
        /// Lazily queried, then reused until reset.
        /// </summary>
        internal unsafe IMc3dRevolveFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( RevolveFeatureHandle pObj = new RevolveFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this level's cache first. The base reset clears the rest of the chain.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>
        /// Получение полигонов для начальной плоскости тела вращения 
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetStartFEV()
        {
            // Restricted to surface polygons, as in the other overloads.
            return GetStartFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для конечной плоскости тела вращения 
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetEndFEV()
        {
            return GetEndFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для боковой поверхности
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetSideFEV()
        {
            return GetSideFEV(EntityGeomType.SURFACES);
        }
    }
}
