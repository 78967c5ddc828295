using System;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий обозначение разрыва соединения.
    /// </summary>
    public class CalvoNiaBreak : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcBreak.</para>
        /// <para>The pointer to IMcBreak class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcBreak* m_pClass = null;

        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object. The enums below start at 1, so 0 is not a
        /// valid break or offset type.
        /// </summary>
        internal unsafe CalvoNiaBreak(IMcBreak* p) : base((IMcCdEntity*)p)
        { }

        /// <summary>A new break: not yet in a document.</summary>
        public unsafe CalvoNiaBreak() : this((IMcBreak*)null)
        { }

        /// <summary>The kind of the break line.</summary>
        public BreakTypes BreakType
        {
            get { return NativeGet("BreakType", BreakTypes.Linear); }
            set { NativeSet("BreakType", value); }
        }

        /// <summary>The start of the break line.</summary>
        public Pelvira.Geometry.Point3d StartPoint
        {
            get { return NativeGet("StartPoint", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("StartPoint", value); }
        }

        /// <summary>The end of the break line.</summary>
        public Pelvira.Geometry.Point3d EndPoint
        {
            get { return NativeGet("EndPoint", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("EndPoint", value); }
        }

        /// <summary>A point of the zone that the break clips.</summary>
        public Pelvira.Geometry.Point3d ClipZonePoint
        {
            get { return NativeGet("ClipZonePoint", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("ClipZonePoint", value); }
        }

        /// <summary>How the offset of the break is given.</summary>
        public OffsetTypes OffsetType
        {
            get { return NativeGet("OffsetType", OffsetTypes.FreeOffset); }
            set { NativeSet("OffsetType", value); }
        }

        /// <summary>The offset of the break.</summary>
        public double Offset
        {
            get { return NativeGet("Offset", 0.0); }
            set { NativeSet("Offset", value); }
        }

        /// <summary>Whether the break was changed by moving one of its grip points (set by the engine).</summary>
        public bool IsChangedByGripPoint
        {
            get { return NativeGet("IsChangedByGripPoint", false); }
        }

        /// <summary>
        /// Returns the break interface. It is queried once from GetIntPtr() and then cached until
        /// mcs_reset.
        /// </summary>
        internal unsafe IMcBreak* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (BreakHandle brk = new BreakHandle((IUnknown*)GetIntPtr()))
                    m_pClass = brk;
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
        /// Перечисление, описывающее тип разрыва.
        /// </summary>
        public enum BreakTypes
        {
            /// <summary>
            /// Линейный.
            /// </summary>
            Linear = 1,
            /// <summary>
            /// Двойной линейный.
            /// </summary>
            Twolinear = 2,
            /// <summary>
            /// Криволинейный.
            /// </summary>
            Curved = 3,
            /// <summary>
            /// Двойной криволинейный.
            /// </summary>
            Twocurved = 4,
            /// <summary>
            /// Трубчатый.
            /// </summary>
            Tubular = 5,
            btOffset = 6
        }

        /// <summary>
        /// Перечисление, описывающее тип смещения.
        /// </summary>
        public enum OffsetTypes
        {
            /// <summary>
            /// Свободное смещение.
            /// </summary>
            FreeOffset = 1,
            /// <summary>
            /// Ортогональное смещение.
            /// </summary>
            OrtoOffset = 2,
            otOffsetFromManyClips = 3
        }
    }
}
