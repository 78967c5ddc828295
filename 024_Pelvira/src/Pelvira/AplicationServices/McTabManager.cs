/*
 * Wraps a native IMcTabManager pointer that shows system dialogs, and on construction also creates
 * a separate native sheet-adapter record held in m_pSheetAdapters. The one-argument Show forwards
 * to an overload with true as its second argument. Explicit Dispose and the finalizer both reach
 * Uninit through Cleanup, and explicit Dispose also suppresses finalization.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.Win32.SafeHandles;
using Pelvira.DataServices;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Диспетчер вкладок системы, отображающий диалоги.
    /// </summary>
    public partial class McTabManager : IDisposable
    {
        internal unsafe IMcTabManager* m_pUmObj;

        internal unsafe NativeRecord25* m_pSheetAdapters;

        internal unsafe McTabManager(IMcTabManager* extObj)
        {
            // A null pointer is rejected before any native memory is allocated.
            if (extObj == null)
            {
                throw new NullReferenceException("?arg");
            }
            this.m_pUmObj = extObj;
            // Allocates 24 bytes and initializes them with uah. If that throws, the block is freed
            // with tyq and the exception is rethrown, so a failed constructor leaks nothing.
            NativeRecord25* pC = (NativeRecord25*)Module1.typ(24ul);
            NativeRecord25* sheetAdapters;
            try
            {
                sheetAdapters = pC != null ? Module1.uah(pC) : null;
            }
            catch
            {
                Module1.tyq(pC); // operator delete
                throw;
            }
            // If the allocation returned null, the field is left null and no exception is thrown.
            this.m_pSheetAdapters = sheetAdapters;
        }

        ~McTabManager()
        {
            this.Dispose(false);
        }

        private void Destruct()
        {
            this.Cleanup();
        }

        private void Cleanup()
        {
            this.Uninit();
        }

        /// <summary>
        /// Отображает диалог.
        /// </summary>
        /// <param name="pSheet">Отображаемый диалог.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Show(IMgdBaseDialog pSheet)
        {
            return this.Show(pSheet, true);
        }

        /// <summary>
        /// Освобождение памяти объекта.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Destruct();
            }
            else
            {
                this.Cleanup();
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
