/*
 * Property attribute bits that combine even though the enum has no Flags attribute:
 * mcPropsCommandOnly is mcPropsCommand plus Internal, mcPropsVisible is mcPropsUser plus
 * mcPropsObject, and mcPropsVisible2 adds mcPropsSystem to that.
 */
namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Тип свойства объекта
    /// </summary>
    public enum PropertyType
    {
        None = 0x00000000,
        ReadOnly = 0x00000001,
        Internal = 0x00000002,
        Disabled = 0x00000004,
        InconstantInfo = 0x00000008,
        NeedUpdateSet = 0x00000010,
        NormaCS = 0x00000020,
        SpecSymbols = 0x00000040,
        mcPropsSystem = 0x00001000,
        mcPropsObject = 0x00002000,
        mcPropsCustom = 0x00004000,
        mcPropsField = 0x00010000,
        mcPropsFieldData = 0x00020000,
        mcPropsUser = 0x00040000,
        mcPropsProject = 0x00080000,
        mcPropsCommand = 0x00100000,
        mcPropsCommandOnly = 0x00100002,
        mcPropsVisible = 0x00042000,
        mcPropsVisible2 = 0x00043000
    }
}
