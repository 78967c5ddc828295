using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Абстрактный базовый класс семейства шаблонов масств (IPP).
    /// Описывает параметры сопоставления исходного объекта и макроэлемента.
    /// </summary>
    public partial class IppDefinition : McObject
    {
        [NonSerialized]internal unsafe m3dIPPDef* m_pClass;

        /// <summary>
        /// This class caches its own typed pointer; derived array definitions keep their own
        /// m_pClass, and each level's reset clears its own cache before calling up the chain.
        /// </summary>
        internal unsafe m3dIPPDef* GetImpObj()
        {
            if (m_pClass == null)
            {
                using var tmp = new ux<m3dIPPDef>((IUnknown*)GetIntPtr());
                m_pClass = tmp.p;
            }
            GC.KeepAlive(this);
            return m_pClass;
        }

        /// <summary>
        /// Сброс экземпляра класса.
        /// </summary>
        /// <param name="bCallFromDispose">вызов из Dispose</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

                        
        /// <summary>
        /// Возвращает число позиций вставки
        /// </summary>
        /// <returns>(int) число позиций вставки</returns>
        public int GetNumPositions()
        {
            // Passing 0 as the extra argument selects the default behavior of the full overload.
            return GetNumPositions(0);
        }

                        
        /// <summary>
        /// Возвращает матрицу преобразования из системы координат IPP в мировую систему координат.
        /// </summary>
        /// <param name="idx1">(int) Индекс запрашиваемой позиции, 0-based.</param>
        public hresult GetPosition(out Matrix3d tfmIppToWorld, int idx1)
        {
            // Positions are 0-based, so the first insertion position is idx1 = 0.
            return this.GetPosition(out tfmIppToWorld, idx1, 0);
        }

                        
        /// <summary>
        /// Возвращает глубину сопоставления
        /// </summary>
        /// <param name="depth">(double &amp;)глубину</param>
        /// <param name="idx1">(int) Индекс запрашиваемой позиции, 0-based.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDepth(out double depth, int idx1)
        {
            // The trailing 0 and -1 are fixed defaults passed to the full overload.
            return GetDepth(out depth, idx1, 0, -1);
        }

                        
        /// <summary>
        /// Задает число позиций вставки
        /// </summary>
        /// <returns>(bool) true если произошла ошибка</returns>
        /// <param name="n">(int) число позиций</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetNumPositions(int n)
        {
            // Unlike most methods here, a return value of true means an error occurred.
            return SetNumPositions(n, 0);
        }
    }
}
