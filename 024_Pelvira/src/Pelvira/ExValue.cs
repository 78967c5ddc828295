/*
 * Wraps one native value of the geometric calculator behind the pExValue pointer, and every
 * property reads or writes it through native calls. autoDel decides whether this wrapper releases
 * that native object. The (pointer, true) constructor makes its own native value and owns it. The
 * (pointer, false) constructor only borrows the caller's pointer. Dispose, or the finalizer,
 * releases an owned object and then clears the pointer.
 */
using System;
using Pelvira.Geometry;
using Pelvira.Services;

namespace Pelvira
{
    /// <summary>
    /// Клаcс предоставляет внешнie переменные геометрическаго калькулятора
    /// </summary>
    public partial class ExValue : IDisposable
    {
        #region Variables
        internal unsafe exValue* pExValue;
        /// <summary>
        /// Set only by the (pointer, flag) constructor and false otherwise; when false, Dispose
        /// clears the pointer without releasing the native object.
        /// </summary>
        internal bool autoDel;
        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public ExValue()
        {
            unsafe { this.pExValue = exValue_new(); }
        }

        internal unsafe ExValue(exValue* pObject, bool atDel)
        {
            autoDel = atDel;
            // Owning path: a fresh native value is made and, when a source is given, filled from
            // it by exValue_equ; with a null source the new value stays as exValue_new made it.
            if (atDel)
            {
                this.pExValue = exValue_new();
                if (pObject != null)
                {
                    exValue_equ(this.pExValue, pObject);
                }
            }
            else
            {
                // Borrowing path: the caller's pointer is used as it is and is not released here,
                // so it has to outlive this wrapper.
                this.pExValue = pObject;
            }
        }

        internal unsafe ExValue(exValue* inObject)
        {
            this.pExValue = exValue_new();

            exValue_equ(this.pExValue, inObject);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Установка численного значения внешней переменной
        /// </summary>
        ///<param name="rVal">Новое значние без сохранения старого</param>
        public unsafe void SetValue(double rVal)
        {
            exValue_setNumVal(this.pExValue, rVal);
        }

        /// <summary>
        /// Значние параметра
        /// </summary>
        public unsafe ParserValNt ParserVl
        {
            // The same native object is read as a parser value, and each read makes a new wrapper
            // over it.
            get { return  new ParserValNt((ParserVal*)this.pExValue, false); }
            set { exValue_SetParserVal((ParserVal*)this.pExValue, value.pParsVl); }
        }

        /// <summary>
        /// Признак параметра
        /// </summary>
        public unsafe int LFlag
        {
            // exValue_lFlag yields a pointer to the flag, which is dereferenced here.
            get { return *exValue_lFlag(this.pExValue); }
            set { exValue_setLFlag(this.pExValue, value); }
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public unsafe string StrParName
        {                
            get { return mcsStringW.GetString(exValue_strParName(this.pExValue)); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Вызывается для освобождения неуправляемых ресурсов кэдого объекта.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool a_)
        {
            if (a_)
            {
                unsafe
                {
                    exValue* pObj = this.pExValue;
                    if (pObj != null && (this.autoDel))
                        RcObject_release(this.pExValue, 1);
                    // Clearing the pointer makes a later Dispose, or the finalizer after it, do
                    // nothing.
                    this.pExValue = null;
                }
            }
            else
            {
                unsafe
                {
                    exValue* pObj = this.pExValue;
                    if (pObj != null && (this.autoDel))
                        RcObject_release(this.pExValue, 1);
                    this.pExValue = null;
                }
            }
        }

        /// <summary>
        /// Вызывается для освобождения неуправляемых ресурсов объекта.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native object has already been handled, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }

        ~ExValue()
        {
            Dispose(false);
        }
        #endregion
    }
}
