/*
 * Holds a raw native IMcGeometryBuilder pointer and releases it through ReleasePointer when
 * disposed. Both branches of Dispose(bool) end in that release. The implicit conversion returns
 * the stored pointer as it is.
 */
using System;

using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

partial class ComPointerWrapper : IDisposable
{
	
	/* Member of class public: */

    public unsafe IMcGeometryBuilder* nativePointer; 
	
	/* Member of class private: */

    private unsafe void DestroyManaged()
    {
        this.ReleasePointer();
    }

	/* Member of class public: */

    public static unsafe implicit operator IMcGeometryBuilder*(ComPointerWrapper wrapper)
    {
        return wrapper.nativePointer;
    }

	/* Member of class protected: */

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.DestroyManaged();
        }
        else
        {
            this.ReleasePointer();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);

        // The pointer is already released here, so the runtime is told not to finalize this
        // object.
        GC.SuppressFinalize(this);
    }
}
