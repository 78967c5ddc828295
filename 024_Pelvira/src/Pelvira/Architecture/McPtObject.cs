/*
 * Wraps a native architecture object and the base wall built on it. Each level caches its own
 * typed native pointer, which GetImpObj gets lazily through a short-lived handle; mcs_reset clears
 * that cache and then passes the reset up the class chain. The base wall also exposes the ids of
 * the objects set into it, through a collection that reads and writes the native "SubObjects"
 * value. The handle classes give the typed pointer by implicit conversion and end in Release when
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Renlelia.Types.Generics;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;

namespace Pelvira.Architecture
{
    public partial class McPtObject : McCdEntity
    {
        /// <summary>
        /// Null until the first GetImpObj call; being non-serialized, a deserialized wrapper starts
        /// at null and GetImpObj rebuilds it.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcPTObject* m_pClass;

        /// <summary>
        /// Lazy typed-pointer cache. The temporary handle is always disposed, and mcs_reset clears
        /// the cache.
        /// </summary>
        internal unsafe IMcPTObject* GetImpObj()
        {
            PtObjectHandle handle;
            if (m_pClass == null)
            {
                handle = new PtObjectHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    // The cast uses the handle's implicit operator, which returns its Handle
                    // field; the pointer is kept after the handle is disposed below.
                    m_pClass = (IMcPTObject*)handle;
                    assigned = true;
                }
                finally
                {
                    // assigned stays false only when the cast threw; the handle is disposed here
                    // and the exception leaves the method, so the dispose after the finally is not
                    // reached.
                    if (!assigned)
                    {
                        ((IDisposable)handle).Dispose();
                    }
                }
                ((IDisposable)handle).Dispose();
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            // Clearing first makes the next GetImpObj build a fresh pointer from GetIntPtr; the
            // base reset then clears the base level's own cache.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class PtObjectHandle : IDisposable
{
    public unsafe IMcPTObject* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTObject*(PtObjectHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both branches end in Release: with disposing false it is called directly, otherwise
        // through _Dispose.
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.Architecture
{
    public partial class McPTBaseWall : McPtObject
    {
        /// <summary>
        /// This field hides the base class's m_pClass. Each level keeps and resets its own cached
        /// pointer, and this reset calls the base reset too.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcPTBaseWall* m_pClass;

        /// <summary>
        /// Null until SubObjects is first read.
        /// </summary>
        internal Pelvira.Architecture.McPTBaseWall.WallSubObjectsCollection m_pCollection;

        public Pelvira.Architecture.McPTBaseWall.WallSubObjectsCollection SubObjects
        {
            get
            {
                // The collection is created once per wrapper on first access and then reused.
                if (m_pCollection == null)
                {
                    m_pCollection = new Pelvira.Architecture.McPTBaseWall.WallSubObjectsCollection(this);
                }
                return m_pCollection;
            }
        }

        /// <summary>
        /// Lazy typed-pointer cache. The temporary handle is always disposed, and mcs_reset clears
        /// the cache.
        /// </summary>
        internal unsafe IMcPTBaseWall* GetImpObj()
        {
            PtBaseWallHandle handle;
            if (m_pClass == null)
            {
                handle = new PtBaseWallHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    // Same pattern as the object level; this pointer is cached separately from the
                    // hidden base field.
                    m_pClass = (IMcPTBaseWall*)handle;
                    assigned = true;
                }
                finally
                {
                    if (!assigned)
                    {
                        ((IDisposable)handle).Dispose();
                    }
                }
                ((IDisposable)handle).Dispose();
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        public class WallSubObjectsCollection : CustomICollection<McObjectId>
        {
            internal Pelvira.Architecture.McPTBaseWall m_owner;

            /// <summary>
            /// Keeps a back-reference to the wall, so the collection works on that wall's
            /// sub-objects.
            /// </summary>
            internal WallSubObjectsCollection(Pelvira.Architecture.McPTBaseWall obj)
            {
                m_owner = obj;
            }

            // The ids of the objects set into the wall (windows, doors, modifiers), held by the
            // native wall.
            protected override List<McObjectId> getValues()
            {
                // When the native value is null, an empty list is stored back and returned, so
                // callers of getValues never get null.
                List<McObjectId> ids = m_owner.NativeGet<List<McObjectId>>("SubObjects", null);
                if (ids == null)
                {
                    ids = new List<McObjectId>();
                    m_owner.NativeSet("SubObjects", ids);
                }
                return ids;
            }

            public override void Add(McObjectId item)
            {
                // Duplicates are skipped: an id that Contains already reports is not added a
                // second time.
                if (!Contains(item))
                    getValues().Add(item);
            }

            public override void Clear()
            {
                getValues().Clear();
            }

            public override bool Remove(McObjectId item)
            {
                // Returns false when the id is not in the list, as List.Remove does, and leaves
                // the list unchanged.
                return getValues().Remove(item);
            }
        }
    }
}

internal partial class PtBaseWallHandle : IDisposable
{
    public unsafe IMcPTBaseWall* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcPTBaseWall*(PtBaseWallHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // As in PtObjectHandle, either branch reaches Release.
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.Architecture
{
    public class TryModifyCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// Cancel starts as false, so modification proceeds unless a handler sets it.
        /// </summary>
        public TryModifyCancelEventArgs() :
                base(default(bool))
        {
        }
    }
}
