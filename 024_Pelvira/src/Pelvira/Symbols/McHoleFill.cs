/*
 * Models a hole mark entity whose center, radius, center mark and texts are stored on the native
 * entity by key through NativeGet and NativeSet, each with a default when unset. A typed native
 * interface pointer is fetched lazily in GetImpObj and cached in m_pClass. mcs_reset clears it, so
 * the pointer is fetched again after the entity resets. HoleFillHandle holds that pointer during
 * the fetch and calls Release when disposed.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    public class McHoleFill : McEntity
    {
        /// <summary>
        /// Kept out of serialization; null until GetImpObj first runs, and again after mcs_reset.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcEntityHoleFill* m_pClass;

        /// <summary>
        /// CenterMark falls back to None (0) when the entity holds no value.
        /// </summary>
        public enum CenterMarkName
        {
            Dot = 1,
            Cross = 3,
            DotBlank = 2,
            None = 0
        }

        internal unsafe McHoleFill(IMcEntityHoleFill* p) : base((IMcEntity*)p)
        {
        }

        /// <summary>A new hole fill (the mark of a hole): not yet in a document.</summary>
        public unsafe McHoleFill() : this((IMcEntityHoleFill*)null)
        {
            // The base receives a null native pointer, so the new entity is set up by InitHoleFill
            // after construction.
            Module1.InitHoleFill(this);
        }

        /// <summary>The center of the hole.</summary>
        public Point3d Center
        {
            get { return NativeGet("Center", Point3d.Origin); }
            set { NativeSet("Center", value); }
        }

        /// <summary>The radius of the hole.</summary>
        public double Radius
        {
            get { return NativeGet("Radius", 0.0); }
            set { NativeSet("Radius", value); }
        }

        /// <summary>The mark of the center.</summary>
        public CenterMarkName CenterMark
        {
            get { return NativeGet("CenterMark", CenterMarkName.None); }
            set { NativeSet("CenterMark", value); }
        }

        /// <summary>The number of the hole.</summary>
        public string Number
        {
            get { return NativeGet("Number", ""); }
            set { NativeSet("Number", value); }
        }

        /// <summary>The description of the hole.</summary>
        public string Description
        {
            get { return NativeGet("Description", ""); }
            set { NativeSet("Description", value); }
        }

        /// <summary>The roughness of the hole's surface.</summary>
        public string Roughness
        {
            get { return NativeGet("Roughness", ""); }
            set { NativeSet("Roughness", value); }
        }

        /// <summary>The name of the standard of the hole.</summary>
        public string StandardName
        {
            get { return NativeGet("StandardName", ""); }
            set { NativeSet("StandardName", value); }
        }

        /// <summary>The growth of the radius by the thread (its pitch).</summary>
        public double ThreadRadiusInc
        {
            get { return NativeGet("ThreadRadiusInc", 0.0); }
            set { NativeSet("ThreadRadiusInc", value); }
        }

        internal unsafe IMcEntityHoleFill* GetImpObj()
        {
            HoleFillHandle handle;
            // Only the first call, or the first after mcs_reset, builds the pointer; later calls
            // return the cached one.
            if (m_pClass == null)
            {
                handle = new HoleFillHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    m_pClass = (IMcEntityHoleFill*)handle;
                    assigned = true;
                }
                finally
                {
                    // If the cast throws, the handle is disposed here before the exception leaves;
                    // on success it is disposed just after this block, while m_pClass keeps the
                    // pointer value.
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
            // Clears the cached pointer before the base reset, so the next GetImpObj fetches it
            // again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class HoleFillHandle : IDisposable
{
    public unsafe IMcEntityHoleFill* Handle;

    private void _Dispose()
    {
        Release();
    }

    /// <summary>
    /// Lets a handle stand wherever a native pointer is needed; the cast in GetImpObj goes through
    /// this operator.
    /// </summary>
    public static unsafe implicit operator IMcEntityHoleFill*(HoleFillHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both paths end in Release: directly when not disposing, and through _Dispose when
        // disposing.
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
