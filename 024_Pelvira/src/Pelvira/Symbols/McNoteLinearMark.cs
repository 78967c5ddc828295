using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
	/// <summary>
	/// Класс, описывающий св. в-во размера
	/// </summary>
    public class McNoteLinearMark : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcEntityLinearMark.</para>
        /// <para>The pointer to IMcEntityLinearMark class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcEntityLinearMark* m_pClass = null;

        /// <summary>
        /// Geometry parameters held by the wrapper. This class does not read or write them itself.
        /// </summary>
        internal McGeomParam _firstgp, _secondstgp;


        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McNoteLinearMark(IMcEntityLinearMark* p) : base((IMcCdEntity*)p)
        { }

        /// <summary>
        /// Lazily queries the linear-mark interface from the base object's pointer and caches it in
        /// m_pClass.
        /// </summary>
        internal unsafe IMcEntityLinearMark* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (LinearMarkHandle mark = new LinearMarkHandle((IUnknown*)GetIntPtr()))
                    m_pClass = mark;
            }
            return m_pClass;
        }


        /// <summary>
        /// <para>Виртуальный метод, используемый для полного удаления COM объекта из памяти при локальной работе.</para>
        /// <para>Virtual method used for total deleting of COM object from memory in local work.</para>
        /// </summary>
        /// <param name="bCallFromDispose">
        /// <para>Параметр,обозначающий,откуда был вызван метод:true - тело класса,false - из-под исполняемого метода.</para>
        /// <para>Flag indicating where the method was called from:true - from the class body,false - from inside executing method.</para>
        /// </param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            // The cache must be cleared before the base reset, or GetImpObj would return a pointer
            // to an object that has been reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
