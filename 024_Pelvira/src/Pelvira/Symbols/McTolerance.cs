using System;
using Pelvira.Symbols;

namespace Pelvira.Symbols
{
    /// <summary>
    /// <para>Класс-обертка для описания элемента допусков.</para>
    /// <para>Manifestation class for tolerance element.</para>
    /// </summary>
    public class McTolerance : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Перечисление, описывающее тип допуска.</para>
        /// <para>The enumeration that describes the type of tolerance.</para>
        /// </summary>
        [Flags]
        public enum TolType
        {
            /// <summary>
            /// <para>Неопределенный.</para>
            /// <para>Undefined.</para>
            /// </summary>
            Undefined = 0, //Неопределенный
            /// <summary>
            /// <para>Линейный размера.</para>
            /// <para>Linear.</para>
            /// </summary>
            Linear = 1, //Линейный
            /// <summary>
            /// <para>Параллельность.</para>
            /// <para>Parallel.</para>
            /// </summary>
            Parallel = 32, //Параллельность
            /// <summary>
            /// <para>Плоскостность.</para>
            /// <para>Planarity.</para>
            /// </summary>
            Planar = 2, //Плоскостность
            /// <summary>
            /// <para>Профиль линии.</para>
            /// <para>Line profile.</para>
            /// </summary>
            Profile = 16, //Профиль линии
            /// <summary>
            /// <para>Цилинрдичность.</para>
            /// <para>Cylindrical.</para>
            /// </summary>
            Cylindrical = 8, //Цилинрдичность
            /// <summary>
            /// <para>Перепендикулярность.</para>
            /// <para>Perpendicularity.</para>
            /// </summary>
            Perpendicular = 64, //Перепендикулярность
            /// <summary>
            /// <para>Наклон.</para>
            /// <para>Tilt.</para>
            /// </summary>
            Tilt = 128, //Наклон
            /// <summary>
            /// <para>Соосность.</para>
            /// <para>Coaxiality.</para>
            /// </summary>
            Coaxiality = 256, //Соосность
            /// <summary>
            /// <para>Симметричность.</para>
            /// <para>Symmetry.</para>
            /// </summary>
            Symmetry = 512, //Симметричность
            /// <summary>
            /// <para>Суммарное радиальное биение.</para>
            /// <para>Total radial run-out.</para>
            /// </summary>
            Cross = 2048, //Суммарное радиальное биение		
            /// <summary>
            /// <para>Радиальное биение.</para>
            /// <para>Radial run-out.</para>
            /// </summary>
            Beat = 4096, //Радиальное биение
            /// <summary>
            /// <para>Полное биение.</para>
            /// <para>Full run-out.</para>
            /// </summary>
            FullBeat = 8192, //Полное биение
            /// <summary>
            /// <para>Неровности профиля поверхности.</para>
            /// <para>Surface roughness.</para>
            /// </summary>
            FormProfile = 0x4000, //Неровности профиля поверхности
            /// <summary>
            /// <para>Неровности формы поверхности.</para>
            /// <para>Surface shape variations.</para>
            /// </summary>
            FormSurface = 0x8000, //Неровности формы поверхности

            /// <summary>
            /// Position and Round fill the bit values 1024 and 4 that are left open in the list
            /// above. Every member is then a distinct power of two except Undefined = 0, so members
            /// can be combined with the flags operators. For example, Parallel | Perpendicular = 32
            /// + 64 = 96. HasFlag(Undefined) is always true because its value is 0. Bit 0x10000 and
            /// the bits above it are not assigned.
            /// </summary>
            Position = 1024,
            Round = 4,

        }
        /// <summary>
        /// Lightweight view of one tolerance unit. It holds only its owner and a zero-based index
        /// and carries no native state of its own.
        /// </summary>
        public class TToleranceUnit
        {
            McTolerance m_owner;
            int m_Index;

            /// <summary>
            /// The index is 0, 1 or 2, as set by Unit1, Unit2 and Unit3.
            /// </summary>
            internal TToleranceUnit(McTolerance owner, int index)
            {
                m_owner = owner;
                m_Index = index;
            }

            /// <summary>The text of the unit.</summary>
            public string Value
            {
                get { return m_owner.NativeGet("Unit" + m_Index, ""); }
                set { m_owner.NativeSet("Unit" + m_Index, value); }
            }
            
        }


        /// <summary>
        /// <para>Указатель на объект класса IMcEntityTolerance.</para>
        /// <para>The pointer to IMcEntityTolerance class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcEntityTolerance* m_pClass = null;

        
        /// <summary>
        /// Created on first access and then reused, so Unit1 returns the same instance on every
        /// call.
        /// </summary>
        internal TToleranceUnit m_u1 = null;
        public TToleranceUnit Unit1
        {
            get
            {
                // Index 0 is the first unit.
                if (m_u1 == null) m_u1 = new TToleranceUnit(this, 0);
                return m_u1;
            }
        }

        internal TToleranceUnit m_u2 = null;
        public TToleranceUnit Unit2
        {
            get
            {
                // Index 1 is the second unit.
                if (m_u2 == null) m_u2 = new TToleranceUnit(this, 1);
                return m_u2;
            }
        }

        internal TToleranceUnit m_u3 = null;
        public TToleranceUnit Unit3
        {
            get
            {
                // Index 2 is the third unit.
                if (m_u3 == null) m_u3 = new TToleranceUnit(this, 2);
                return m_u3;
            }
        }

        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McTolerance(IMcEntityTolerance* p) : base((IMcCdEntity*)p)
        { }

        /// <summary>A new tolerance of form or position: not yet in a document.</summary>
        public unsafe McTolerance() : this((IMcEntityTolerance*)null)
        {
        }

        /// <summary>The point the frame stands at, where the leader's branches end.</summary>
        public Pelvira.Geometry.Point3d Origin
        {
            get { return NativeGet("Origin", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The text above the frame.</summary>
        public string UpperText
        {
            get { return NativeGet("UpperText", ""); }
            set { NativeSet("UpperText", value); }
        }

        /// <summary>The leader of the frame.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }

        /// <summary>
        /// Returns the tolerance interface. It is queried once from GetIntPtr() and then cached
        /// until mcs_reset.
        /// </summary>
        internal unsafe IMcEntityTolerance* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (ToleranceHandle tolerance = new ToleranceHandle((IUnknown*)GetIntPtr()))
                    m_pClass = tolerance;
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
            // Only the native pointer is cleared. The cached Unit1, Unit2 and Unit3 instances
            // survive the reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
