/*
 * Wraps two native roughness signs, an older surface one and a newer one, as McCdEntity
 * subclasses. Their properties are read and written by name through NativeGet and NativeSet, and
 * each getter passes its own fallback value. Each class also caches a typed native pointer in
 * m_pClass. GetImpObj builds that pointer once from GetIntPtr through a short-lived handle object,
 * and mcs_reset clears it so the next GetImpObj call builds it again. The two handle classes hold
 * the pointer, convert to it implicitly, and route both disposal paths to Release.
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
    /// <summary>
    /// This is the older form of the roughness sign. It has DirectionType, ProcessingMethod and
    /// BaseLength where McRoughness below has ThirdParam, Method, Allowance and Arrow.
    /// </summary>
    public class McOldRoughness : McCdEntity
    {
        /// <summary>
        /// GetImpObj fills this cached pointer. It is null until the first call and again after
        /// mcs_reset, and it is kept out of serialized state, so a deserialized sign rebuilds it on
        /// demand.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcEntitySurf* m_pClass;

        internal McGeomParam geoPar;

        /// <summary>
        /// The values are given explicitly; Null (0) is the fallback that the DirectionType getter
        /// passes.
        /// </summary>
        public enum EDirectionType
        {
            Custom = 6,
            Circular = 5,
            Radial = 4,
            Crossing = 3,
            Perpendicular = 2,
            Null = 0,
            Parallel = 1
        }

        /// <summary>
        /// Wraps an existing native surface entity; the parameterless constructor below passes null
        /// for a sign with no native object yet.
        /// </summary>
        internal unsafe McOldRoughness(IMcEntitySurf* p)
            : base((IMcCdEntity*)p)
        {
        }

        /// <summary>A new roughness sign: not yet in a document.</summary>
        public unsafe McOldRoughness() : this((IMcEntitySurf*)null)
        {
        }

        /// <summary>The point the sign stands at, where the leader's branches end.</summary>
        public Point3d Origin
        {
            get { return NativeGet("Origin", Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The angle of the sign.</summary>
        public double Angle
        {
            get { return NativeGet("Angle", 0.0); }
            set { NativeSet("Angle", value); }
        }

        /// <summary>The first parameter of the roughness.</summary>
        public string FirstParam
        {
            get { return NativeGet("FirstParam", ""); }
            set { NativeSet("FirstParam", value); }
        }

        /// <summary>The second parameter of the roughness.</summary>
        public string SecondParam
        {
            get { return NativeGet("SecondParam", ""); }
            set { NativeSet("SecondParam", value); }
        }

        /// <summary>The type of the sign.</summary>
        public int Type
        {
            get { return NativeGet("Type", 0); }
            set { NativeSet("Type", value); }
        }

        /// <summary>The length of the shelf.</summary>
        public double RackLen
        {
            get { return NativeGet("RackLen", 0.0); }
            set { NativeSet("RackLen", value); }
        }

        /// <summary>The method of processing.</summary>
        public string ProcessingMethod
        {
            get { return NativeGet("ProcessingMethod", ""); }
            set { NativeSet("ProcessingMethod", value); }
        }

        /// <summary>The base length.</summary>
        public string BaseLength
        {
            get { return NativeGet("BaseLength", ""); }
            set { NativeSet("BaseLength", value); }
        }

        /// <summary>The position of the sign on the shelf.</summary>
        public double SurfPos
        {
            get { return NativeGet("SurfPos", 0.0); }
            set { NativeSet("SurfPos", value); }
        }

        /// <summary>The direction of the surface's irregularities.</summary>
        public EDirectionType DirectionType
        {
            get { return NativeGet("DirectionType", EDirectionType.Null); }
            set { NativeSet("DirectionType", value); }
        }

        /// <summary>The leader of the sign.</summary>
        public unsafe McBaseLeader Leader
        {
            // Each read builds a new McBaseLeader around what Module1.GetLeader returns, so two
            // reads give two distinct wrapper objects.
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }

        /// <summary>
        /// On the first call it makes a handle from this entity's IUnknown pointer, takes its
        /// Handle through the implicit conversion and disposes the handle at once. Later calls
        /// return the cached pointer without making a handle.
        /// </summary>
        internal unsafe IMcEntitySurf* GetImpObj()
        {
            EntitySurfHandle handle;
            if (m_pClass == null)
            {
                handle = new EntitySurfHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    // The implicit operator reads handle.Handle, and assigned becomes true only
                    // after that conversion succeeds.
                    m_pClass = (IMcEntitySurf*)handle;
                    assigned = true;
                }
                finally
                {
                    // The handle is disposed exactly once on each path. If the conversion throws,
                    // this block disposes it and the exception leaves before the Dispose line
                    // below. If the conversion succeeds, this block does nothing and the line
                    // below disposes it.
                    if (!assigned)
                    {
                        ((IDisposable)handle).Dispose();
                    }
                }
                ((IDisposable)handle).Dispose();
            }
            return m_pClass;
        }

        /// <summary>
        /// Hidden from editors. Without clearing the cache first, GetImpObj would keep returning
        /// the pointer it cached before the reset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset([MarshalAs(UnmanagedType.U1)] bool bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class EntitySurfHandle : IDisposable
{
    /// <summary>
    /// This is the native pointer the handle carries, and the implicit operator below returns it as
    /// it is.
    /// </summary>
    public unsafe IMcEntitySurf* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcEntitySurf*(EntitySurfHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Both branches end in Release: disposing false calls it directly, and disposing true
        // reaches it through _Dispose.
        if (!disposing)
        {
            Release();
            return;
        }
        _Dispose();
    }

    /// <summary>
    /// Runs the disposing path, then tells the garbage collector not to finalize this handle.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Pelvira.Symbols
{
    /// <summary>
    /// This is the current roughness sign. Its native access and pointer cache follow
    /// McOldRoughness, with RoughnessHandle in place of EntitySurfHandle.
    /// </summary>
    public class McRoughness : McCdEntity
    {
        [NonSerialized]
        internal unsafe IMcEntityRoughness* m_pClass;

        internal McGeomParam geoPar;

        internal unsafe McRoughness(IMcEntityRoughness* p)
            : base((IMcCdEntity*)p)
        {
        }

        /// <summary>A new roughness sign: not yet in a document.</summary>
        public unsafe McRoughness() : this((IMcEntityRoughness*)null)
        {
        }

        /// <summary>The point the sign stands at, where the leader's branches end.</summary>
        public Point3d Origin
        {
            get { return NativeGet("Origin", Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The angle of the sign.</summary>
        public double Angle
        {
            get { return NativeGet("Angle", 0.0); }
            set { NativeSet("Angle", value); }
        }

        /// <summary>The first parameter of the roughness.</summary>
        public string FirstParam
        {
            get { return NativeGet("FirstParam", ""); }
            set { NativeSet("FirstParam", value); }
        }

        /// <summary>The second parameter of the roughness.</summary>
        public string SecondParam
        {
            get { return NativeGet("SecondParam", ""); }
            set { NativeSet("SecondParam", value); }
        }

        /// <summary>The type of the sign.</summary>
        public int Type
        {
            get { return NativeGet("Type", 0); }
            set { NativeSet("Type", value); }
        }

        /// <summary>The length of the shelf.</summary>
        public double RackLen
        {
            get { return NativeGet("RackLen", 0.0); }
            set { NativeSet("RackLen", value); }
        }

        /// <summary>The third parameter of the roughness.</summary>
        public string ThirdParam
        {
            get { return NativeGet("ThirdParam", ""); }
            set { NativeSet("ThirdParam", value); }
        }

        /// <summary>The method of processing.</summary>
        public string Method
        {
            get { return NativeGet("Method", ""); }
            set { NativeSet("Method", value); }
        }

        /// <summary>The allowance.</summary>
        public string Allowance
        {
            get { return NativeGet("Allowance", ""); }
            set { NativeSet("Allowance", value); }
        }

        /// <summary>The position of the sign on the shelf.</summary>
        public double RougPos
        {
            get { return NativeGet("RougPos", 0.0); }
            set { NativeSet("RougPos", value); }
        }

        /// <summary>The arrow of the leader.</summary>
        public Arrows Arrow
        {
            // The fallback is Arrows.Arrow, unlike the Arrows.Dotsmall used by the note classes.
            get { return NativeGet("Arrow", Arrows.Arrow); }
            set { NativeSet("Arrow", value); }
        }

        /// <summary>The leader of the sign.</summary>
        public unsafe McBaseLeader Leader
        {
            get { return new McBaseLeader(Module1.GetLeader(this)); }
        }

        /// <summary>
        /// The first call converts a RoughnessHandle, disposes it once on either path and caches
        /// the pointer; later calls return the cache.
        /// </summary>
        internal unsafe IMcEntityRoughness* GetImpObj()
        {
            RoughnessHandle handle;
            if (m_pClass == null)
            {
                handle = new RoughnessHandle((IUnknown*)this.GetIntPtr());
                var assigned = default(bool);
                try
                {
                    m_pClass = (IMcEntityRoughness*)handle;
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
            // Cleared before the base reset, so the next GetImpObj rebuilds the pointer from
            // GetIntPtr.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }
    }
}

internal partial class RoughnessHandle : IDisposable
{
    public unsafe IMcEntityRoughness* Handle;

    private void _Dispose()
    {
        Release();
    }

    public static unsafe implicit operator IMcEntityRoughness*(RoughnessHandle a)
    {
        return a.Handle;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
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
