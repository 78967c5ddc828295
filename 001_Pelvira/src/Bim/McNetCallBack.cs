using System;
using Pelvira.Runtime;

namespace Pelvira.Bim
{
	/// <summary>
	/// Обертка управляемого класса над нативным классом McCallback.
	/// </summary>
	public class McNetCallBack : IDisposable
	{
        /// <summary>
        /// Конструктор
        /// </summary>
        public unsafe McNetCallBack()
        {
            // A null callback pointer means IsActive returns false.
            m_pCallback = null;
        }

        /// <summary>
        /// Stores the native pointer but does not take ownership: the release method is empty, so
        /// Dispose never frees it.
        /// </summary>
        internal unsafe McNetCallBack(McCallback* callback)
        {
            m_pCallback = callback; 
        }

        /// <summary>
        /// Проверка что данный объект активен что указывает на наличие обратного вызова
        /// </summary>
        public unsafe bool IsActive
        {
            get { return m_pCallback != null; }
        }

        /// <summary>
        /// Hands a string (progress, state) to the native callback; nothing where there is none.
        /// </summary>
        public unsafe void OnCallback(string sParam)
        {
            if (m_pCallback != null)
                Module1.InvokeCallback(m_pCallback, sParam);
        }

        /// <summary>
        /// Переопределяемый метод Dispose
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            bool disposing
        )
        {
            // Both branches do the same release, so it runs the same way whether called from
            // Dispose or from a finalizer path.
            if (disposing)
            {
                _disposeUnManResource();
            }
            else
            {
                _disposeUnManResource();
            }
        }	// Dispose

        /// <summary>
        /// Обеспечивает вызов protected Dispose(true) перед уничтожением объекта
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void _disposeUnManResource() { }

        internal unsafe McCallback* m_pCallback;

	}	//  class McNetCallBack 
}
