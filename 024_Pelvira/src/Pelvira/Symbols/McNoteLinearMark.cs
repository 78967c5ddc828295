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
    public class McNoteLinearMark : Pelvira.DatabaseServices.McCdEntity
    {
        /// <summary>
        /// <para>Указатель на объект класса IMcEntityLinearMark.</para>
        /// <para>The pointer to IMcEntityLinearMark class object.</para>
        /// </summary>
        [NonSerialized()]
        internal unsafe IMcEntityLinearMark* m_pClass = null;

        /// <summary>
        /// Geometry parameters held by the wrapper. This class does not read or write them itself.
        /// </summary>
        internal McGeomParam _firstgp, _secondstgp;


        /// <summary>
        /// Passes the same native pointer to the base, cast to IMcCdEntity*, so the base wrapper
        /// and this class refer to one native object.
        /// </summary>
        internal unsafe McNoteLinearMark(IMcEntityLinearMark* p) : base((IMcCdEntity*)p)
        { }

        /// <summary>A new linear mark: not yet in a document.</summary>
        public unsafe McNoteLinearMark() : this((IMcEntityLinearMark*)null)
        { }

        /// <summary>The first end of the marked length.</summary>
        public Point3d FirstPnt
        {
            get { return NativeGet("FirstPnt", Point3d.Origin); }
            set { NativeSet("FirstPnt", value); }
        }

        /// <summary>The second end of the marked length.</summary>
        public Point3d SecondPnt
        {
            get { return NativeGet("SecondPnt", Point3d.Origin); }
            set { NativeSet("SecondPnt", value); }
        }

        /// <summary>The position of the text.</summary>
        public Point3d PntText
        {
            get { return NativeGet("PntText", Point3d.Origin); }
            set { NativeSet("PntText", value); }
        }

        /// <summary>The object and parameter the first end is bound to (the mark keeps its own copy).</summary>
        public McGeomParam FirstGeomParam
        {
            get { return new McGeomParam(NativeGet("FirstGeomParam", new McGeomParam())); }
            set { NativeSet("FirstGeomParam", new McGeomParam(value)); }
        }

        /// <summary>The object and parameter the second end is bound to.</summary>
        public McGeomParam SecondGeomParam
        {
            get { return new McGeomParam(NativeGet("SecondGeomParam", new McGeomParam())); }
            set { NativeSet("SecondGeomParam", new McGeomParam(value)); }
        }

        /// <summary>The text above the shelf.</summary>
        public string FirstLine
        {
            get { return NativeGet("FirstLine", ""); }
            set { NativeSet("FirstLine", value); }
        }

        /// <summary>The text below the shelf.</summary>
        public string SecondLine
        {
            get { return NativeGet("SecondLine", ""); }
            set { NativeSet("SecondLine", value); }
        }

        /// <summary>The arrow of the leader.</summary>
        public Arrows Arrow
        {
            get { return NativeGet("Arrow", Arrows.Dotsmall); }
            set { NativeSet("Arrow", value); }
        }

        /// <summary>The leader of the mark.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }

        /// <summary>
        /// Lazily queries the linear-mark interface from the base object's pointer and caches it in
        /// m_pClass.
        /// </summary>
        internal unsafe IMcEntityLinearMark* GetImpObj()
        {

            if (m_pClass == null)
            {
                // The pointer is copied out through the implicit conversion before the using block
                // disposes the handle.
                using (LinearMarkHandle mark = new LinearMarkHandle((IUnknown*)GetIntPtr()))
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
            // The cache must be cleared before the base reset, or GetImpObj would return a pointer
            // to an object that has been reset.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}
