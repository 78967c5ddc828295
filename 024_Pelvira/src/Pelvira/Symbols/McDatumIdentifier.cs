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
    public class McDatumIdentifier : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// Перечисление, описывающее типы представления стрелки.
        /// </summary>
        public enum ARROW
		{
            /// <summary>
            /// Неопределено.
            /// </summary>
            ArrUnknown = -1, //Неопределено
            /// <summary>
            /// Отсутствует.
            /// </summary>
            ArrNone = 0, //Отсутствует
            /// <summary>
            /// Точка мелкая.
            /// </summary>
            ArrDotsmall = 2, //Точка мелкая 
            /// <summary>
            /// Стрелочка.
            /// </summary>
            ArrArrow = 1, //Стрелочка 
            /// <summary>
            /// Наклонная засечка.
            /// </summary>
            ArrOblique = 3, //Наклонная засечка 
            /// <summary>
            /// Базовый треугольник, заштрихованный.
            /// </summary>
            ArrDatumFilled = 4, //Базовый треугольник, заштрихованный
            /// <summary>
            /// Открытая.
            /// </summary>
            ArrOpen = 5, //Открытая 
            /// <summary>
            /// Половина.
            /// </summary>
            ArrHalf = 6, //Половина
            /// <summary>
            /// Открыта 90.
            /// </summary>
            ArrOpen90 = 8, //Открыта 90
            /// <summary>
            /// Обратно половина.
            /// </summary>
            ArrInverseHalf = 9, //Обратно половина
            /// <summary>
            /// Закрыта бланк.
            /// </summary>
            ArrClosedBlank = 10, //Закрыта бланк 
            /// <summary>
            /// Датум бланк.
            /// </summary>
            ArrDatumBlank = 11, //Датум бланк 
            /// <summary>
            /// Точка бланк.
            /// </summary>
            ArrDotBlank = 12, //Точка бланк 
            /// <summary>
            /// Толстая линия.
            /// </summary>
            ArrThickLine = 13  //Толстая линия 
        }

        /// <summary>
        /// <para>Указатель на объект класса IMcDatumIdentifier.</para>
        /// <para>The pointer to IMcDatumIdentifier class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcDatumIdentifier* m_pClass = null;
        /// <summary>
        /// Geometry parameters held by the wrapper. In ARROW above, members are not listed in
        /// numeric order: ArrArrow = 1 comes after ArrDotsmall = 2. The value 7 is unassigned and
        /// -1 means unknown. Compare by value, never by position in the list.
        /// </summary>
        internal McGeomParam geomParam;
        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McDatumIdentifier(IMcDatumIdentifier* p) : base((IMcCdEntity*)p)
        {}

        /// <summary>A new datum identifier: not yet in a document.</summary>
        public unsafe McDatumIdentifier() : this((IMcDatumIdentifier*)null)
        {
        }

        /// <summary>The point on the object that the datum names.</summary>
        public Point3d ObjectPoint
        {
            get { return NativeGet("ObjectPoint", Point3d.Origin); }
            set { NativeSet("ObjectPoint", value); }
        }

        /// <summary>The point where the leader bends.</summary>
        public Point3d MiddlePoint
        {
            get { return NativeGet("MiddlePoint", Point3d.Origin); }
            set { NativeSet("MiddlePoint", value); }
        }

        /// <summary>The position of the sign (the frame with the letter).</summary>
        public Point3d SignPoint
        {
            get { return NativeGet("SignPoint", Point3d.Origin); }
            set { NativeSet("SignPoint", value); }
        }

        /// <summary>
        /// Returns the datum-identifier interface. It is queried once from GetIntPtr() and then
        /// cached until mcs_reset.
        /// </summary>
        internal unsafe IMcDatumIdentifier* GetImpObj()
        {
            
			if(m_pClass == null)
			{
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (DatumIdentifierHandle datum = new DatumIdentifierHandle((IUnknown*)GetIntPtr()))
                    m_pClass = datum;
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
