using System;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Runtime.IM;
using Multicad.AdditionalServices;

namespace Pelvira.Symbols
{
	/// <summary>
	/// Класс,описывающий св. в-во конусности/уклона
	/// </summary>
    public class McConeAngle : Pelvira.DatabaseServices.McEntity
	{
		/// <summary>
		/// Перечисление,описывающее формат представления конусности/уклона.
		/// </summary>
		public enum ConeView{
			/// <summary>
			/// Десятичный.
			/// </summary>
			Decimal = 32,
			/// <summary>
			/// Доли.
			/// </summary>
			Division = 16,
			/// <summary>
			/// Процент.
			/// </summary>
			Percent = 48,
			/// <summary>
			/// Промилле.
			/// </summary>
			Permille = 64,
			/// <summary>
			/// Дуговой секунды.
			/// </summary>
			Angular = 80,
			/// <summary>
			/// Обычный вид(без округления).
			/// </summary>
			Simple = 0
		}

		/// <summary>
		/// Перечисление, описывающее тип:уклона или конусности.
		/// </summary>
		public enum ConeType{
			/// <summary>
			/// Уклон конуса влево.
			/// </summary>
			ConeLeft=0,
			/// <summary>
			/// Уклон конуса вправо.
			/// </summary>
			ConeRight=1,
			/// <summary>
			/// Уклон влево.
			/// </summary>
			TaperLeft=2,
			/// <summary>
			/// Уклон вправо.
			/// </summary>
			TaperRight=3  
		}
        /// <summary>
        /// <para>Указатель на объект класса IMcGradient.</para>
        /// <para>The pointer to IMcGradient class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcGradient* m_pClass = null;
		/// <summary>
		/// Geometry parameters held by the wrapper. In ConeView above, the values are multiples of
		/// 16 from 0 to 80: Division 16, Decimal 32, Percent 48, Permille 64, Angular 80. ConeType
		/// uses 0 to 3.
		/// </summary>
		internal McGeomParam geoPar; //Задает параметры положения элемента
		
        /// <summary>
        /// Returns the gradient interface. It is queried once from GetIntPtr() and then cached
        /// until mcs_reset.
        /// </summary>
        internal unsafe IMcGradient* GetImpObj()
        {
            
			if(m_pClass == null)
			{
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (GradientHandle grad = new GradientHandle((IUnknown*)GetIntPtr()))
                    m_pClass = grad;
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
