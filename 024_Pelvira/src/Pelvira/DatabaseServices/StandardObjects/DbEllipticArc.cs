/*
 * Wraps an elliptic-arc geometry object of the document database for managed code. The class
 * caches its native interface pointer on first use, reports its class ID, and exposes its geometry
 * as an EllipArc3d, which an implicit conversion also turns into a new object. EllipticArcHandle
 * lends the native pointer to GetImpObj for the span of a using block.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices.StandardObjects
{

    /// <summary> Geometry object of elliptical arc</summary>
    public unsafe partial class DbEllipticArc : DbGeometry
    {
	[NonSerialized]
	internal IMcEllipticArc* m_pClass;

	internal IMcEllipticArc* GetImpObj()
	{
		// The pointer is looked up once and kept; mcs_reset clears it so the next call looks it up
		// again.
		if( m_pClass == null )
		{
		    using (var ip = new EllipticArcHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

	/// <summary>
	/// Hides the base TypeID; ClassID returns this value.
	/// </summary>
	public static new readonly Guid TypeID = StdObjectClassIds.EllipticArc;

	/// <summary>A new elliptic arc, not yet in a document.</summary>
	public DbEllipticArc() : base((IMcEntity*)null)
	{
	}

	public override Guid ClassID
	{
		get { return TypeID; }
	}

	/// <summary>The elliptic arc.</summary>
	public EllipArc3d EllipArc
	{
		// Null both when there is no geometry and when its curve is not an EllipArc3d.
		get { return Geometry == null ? null : Geometry.AsCurve() as EllipArc3d; }
		set { Geometry = value; }
	}

	/// <summary> Implicit conversion from elliptic arc</summary>
	public static implicit operator DbEllipticArc( EllipArc3d obj)
	{
	    var IDbObj = new DbEllipticArc();
		IDbObj.EllipArc = obj;
		return IDbObj;
	}

    }
}

internal unsafe partial class EllipticArcHandle : IDisposable
{
    public IMcEllipticArc* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcEllipticArc*(EllipticArcHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
            OnDispose();
        else
            OnFinalize();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
