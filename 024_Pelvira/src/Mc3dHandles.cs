internal partial class FilletFeatureHandle : System.IDisposable {
    /// <summary>
    /// Raw pointer to the kernel interface this handle wraps; nothing in this class checks it for
    /// null.
    /// </summary>
    public unsafe IMc3dFilletFeature* FilletFeaturePointer;

    /// <summary>
    /// Destroy only forwards to Release, so both branches of Dispose end in the same call.
    /// </summary>
    private void Destroy() {
        Release();
    }

    /// <summary>
    /// Lets a handle be assigned straight to an interface pointer. The GetImpObj methods copy the
    /// pointer out this way inside a using block, before the handle's Dispose runs. A null handle
    /// throws NullReferenceException here.
    /// </summary>
    public static unsafe implicit operator IMc3dFilletFeature*(FilletFeatureHandle n) {
        return n.FilletFeaturePointer;
    }

    /// <summary>
    /// Standard dispose pattern: Dispose() passes true, and the other branch serves a false call;
    /// the flag is marshaled as a one-byte boolean.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        // Suppresses finalization after the explicit dispose, so the cleanup path is not entered a
        // second time by the runtime.
        System.GC.SuppressFinalize(this);
    }
}
internal partial class ThreadFeatureHandle : System.IDisposable {
    /// <summary>
    /// Same wrapper shape as the fillet handle, holding a thread-feature interface pointer.
    /// </summary>
    public unsafe IMc3dThreadFeature* ThreadFeaturePointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// ThreadFeature.GetImpObj stores this value in its m_pClass field, then leaves the using
    /// block, which disposes the handle.
    /// </summary>
    public static unsafe implicit operator IMc3dThreadFeature*(ThreadFeatureHandle n) {
        return n.ThreadFeaturePointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        // Either flag value leads to Release, directly or through Destroy.
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        // Called only after Dispose(true) has returned.
        System.GC.SuppressFinalize(this);
    }
}
internal partial class BooleanFeatureHandle : System.IDisposable {
    /// <summary>
    /// Pointer read by BooleanFeature.GetImpObj through the conversion below.
    /// </summary>
    public unsafe IMc3dBooleanFeature* BooleanFeaturePointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// Returns the field unchanged; BooleanFeature caches the result until mcs_reset sets its copy
    /// back to null.
    /// </summary>
    public static unsafe implicit operator IMc3dBooleanFeature*(BooleanFeatureHandle n) {
        return n.BooleanFeaturePointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        // Destroy and Release are interchangeable here, since Destroy only calls Release.
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class Mc3dConstraintHandle : System.IDisposable {
    /// <summary>
    /// Wrapped pointer for Mc3dConstraint, filled from the object's IUnknown pointer.
    /// </summary>
    public unsafe IMc3dConstraint* Mc3dConstraintPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// Mc3dConstraint.GetImpObj builds this handle only while its cached pointer is null.
    /// </summary>
    public static unsafe implicit operator IMc3dConstraint*(Mc3dConstraintHandle n) {
        return n.Mc3dConstraintPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class Mc3dSolidHandle : System.IDisposable {
    /// <summary>
    /// Used by Mc3dSolid; Mc3dAlienSolid derives from it but wraps its pointer with its own handle
    /// type below.
    /// </summary>
    public unsafe IMc3dSolid* Mc3dSolidPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// The result becomes Mc3dSolid.m_pClass, which mcs_reset clears before calling the base reset.
    /// </summary>
    public static unsafe implicit operator IMc3dSolid*(Mc3dSolidHandle n) {
        return n.Mc3dSolidPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class Mc3dAlienSolidHandle : System.IDisposable {
    /// <summary>
    /// Pointer for the imported-solid interface, kept apart from the Mc3dSolid pointer.
    /// </summary>
    public unsafe IMc3dAlienSolid* Mc3dAlienSolidPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// Converted once per cleared cache in Mc3dAlienSolid.GetImpObj.
    /// </summary>
    public static unsafe implicit operator IMc3dAlienSolid*(Mc3dAlienSolidHandle n) {
        return n.Mc3dAlienSolidPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class SectionHandle : System.IDisposable {
    /// <summary>
    /// Section interface pointer, cached by Section.GetImpObj through this handle.
    /// </summary>
    public unsafe IMc3dSection* SectionPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// Copied out before the using block in Section.GetImpObj disposes the handle.
    /// </summary>
    public static unsafe implicit operator IMc3dSection*(SectionHandle n) {
        return n.SectionPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class DrawingViewHandle : System.IDisposable {
    /// <summary>
    /// Drawing-view interface pointer obtained through the IUnknown pointer of a DrawingView.
    /// </summary>
    public unsafe IMc3dDrawingView* DrawingViewPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// DrawingView.GetImpObj reads the pointer here, then lets the handle be disposed.
    /// </summary>
    public static unsafe implicit operator IMc3dDrawingView*(DrawingViewHandle n) {
        return n.DrawingViewPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class DocHistoryHandle : System.IDisposable {
    /// <summary>
    /// History interface pointer used by DocHistory.GetImpObj.
    /// </summary>
    public unsafe IMc3dDocHistory* DocHistoryPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// Conversion used once per cleared cache in DocHistory.GetImpObj.
    /// </summary>
    public static unsafe implicit operator IMc3dDocHistory*(DocHistoryHandle n) {
        return n.DocHistoryPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
internal partial class NetFeatureEntityHandle : System.IDisposable {
    /// <summary>
    /// Interface pointer for custom features, used by McCustom3dFeature.GetImpObj.
    /// </summary>
    public unsafe IMcNet3dFeatureEntity* NetFeatureEntityPointer;

    private void Destroy() {
        Release();
    }

    /// <summary>
    /// The pointer is read here, and after that the handle is disposed at the end of its using
    /// block.
    /// </summary>
    public static unsafe implicit operator IMcNet3dFeatureEntity*(NetFeatureEntityHandle n) {
        return n.NetFeatureEntityPointer;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            Destroy();
        }
        else {
            Release();
        }
    }

    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
