using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;


namespace Pelvira.Mc3D
{
    /// <summary>
    /// Шаг проектирования - выдавливание в рамках плоскости эскиза.
    /// </summary>
    public partial class ExtrudeFeature : FeatureEntity
    {
        /// <summary>
        /// The extrude-specific pointer hides the FeatureEntity.m_pClass field, and the two caches
        /// are filled separately.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dExtrudeFeature* m_pClass;

        /// <summary>
        /// Queries the extrude interface once. FeatureEntity.GetImpObj still caches its own pointer
        /// independently.
        /// </summary>
        internal unsafe IMc3dExtrudeFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( ExtrudeFeatureHandle pObj = new ExtrudeFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this level's cache, then the base reset clears the FeatureEntity cache.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>
        /// Получение полигонов для плоскости исходного эскиза
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetStartFEV()
        {
            // The convenience overloads restrict the result to surfaces, SURFACES.
            return GetStartFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для противоположной плоскости эскиза
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetEndFEV()
        {
            return GetEndFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для боковых поверхностей
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetSideFEV()
        {
            return GetSideFEV(EntityGeomType.SURFACES);
        }
    }
}
