using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.CustomObjectBase
{
    /// <summary>
    /// Класс McOverlappedBase реализует интерфейс IMcOverlay. Этот интерфейс используется для получения/установки контуров зоны перекрытия объекта в результате редактирования, а также <br />
    /// для получения геометрии, относящейся к зоне перекрытия переопределенного объекта на заключении перекрытия.   
    /// <Anchor title="" serviceId="CAD.DevAPI.Developer-s-Guide-Implementing-Custom-Overlap#13">Справка</Anchor>
    /// </summary>
    [Serializable]
    public partial class McOverlappedBase : McCustomBase, IMcOverlay
    {

        #region export/import RealObject interface
        [EditorBrowsable(EditorBrowsableState.Never)]
        public unsafe override void mcs_reset()
        {
            // Clears this class's own cached pointer before the base reset so both levels drop
            // their interface pointers.
            m_pClass = null;
            base.mcs_reset();
        }

        /// <summary>
        /// Hides the base GetImpObj with the richer interface; callers through a McCustomBase
        /// reference still get the base pointer.
        /// </summary>
        internal new unsafe IMcNetMcCdEntity* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (sd ifc = new sd((IUnknown*)this.GetIntPtr()))
                    m_pClass = (IMcNetMcCdEntity*)ifc;
            }
            return m_pClass;
        }
        #endregion

        #region IMcOverlay property handles
        [Browsable(false)]
        public virtual OverlayContoursList Contours
        {
            get
            {
                // A new list wrapper is built on every read, so changes kept only in the wrapper
                // are not cached here.
                return new OverlayContoursList(this, 1);
            }
        }

        /// <summary>
        /// Возвращает список прямоугольников разделенной границы. Важно перегружать для соединения в операции Stitch.
        /// </summary>
        /// <returns>Возвращает List&lt;BoundBlock&gt;</returns>
        public virtual List<BoundBlock> GetSplitedBounds()
        {
            // Null means no split bounds, so Stitch has nothing to join for this object.
            return null;
        }
        #endregion

        #region IMcOverlay Members
        /// <summary> 
        /// Переопределяемый метод для оформления перекрестия <br />
        /// Метод вызывается при коллизии переопределенного объекта и другого компонента.  
        /// </summary>
        ///<param name="pCrossed">Объект, с которым произошла коллизия. </param> 
        ///<param name="contours">Список контуров, которые надо записать в зону перекрытия. </param>
        public virtual hresult CustomOverlap(McEntity pCrossed, ref List<Polyline3d> contours)
        {

            // Not implemented by default, so the contours are left unchanged and no custom overlap
            // is applied.
            return hresult.e_NotImplemented;
        }
        #endregion
    }
}
