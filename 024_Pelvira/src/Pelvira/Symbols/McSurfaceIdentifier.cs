using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий св. в-во обработанная поверхность.
    /// </summary>
    public class McSurfaceIdentifier : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcFeatureIdentifier.</para>
        /// <para>The pointer to IMcFeatureIdentifier class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcFeatureIdentifier* m_pClass = null;
        /// <summary>
        /// Geometry parameters held by the wrapper. This class does not read or write them itself.
        /// </summary>
        internal McGeomParam geomParam;
        
        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McSurfaceIdentifier(IMcFeatureIdentifier* p) : base((IMcCdEntity*)p)
        {}

        /// <summary>
        /// Returns the feature-identifier interface. It is queried once from GetIntPtr() and then
        /// cached until mcs_reset.
        /// </summary>
        internal unsafe IMcFeatureIdentifier* GetImpObj()
        {

			if(m_pClass == null)
			{
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (FeatureIdentifierHandle feature = new FeatureIdentifierHandle((IUnknown*)GetIntPtr()))
                    m_pClass = feature;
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
