using System;
using System.Linq;

using Pelvira;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;

namespace Pelvira.Symbols
{
    /// <summary>
    /// Класс, описывающий установочный базирующий знак.
    /// </summary>
    public class McMark : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcEntityMark.</para>
        /// <para>The pointer to IMcEntityMark class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcEntityMark* m_pClass = null;
        
        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McMark(IMcEntityMark* p) : base((IMcCdEntity*)p)
        {}

        /// <summary>A new mark (marking or branding) of a part: not yet in a document.</summary>
        public unsafe McMark() : this((IMcEntityMark*)null)
        {
        }

        /// <summary>The position of the sign, where the leader's branches end.</summary>
        public Pelvira.Geometry.Point3d Origin
        {
            get { return NativeGet("Origin", Pelvira.Geometry.Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>Marking (true) or branding.</summary>
        public bool Mark
        {
            get { return NativeGet("Mark", true); }
            set { NativeSet("Mark", value); }
        }

        /// <summary>Whether the leader ends in a point rather than an arrow.</summary>
        public bool Point
        {
            get { return NativeGet("Point", false); }
            set { NativeSet("Point", value); }
        }

        /// <summary>The contents of the mark.</summary>
        public string Contents
        {
            get { return NativeGet("Contents", ""); }
            set { NativeSet("Contents", value); }
        }

        /// <summary>The method of putting the mark on.</summary>
        public string Method
        {
            get { return NativeGet("Method", ""); }
            set { NativeSet("Method", value); }
        }

        /// <summary>The leader of the sign.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }

        /// <summary>
        /// Returns the mark interface. It is queried once from GetIntPtr() and then cached until
        /// mcs_reset.
        /// </summary>
        internal unsafe IMcEntityMark* GetImpObj()
        {
            
			if(m_pClass == null)
			{
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (MarkHandle mark = new MarkHandle((IUnknown*)GetIntPtr()))
                    m_pClass = mark;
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
