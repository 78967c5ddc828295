/*
 * Wraps a natively allocated Mcs2dConstraintInfo block. The constructor gets raw memory from
 * Module1.@new and runs uin on it, and FinalizeImpl hands the block to ReleaseConstraintInfo from
 * either Dispose or the finalizer. The constraint type is read and written as the first int of
 * that block. The first, second and third object slots are reached through lazily created
 * ConstraintObjectInfo views that share the same pointer with indexes 0, 1 and 2. SetInfo
 * overloads chain from the most specific form down to the two-argument form, each adding one more
 * field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Pelvira.DatabaseServices.Constraints2d;

namespace Pelvira.DatabaseServices.Constraints2d
{
    public sealed partial class ConstraintInfo : IDisposable
    {
        #region Variables
        /// <summary>
        /// Owned native block; FinalizeImpl sets it to null after release, so ReleaseConstraintInfo
        /// runs at most once even when both Dispose and the finalizer reach FinalizeImpl.
        /// </summary>
        private unsafe Mcs2dConstraintInfo* _pNativeCI;
        /// <summary>
        /// Cached views, created on first access and reused; each stores its own copy of the raw
        /// pointer rather than a reference back to this object.
        /// </summary>
        private ConstraintObjectInfo _firstObject;
        private ConstraintObjectInfo _secondObject;
        private ConstraintObjectInfo _thirdObject;
        #endregion Variables

        #region Constructor, finalizer, dispose
        public unsafe ConstraintInfo()
        {
            // The raw allocation comes first; uin then runs on that memory, and its result, not
            // the raw address, becomes the stored pointer.
            Mcs2dConstraintInfo* invokeRetVal = (Mcs2dConstraintInfo*)global::Module1.@new(0x220);
            Mcs2dConstraintInfo* nativeCI = null;
            bool constructed = false;
            // If uin throws, constructed stays false and the finally frees the raw allocation; on
            // success the block belongs to _pNativeCI and is freed only through FinalizeImpl.
            try
            {
                // A null allocation leaves nativeCI null, so the instance ends up with no native
                // block and FinalizeImpl later skips the release.
                nativeCI = (invokeRetVal != null) ? global::Module1.uin(invokeRetVal) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    global::Module1.delete((void*)invokeRetVal);
            }
            _pNativeCI = nativeCI;
        }

        private unsafe void FinalizeImpl()
        {
            Mcs2dConstraintInfo* pNativeCI = this._pNativeCI;
            // Skipping a null pointer makes repeated calls harmless: the second call finds the
            // field already cleared.
            if (pNativeCI != null)
            {
                global::Module1.ReleaseConstraintInfo(pNativeCI, 1u);
                this._pNativeCI = null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        ~ConstraintInfo()
        {
            this.FinalizeImpl();
        }

        internal unsafe Mcs2dConstraintInfo* GetNativeConstraintInfo()
        {
            return this._pNativeCI;
        }

        public unsafe void SetNull()
        {
            global::Module1.uim(this._pNativeCI);
        }

        /// <summary>
        /// Each overload calls the next shorter one and then sets one more field, so this form
        /// sets, in order, Type, FirstObject.ObjectId, SecondObject.ObjectId,
        /// FirstObject.PointRefOnObject and SecondObject.PointRefOnObject.
        /// </summary>
        public void SetInfo(ConstraintType constraintType, McObjectId firstObjectId, McObjectId secondObjectId, Pelvira.Geometry.Point3d firstObjectPoint, Pelvira.Geometry.Point3d secondObjectPoint)
        {
            this.SetInfo(constraintType, firstObjectId, secondObjectId, firstObjectPoint);
            this.SecondObject.PointRefOnObject = secondObjectPoint;
        }

        public void SetInfo(ConstraintType constraintType, McObjectId firstObjectId, McObjectId secondObjectId, Pelvira.Geometry.Point3d firstObjectPoint)
        {
            this.SetInfo(constraintType, firstObjectId, secondObjectId);
            this.FirstObject.PointRefOnObject = firstObjectPoint;
        }

        public void SetInfo(ConstraintType constraintType, McObjectId firstObjectId, McObjectId secondObjectId)
        {
            this.SetInfo(constraintType, firstObjectId);
            this.SecondObject.ObjectId = secondObjectId;
        }

        /// <summary>
        /// Single-object form: only Type and the first slot's id and point are written, and the
        /// second slot keeps whatever the native block already held.
        /// </summary>
        public void SetInfo(ConstraintType constraintType, McObjectId objectId, Pelvira.Geometry.Point3d objectPoint)
        {
            this.SetInfo(constraintType, objectId);
            this.FirstObject.PointRefOnObject = objectPoint;
        }

        public void SetInfo(ConstraintType constraintType, McObjectId objectId)
        {
            this.Type = constraintType;
            this.FirstObject.ObjectId = objectId;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        public unsafe ConstraintType Type
        {
            get
            {
                // The constraint type lives as an int at offset zero of the native block; the cast
                // back does not check that the stored number is a defined ConstraintType member.
                return (ConstraintType)(*((int*)this._pNativeCI));
            }

            set
            {
                *((int*)this._pNativeCI) = (int)value;
            }
        }

        public unsafe IConstraintObjectInfo FirstObject
        {
            get
            {
                if (this._firstObject == null)
                {
                    // The view gets the same native pointer plus slot index 0; SecondObject and
                    // ThirdObject use 1 and 2.
                    this._firstObject = new ConstraintObjectInfo(this._pNativeCI, 0);
                }
                return this._firstObject;
            }
        }

        public unsafe IConstraintObjectInfo SecondObject
        {
            get
            {
                if (this._secondObject == null)
                {
                    this._secondObject = new ConstraintObjectInfo(this._pNativeCI, 1);
                }
                return this._secondObject;
            }
        }

        public unsafe IConstraintObjectInfo ThirdObject
        {
            get
            {
                if (this._thirdObject == null)
                {
                    this._thirdObject = new ConstraintObjectInfo(this._pNativeCI, 2);
                }
                return this._thirdObject;
            }
        }

        public unsafe bool IsGeometrical
        {
            get
            {
                // Delegates to uil on the native block and returns its result directly;
                // IsDimensional does the same through uik.
                return global::Module1.uil(this._pNativeCI);
            }
        }

        public unsafe bool IsDimensional
        {
            get
            {
                return global::Module1.uik(this._pNativeCI);
            }
        }

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored: both paths just release the native block through
            // FinalizeImpl.
            this.FinalizeImpl();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Once released explicitly, finalization is suppressed; FinalizeImpl would find a null
            // pointer anyway.
            System.GC.SuppressFinalize(this);
        }
        #endregion Constructor, finalizer, dispose

        #region Internal classes
        private sealed partial class ConstraintObjectInfo : IConstraintObjectInfo
        {
            #region Variables
            /// <summary>
            /// Shared with the owning ConstraintInfo, which is the object that releases the block.
            /// </summary>
            private unsafe Mcs2dConstraintInfo* _pNativeCI;
            /// <summary>
            /// Which of the three object slots, 0, 1 or 2, this view addresses.
            /// </summary>
            private int _objectIndex;
            #endregion Variables

            #region Constructor, finalizer, dispose
            public unsafe ConstraintObjectInfo(Mcs2dConstraintInfo * pNativeCI, int objectIndex)
            {
                _pNativeCI = pNativeCI;
                _objectIndex = objectIndex;
            }
            #endregion Constructor, finalizer, dispose
        }
        #endregion Internal classes
    }
}
