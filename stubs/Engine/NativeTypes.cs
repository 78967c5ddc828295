// Stand-in for the native engine's opaque types and memory calls that the core's decompiled code
// names; compiled into the core, where the native code was.
using System.Runtime.InteropServices;

/// <summary>Native tab manager (opaque).</summary>
internal struct IMcTabManager { }

/// <summary>Native colour theme (opaque).</summary>
internal struct IMcTheme { }

/// <summary>Native sheet-adapter list of the tab manager (24 bytes).</summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct NativeRecord25 { }

internal partial class Module1
{
    /// <summary>Native operator new.</summary>
    internal static unsafe void* typ(ulong size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    /// <summary>Native operator delete.</summary>
    internal static unsafe void tyq(void* p)
    {
        Marshal.FreeHGlobal((System.IntPtr)p);
    }

    /// <summary>Native constructor of the sheet-adapter list: an empty list.</summary>
    internal static unsafe NativeRecord25* uah(NativeRecord25* p)
    {
        *p = default(NativeRecord25);
        return p;
    }
}
