/*
 * Owns a native parameter block for raster-to-vector conversion. Each constructor allocates 56
 * bytes with Module1.@new and constructs the block in place, and two of them then pass it an
 * existing native block through AssignConvertorParams. RecLines reads and writes the block's first
 * byte, and Dispose releases the block once.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices.StdObjects;

namespace Pelvira.DatabaseServices.StandardObjects
{
    /// <summary> Parameters of raster to vector conversion </summary>
    public unsafe class R2VConvertorParams : System.IDisposable
    {
        internal McR2VConvertorParams* m_pUmObj;

        /// <summary> Construction with default parameters </summary>
        public R2VConvertorParams()
        {
            McR2VConvertorParams* pMem = (McR2VConvertorParams*)Module1.@new(56UL);
            // If construction throws, the raw memory is freed and the exception rethrown, so the
            // allocation does not leak; a null allocation leaves m_pUmObj null.
            try
            {
                m_pUmObj = pMem != null ? Module1.ConstructConvertorParams(pMem) : null;
            }
            catch
            {
                Module1.delete(pMem);
                throw;
            }
        }

        internal R2VConvertorParams(ref McR2VConvertorParams extObj)
        {
            McR2VConvertorParams* pMem = (McR2VConvertorParams*)Module1.@new(56UL);
            try
            {
                m_pUmObj = pMem != null ? Module1.ConstructConvertorParams(pMem) : null;
            }
            catch
            {
                Module1.delete(pMem);
                throw;
            }
            // fixed pins extObj so its address stays valid while it is passed to
            // AssignConvertorParams.
            fixed (McR2VConvertorParams* pExtObj = &extObj)
                Module1.AssignConvertorParams(m_pUmObj, pExtObj);
        }

        internal R2VConvertorParams(McR2VConvertorParams* pExtObj)
        {
            McR2VConvertorParams* pMem = (McR2VConvertorParams*)Module1.@new(56UL);
            try
            {
                m_pUmObj = pMem != null ? Module1.ConstructConvertorParams(pMem) : null;
            }
            catch
            {
                Module1.delete(pMem);
                throw;
            }
            // A null pointer keeps the default values.
            if (pExtObj != null)
                Module1.AssignConvertorParams(m_pUmObj, pExtObj);
        }

        private void OnDispose()
        {
            OnFinalize();
        }

        private void OnFinalize()
        {
            McR2VConvertorParams* pObj = m_pUmObj;
            if (pObj != null)
                Module1.ReleaseConvertorParams(pObj, 1u);
            // Nulling the pointer makes a second call do nothing.
            m_pUmObj = null;
        }

        /// <summary> Gets or sets whether lines are recognized </summary>
        public bool RecLines
        {
            // Any nonzero first byte reads as true; the setter writes a bool into that same byte.
            // Needs a live block: after Dispose m_pUmObj is null.
            get { return *(byte*)m_pUmObj != 0; }
            set { *(bool*)m_pUmObj = value; }
        }

        /// <summary> dispose of instance </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths release the block, since OnDispose only calls OnFinalize.
            if (disposing)
                OnDispose();
            else
                OnFinalize();
        }

        /// <summary> dispose of instance </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
