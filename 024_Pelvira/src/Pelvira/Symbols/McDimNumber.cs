using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий св. в-во размера
    /// </summary>
    public class McDimNumber : Pelvira.DatabaseServices.McEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcDimNumber.</para>
        /// <para>The pointer to IMcDimNumber class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcDimNumber* m_pClass = null;
        /// <summary>
        /// Arrow parameters held by the wrapper. This class does not read or write them itself.
        /// </summary>
        internal McArrow _arrowParam;
        
        /// <summary>
        /// Returns the dimension-number interface. It is queried once from GetIntPtr() and then
        /// cached until mcs_reset.
        /// </summary>
        internal unsafe IMcDimNumber* GetImpObj()
        {
            
			if(m_pClass == null)
			{
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (DimNumberHandle dim = new DimNumberHandle((IUnknown*)GetIntPtr()))
                    m_pClass = dim;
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
            // Dropping the cache first makes the next GetImpObj query the interface again after
            // the base reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        

    }
}
