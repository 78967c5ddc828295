/*
 * Declares value types that match native C++ classes only in size. Each reserves its exact byte
 * count through StructLayout Size and holds one private long, which gives 8-byte alignment. With
 * no other fields, managed code can hold these types or point to them but never read their
 * contents.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;



[StructLayout(LayoutKind.Sequential, Size = 112), NativeCppClass]
internal struct McTNoteMultilayer
{
    private long alignmentMember;
}

[StructLayout(LayoutKind.Sequential, Size = 72), NativeCppClass]
internal struct McTNote
{
    private long alignmentMember;
}

[StructLayout(LayoutKind.Sequential, Size = 80), NativeCppClass]
internal struct McTNoteChain
{
    private long alignmentMember;
}
[StructLayout(LayoutKind.Sequential, Size = 112), NativeCppClass]
internal struct McTNoteComb
{
    private long alignmentMember;
}


[StructLayout(LayoutKind.Sequential, Size = 88), NativeCppClass]
internal struct McTNotePosition
{
    private long alignmentMember;
}


[StructLayout(LayoutKind.Sequential, Size = 144), NativeCppClass]
internal struct McTNoteKnot
{
    private long alignmentMember;
}

[StructLayout(LayoutKind.Sequential, Size = 136), NativeCppClass]
internal struct McTNoteSecant
{
    private long alignmentMember;
}

/// <summary>
/// UnsafeValueType marks the type as holding an unmanaged buffer that could overrun, so the runtime
/// adds overrun checks around locals of it; the same holds for _McRefEntry.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 352), NativeCppClass, UnsafeValueType]
internal struct McTLinearMark
{
    private long alignmentMember;
}

[StructLayout(LayoutKind.Sequential, Size = 56), NativeCppClass, UnsafeValueType]
internal struct _McRefEntry
{
    private long alignmentMember;
}
