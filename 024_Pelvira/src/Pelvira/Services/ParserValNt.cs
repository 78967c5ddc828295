/*
 * Wraps a native result value of the geometry calculator (a point, vector, number or string)
 * behind managed properties that read and write the native object through parserVal_* calls.
 * Whether the wrapper owns the native object is fixed at construction by autoDel: an owned object
 * is a native copy released on Dispose or finalization, while an unowned one is only pointed at.
 * Value picks the typed property from the native type code, and its setter routes by the managed
 * type of the value.
 */
using System;
using Pelvira.Geometry;

namespace Pelvira.Services
{
    /// <summary>
    /// Клас - результат работы геометрического калькулятора
    /// </summary>
    public partial class ParserValNt : System.IDisposable
    {
        #region Variables
        /// <summary>
        /// The native object that every property reads and writes; null after Dispose.
        /// </summary>
        internal unsafe ParserVal* pParsVl;
        /// <summary>
        /// True when this wrapper must release pParsVl; only the internal constructors set it, so
        /// the public one leaves it false.
        /// </summary>
        internal bool autoDel;
        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public ParserValNt()
        {
            unsafe { this.pParsVl = parserVal_new(); }
        }

        internal unsafe ParserValNt(ParserVal* pObject, bool atDel)
        {
            // With atDel, the wrapper makes its own native value and copies pObject into it (a
            // null pObject leaves it fresh); without it, the caller's pointer is used directly and
            // is never released here.
            autoDel = atDel;
            if (atDel)
            {
                this.pParsVl = parserVal_new();
                if (pObject != null)
                {
                    parserVal_equ(this.pParsVl, pObject);
                }
            }
            else
            {
                this.pParsVl = pObject;
            }
        }

        internal unsafe ParserValNt(ParserVal* inObject)
        {
            // Always makes an owned native copy of inObject.
            this.pParsVl = parserVal_new();

            parserVal_equ(this.pParsVl, inObject);

            this.autoDel = true;
        }
        #endregion

        #region Proptrties
        /// <summary>
        /// Точка результата работы геометрического калькулятора
        /// </summary>
        public unsafe Point3d Pnt
        {
            get { return new Point3d(parserVal_pnt(this.pParsVl)); }
            set { parserVal_setPnt(this.pParsVl, value); }
        }
        
        /// <summary>
        /// Вектор результата работы геометрического калькулятора
        /// </summary>
        public unsafe Vector3d Vct
        {
            get { return new Vector3d(parserVal_vct(this.pParsVl)); }
            set { parserVal_setVct(this.pParsVl, value); }
        }

        /// <summary>
        /// Число - результат работы геометрического калькулятора
        /// </summary>
        public unsafe double Num
        {
            // Reads the number by dereferencing the pointer that parserVal_num returns.
            get { return *parserVal_num(this.pParsVl); }
            set { parserVal_setNum(this.pParsVl, value); }
        }

        /// <summary>
        /// Строка - результат работы геометрического калькулятора
        /// </summary>
        public unsafe string Str
        {
            // Strings cross through mcsStringW in both directions.
            get { return mcsStringW.GetString(parserVal_str(this.pParsVl)); }
            set { parserVal_setStr(this.pParsVl, mcsStringW.McsWP(value)); }
        }

        /// <summary>
        /// Тип возвращаемой переменной 
        /// </summary>
        public unsafe ValTps TypeValue
        {
            get { return (ValTps)(*parserVal_typeValue(this.pParsVl)); }
        }

        /// <summary>
        /// Величина - результат работы геометрического калькулятора
        /// </summary>
        public unsafe object Value
        {
            get
            {
                // Reads the type code straight from the native object's memory at a fixed offset,
                // not through TypeValue.
                int iTypeValue = *(int*)((uint*)this.pParsVl + 14);
                // Codes 1, 2, 4 and 16 select Pnt, Vct, Num and Str; any other code gives null.
                switch (iTypeValue)
                {
                    case 1:
                        return Pnt;
                    case 2:
                        return Vct;
                    case 4:
                        return Num;
                    case 16:
                        return Str;
                }
                return null;
            }
            set
            {
                // A null value throws on GetType. Every numeric type is stored as a double through
                // Num, and strings through Str. Point3d and Vector3d go through Pnt and Vct, and
                // any other type is ignored without error.
                switch (Type.GetTypeCode(value.GetType()))
                {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        this.Num = Convert.ToDouble(value);
                        break;
                    case TypeCode.String:
                        this.Str = Convert.ToString(value);
                        break;
                    default:
                        if (typeof(Point3d) == value.GetType()) this.Pnt = (Point3d)value;
                        else
                            if (typeof(Vector3d) == value.GetType()) this.Vct = (Vector3d)value;
                        break;
                }
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Вызывается для освобождения неуправляемых ресурсов кэдого объекта.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool a_)
        {
            // Both the dispose path and the finalizer path release the native object only when it
            // is owned, then clear the pointer so a later call does nothing.
            if (a_)
            {
                unsafe
                {
                    ParserVal* pObj = this.pParsVl;
                    if (pObj != null && (this.autoDel))
                        RcObject_release(this.pParsVl, 1);
                    this.pParsVl = null;
                }
            }
            else
            {
                unsafe
                {
                    ParserVal* pObj = this.pParsVl;
                    if (pObj != null && (this.autoDel))
                        RcObject_release(this.pParsVl, 1);
                    this.pParsVl = null;
                }
            }
        }

        /// <summary>
        /// Вызывается для освобождения неуправляемых ресурсов объекта.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native object is already released, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        ~ParserValNt()
        {
            Dispose(false);
        }
        #endregion
    }

}
