/*
 * Gives an entity access to its native counterpart and to three views of its overlay contours.
 * McCdEntity fetches its native interface pointer on first use, caches it, and drops it on reset.
 * Each contour property returns a fresh OverlayContoursList tagged with a fixed type code.
 * CdEntityPtr is the short-lived wrapper the pointer is read through.
 */
using System;
using System.Collections.Generic;

namespace Pelvira.DatabaseServices
{
    [Serializable]
    public partial class McCdEntity : McEntity, IMcOverlay
    {
        #region Import object (OOP Invoke Mode)

        /// <summary>
        /// Not serialized; null means GetImpObj has to fetch the pointer again.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcCdEntity* m_pClass = null;

        internal unsafe IMcCdEntity* GetImpObj()
        {
            unsafe
            {
                if (m_pClass == null)
                {
                    using (CdEntityPtr handle = new CdEntityPtr((global::IUnknown*)GetIntPtr()))
                    {
                        // The pointer is read through the implicit conversion before the using
                        // block disposes the wrapper, which calls Release.
                        m_pClass = (IMcCdEntity*)handle;
                    }
                }
                return m_pClass;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(bool bCallFromDispose)
        {
            // Cleared before the base reset so later calls fetch a fresh pointer rather than reuse
            // this one.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion

        /// <summary>
        /// List of contours (faces) of single-part of 3D model that is covered (done) by entity.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual OverlayContoursList Contours
        {
            get
            {
                // A new list is built on every read; 1 is stored as its contour type, just as 25
                // and 30 are for the two properties below.
                return new OverlayContoursList(this, 1);
            }
        }

        /// <summary>
        /// List of all self contours (additional contours and edges) of 3D model.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual OverlayContoursList SelfContours
        {
            get
            {
                return new OverlayContoursList(this, 25);
            }
        }

        /// <summary>
        /// List of self contours of 3D model created outside entity (excluding edges).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual OverlayContoursList SelfOutsideContours
        {
            get
            {
                return new OverlayContoursList(this, 30);
            }
        }
    }
}

internal partial class CdEntityPtr : IDisposable
{
    public unsafe IMcCdEntity* Handle;

    private void Destroy()
    {
        Release();
    }

    public static unsafe implicit operator IMcCdEntity*(CdEntityPtr ptr)
    {
        return ptr.Handle;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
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
        GC.SuppressFinalize(this);
    }
}
