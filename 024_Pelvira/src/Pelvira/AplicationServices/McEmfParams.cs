using System;
using System.Runtime.ExceptionServices;
using Pelvira.Symbols;

namespace Pelvira.AplicationServices
{
    /// <summary>
    /// Класс McEmfParams предназначен для доступа к параметрам команды "Вывод текста EMF" (для вывода условных обозначений элементов)
    /// </summary>
    public partial class McEmfParams : IDisposable
    {
        internal unsafe mcsEmfParams* m_pUmObj;
        internal unsafe mcsEmfParams* op_Implicit(mcsEmfParams* a)
        {
            // This copies from m_pUmObj into the caller's struct and returns that struct, not this
            // object's own buffer.
            Module1.smc2cs_strcopy(a, m_pUmObj);
            return a;
        }

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public unsafe McEmfParams()
        {
            // Native memory is allocated here and freed only by Release, so the object must be
            // disposed.
            mcsEmfParams* pUmPars = (mcsEmfParams*)Module1.@new((ulong)sizeof(mcsEmfParams));
            try
            {
                // When the allocation returns null, m_pUmObj stays null, and any later property
                // access dereferences null.
                if (pUmPars != null)
                {
                    m_pUmObj = Module1.smc2cs_strcopy(pUmPars);
                }
                else
                {
                    m_pUmObj = null;
                }
            }
            catch
            {
                // The buffer is freed on failure so that it does not leak, and the exception is
                // then rethrown.
                Module1.delete(pUmPars);
                throw;
            }
        }

        internal unsafe McEmfParams(mcsEmfParams* extPars)
        {
            mcsEmfParams* pUmPars = (mcsEmfParams*)Module1.@new((ulong)sizeof(mcsEmfParams));
            try
            {
                if (pUmPars != null)
                {
                    m_pUmObj = Module1.smc2cs_strcopy(pUmPars);
                }
                else
                {
                    m_pUmObj = null;
                }
            }
            catch
            {
                Module1.delete(pUmPars);
                throw;
            }
            // The external struct is copied in after the buffer is set up, so this object owns its
            // own copy and never keeps extPars.
            Module1.smc_copy_struct(m_pUmObj, extPars);
        }

        #region Public Properties

        /// <summary>
        /// Задает цвет текста Multitext.
        /// </summary>
        /// <remarks>
        /// <para>Использование параметра возможно только для Multitext/AlignedText. Для SingleLineText метод игнорируется.</para>
        /// </remarks>
        public unsafe bool UseColor
        {
            // This reads and writes the native struct directly, so it fails after Dispose or when
            // the allocation failed.
            get
            {
                return (*m_pUmObj).bUseColor;
            }
            set
            {
                (*m_pUmObj).bUseColor = value;
            }
        }

        #endregion

        #region Dispose

        private void Destroy()
        {
            Release();
        }

        private unsafe void Release()
        {
            // The native buffer is freed here. The pointer is set to null afterwards, so properties
            // must not be used after Dispose.
            Module1.delete(m_pUmObj);
            m_pUmObj = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool bUmDispose)
        {
            if (bUmDispose)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after Dispose keeps the buffer from being deleted a second
            // time.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
