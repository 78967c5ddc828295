using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
	/// <summary>
	/// Класс описывает базовую цель
	/// </summary>
    public class McDatumTarget : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcDatumTarget.</para>
        /// <para>The pointer to IMcDatumTarget class object.</para>
        /// </summary>
        /// <remarks>
        /// <para>Устанавливается в методе GetImpObj().</para>
        /// <para>It is being set in GetImpObj() method.</para>
        /// </remarks>
        [NonSerialized()]
        internal unsafe IMcDatumTarget* m_pClass = null;
        /// <summary>
        /// Перечисление,описывающее тип формы базовой цели.
        /// </summary>
		public enum Types{
			/// <summary>
			/// Неопределенный.
			/// </summary>
			Undefined = 0,
			/// <summary>
			/// Точка.
			/// </summary>
			Point = 1,
			/// <summary>
			/// Линия.
			/// </summary>
			Line = 2,
			/// <summary>
			/// Круг.
			/// </summary>
			Circle = 3,
			/// <summary>
			/// Прямоугольник.
			/// </summary>
			Rect = 4
		}

        
        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object. Types uses 0 for Undefined and 1 to 4 for the
        /// concrete shapes.
        /// </summary>
        internal unsafe McDatumTarget(IMcDatumTarget* p) : base((IMcCdEntity*)p)
        {}

		/// <summary>
		/// Метод,возвращающий указатель на интерфейс IMcDatumTarget.
		/// Если указатель m_pClass равен null,то он запрашивается
		/// у объекта по указателю, полученному из GetIntPtr().
		/// </summary>
        internal unsafe IMcDatumTarget* GetImpObj()
        {
            // The query runs only while the cache is empty.
            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (DatumTargetHandle tText = new DatumTargetHandle((IUnknown*)GetIntPtr()))
                    m_pClass = tText;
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
