using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий маркер расположения
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("00000015-0004-AAAA-AAAA-050B00000000")]
    public class McNotePosition : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcEntityNotePosition.</para>
        /// <para>The pointer to IMcEntityNotePosition class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcEntityNotePosition* m_pClass = null;

        

        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McNotePosition(IMcEntityNotePosition* p) : base((IMcCdEntity*)p)
        { }

        /// <summary>A new position note: not yet in a document.</summary>
        public unsafe McNotePosition() : this((IMcEntityNotePosition*)null)
        {
        }

        /// <summary>The point the note stands at, where the leader's branches end.</summary>
        public Pelvira.Geometry.Point3d Origin
        {
            get { return NativeGet("Origin", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The arrow of the leader.</summary>
        public Pelvira.Geometry.Arrows Arrow
        {
            get { return NativeGet("Arrow", Pelvira.Geometry.Arrows.Dotsmall); }
            set { NativeSet("Arrow", value); }
        }

        /// <summary>The step of the leader's angle, in radians.</summary>
        public double LeaderAngleStep
        {
            get { return NativeGet("LeaderAngleStep", 0.0); }
            set { NativeSet("LeaderAngleStep", value); }
        }

        /// <summary>The text above the shelf.</summary>
        public string FirstLine
        {
            get { return NativeGet("FirstLine", ""); }
            set { NativeSet("FirstLine", value); }
        }

        /// <summary>The text under the shelf.</summary>
        public string SecondLine
        {
            get { return NativeGet("SecondLine", ""); }
            set { NativeSet("SecondLine", value); }
        }

        /// <summary>The alignment of the text.</summary>
        public Pelvira.Geometry.HorizTextAlign Align
        {
            get { return NativeGet("Align", Pelvira.Geometry.HorizTextAlign.Left); }
            set { NativeSet("Align", value); }
        }

        /// <summary>The angle of the note's text, in radians.</summary>
        public double Angle
        {
            get { return NativeGet("Angle", 0.0); }
            set { NativeSet("Angle", value); }
        }

        /// <summary>The leader of the note.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }

        /// <summary>
        /// Returns the position-marker interface. It is queried once from GetIntPtr() and then
        /// cached until mcs_reset.
        /// </summary>
        internal unsafe IMcEntityNotePosition* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (NotePositionHandle noteP = new NotePositionHandle((IUnknown*)GetIntPtr()))
                    m_pClass = noteP;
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
