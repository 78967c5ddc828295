using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Тело, полученное по эскизам в нескольких сечениях, выполняет интерполяцию между сечениями.
    /// </summary>
    public partial class LoftFeature : FeatureEntity
    {
        /// <summary>
        /// Loft interface pointer, hiding the FeatureEntity cache.
        /// </summary>
        [NonSerialized]
        internal unsafe IMc3dLoftFeature* m_pClass;

        /// <summary>
        /// Lazily queried and cached until reset.
        /// </summary>
        internal unsafe IMc3dLoftFeature* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( LoftFeatureHandle pObj = new LoftFeatureHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clears this cache before the base reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

    	/// <summary>
        /// Порядковый номер - базовый эскиз
        /// </summary>
        public static int BaseSectionIndex = -2;

        /// <summary>
        /// Добавляет набор аргументов по которым определяется последующая траектория рельсы.
        /// Не обязательный для использования параметр.
        /// </summary>
        /// <param name="paramsRails"></param>
        /// <returns></returns>
        public bool AddGuideRailsParams(ICollection<McGeomParam> paramsRails)
        {
            // Index -1 appends the parameters at the end instead of replacing an existing entry.
            return SetGuideRailsParams(-1 /* index - иначе в конец */, paramsRails);
        }
        /// <summary>
        /// Удаляет аргументы по которым определяется последующая траектория рельсы.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool RemoveGuideRailsParams(int index)
        {
            // An empty parameter collection at an index removes the guide-rail entry there, so
            // removal reuses the same setter.
            List<McGeomParam> paramsRails = new List<McGeomParam>();
            return SetGuideRailsParams(index, paramsRails);
        }

        /// <summary>
        /// Получение полигонов для начальной плоскости тела, выполняющего интерполяцию между сечениями.
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetStartFEV()
        {
            // Surfaces only, SURFACES.
            return GetStartFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для конечной плоскости тела, выполняющего интерполяцию между сечениями.
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetEndFEV()
        {
            return GetEndFEV(EntityGeomType.SURFACES);
        }

        /// <summary>
        /// Получение полигонов для боковой поверхности тела, выполняющего интерполяцию между сечениями.
        /// </summary>
        /// <returns>Массив ID полигонов элементарного объема.</returns>
        public List<McObjectId> GetSideFEV()
        {
            return GetSideFEV(EntityGeomType.SURFACES);
        }
    }
}
