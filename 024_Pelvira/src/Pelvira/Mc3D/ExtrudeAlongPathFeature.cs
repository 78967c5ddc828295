using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;
using System.Collections.Generic;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Тело, полученное протягиванием эскиза в сечении вдоль другого эскиза, определяющего траекторию.
    /// </summary>
    public partial class ExtrudeAlongPathFeature : FeatureEntity
    {
        /// <summary>
        /// Sweep interface pointer for the path-extrusion step, hiding the FeatureEntity field.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dSweepFeature* m_pClass;

        /// <summary>
        /// Wraps the sweep interface, IMc3dSweepFeature, although the class is named
        /// ExtrudeAlongPath.
        /// </summary>
        internal unsafe IMc3dSweepFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( SweepFeatureHandle pObj = new SweepFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this cache before the base reset clears FeatureEntity's.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>
        /// Получение полигонов для начальной плоскости выдавленного тела.
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetStartFEV()
        {
            // Surfaces only, SURFACES.
            return GetStartFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для конечной плоскости выдавленного тела.
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetEndFEV()
        {
            return GetEndFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для боковых поверхностей выдавленного тела.
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetSideFEV()
        {
            return GetSideFEV(EntityGeomType.SURFACES);
        }
    }
}
