using System;
using System.ComponentModel;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
    public partial class SketchProfile : HistoryItem
	{
        #region Загрузка интерфейсного указателя
        /// <summary>
        /// Cached native pointer, excluded from serialization because it has no meaning in another
        /// process.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcSketchProfile* m_pClass;

        /// <summary>
        /// Queried once and then reused until mcs_reset clears it. The temporary handle is disposed
        /// right after the pointer is copied out.
        /// </summary>
        internal unsafe IMcSketchProfile* GetImpObj()
        {
            if( m_pClass == null )
            {
                using( SketchProfileHandle pObj = new SketchProfileHandle( (IUnknown*)GetIntPtr() ) )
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
            // Clearing the cache forces the next GetImpObj to query the interface again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
        #endregion

        #region Типы геометрии
        /// <summary>
        /// Типы геометрии, обрабатываемой эскизом
        /// </summary>
        [Flags]
        public enum GeomType
        { 
            Undefined               = 0x0000,   // Неопределено
            SingleOpenCurve         = 0x0001,   // Простая открытая кривая (отрезок, цепочка)
            ClosedSimpleRegion      = 0x0002,   // Простой замкнутый контур
            ClosedComplexRegion     = 0x0004,   // Сложный замкнутый контур, содержащий внутренние области
            /// <summary>
            /// Any is the union of the three region flags. Undefined is zero, so testing it with
            /// HasFlag is always true.
            /// </summary>
            Any                     = (SingleOpenCurve | ClosedSimpleRegion | ClosedComplexRegion)    // любая геометрия
        }

        #endregion

        /// <summary>
        /// Adds or removes the region crossed by the line, toggling it in the profile.
        /// </summary>
        public bool ProcessByLine(Line3d line)
        {
            return AddOrRemoveRegionByLine(line);
        }
    }
}
