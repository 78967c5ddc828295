using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий систему коородинат.
    /// </summary>
    public class McCoordSystem : Pelvira.DatabaseServices.McEntity
    {
        /// <summary>
        /// Перечисление, описывающее тип таблицы.
        /// </summary>
        public enum TableTypes
        {
            /// <summary>
            /// Перечень координат.
            /// </summary>
            kttListOfCoordinates = 0,
            /// <summary>
            /// Таблица отверстий.
            /// </summary>
            kttHoleTable = 1,
            /// <summary>
            /// Обозначения таблиц.
            /// </summary>
            kttDesignationTable = 2
        }

        /// <summary>
        /// Перечисление, описывающее стиль обозначения начала координат.
        /// </summary>
        public enum OriginTerminators
        {
            /// <summary>
            /// Отсутствует.
            /// </summary>
            kotNone = 0,
            /// <summary>
            /// Точка.
            /// </summary>
            kotDot = 1,
            /// <summary>
            /// Точка белая.
            /// </summary>
            kotDotBlank = 2,
            /// <summary>
            /// Кенгуру.
            /// </summary>
            kotNCGenius = 3 
        }

        /// <summary>
        /// <para>Указатель на объект класса IMcCoordSystem.</para>
        /// <para>The pointer to IMcCoordSystem class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcCoordSystem* m_pClass = null;

        /// <summary>
        /// Unlike most wrappers here, this one derives from McEntity, so the pointer is cast to
        /// IMcEntity* rather than IMcCdEntity*.
        /// </summary>
        internal unsafe McCoordSystem(IMcCoordSystem* p) : base((IMcEntity*)p)
        { }

        /// <summary>A new coordinate system of holes: not yet in a document.</summary>
        public unsafe McCoordSystem() : this((IMcCoordSystem*)null)
        {
        }

        /// <summary>The origin of the system.</summary>
        public Pelvira.Geometry.Point3d Origin
        {
            get { return NativeGet("Origin", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The angle of the X axis, in degrees.</summary>
        public double Angle
        {
            get { return NativeGet("Angle", 0.0); }
            set { NativeSet("Angle", value); }
        }

        /// <summary>Cartesian (true) or polar coordinates.</summary>
        public bool Cartesian
        {
            get { return NativeGet("Cartesian", true); }
            set { NativeSet("Cartesian", value); }
        }

        /// <summary>The name of the system.</summary>
        public string Name
        {
            get { return NativeGet("Name", ""); }
            set { NativeSet("Name", value); }
        }

        /// <summary>Whether the axes of the system are shown.</summary>
        public bool ShowCoordSystem
        {
            get { return NativeGet("ShowCoordSystem", false); }
            set { NativeSet("ShowCoordSystem", value); }
        }

        /// <summary>Whether the mark of the origin is shown.</summary>
        public bool ShowOriginIndicator
        {
            get { return NativeGet("ShowOriginIndicator", false); }
            set { NativeSet("ShowOriginIndicator", value); }
        }

        /// <summary>Numbers the holes of the system (or takes their numbers away).</summary>
        public void NumberHoles(bool number)
        {
            NativeSet("NumberHoles", number);
        }

        /// <summary>The tables of the system, in the order they were made.</summary>
        public TableTypes[] Tables
        {
            get { return NativeGet("Tables", new TableTypes[0]); }
        }

        /// <summary>Makes a table of the system of a type; false when it has one of the type already.</summary>
        public bool CreateTable(TableTypes type)
        {
            TableTypes[] tables = Tables;
            if (Array.IndexOf(tables, type) >= 0)
                return false;
            NativeSet("Tables", tables.Concat(new[] { type }).ToArray());
            return true;
        }

        /// <summary>
        /// Returns the coordinate-system interface. It is queried once from GetIntPtr() and then
        /// cached until mcs_reset.
        /// </summary>
        internal unsafe IMcCoordSystem* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (CoordSystemHandle coordS = new CoordSystemHandle((IUnknown*)GetIntPtr()))
                    m_pClass = coordS;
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
