/*
 * Enumerates an entity's overlay contours as Polyline3d items. The list keeps only the owner and a
 * contour type code. Every GetEnumerator call creates a separate enumerator that walks a native
 * geometry array by index and releases that array when disposed.
 */
using System;
using System.Collections.Generic;

namespace Pelvira.DatabaseServices
{
    public partial class OverlayContoursList : IDisposable, IEnumerable<Pelvira.Geometry.Polyline3d>
    {
        internal McEntity entity;
        /// <summary>
        /// Contour type code given by the creating property, such as 1, 25 or 30 from McCdEntity.
        /// </summary>
        internal int m_iContType;

        internal OverlayContoursList(McEntity owner, int iContType)
        {
            entity = owner;
            m_iContType = iContType;
        }
        internal partial class OverlayContoursListEnumerator : IEnumerator<Pelvira.Geometry.Polyline3d>
        {
            public unsafe mcsGeomEntArray* m_pArray;
            internal OverlayContoursList owner;
            /// <summary>
            /// Starts before the first item, so MoveNext must be called once before the first
            /// element is read.
            /// </summary>
            internal int position = -1;

            #region IEnumerator Members

            public virtual bool MoveNext()
            {
                unsafe
                {
                    position++;
                    // Advances, then tests: for an array of 3 items, positions 0, 1 and 2 return
                    // true and position 3 returns false.
                    return position < Module1.GetGeomEntCount((NativeRecord59*)m_pArray) ? true : false;
                }
            }

            public virtual void Reset()
            {
                position = -1;
            }

            #region IEnumerator<T> Members

            private void DisposeManaged()
            {
                ReleaseUnmanaged();
                GC.SuppressFinalize(this);
            }

            private unsafe void ReleaseUnmanaged()
            {
                // The null check here and the reset to null below make a second release do
                // nothing.
                if (m_pArray != null) Module1.ReleaseGeomEntArray(m_pArray, 1u);
                m_pArray = (mcsGeomEntArray*)0;
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    DisposeManaged();
                }
                else
                {
                    ReleaseUnmanaged();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            #endregion

        }

        #region IEnumerable Members

        public virtual unsafe IEnumerator<Pelvira.Geometry.Polyline3d> GetEnumerator()
        {
            return new OverlayContoursListEnumerator(this);
        }
        public virtual System.Collections.IEnumerator GetEnumerator2()
        {
            return new OverlayContoursListEnumerator(this);
        }

        /// <summary>
        /// Non-generic enumeration goes through GetEnumerator2, which also creates a new
        /// enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.GetEnumerator2(); }

        #endregion

        /// <summary>
        /// Empty because the list itself holds no native data; each enumerator owns its array and
        /// must be disposed, which foreach does.
        /// </summary>
        private void ReleaseUnmanaged()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                ReleaseUnmanaged();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
