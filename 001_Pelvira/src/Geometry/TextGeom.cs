/*
 * Wraps a native text object held in m_pUmObj. Each property getter and setter forwards to one
 * Module1 call on that pointer, then calls GC.KeepAlive(this) so the wrapper stays reachable until
 * the native call returns. Constructors either adopt an existing native pointer under a
 * caller-chosen delete flag, or create a new native object the wrapper owns. Clone uses the owning
 * path, seeded from the current object. Stream serialization, transformation, bounding-box
 * preparation and tolerance comparison are forwarded to native calls in the same way.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Pelvira;
// Required to access Multicad. namespace
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.Symbols;

using System.Runtime.CompilerServices;

namespace Pelvira.Geometry
{
    /// <summary>
    ///  Текст
    /// </summary>    
    [Serializable()]
    
    public partial class TextGeom: GeEntity3d, ICloneable, IMcStreamSerializable
    {
        /// <summary>
        /// Adopts inTxt as it is, without creating another native object, and needDelete tells the
        /// base class whether the wrapper is responsible for it. A null pointer is rejected with
        /// NullReferenceException before m_pUmObj is set.
        /// </summary>
        internal unsafe TextGeom(mcsText* inTxt, GeEntityDelFlag needDelete)
		/// <param name="inTxt">Исходный текст (указатель на объект MMTEXT)</param>
		: base(needDelete)        
        {
            
            if (inTxt == null)
            {
                throw (new NullReferenceException("Исключение в конструкторе объекта типа " + GetType().ToString()));
            }
            m_pUmObj = inTxt;

        }



        //--------------------------------------------------------------------------------------------------------------- 
        public unsafe TextGeom()
		/// <returns>Пустой текст</returns>
        : base(GeEntityDelFlag.kOwnIt)
        {
            // Two-step creation: the result of Module1.cyr goes to Module1.dde only when it is
            // non-null. A null result leaves m_pUmObj null. The instance is marked kOwnIt through
            // the base constructor.
            mcsText* tem0 = Module1.cyr(200);
            mcsText* tem1;
            try
            {
                if (tem0 != null)
                {
                    tem1 = Module1.dde(tem0);
                }
                else
                {
                    tem1 = (mcsText*)0L;
                }
            }
            catch
            {
                // If Module1.dde throws, the pointer from the first step goes to the unwind helper
                // together with Module1.dcd, and the exception is rethrown so construction fails.
                Module1.___CxxCallUnwindDelDtor((delegate* <void*, void>)(&Module1.dcd), tem0);
                throw;
            }
            m_pUmObj = tem1;
            GC.KeepAlive(this);

        }

        //---------------------------------------------------------------------------------------------------------------

        
        internal unsafe TextGeom(mcsText* inTxt)
		/// <param name="inTxt">Исходный текст</param>
		/// <returns>Создает копию исходного текста</returns>

            : base(GeEntityDelFlag.kOwnIt)
        {

            // Creates a fresh owned native object exactly as the parameterless constructor does,
            // then passes it with inTxt to Module1.cpt. Clone depends on this path for a result
            // with its own native pointer.
            mcsText* native = Module1.cyr(200);
            mcsText* tem0;
            try
            {
                if (native != null)
                {
                    tem0 = Module1.dde(native);
                }
                else
                {
                    tem0 = (mcsText*)0L;
                }
            }
            catch
            {
                Module1.___CxxCallUnwindDelDtor((delegate* <void*, void>)(&Module1.dcd), native);
                throw;
            }
            m_pUmObj = tem0;
            Module1.cpt(tem0, inTxt);
            GC.KeepAlive(this);

        }

        //---------------------------------------------------------------------------------------------------------------
        
        internal unsafe mcsText* op_Implicit()
        {
            // Returns the raw native pointer for Clone and IsEqualTo; no ownership changes hands.
            return (mcsText*)m_pUmObj;
        }

        //--------------------------------------------------- IMcStreamSerializable ---------------------------------------------------
        public virtual unsafe hresult write(McStream stream)
		/// <param name="stream">An instance of <see cref="McStream">McStream</see>.</param>
        /// <returns>Returns result of operation</returns>
        {
            // Writes through the native stream held in stream.m_pS and returns the native hresult
            // unchanged.
            hresult retVal = Module1.ega((mcsText*)m_pUmObj, stream.m_pS);
            GC.KeepAlive(this);
            return retVal;

        }
        public virtual unsafe hresult read(McStream stream)
		/// <param name="stream">An instance of <see cref="McStream">McStream</see>.</param>
        /// <returns>Returns result of operation</returns>               
        {
            // Module1.efz gets the existing native object, and m_pUmObj itself is never replaced.
            hresult retVal = Module1.efz((mcsText*)m_pUmObj, stream.m_pS);
            GC.KeepAlive(this);
            
			return retVal;

        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SupportMcStreamSerialization()
        {
            // Returning true tells callers that write and read carry this object's state, unlike
            // the McObject default of false.
            return true;
        }

        public unsafe string Text
        {
            get
            {
                // The native string is fetched in two native calls and converted with
                // BimCvt.convert; the setter hands the managed string straight to Module1.SetText.
                String retVal = BimCvt.convert(Module1.ehw(Module1.dke((mcsText*)m_pUmObj)));
                GC.KeepAlive(this);
                return retVal;

            }
            set
            {
                Module1.SetText((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }
        }
        public unsafe String TextStyle
        {
            get
            {
                String retVal = BimCvt.convert(Module1.ehw(Module1.dkb((mcsText*)m_pUmObj)));
                GC.KeepAlive(this);

                return retVal;
            }
            set
            {
                Module1.SetTextStyle((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }
        }
        //-----------------------------------------------Origin____________________________________
        public unsafe Point3d Origin
        {
            get
            {
                Point3d retVal = new Point3d(Module1.djz((mcsText*)m_pUmObj));
                GC.KeepAlive(this);

                return retVal;
            }
            set
            {
                // The Point3d is converted to its native form with op_Implicit before the call.
                Module1.djy((mcsText*)m_pUmObj, value.op_Implicit());
                GC.KeepAlive(this);
            }
        }

        //--------------------------------------------------------
        //-----------------------------------------------Direction____________________________________
        public unsafe Vector3d Direction
        {
            get
            {
                Vector3d retVal = new Vector3d(Module1.djx((mcsText*)m_pUmObj));
                GC.KeepAlive(this);

                return retVal;
            }
            set
            {
                Module1.djw((mcsText*)m_pUmObj, value.op_Implicit());
                GC.KeepAlive(this);
            }
        }

        //-------------------------------------------------- 
        public unsafe HorizTextAlign HorizAlign
        {
            get
            {
                // The native and managed alignment enums are cast by numeric value in both
                // directions, so their members must keep matching numbers.
                McsHorizTextAlignEnum retVal = Module1.djv((mcsText*)m_pUmObj);
                GC.KeepAlive(this);
                return (HorizTextAlign)retVal;
            }
            set
            {
                Module1.dju((mcsText*)m_pUmObj, (McsHorizTextAlignEnum)value);
                GC.KeepAlive(this);
            }
        }
        //--------------------------------------------------- 
        public unsafe VertTextAlign VertAlign
        {
            get
            {
                McsVertTextAlignEnum retVal = Module1.djt((mcsText*)m_pUmObj);
                GC.KeepAlive(this);

                return (VertTextAlign)retVal;
            }
            set
            {
                Module1.djs((mcsText*)m_pUmObj, (McsVertTextAlignEnum)value);
                GC.KeepAlive(this);
            }
        }
        //--------------------------------------------------- 
        public unsafe double Width
        {
            get
            {
                // The native getter returns a pointer and only its first double is read; Height,
                // Oblique and Scale follow the same pattern.
                double retVal = Module1.djr((mcsText*)m_pUmObj)[0];
                GC.KeepAlive(this);
                return retVal;

            }
            set
            {
                Module1.djq((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }
        }
        //--------------------------------------------------- 
        public unsafe double Height
        {
            get
            {
                double retVal = Module1.djp((mcsText*)m_pUmObj)[0];
                GC.KeepAlive(this);
                return retVal;
            }
            set
            {
                Module1.djo((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }
        }
        //--------------------------------------------------- 
        public unsafe double Oblique
        {
            get
            {
                double retVal = Module1.djn((mcsText*)m_pUmObj)[0];
                GC.KeepAlive(this);

                return retVal;
            }
            set
            {
                Module1.djm((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }

        }
        //--------------------------------------------------- 
        public unsafe double Scale
        {
            get
            {
                double retVal = Module1.djl((mcsText*)m_pUmObj)[0];
                GC.KeepAlive(this);

                return retVal;
            }
            set {
                Module1.djk((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }
        }
        //--------------------------------------------------- 
        public unsafe Boolean IsWordWrap
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean retVal = Module1.djj((mcsText*)m_pUmObj);
                GC.KeepAlive(this);

                return retVal;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                Module1.dji((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }

        }

        //------------------------------------------_ВИРТУАЛЬНЫЕ_ФУНКЦИИ_экземпляра_(GeEntity3d)_-------------------------------------------        
        
        public override unsafe object TransformBy(Matrix3d tfm)
		/// <param name="tfm">Матрица трансформации</param>
		/// <returns>Конечный результат преобразования</returns>
        {
            // Unlike LocationLoops.TransformBy, this changes the text in place and returns the
            // same instance, so clone first to keep the original.
            Module1.efy((mcsText*)m_pUmObj, tfm.op_Implicit());
            GC.KeepAlive(this);

            return this;

        } //TransformBy

        //-------------------------------------------------- 
        public unsafe void Prepare(out BoundBlock boundBlock)
		/// <param name="boundBlock">BoundBlock<see cref="BoundBlock">BoundBlock</see> для пересчета</param>
        {
            // A new BoundBlock is created on each call, and its native pointer is passed to
            // Module1.efw with the text; the parameterless overload passes null instead.
            boundBlock = new BoundBlock();
            Module1.efw((mcsText*)m_pUmObj, boundBlock.m_pboundBlock);
            GC.KeepAlive(this);

        }
        //-------------------------------------------------- 
        public unsafe void Prepare()
        {
            Module1.efw((mcsText*)m_pUmObj, null);
            GC.KeepAlive(this);
        }
        //-------------------------------------------------- 
        public unsafe Boolean MaskBackground
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Boolean retVal = Module1.cyq((mcsText*)m_pUmObj);
                GC.KeepAlive(this);
                return retVal;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                Module1.cyp((mcsText*)m_pUmObj, value);
                GC.KeepAlive(this);
            }
        }
        //-------------------------------------------------- 
        
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsKindOf(GeEntityId entType)
		/// <param name="entType">Тип требуемого объекта</param>
		/// <returns>Истина - объект имеет заданный тип,  Ложь -в противном случае</returns>
        {
            // Matches the text-geometry id and its base kind, the 3D entity id.
            return (entType == GeEntityId.geTextGeom || entType == GeEntityId.geEntity3d);
        }//IsKindOf

        //--------------------------------------------------         
        public override GeEntityId Type
        {
            get
            {
                // Always geTextGeom, one of the two ids IsKindOf accepts.
                return GeEntityId.geTextGeom;
            }
        }
        //--------------------------------------------------
        //Клонирование текста
        
       
        public override unsafe object Clone()
		/// <returns>Копия объекта</returns>
        {
            // Passes this wrapper's own pointer to the copying constructor, so the clone is a
            // kOwnIt wrapper around a separately created native object.
            return new TextGeom(op_Implicit());

        }
        
        //--------------------------------------------------
        
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe Boolean IsEqualTo(object cw, Tolerance tol)
		/// <param name="cw">Второй объект</param>
		/// <param name="tol">Максимально допустимое расхождение</param>
		/// <returns>Истина – объекты равны в пределах погрешности tol,  ложь – в противном случае</returns>
        {
            
            // Null, or any type other than exactly TextGeom (including subclasses), compares
            // unequal; otherwise the native comparison decides, using tol in its native form.
            if (cw == null) return false;  
          
            if (cw.GetType() != typeof(TextGeom)) return false;
            Boolean retVal = Module1.efv((mcsText*)m_pUmObj, ((TextGeom)cw).op_Implicit(), tol.op_Implicit());
            GC.KeepAlive(this);
            return retVal;

        }
    }

}
