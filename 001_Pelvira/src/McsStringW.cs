using global::System;
using global::System.Runtime;
using global::System.Runtime.InteropServices;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

[assembly: AssemblyVersion("1.0.*")]

#pragma warning disable 0169                // 'member' is never used

/// <summary>
/// Size = 4 gives the struct a fixed four bytes with no fields. This matches the 4-byte step
/// IfcItem uses to reach a property's category string after its name string.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
unsafe public struct McsStringW {
    /// <summary>
    /// SpecialName flags _Dtor to tools as a special-purpose method. The object is passed by
    /// pointer and forwarded unchanged to Module1.bda.
    /// </summary>
    [SpecialName]
    static public void _Dtor(McsStringW* pThis) {
        global::Module1.bda(pThis);
    }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
unsafe struct db {
    [SpecialName]
    static public void _Dtor(db* pThis) {
        global::Module1.anc(pThis);
    }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
unsafe struct dc {
    [SpecialName]
    static public void _Dtor(dc* pThis) {
        global::Module1.amy(pThis);
    }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
unsafe struct McsStringA {
    [SpecialName]
    static public void _Dtor(McsStringA* pThis) {
        global::Module1.bcn(pThis);
    }
}

#pragma warning restore 0169                // 'member' is never used

#pragma warning restore 1591
