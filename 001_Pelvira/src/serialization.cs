using System;
using System.Runtime.InteropServices;

namespace Pelvira
{
    /// <summary>
    /// Contract for saving and restoring through a serialization info object; each call returns an
    /// hresult instead of throwing.
    /// </summary>
    public interface IMcSerializable
    {
        hresult OnMcSerialization(McSerializationInfo info);
        hresult OnMcDeserialization(McSerializationInfo info);
    }

    /// <summary>
    /// Stream-based alternative to the info-based contract; callers can check
    /// SupportMcStreamSerialization before calling write or read.
    /// </summary>
    public interface IMcStreamSerializable
    {
        hresult write(McStream stream);
        hresult read(McStream stream);
        /// <summary>
        /// Marshalled as a single byte so the native side reads a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SupportMcStreamSerialization();
    }

    /// <summary>
    /// Bit flags combined with OR. Values skip 8 and 64, and PlatformAll covers bits 0 through 16,
    /// so it also takes in the unnamed low bits.
    /// </summary>
    [Flags]
    public enum MatchPropEnum : uint
    {
        /// <summary>Nothing is matched (008 restores a part keeping all its own).</summary>
        _none = 0u,
        Color = 1u,
        Layer = 2u,
        LineType = 4u,
        LineTypeScale = 16u,
        Text = 32u,
        Hatch = 128u,
        Lineweight = 256u,
        PlatformAll = 131071u,
        Object = 268435456u,
        PlatformSettings = 536870912u,
        GsMarker = 1073741824u,
        Visibility = 2147483648u,
        Values = 16777216u,
        ObjectType = 33554432u,
        Direction = 67108864u,
        /// <summary>
        /// All is PlatformAll plus Values, ObjectType, Direction, Object, PlatformSettings and
        /// Visibility; GsMarker alone is left out: 131071 + 16777216 + 33554432 + 67108864 +
        /// 268435456 + 536870912 + 2147483648 = 3489791999.
        /// </summary>
        All = 3489791999u,
    }

    public enum SerializationMode
    {
        File = 0,
        Cloning = 1,
        Undo = 2,
        _Special = 3,
        /// <summary>Filing of any other kind (McStream.modeNativeToManaged).</summary>
        Filing = 4,
        /// <summary>Resolving of hard pointer ids (McStream.modeNativeToManaged).</summary>
        LinkResolving = 5,
        /// <summary>A copy of an object's fields as they are, its contents not taken over (no filer of the host gives it here).</summary>
        MemberwiseClone = 6,
        /// <summary>The mode of a serialization context that is given none (filing).</summary>
        Default = File,
    }

    /// <summary>
    /// Success codes are zero or positive and failures negative, so callers must test the sign, not
    /// compare only with s_Ok.
    /// </summary>
    public enum hresult
    {
        s_Ok = 0,
        s_False = 1,
        s_Command = 309761,
        s_GoAnotherWay = 309762,
        s_DrawBody = 309763,
        s_GoBack = 309764,
        s_NoTransfotm = 309765,
        s_ExplodeAgain = 309766,
        s_DisableEdit = 309767,
        s_DimValueSet = 309768,
        s_ChildUpdated = 309769,
        s_NeedUpdateParent = 309770,
        s_RequeryPropsList = 309771,
        e_Fail = -2147467259,
        e_BadIndex = -2147352565,
        e_NotImplemented = -2147467263,
        e_InvalidArg = -2147024809,
        e_Unexpected = -2147418113,
        e_Pending = -2147483638,
        e_Abort = -2147467260,
        e_AccessDenied = -2147024891,
        e_MakeMeProxy = -2147173872,
        /// <summary>
        /// s_Success is a distinct positive code, not equal to s_Ok.
        /// </summary>
        s_Success = 2,
    }
}
