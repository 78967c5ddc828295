using System;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий обозначение неразъемного соединения.
    /// </summary>
    public class CalvoNiaFix : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcFix.</para>
        /// <para>The pointer to IMcFix class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcFix* m_pClass = null;

        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object. Unlike the break enums, FixTypes and
        /// RemovalTypes start at 0, and RemovalTypes uses 3 for "none".
        /// </summary>
        internal unsafe CalvoNiaFix(IMcFix* p) : base((IMcCdEntity*)p)
        { }

        /// <summary>A new mark of a permanent joint (weld, solder, glue ...): not yet in a document.</summary>
        public unsafe CalvoNiaFix() : this((IMcFix*)null)
        {
        }

        /// <summary>The point of the joint.</summary>
        public Pelvira.Geometry.Point3d BasePoint
        {
            get { return NativeGet("BasePoint", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("BasePoint", value); }
        }

        /// <summary>The point where the leader breaks.</summary>
        public Pelvira.Geometry.Point3d BreakPoint
        {
            get { return NativeGet("BreakPoint", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("BreakPoint", value); }
        }

        /// <summary>The point of the leader's shelf.</summary>
        public Pelvira.Geometry.Point3d FixPoint
        {
            get { return NativeGet("FixPoint", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("FixPoint", value); }
        }

        /// <summary>Whether the joint runs all round.</summary>
        public bool Boundary
        {
            get { return NativeGet("Boundary", false); }
            set { NativeSet("Boundary", value); }
        }

        /// <summary>The kind of joint.</summary>
        public FixTypes FixType
        {
            get { return NativeGet("FixType", FixTypes.Weldedleg); }
            set { NativeSet("FixType", value); }
        }

        /// <summary>
        /// Returns the fix interface. It is queried once from GetIntPtr() and then cached until
        /// mcs_reset.
        /// </summary>
        internal unsafe IMcFix* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (FixHandle fix = new FixHandle((IUnknown*)GetIntPtr()))
                    m_pClass = fix;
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

        /// <summary>
        /// Перечисление, описывающее тип соединения.
        /// </summary>
        public enum FixTypes
        {
            /// <summary>
            /// Сварное, катет.
            /// </summary>
            Weldedleg = 0,
            /// <summary>
            /// Сварное точечное.
            /// </summary>
            Weldedpoint = 1,
            /// <summary>
            /// Шов.
            /// </summary>
            Markseam = 2,
            /// <summary>
            /// Паяное.
            /// </summary>
            Soldered = 3,
            /// <summary>
            /// Клеевое.
            /// </summary>
            Glued = 4,
            /// <summary>
            /// Угловое скобой.
            /// </summary>
            Clamp_angular_Fix = 5,
            /// <summary>
            /// Внахлестку скобой.
            /// </summary>
            Clamp_overlapping = 6,
            /// <summary>
            /// Сшивное.
            /// </summary>
            Cross_linked = 7,
            // The fillet and joint kinds of a fixing mark (004's weld tests set them).
            ConnectFilletUp = 8,
            ConnectFilletDown = 9,
            ConnectFilletNone = 10,
            ConnectFilletAll = 11,
            ConnectFilletField = 12,
            ConnectFilletSite = 13,
            ConnectJointNone = 14,
            ConnectJointAll = 15
        }

        /// <summary>
        /// Перечисление, описывающее тип окончания выноски.
        /// </summary>
        public enum RemovalTypes
        {
            /// <summary>
            /// Стрелка.
            /// </summary>
            Arrow = 0,
            /// <summary>
            /// Точка.
            /// </summary>
            Point = 1,
            /// <summary>
            /// Сварка.
            /// </summary>
            Weld = 2,
            /// <summary>
            /// Отсутствует.
            /// </summary>
            None = 3
        }
    }
}
