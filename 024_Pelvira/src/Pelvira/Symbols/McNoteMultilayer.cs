using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий свойство элемента выноски - слоеная линия.
    /// </summary>
    public class McNoteMultilayer : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcEntityNoteMultiLayer.</para>
        /// <para>The pointer to IMcEntityNoteMultiLayer class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcEntityNoteMultiLayer* m_pClass = null;

        /// <summary>
        /// Collection of note units held by this wrapper. This class neither fills nor clears it.
        /// </summary>
        internal McNoteUnit.McNoteUnitCollection m_Collection;
        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McNoteMultilayer(IMcEntityNoteMultiLayer* p) : base((IMcCdEntity*)p) { }

        /// <summary>A new multilayer note (a leader with a line of text per layer): not yet in a document.</summary>
        public unsafe McNoteMultilayer() : this((IMcEntityNoteMultiLayer*)null)
        {
        }

        /// <summary>The point the leader shows.</summary>
        public Pelvira.Geometry.Point3d Start
        {
            get { return NativeGet("Start", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Start", value); }
        }

        /// <summary>The position of the shelf.</summary>
        public Pelvira.Geometry.Point3d End
        {
            get { return NativeGet("End", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("End", value); }
        }

        /// <summary>The arrow of the leader.</summary>
        public Pelvira.Geometry.Arrows Arrow
        {
            get { return NativeGet("Arrow", Pelvira.Geometry.Arrows.Dotsmall); }
            set { NativeSet("Arrow", value); }
        }

        /// <summary>Whether the leader meets the first line at its upper edge.</summary>
        public bool IsOnUpCorner
        {
            get { return NativeGet("IsOnUpCorner", false); }
            set { NativeSet("IsOnUpCorner", value); }
        }

        /// <summary>Whether the lines stand in a frame.</summary>
        public bool IsVerticalLine
        {
            get { return NativeGet("IsVerticalLine", false); }
            set { NativeSet("IsVerticalLine", value); }
        }

        /// <summary>The lines of the note, top down (kept by the native note).</summary>
        public McNoteUnit.McNoteUnitCollection Units
        {
            get
            {
                if (m_Collection == null)
                {
                    m_Collection = NativeGet<McNoteUnit.McNoteUnitCollection>("Units", null);
                    if (m_Collection == null)
                        NativeSet("Units", m_Collection = new McNoteUnit.McNoteUnitCollection());
                }
                return m_Collection;
            }
        }
        

        /// <summary>
        /// Returns the multilayer interface. It is queried once from GetIntPtr() and then cached
        /// until mcs_reset.
        /// </summary>
        internal unsafe IMcEntityNoteMultiLayer* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (MultiLayerHandle note = new MultiLayerHandle((IUnknown*)GetIntPtr()))
                    m_pClass = note;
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
