using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Параметры сохранения в файл.
    /// </summary>
    public class McExportFileParameters : IDisposable
    {
        /// <summary>
        /// Указатель на неуправляемый объект параметров.
        /// </summary>
        internal unsafe McExportFileParams* m_pUmObj;

        /// <summary>
        /// Создание нового объекта параметров сохранения в файл.
        /// </summary>
        public unsafe McExportFileParameters()
        {
            // Raw 40-byte block for the native parameters object; olv is then run on it in place,
            // so the two must agree on the native layout size.
            McExportFileParams* pMcExportFileParams = (McExportFileParams*)Module1.@new(40ul); // operator new
            McExportFileParams* pOutUmObj;
            try
            {
                // A null block from new skips olv and leaves m_pUmObj null rather than throwing
                // here.
                pOutUmObj = pMcExportFileParams != null ? Module1.olv(pMcExportFileParams) : null;
            }
            catch
            {
                // If olv throws, the raw block is freed before rethrowing, so a failed
                // construction leaks nothing.
                Module1.delete((void*)pMcExportFileParams); // operator delete
                throw;
            }
            m_pUmObj = pOutUmObj;
        }

        /// <summary>
        /// Создание объекта параметров на основе существующих неуправляемых параметров.
        /// </summary>
        /// <param name="extPars">Неуправляемые параметры сохранения.</param>
        internal unsafe McExportFileParameters(McExportFileParams* extPars)
        {
            McExportFileParams* pMcExportFileParams = (McExportFileParams*)Module1.@new(40ul); // operator new
            McExportFileParams* pOutUmObj;
            try
            {
                pOutUmObj = pMcExportFileParams != null ? Module1.olv(pMcExportFileParams) : null;
            }
            catch
            {
                Module1.delete((void*)pMcExportFileParams); // operator delete
                throw;
            }
            m_pUmObj = pOutUmObj;
            // The fresh native object is filled from extPars only after m_pUmObj is set, so Uninit
            // can still release it if olx throws.
            Module1.olx(pOutUmObj, extPars);
        }

        ~McExportFileParameters()
        {
            this.Dispose(false);
        }

        private void Destruct()
        {
            this.Uninit();
        }

        private unsafe void Uninit()
        {
            McExportFileParams* ptr = this.m_pUmObj;
            if (ptr != null)
            {
                // The second argument 1 is passed through unchanged to the native release routine.
                Module1.ReleaseExportFileParams(ptr, 1u);
            }

            // Cleared after release so a second Dispose or the finalizer after Dispose does
            // nothing.
            this.m_pUmObj = null;
        }

        /// <summary>
        /// Полный путь и имя файла, включая расширение.
        /// </summary>
        public unsafe string FileName
        {
            get
            {
                // The native object is read through a McsStringW pointer, so FileName depends on
                // the native layout; calling it after Dispose passes a null pointer.
                return Module1.PtrToString(Module1.uge((McsStringW*)m_pUmObj));
            }
        }

        /// <summary>
        /// Освобождение памяти объекта.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in Uninit, so explicit disposal and finalization free the native
            // object the same way.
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
            // Skips the finalizer once native memory has already been released.
            GC.SuppressFinalize(this);
        }
    }
}
