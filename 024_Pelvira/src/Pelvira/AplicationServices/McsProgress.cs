/*
 * Wraps a native IMcsProgress interface pointer used to show the progress of procedures. The
 * pointer-taking constructor refuses null, while the parameterless one leaves m_pUmObj null. Both
 * explicit Dispose and the finalizer route to Uninit, and explicit Dispose also suppresses
 * finalization.
 */
using Microsoft.CSharp;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Отображение прогресса выполнения процедур.
    /// </summary>
    public partial class McsProgress : IDisposable
    {
        /// <summary>
        /// Указатель на неуправляемый интерфейс IMcsProgress.
        /// </summary>
        internal unsafe IMcsProgress* m_pUmObj;

        /// <summary>
        /// Leaves m_pUmObj null, unlike the other constructor, which never stores null.
        /// </summary>
        internal McsProgress()
        {
        }

        internal unsafe McsProgress(IMcsProgress* extObj)
        {
            // Throws before storing anything, so an object built this way always holds a non-null
            // pointer.
            if (extObj == null)
            {
                throw new NullReferenceException("?arg");
            }
            this.m_pUmObj = extObj;
        }

        ~McsProgress()
        {
            this.Dispose(false);
        }

        private void Destruct()
        {
            this.Uninit();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Destruct();
            }
            else
            {
                this.Uninit();
            }
        }

        /// <summary>
        /// Освобождение ресурсов объекта.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
